/*
 * Base for player-cast abilities: aktivateSkill switches the audio to the element's mix, and
 * PlayerControllerMechanism, which polls Input's per-frame button state, handles targeting while
 * the skill is active. A held left button marks the row and column of the field under the cursor
 * and draws a translucent cross mesh over them once the pointer has moved far enough. Releasing
 * over an allowed field stores it in spawnField and calls useSkill, which subclasses override to
 * spawn the effect; a right-button release, or a left release that cannot cast, goes through
 * deaktivateSkill. A static list of occupied fields blocks casting on them, and ElementDamage
 * scales damage by element.
 */
using UnityEngine;
using Brimerel.GenerationScripts;
using Brimerel.Enumerations;
using System.Collections;
using Brimerel.UnitScripts;
using Brimerel.UI;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Audio;
using Brimerel.Singleplayer.NewTutorial;
using Brimerel.Utility;

namespace Brimerel.Skills
{
    public abstract class AbilityScript : NetworkBehaviour
    {
        /// <summary>
        /// Base damage value; ThornSkill hands it to the spawned thorn.
        /// </summary>
        public int Damage = 5;
        [SerializeField]
        public SkillElementType Type;

        /// <summary>
        /// Multiplier ElementDamage applies when the element is strong against the target's type;
        /// the product is truncated to int.
        /// </summary>
        [SerializeField]
        protected float goodDamageFactor = 2f;
        /// <summary>
        /// Multiplier for the weak matchup; it has no initializer, so it is 0 unless set in the
        /// inspector, and such damage then becomes 0.
        /// </summary>
        [SerializeField]
        protected float badDamageFactor;

        /// <summary>
        /// Field chosen on left-button release in PlayerControllerMechanism; read by useSkill
        /// overrides and cleared by deaktivateSkill.
        /// </summary>
        protected Field spawnField;
        /// <summary>
        /// Field under the cursor at the last drag update, so row/column marking is redone only
        /// when the hovered field changes.
        /// </summary>
        private Field currentSelectedField;
        /// <summary>
        /// Cross object from GenerateSkillCross, kept so it can be destroyed before a rebuild or
        /// when targeting ends.
        /// </summary>
        private GameObject currentCross;

        public AudioMixerSnapshot defaultSnapshot;
        public AudioMixerSnapshot abilitySnapshot;

        public AbilityButton button;

        /// <summary>
        /// True until the first PlayerControllerMechanism call after activation, a cast or a
        /// cancel; that call records the start positions.
        /// </summary>
        private bool OnActivation = true;

        /// <summary>
        /// Mouse position when targeting began; releases are ignored until the pointer is at least
        /// 20 pixels away from it.
        /// </summary>
        private Vector3 firstPosition = Vector3.zero;

        /// <summary>
        /// Mouse position at the last left press; the cross mesh is only built once the drag is 20
        /// pixels or more from here.
        /// </summary>
        private Vector3 OnMouseDownPosition = Vector3.zero;

        /// <summary>
        /// Fields that currently hold a spawned effect. Static, so shared by all abilities: a field
        /// taken by one ability cannot be targeted by any other.
        /// </summary>
        public static System.Collections.ArrayList EffectedFields = new System.Collections.ArrayList();

        [SerializeField]
        public enum SkillElementType
        {
            NONE,
            FIRE,
            NATURE,
            WATER
        }

        /// <summary>
        /// Subclasses return their own SkillType; the base reports None.
        /// </summary>
        public virtual SkillType GetSkillType()
        {
            return SkillType.None;
        }

        /// <summary>
        /// Only switches audio and ignores b; ThornSkill also stores the button and registers
        /// itself as PlayerController's active skill.
        /// </summary>
        public virtual void aktivateSkill(AbilityButton b)
        {
            Audio.GameplaySnapshot = true;
            SkillActivation.main.SetAudio(Type);
        }

