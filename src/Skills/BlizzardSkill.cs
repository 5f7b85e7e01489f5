/*
 * Drives the blizzard ability from activation to spawn. aktivateSkill makes this the player's
 * active skill, and PlayerControllerMechanism then reads the mouse. A left press on a usable field
 * makes it the origin. The release turns the swipe into a world direction and picks the origin's
 * neighbor closest to that direction as the direction field. If that neighbor can be crossed and
 * any tutorial trigger allows it, useSkill spawns and initializes the blizzard prefab over the
 * network; both useSkill and a rejected release end in deaktivateSkill, which clears the direction
 * field.
 */
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.GooglePlay;
using Brimerel.Singleplayer.NewTutorial;
using Brimerel.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.Skills
{
    public class BlizzardSkill : AbilityScript
    {

        #region Variables

        /// <summary>
        /// Spawned by useSkill at the origin field's position and rotation; it must carry a
        /// Blizzard component, because useSkill fetches one to initialize it.
        /// </summary>
        [SerializeField]
        private GameObject _BlizzardPrefab;
        private Field directionField = null;
        private Vector3 lastMousePosition;
        private Vector3 swypeStartPosition;
        [SerializeField]
        private float _TravelTime = 2f; // in seconds
        [SerializeField]
        private float _FreezeDuration = 5f; // in seconds
        /// <summary>
        /// True until the first mechanism call after a finished release; that call clears it and
        /// records the mouse position, and a used or rejected release sets it back to true.
        /// </summary>
        private bool OnActivation = true;

        private Vector3 firstPosition = Vector3.zero;

        #endregion

        #region button activation
        public override void aktivateSkill(AbilityButton b)
        {
            base.aktivateSkill(b);
            button = b;

            PlayerController.main.ActiveSkill = this;
        }

        public override void deaktivateSkill()
        {
            base.deaktivateSkill();
            // Resets the swipe target, so the next activation starts with no direction chosen.
            directionField = null;
        }
        #endregion

        #region UseSkill/OnDeserialize
        public override SkillType GetSkillType()
        {
            return SkillType.Blizzard;
        }

        public override void useSkill()
        {
            base.useSkill();

            // Without an origin field nothing is spawned, but the skill is still deactivated at
            // the end.
            if (spawnField)
            {
                button.Released();
                button.ResetCooldown();
                
                GameObject blizzard = Instantiate(_BlizzardPrefab, spawnField.transform.position, spawnField.transform.rotation);

                // The trophy system tracks this use by the spawned object's hash code.
                TrophySystem.Main.NotifyAbilityUsed(blizzard.GetHashCode(), GetSkillType());
                blizzard.GetComponent<Blizzard>().Inital(Damage, goodDamageFactor, badDamageFactor, spawnField, directionField, _TravelTime, _FreezeDuration);
                NetworkServer.Spawn(blizzard);
            }

            deaktivateSkill();
        }
        #endregion

        #region in Game Controll
        public override void PlayerControllerMechanism(TutorialController controller = null)
        {
            if(OnActivation)
            {
                OnActivation = false;
                firstPosition = Input.mousePosition;
            }

            // Right mouse click aborts the animation
            if (Input.GetMouseButtonDown(1))
            {
                deaktivateSkill();
            }

            // Left mouser click starts the swyp animantion
            if(Input.GetMouseButtonDown(0))
            {
                // Clear fields from selecting
                spawnField = null;
                Field f;
                // Deselects every field in the generated grid, so only the new origin stays
                // highlighted.
                for (int i = 0; i < PlayerController.main.GetComponent<FieldGeneration>().GetFields().GetLength(0); i++)
                {
                    for (int j = 0; j < PlayerController.main.GetComponent<FieldGeneration>().GetFields().GetLength(1); j++)
                    {
                        f = PlayerController.main.GetComponent<FieldGeneration>().GetFields()[i, j];
                        if (f.isSelected)
                            f.toggleSelect();
                    }
                }


                // cache ray position
                lastMousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f);
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                Debug.DrawRay(ray.origin, ray.direction * 500, Color.black, 5f);
                int layerMask = LayerMask.GetMask("Field");
                // Only colliders on the Field layer within 500 units count. Fields that the player
                // controller forbids (judged together with their bridge flag) and the base field
                // cannot become the origin.
                if (Physics.Raycast(ray, out hit, 500f, layerMask))
                {
                    // Select as origin field
                    if (hit.collider.gameObject.tag == "Field" && !PlayerController.main.IsForbiddonField(hit.collider.gameObject.GetComponent<Field>().GetFieldType(), hit.collider.gameObject.GetComponent<Field>().Bridge)
                        && hit.collider.gameObject.GetComponent<Field>().GetFieldType() != FieldType.BASE)
                    {
                        spawnField = hit.collider.gameObject.GetComponent<Field>();
                        spawnField.toggleSelect();

                        // The press position is kept as the swipe start. Returning here skips the
                        // release check for this frame.
                        swypeStartPosition = Input.mousePosition;
                        return;
                    }
                }
            }

            // Left mouse button up stop the animation and initial the mecanchism
            if(Input.GetMouseButtonUp(0))
            {
                // A release without an origin field (the press missed the usable fields, or it
                // was the tap that activated the skill) is ignored.
                if (spawnField == null)
                    return;

                Vector3 swypePosition = Input.mousePosition;
                // Calculate positions in front of camera to calculat real world directions
                swypeStartPosition.z = 100f;
                swypePosition.z = 100f;

                Camera cam = Camera.main;

                // Calulate real world mouse direction and add it to forigin field position
                Vector3 mouseDirection = (cam.ScreenToWorldPoint(swypePosition) - cam.ScreenToWorldPoint(swypeStartPosition)).normalized;
                // This is now a point one unit from the origin in the swipe direction; after a
                // rightward swipe, for example, it lies just right of the origin field.
                mouseDirection = spawnField.transform.position + mouseDirection;


                Field targetField = null;
                // Starting at MaxValue makes the first non-null neighbor the first candidate.
                // After that, any neighbor closer to the direction point replaces it, and null
                // neighbor slots are skipped.
                float currentDistance = float.MaxValue;
                foreach (Field f in spawnField.GetNeighbors())
                {
                    if (f == null)
                        continue;

                    float dist = Vector3.Distance(mouseDirection, f.transform.position);
                    if (dist < currentDistance)
                    {
                        currentDistance = dist;
                        targetField = f;
                    }
                }


                // To small mouse movements not allowed
                if ((swypeStartPosition - swypePosition).magnitude < 30)
                    return;

                // The 30-pixel check just above returns without deactivating, so the origin stays
                // selected and the player can swipe again. A hole, mountain or water neighbor is
                // never accepted as the direction.
                if (targetField.GetFieldType() != FieldType.HOLE && targetField.GetFieldType() != FieldType.MOUNTAIN && targetField.GetFieldType() != FieldType.WATER)
                {
                    directionField = targetField;

                    // With no tutorial controller, or no current trigger, the skill is used
                    // directly; otherwise the trigger must allow this origin field.
                    if (controller == null || controller.GetCurrentTrigger() == null || controller.GetCurrentTrigger().AbilityAllowed(spawnField))
                    {
                        useSkill();
                        OnActivation = true;
                        return;
                    }
                }

                // Reached for a blocked direction or a refusing trigger; the skill ends without
                // effect.
                deaktivateSkill();
                OnActivation = true;
            }
        }
        #endregion

        #region Serialization
        private void UNetVersion()
        {
        }
        /// <summary>
        /// Adds no data of its own, so the result depends only on what the base class wrote.
        /// </summary>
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
