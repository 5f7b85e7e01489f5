/*
 * Launches a meteor strike on the chosen spawn field. useSkill releases the button, restarts its
 * cooldown and clears the player's active skill. It then passes a new MeteorSystem, built from
 * this component's settings, to MeteorController, which runs the fall, the impact and the burn
 * damage.
 */
using Brimerel.Enumerations;
using Brimerel.GooglePlay;
using Brimerel.Singleplayer.NewTutorial;
using Brimerel.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.Skills
{
    public class MeteorAbility : AbilityScript
    {
        #region Variablen
        public GameObject MeteorPrefab;
        public GameObject FieldFirePrefab;
        /// <summary>
        /// Offset from the spawn field's position where the meteor starts its fall.
        /// </summary>
        public Vector3 Position;

        public float TimeToHit = 5f;
        /// <summary>
        /// Seconds after impact until the first burn tick. MeteorController adds one per tick, so
        /// later ticks come once a second until DamageTime is reached.
        /// </summary>
        public int DamageInterval = 0;
        public float DamageTime = 5f;
        public int DamageOverTime = 5;
        #endregion

        #region Button-Methoden

        /// <summary>
        /// Saves the used button and sets this skill as active playing skill
        /// </summary>
        public override void aktivateSkill(AbilityButton b)
        {
            base.aktivateSkill(b);
            button = b;
            PlayerController.main.ActiveSkill = this;
        }

        #endregion
        #region UseSkill/OnDeserialize

        public override SkillType GetSkillType()
        {
            return SkillType.Meteor;
        }

        /// <summary>
        /// Spawns prefab at the clicked field
        /// </summary>
        public override void useSkill()
        {
            base.useSkill();

            button.Released();
            button.ResetCooldown();
            PlayerController.main.ActiveSkill = null;

            MeteorController.AddToHandler(new MeteorController.MeteorSystem(this, spawnField, MeteorPrefab, isServer));
        }
        #endregion

        #region Serialization
        private void UNetVersion()
        {
        }
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool flag = false;
            bool flag2 = base.OnSerialize(writer, forceAll);
            return flag | flag2;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
        #endregion
    }
}