        /// <summary>
        /// Called on a right-button release or a left release that cannot cast. Resetting
        /// OnActivation makes the next activation record fresh start positions; button must already
        /// be assigned, as Released is called on it without a check.
        /// </summary>
        public virtual void deaktivateSkill()
        {
            Audio.GameplaySnapshot = false;
            SkillActivation.main.SetAudio(SkillElementType.NONE);
            removeCross();
            OnActivation = true;
            spawnField = null;
            PlayerController.main.ActiveSkill = null;
            button.Released();
        }

        private void removeCross()
        {
            if (currentCross != null)
            {
                Destroy(currentCross);
            }
        }

        /// <summary>
        /// Builds one flat mesh over every marked field: each gets a 10×10 quad (±5 on x and z
        /// around its centre) at its own height, four vertices appended in order, so quad id uses
        /// vertices 4·id to 4·id+3. Example: the third marked field (id 2) gets triangles (10, 8,
        /// 9) and (10, 11, 8), wound clockwise seen from above so the faces point up.
        /// </summary>
        private void GenerateSkillCross()
        {
            removeCross();
            GameObject mainObject = new GameObject("Cross");
            // The object stays at the origin because the vertices are the fields' world positions,
            // so this only raises the whole cross 0.1 units above the fields.
            mainObject.transform.position += mainObject.transform.up * 0.1f;
            Mesh mesh = new Mesh();
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color32> colors = new List<Color32>();
            List<int> tris = new List<int>();
            int id = 0;
            Field[,] fields = Brimerel.GenerationScripts.FieldGeneration.main.GetFields();
            for (int i = 0; i < fields.GetLength(0); i++)
            {
                for (int j = 0; j < fields.GetLength(1); j++)
                {
                    var field = fields[i, j];
                    if (field.Marked())
                    {
                        Vector3[] vert = new Vector3[4];
                        vert[0] = new Vector3(field.transform.position.x - 5, field.transform.position.y, field.transform.position.z - 5);
                        vert[1] = new Vector3(field.transform.position.x - 5, field.transform.position.y, field.transform.position.z + 5);
                        vert[2] = new Vector3(field.transform.position.x + 5, field.transform.position.y, field.transform.position.z + 5);
                        vert[3] = new Vector3(field.transform.position.x + 5, field.transform.position.y, field.transform.position.z - 5);
                        Vector3[] nor = new Vector3[4];
                        for (int k = 0; k < 4; k++)
                        {
                            nor[k] = Vector3.up;
                        }
                        Vector2[] uv = new Vector2[4];
                        for (int k = 0; k < 4; k++)
                        {
                            uv[k] = Vector2.zero;
                        }
                        Color32[] color = new Color32[4];
                        for (int k = 0; k < 4; k++)
                        {
                            // Half-transparent white, converted to Color32 on assignment and drawn
                            // by the vertex-colour material.
                            color[k] = new Color(1, 1, 1, 0.5f);
                        }
                        int[] tri = new int[6];
                        tri[0] = 0 + 4 * id + 2;
                        tri[2] = 0 + 4 * id + 1;
                        tri[1] = 0 + 4 * id + 0;

                        tri[3] = 0 + 4 * id + 2;
                        tri[4] = 0 + 4 * id + 3;
                        tri[5] = 0 + 4 * id + 0;
                        vertices.AddRange(vert);
                        normals.AddRange(nor);
                        uvs.AddRange(uv);
                        colors.AddRange(color);
                        tris.AddRange(tri);
                        id += 1;
                    }
                }

            }
            mesh.vertices = vertices.ToArray();
            mesh.normals = normals.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.colors32 = colors.ToArray();
            mesh.triangles = tris.ToArray();
            mainObject.AddComponent<MeshFilter>().mesh = mesh;
            MeshRenderer mr = mainObject.AddComponent<MeshRenderer>();
            mr.sharedMaterial = Settings.main.VertexColorMaterial;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.receiveShadows = false;
            this.currentCross = mainObject;
        }

