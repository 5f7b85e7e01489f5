/*
 * Thorn ability: activation stores the button and registers it as the active skill; casting runs
 * the base bookkeeping, releases and resets the button, marks spawnField occupied and spawns a
 * thorn prefab there, passing damage, element factors and itself so the thorn can free the field
 * when destroyed.
 */
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.UI;
using UnityEngine;

namespace Brimerel.Skills
{
    public class ThornSkill : AbilityScript
    {
        public GameObject ThornPrefab;

        public override void aktivateSkill(AbilityButton b)
        {
            base.aktivateSkill(b);

            this.button = b;
            PlayerController.main.ActiveSkill = this;
        }

        public override SkillType GetSkillType()
        {
            return SkillType.Thorns;
        }

        public override void useSkill()
        {
            base.useSkill();
            button.Released();
            button.ResetCooldown();
            AddEffectedField(spawnField);
            PlayerController.main.ActiveSkill = null;

            Instantiate(ThornPrefab, spawnField.transform.position, spawnField.transform.rotation).GetComponent<ThornScript>().Inital(Damage, goodDamageFactor, badDamageFactor, spawnField, this);
        }
    }


}
