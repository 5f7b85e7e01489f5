/*
 * A clickable mana pickup that disappears after fifteen seconds. Clicking it first credits five
 * mana of its element to ManaManager and then destroys it.
 */
using UnityEngine;
using Brimerel.Skills;
using SkillElementType = Brimerel.Skills.AbilityScript.SkillElementType;
using Brimerel.Utility;
using Brimerel.UI;

namespace Brimerel.Singleplayer
{
    public class Mana : MonoBehaviour
    {
        private SkillElementType type;

        private const float DespawnTime = 15;

        /// <summary>
        /// Counts down by scaled frame time, so a time scale of zero also pauses expiry.
        /// </summary>
        private float DespawnTimer = DespawnTime;

        public void SetElement(SkillElementType element)
        {
            type = element;
        }

        public void SetWorldPosition(Vector3 pos)
        {
            transform.position = pos;
        }

        // Update is called once per frame
        void Update()
        {
            DespawnTimer -= Time.deltaTime;
            if (DespawnTimer <= 0)
            {
                Destroy(gameObject);
            }
        }

        void OnMouseDown()
        {
            // Through AddMana, this lowers the cooldown of each registered button of this element
            // by five.
            ManaManager.Main.AddMana(type, 5);
            Destroy(gameObject);
        }
    }
}