        /// <summary>
        /// controller is passed in the tutorial, where the current trigger can veto the target
        /// field; elsewhere it is null.
        /// </summary>
        public virtual void PlayerControllerMechanism(TutorialController controller = null)
        {
            // The first call after activation records both start positions, so the 20-pixel checks
            // measure from where the cursor was when targeting began.
            if (OnActivation)
            {
                OnActivation = false;
                firstPosition = Input.mousePosition;
                OnMouseDownPosition = Input.mousePosition;
            }
            if (Input.GetMouseButtonDown(0))
            {
                OnMouseDownPosition = Input.mousePosition;
            }

            // Execution continues after cancelling; since deaktivateSkill sets OnActivation, the
            // next call starts fresh.
            if (Input.GetMouseButtonUp(1))
            {
                deaktivateSkill();
            }

            // While the left button is held, a ray of up to 500 units on the Field layer must hit
            // an object tagged Field that is not BASE and not already in EffectedFields.
            if (Input.GetMouseButton(0))
            {
                Field field = null;
                RaycastHit hit;
                Ray rayOrigin = Camera.main.ScreenPointToRay(Input.mousePosition);
                Debug.DrawRay(rayOrigin.origin, rayOrigin.direction * 500, Color.black, 5f);
                var layer = LayerMask.GetMask("Field");
                if (Physics.Raycast(rayOrigin, out hit, 500f, layer))
                {
                    if (hit.collider.gameObject.tag == "Field" && hit.collider.gameObject.GetComponent<Field>().GetFieldType() != FieldType.BASE
                        && CanCastSkillOnField(hit.collider.gameObject.GetComponent<Field>()))
                    {
                        field = hit.collider.gameObject.GetComponent<Field>();
                    }
                }

                if (field != null)
                {
                    // All marks are cleared, then, if the hovered field itself is not forbidden,
                    // every non-forbidden field sharing its n or its m is toggled on, forming a
                    // row-and-column cross. The hovered field matches both tests but is toggled
                    // only once.
                    if (currentSelectedField == null || currentSelectedField != field)
                    {
                        currentSelectedField = field;

                        Field[,] fields = Brimerel.GenerationScripts.FieldGeneration.main.GetFields();
                        for (int i = 0; i < fields.GetLength(0); i++)
                        {
                            for (int j = 0; j < fields.GetLength(1); j++)
                            {
                                var f = fields[i, j];
                                if (f.Marked())
                                {
                                    f.toogleMarkted();
                                }
                            }
                        }
                        if (!PlayerController.main.IsForbiddonField(currentSelectedField.GetFieldType(), currentSelectedField.Bridge))
                        {
                            Field[,] fieldss = Brimerel.GenerationScripts.FieldGeneration.main.GetFields();
                            for (int i = 0; i < fieldss.GetLength(0); i++)
                            {
                                for (int j = 0; j < fieldss.GetLength(1); j++)
                                {
                                    var f = fieldss[i, j];
                                    if (currentSelectedField.n == f.n || currentSelectedField.m == f.m)
                                    {
                                        if (!PlayerController.main.IsForbiddonField(f.GetFieldType(), f.Bridge))
                                        {
                                            f.toogleMarkted();
                                        }
                                    }
                                }

                            }
                        }
                        // A click without dragging leaves the cross mesh unbuilt; moving 20 pixels
                        // within the same field builds nothing until the hovered field changes.
                        if ((OnMouseDownPosition - Input.mousePosition).magnitude >= 20)
                        {
                            GenerateSkillCross();
                        }
                    }
                }
            }
            // Example: start at (100, 100), cursor now at (110, 110): distance is about 14.1,
            // under 20, so the release below is never reached and the click neither casts nor
            // cancels.
            if ((firstPosition - Input.mousePosition).magnitude < 20)
            {
                return;
            }
            if (Input.GetMouseButtonUp(0))
            {
                // Marks, cross and hovered field are cleared before both casting and cancelling.
                Field[,] fields = Brimerel.GenerationScripts.FieldGeneration.main.GetFields();
                for (int i = 0; i < fields.GetLength(0); i++)
                {
                    for (int j = 0; j < fields.GetLength(1); j++)
                    {
                        var f = fields[i, j];
                        if (f.Marked())
                        {
                            f.toogleMarkted();
                        }
                    }
                }
                removeCross();
                currentSelectedField = null;

                RaycastHit hit;
                Ray rayOrigin = Camera.main.ScreenPointToRay(Input.mousePosition);
                Debug.DrawRay(rayOrigin.origin, rayOrigin.direction * 500, Color.black, 5f);
                var layer = LayerMask.GetMask("Field");
                // The release hit is rechecked with the drag rules plus the forbidden-field test,
                // so a highlighted field does not by itself guarantee a cast.
                if (Physics.Raycast(rayOrigin, out hit, 500f, layer))
                {
                    if (hit.collider.gameObject.tag == "Field"
                        && !PlayerController.main.IsForbiddonField(hit.collider.gameObject.GetComponent<Field>().GetFieldType(),
                        hit.collider.gameObject.GetComponent<Field>().Bridge) && hit.collider.gameObject.GetComponent<Field>().GetFieldType() != FieldType.BASE
                        && CanCastSkillOnField(hit.collider.gameObject.GetComponent<Field>()))
                    {
                        // Outside the tutorial (controller null) or with no current trigger any
                        // valid field is accepted; otherwise the trigger's AbilityAllowed decides.
                        if (controller == null || controller.GetCurrentTrigger() == null || controller.GetCurrentTrigger().AbilityAllowed(hit.collider.gameObject.GetComponent<Field>()))
                        {
                            spawnField = hit.collider.gameObject.GetComponent<Field>();
                            spawnField.toggleSelect();
                            useSkill();
                            // Returning skips deaktivateSkill, so after a cast the audio reset is
                            // left to the base useSkill and button handling to the override.
                            return;
                        }
                    }
                }
                // Reached for each left release past the 20-pixel threshold that misses, hits an
                // invalid field or is refused by the tutorial.
                deaktivateSkill();
            }
        }

