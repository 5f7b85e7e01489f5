/*
 * Takes animation event callbacks by method name and passes them to BossWorld3 as the strings
 * teleport, attack and spellcast; SpriteHit accepts its event and does nothing.
 */
using UnityEngine;

namespace Brimerel.Bosses.World3
{
    public class Boss3AnimationEvents : MonoBehaviour
    {
        public BossWorld3 BossScript;

        private void OnTeleportAnimationEvent()
        {
            BossScript.OnEventAnimation("teleport");
        }

        private void AttackAnimationEventHandler()
        {
            BossScript.OnEventAnimation("attack");
        }

        private void SpriteHit()
        {

        }

        private void OnSpellcastAnimationEvent()
        {
            BossScript.OnEventAnimation("spellcast");
        }
        
    }
}
