/*
 * Marks a fog area in which, for DespawnTime seconds, each frame sets every unit whose position
 * falls inside the box collider's x-z footprint to the fog's element. After that it hands removal
 * to the attached Despawn component.
 */
using Brimerel.Enumerations;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Brimerel.Bosses.World3
{
    public class ElementFog : MonoBehaviour
    {
        public float DespawnTime = 5;
        public BoxCollider Collider;
        public ElementType Type;
        private float _timer;

        // Use this for initialization
        void Start()
        {

        }

        /// <summary>
        /// Projects the collider's world bounds onto the x-z plane; height is ignored. The collider
        /// is fetched on first use.
        /// </summary>
        private Rect GetRect()
        {
            if (Collider == null)
            {
                Collider = GetComponent<BoxCollider>();
            }

            var rect = new Rect(0, 0, 0, 0);
            rect.min = new Vector2(Collider.bounds.min.x, Collider.bounds.min.z);
            rect.max = new Vector2(Collider.bounds.max.x, Collider.bounds.max.z);
            return rect;
        }

        private bool Collides(Vector3 unitVector)
        {
            // allowInverse set to true also accepts a rectangle with negative width or height.
            return GetRect().Contains(new Vector2(unitVector.x, unitVector.z), true);
        }

        private void ChangeUnitElement()
        {
            foreach (var unit in Unit.UnitList)
            {
                if (unit == null)
                {
                    continue;
                }
                if (Collides(unit.transform.position))
                {
                    // Converts the element to a field type by numeric value.
                    unit.UpdateUnitType((FieldType)Type);
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            _timer += Time.deltaTime;

            // Runs again every frame after the timeout until Despawn removes the object; element
            // changes have stopped by then.
            if (_timer >= DespawnTime)
            {
                var despawnObject = GetComponent<Despawn>();
                despawnObject.TimeToDespawn = 0.1f;
                despawnObject.enabled = true;
            }
            else
            {
                ChangeUnitElement();
            }
        }
    }
}