        /// <summary>
        /// Cast bookkeeping: resets the audio mix, counts the use and re-arms OnActivation.
        /// ThornSkill calls it before spawning its effect.
        /// </summary>
        public virtual void useSkill()
        {
            Audio.GameplaySnapshot = false;
            SkillActivation.main.SetAudio(SkillElementType.NONE);
            Statistics.main.IncreaseUsedAbilities();
            OnActivation = true;
        }

        /// <summary>
        /// FIRE is strong against Green and weak against Blue, NATURE strong against Blue and weak
        /// against Red, WATER strong against Red and weak against Green; other pairs and NONE leave
        /// damage unchanged. The int cast truncates: 5 × 2 gives 10, 5 × 1.5 gives 7.
        /// </summary>
        public int ElementDamage(int damage, Unit target)
        {
            switch (Type)
            {
                case SkillElementType.FIRE:
                    switch (target.Type)
                    {
                        case Unit.UnitType.Blue:
                            damage = (int)(damage * badDamageFactor);
                            break;
                        case Unit.UnitType.Green:
                            damage = (int)(damage * goodDamageFactor);
                            break;
                        default:
                            break;
                    }
                    break;
                case SkillElementType.NATURE:
                    switch (target.Type)
                    {
                        case Unit.UnitType.Red:
                            damage = (int)(damage * badDamageFactor);
                            break;
                        case Unit.UnitType.Blue:
                            damage = (int)(damage * goodDamageFactor);
                            break;
                        default:
                            break;
                    }
                    break;
                case SkillElementType.WATER:
                    switch (target.Type)
                    {
                        case Unit.UnitType.Green:
                            damage = (int)(damage * badDamageFactor);
                            break;
                        case Unit.UnitType.Red:
                            damage = (int)(damage * goodDamageFactor);
                            break;
                        default:
                            break;
                    }
                    break;
            }
            return damage;
        }

        /// <summary>
        /// ThornSkill adds the cast field here; ThornScript removes it again when destroyed.
        /// </summary>
        public void AddEffectedField(Field f)
        {
            EffectedFields.Add(f);
        }

        public void RemoveEffectedField(Field f)
        {
            EffectedFields.Remove(f);
        }

        /// <summary>
        /// Linear scan comparing with ==; a listed field stays untargetable until
        /// RemoveEffectedField takes it out.
        /// </summary>
        protected bool CanCastSkillOnField(Field field)
        {
            foreach(Field f in EffectedFields)
            {
                if(f == field)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
