/*
 * Represents one grid cell: its terrain type and visual model, its per-player arrow links to other
 * cells, and a timed freeze state. Links are kept in nextFields, with matching arrow objects in
 * arrowGameObjects. giveArrow and removeArrow update both and, when not on the server, send a
 * FieldMessage. getNextField hands out a player's links in rotation. ArrowIsAllowed gates new
 * links by freeze state, a list of barred cells, and a sampled line test against rectangles from
 * UnitBlockAndCurrentField.FieldRectLink; barred pairs are recorded on both cells and cleared on
 * unfreeze. Start must run before any arrow method, because it creates the per-player lists.
 */
using Brimerel.Enumerations;
using Brimerel.LevelScripts;
using Brimerel.NetworkScripts;
using Brimerel.UnitScripts;
using Brimerel.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;

namespace Brimerel.GenerationScripts
{
    public class Field : MonoBehaviour
    {
        //Listen
        private int[] arrowCounter = new int[12];
        /// <summary>
        /// Arrow objects per player, kept alongside nextFields; arrows are matched to links by
        /// their midpoint position.
        /// </summary>
        private ArrayList[] arrowGameObjects = new ArrayList[12];
        /// <summary>
        /// The instantiated model for the current type, parented to this cell; changeFieldType and
        /// SetSecondMountainField replace it.
        /// </summary>
        public GameObject currentFieldObject;
        public FieldGeneration fieldscriptObject;
        public bool IsBigMountain;
        /// <summary>
        /// The partner cell of a 2x1 mountain; Spawn2x1Mountain sets it on both cells so each
        /// points at the other.
        /// </summary>
        public Field BigMountainFieldTwo;
        public bool IsSecondBigMountainField;
        /// <summary>
        /// Objects waiting to be destroyed in FixedUpdate. Entries stay in the list afterwards, so
        /// the truth check there skips ones already destroyed.
        /// </summary>
        private System.Collections.Generic.List<GameObject> deletedFieldObjects = new System.Collections.Generic.List<GameObject>();
        /// <summary>
        /// Overlay created by FreezeField and destroyed by UnFreezeField.
        /// </summary>
        private GameObject iceOverlay;
        private FieldType _type;
        /// <summary>
        /// When true, the cell counts as freezable and pathable even if its type is mountain, hole
        /// or water.
        /// </summary>
        public bool Bridge;
        //Unitlisten
        public List<Unit> UnitsOnField = new List<Unit>();
        /// <summary>
        /// Outgoing links per player, in insertion order, which getNextField follows. giveArrow
        /// adds without checking; ArrowAlreadyExist is the separate duplicate test.
        /// </summary>
        public ArrayList[] nextFields = new ArrayList[12];
        /// <summary>
        /// Cells that this cell may not link to. AddNotAllowedField fills it, and fieldCanBeReached
        /// adds to it on both cells when a blocker is found.
        /// </summary>
        private ArrayList noArrowToFieldList = new ArrayList();
        /// <summary>
        /// Column and row of this cell in fieldscriptObject.GetFields(), bounded by
        /// fieldscriptObject.n and fieldscriptObject.m.
        /// </summary>
        public int n, m;
        public bool isSelected;
        public Material MatSelected;
        public Material MatNotSelected;
        private bool deleteFieldObjects;
        private LevelSkin.FieldObjectModel _FieldModel;
        /// <summary>
        /// Rotation of the current model; FreezeField takes its yaw and roll for the ice overlay.
        /// </summary>
        private Quaternion _FieldRotation;
        public bool IsFrozen;
        /// <summary>
        /// Number of sample points fieldCanBeReached tests along the line between two cell centres.
        /// </summary>
        const int _CheckInterval = 10;
        public const short FieldMessageCreatedMsgTyp = 50;
        public const short FieldMessageDeletedMsgTyp = 51;
        public const short FieldMessageUpdateFreeze = 52;
        /// <summary>
        /// Freeze length in seconds. Zero turns off the automatic thaw in FixedUpdate.
        /// </summary>
        private float _FrozenDuration = 5;
        /// <summary>
        /// Seconds elapsed since the last FreezeField call, advanced in FixedUpdate.
        /// </summary>
        private float _FrozenTimer = 0;

        /// <summary>
        /// Network message for one arrow link from cell (N,M) to cell (NNext,MNext) for the given
        /// player.
        /// </summary>
        public class FieldMessage : MessageBase
        {
            public int NNext;
            public int MNext;
            public int N;
            public int M;
            public int Player;

            /// <summary>
            /// Write order must match Deserialize field for field. The int-to-uint casts are
            /// unchecked, so negative values survive the round trip.
            /// </summary>
            public override void Serialize(NetworkWriter writer)
            {
                writer.WritePackedUInt32((uint)NNext);
                writer.WritePackedUInt32((uint)MNext);
                writer.WritePackedUInt32((uint)N);
                writer.WritePackedUInt32((uint)M);
                writer.WritePackedUInt32((uint)Player);
            }


            public override void Deserialize(NetworkReader reader)
            {
                NNext = (int)reader.ReadPackedUInt32();
                MNext = (int)reader.ReadPackedUInt32();
                N = (int)reader.ReadPackedUInt32();
                M = (int)reader.ReadPackedUInt32();
                Player = (int)reader.ReadPackedUInt32();
            }
        }

        /// <summary>
        /// Network message that sets or clears the freeze on cell (N,M), with a duration in
        /// seconds.
        /// </summary>
        public class FieldFreezeMessage : MessageBase
        {
            public int N;
            public int M;
            public bool Freeze;
            public float Duration;

            /// <summary>
            /// Indices are packed, then the bool and float are written raw; Deserialize reads them
            /// back in the same order.
            /// </summary>
            public override void Serialize(NetworkWriter writer)
            {
                writer.WritePackedUInt32((uint)N);
                writer.WritePackedUInt32((uint)M);
                writer.Write(Freeze);
                writer.Write(Duration);
            }


            public override void Deserialize(NetworkReader reader)
            {
                N = (int)reader.ReadPackedUInt32();
                M = (int)reader.ReadPackedUInt32();
                Freeze = reader.ReadBoolean();
                Duration = reader.ReadSingle();
            }
        }

        /// <summary>
        /// Grid indices as a vector: x is the column n and y is the row m.
        /// </summary>
        public Vector2 IndexPosition
        {
            get
            {
                return new Vector2(n, m);
            }
        }

        public FieldFreezeMessage FieldFreezeMessageCreate(bool freeze, float duration)
        {
            return new FieldFreezeMessage()
            {
                N = n,
                M = m,
                Freeze = freeze,
                Duration = duration
            };
        }

        /// <summary>
        /// next must not be null. This cell is the origin of the link.
        /// </summary>
        public FieldMessage FieldMessageCreate(Field next, int player)
        {
            return new FieldMessage()
            {
                NNext = next.n,
                MNext = next.m,
                N = n,
                M = m,
                Player = player
            };
        }

        // Use this for initialization
        void Start()
        {
            // Fills the 12 per-player lists. Until this runs, nextFields entries are null and
            // every arrow method would throw.
            for (int i = 0; i < 12; i++)
            {
                nextFields[i] = new ArrayList();
                arrowGameObjects[i] = new ArrayList();
                arrowCounter[i] = 0;
            }
        }

        /// <summary>
        /// With isServer true the change is applied to this cell directly. With false, a
        /// FieldFreezeMessage of type 52 is broadcast through NetworkServer.SendToAll, and this
        /// cell is left unchanged here.
        /// </summary>
        public void UpdateFreezeField(bool freeze, float duration, bool isServer)
        {
            if (isServer)
            {
                if (freeze)
                {
                    FreezeField(duration);
                }
                else
                {
                    UnFreezeField();
                }
            }
            else
            {
                NetworkServer.SendToAll(FieldMessageUpdateFreeze, FieldFreezeMessageCreate(freeze, duration));
            }
        }

        /// <summary>
        /// Restarts the timer on every call. A duration of 0 keeps the cell frozen until
        /// UnFreezeField is called explicitly.
        /// </summary>
        public void FreezeField(float duration)
        {
            IsFrozen = true;
            _FrozenTimer = 0;
            _FrozenDuration = duration;
            if(FieldGeneration.main.GetSkin().IceOverlays.Count > 0)
            {
                Quaternion iceRotation = _FieldRotation;
                // The overlay is pitched to 90 degrees while keeping the field model's yaw and
                // roll.
                iceRotation.eulerAngles = new Vector3(90f, iceRotation.eulerAngles.y, iceRotation.eulerAngles.z);
                // The integer overload of Random.Range excludes its maximum, so any index from 0
                // to Count-1 can be chosen.
                iceOverlay = Instantiate(FieldGeneration.main.GetSkin().IceOverlays[UnityEngine.Random.Range(0, FieldGeneration.main.GetSkin().IceOverlays.Count)], currentFieldObject.transform.position, iceRotation);
            }
        }
        /// <summary>
        /// Besides removing the overlay, clears barred links on this cell and on each neighbour.
        /// Each of those calls also removes the cleared cell from its own neighbours' lists, so
        /// bars reaching two cells away are lifted too.
        /// </summary>
        public void UnFreezeField()
        {
            IsFrozen = false;
            _FrozenDuration = 0;
            if(iceOverlay != null)
            {
                Destroy(iceOverlay);
            }
            ClearNoArrowToFieldList();
            // GetNeighbors leaves null entries past the grid edge, hence the check.
            foreach(Field f in GetNeighbors())
            {
                if (f != null)
                    f.ClearNoArrowToFieldList();
            }
        }

        public FieldType GetFieldType()
        {
            return _type;
        }

        public void SetFieldTyp(FieldType type)
        {
            _type = type;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the result is "none of base, hole, mountain, water"
        /// OR Bridge. For example, WATER with Bridge gives true, EMPTY gives true, and BASE without
        /// Bridge gives false.
        /// </summary>
        public bool IsFreezeAbleField()
        {
            return _type != FieldType.BASE && _type != FieldType.HOLE && _type != FieldType.MOUNTAIN && _type != FieldType.WATER || Bridge;
        }

        /// <summary>
        /// Queued models are destroyed one physics step after changeFieldType queues them. Inside
        /// FixedUpdate, Time.deltaTime returns the fixed step: with duration 5 and a 0.02 step, the
        /// thaw comes after 250 steps.
        /// </summary>
        private void FixedUpdate()
        {
            if(deleteFieldObjects)
            {
                foreach (GameObject o in deletedFieldObjects)
                {
                    if (o)
                        Destroy(o);
                }
                deleteFieldObjects = false;
            }
            if(IsFrozen && _FrozenDuration != 0)
            {
                _FrozenTimer += Time.deltaTime;
                if(_FrozenTimer >= _FrozenDuration)
                {
                    UnFreezeField();
                }
            }
        }

        /// <summary>
        /// Toggled by toogleMarkted and read by Marked; nothing else in this class reads it.
        /// </summary>
        private bool isMarked = false;

        public bool Marked()
        {
            return isMarked;
        }
        public void toogleMarkted()
        {
            if (isMarked)
            {
                isMarked = false;
            }
            else
            {
                isMarked = true;
            }
        }
        public void toggleSelect()
        {
            if (isSelected)
                isSelected = false;
            else
                isSelected = true;

        }
        public void setScript(FieldGeneration script)
        {
            fieldscriptObject = script;
        }
        /// <summary>
        /// With first set, only the type is stored and no model is built. Otherwise the old model
        /// and all its descendants are queued for FixedUpdate to destroy, and a new model is
        /// instantiated from the level skin.
        /// </summary>
        public void changeFieldType(FieldType new_type, bool first = false)
        {
            if (fieldscriptObject == null)
                fieldscriptObject = FieldGeneration.main;

            
            _type = new_type;
            if (!first)
            {
                Vector3 position = transform.position;
                // The new model is placed 0.01 units below the cell's own position.
                position.y = position.y-0.01f;
                if (currentFieldObject != null)
                {
                    deletedFieldObjects.Add(currentFieldObject.gameObject);
                    foreach (Transform t in currentFieldObject.GetComponentsInChildren<Transform>())
                    {
                        deletedFieldObjects.Add(t.gameObject);
                    }
                    deleteFieldObjects = true;
                }

                Quaternion quaternion = new Quaternion();
                int random = 0;
                GameObject new_field=null;

                // For weighted types, an index is drawn uniformly from the array that
                // LevelSkin.generateWeightRandomList returns. An empty array makes Range return 0,
                // and the index then throws.
                LevelSkin.FieldObjectModel[] weightedList = new LevelSkin.FieldObjectModel[0];

                LevelSkin skin = FieldGeneration.main.GetSkin();

                // BASE, EMPTY and MOUNTAIN get a random yaw of 0, 90, 180 or 270 degrees. RED,
                // GREEN, BLUE and WALL keep the prefab's rotation. HOLE and WATER use a single
                // fixed model.
                switch (_type)
                {
                    case FieldType.BASE:
                        weightedList = LevelSkin.generateWeightRandomList(skin.Field_Objects.Base);
                        random = UnityEngine.Random.Range(0, weightedList.Length);
                        _FieldModel = weightedList[random];

                        quaternion = _FieldModel.NormalPrefab.transform.rotation;
                        // Range(0, 4) yields 0 to 3, so a draw of 3 gives a yaw of 270.
                        quaternion.eulerAngles = new Vector3(quaternion.eulerAngles.x, UnityEngine.Random.Range(0, 4) * 90, quaternion.eulerAngles.z);
                        new_field = Instantiate(_FieldModel.NormalPrefab, position, quaternion);
                        break;
                    case FieldType.EMPTY:
                        weightedList = LevelSkin.generateWeightRandomList(skin.Field_Objects.Ground);
                        random = UnityEngine.Random.Range(0, weightedList.Length);
                        _FieldModel = weightedList[random];

                        quaternion = _FieldModel.NormalPrefab.transform.rotation;
                        quaternion.eulerAngles = new Vector3(quaternion.eulerAngles.x, UnityEngine.Random.Range(0, 4)*90, quaternion.eulerAngles.z);
                        new_field = Instantiate(_FieldModel.NormalPrefab, position, quaternion);
                        break;
                    case FieldType.RED:
                        weightedList = LevelSkin.generateWeightRandomList(skin.Field_Objects.Red);
                        random = UnityEngine.Random.Range(0, weightedList.Length);
                        _FieldModel = weightedList[random];

                        quaternion = _FieldModel.NormalPrefab.transform.rotation;
                        new_field = Instantiate(_FieldModel.NormalPrefab, position, quaternion);
                        break;
                    case FieldType.GREEN:
                        weightedList = LevelSkin.generateWeightRandomList(skin.Field_Objects.Green);
                        random = UnityEngine.Random.Range(0, weightedList.Length);
                        _FieldModel = weightedList[random];

                        quaternion = _FieldModel.NormalPrefab.transform.rotation;
                        new_field = Instantiate(_FieldModel.NormalPrefab, position, quaternion);
                        break;
                    case FieldType.BLUE:
                        weightedList = LevelSkin.generateWeightRandomList(skin.Field_Objects.Blue);
                        random = UnityEngine.Random.Range(0, weightedList.Length);
                        _FieldModel = weightedList[random];

                        quaternion = _FieldModel.NormalPrefab.transform.rotation;
                        new_field = Instantiate(_FieldModel.NormalPrefab, position, quaternion);
                        break;
                    case FieldType.MOUNTAIN:
                        
                        weightedList = LevelSkin.generateWeightRandomList(skin.Field_Objects.Mountain);
                        random = UnityEngine.Random.Range(0, weightedList.Length);
                        _FieldModel = weightedList[random];

                        quaternion = _FieldModel.NormalPrefab.transform.rotation;
                        quaternion.eulerAngles = new Vector3(quaternion.eulerAngles.x, UnityEngine.Random.Range(0, 4) * 90, quaternion.eulerAngles.z);
                        new_field = Instantiate(_FieldModel.NormalPrefab, position, quaternion);

                        break;
                    case FieldType.HOLE:
                        _FieldModel = skin.Field_Objects.Hole;

                        quaternion = _FieldModel.NormalPrefab.transform.rotation;
                        new_field = Instantiate(_FieldModel.NormalPrefab, position, _FieldModel.NormalPrefab.transform.rotation);
                        break;
                    case FieldType.WATER:
                        _FieldModel = skin.Field_Objects.Water;

                        quaternion = _FieldModel.NormalPrefab.transform.rotation;
                        new_field = Instantiate(_FieldModel.NormalPrefab, position, _FieldModel.NormalPrefab.transform.rotation);
                        break;
                    case FieldType.WALL:
                        weightedList = LevelSkin.generateWeightRandomList(skin.Field_Objects.Wall);
                        random = UnityEngine.Random.Range(0, weightedList.Length);
                        _FieldModel = weightedList[random];

                        quaternion = _FieldModel.NormalPrefab.transform.rotation;
                        new_field = Instantiate(_FieldModel.NormalPrefab, position, _FieldModel.NormalPrefab.transform.rotation);
                        break;
                }
                if (new_field != null)
                {
                    new_field.transform.SetParent(transform);
                }
                // Stored so a later FreezeField can align the ice overlay with this model.
                this._FieldRotation = quaternion;
                currentFieldObject = new_field;
                // UVs are fixed only for meshed models of non-colour types.
                if(currentFieldObject.GetComponent<MeshFilter>() != null && !IsElementField())
                {
                    fieldscriptObject.FixFieldUVs(this);
                }
            }
        }
        

        /// <summary>
        /// Hands out links in turn. With three links, calls return index 0, 1, 2, and then the
        /// cursor (now 3) is reset so the next call returns index 0. The reset also handles links
        /// removed since the last call. Returns null when the player has no links.
        /// </summary>
        public Field getNextField(int Player)
        {
            if (nextFields[Player].Count < 1) return null;
            if (arrowCounter[Player] >= nextFields[Player].Count) arrowCounter[Player] = 0;
            arrowCounter[Player] += 1;
            return (Field)(nextFields[Player][arrowCounter[Player] - 1]);
        }
        /// <summary>
        /// Pitch is always 90, and roll comes from this cell. A larger m gives yaw 180, a smaller m
        /// gives 0, a larger n gives 90 and a smaller n gives 270. Any cell not in the same column
        /// is treated as lying on the X axis.
        /// </summary>
        private Quaternion rotateToNeighborField(Field f)
        {
            Quaternion quaternion = new Quaternion();
            if (n == f.n)
            { //Y axis
                if (f.m > m)//unten
                    quaternion.eulerAngles = new Vector3(90, 180, transform.rotation.eulerAngles.z);
                else//oben
                    quaternion.eulerAngles = new Vector3(90, 0, transform.rotation.eulerAngles.z);
            }
            else
            { //X Axis
                if (f.n > n)//rechts
                    quaternion.eulerAngles = new Vector3(90, 90, transform.rotation.eulerAngles.z);
                else //links
                    quaternion.eulerAngles = new Vector3(90, 270, transform.rotation.eulerAngles.z);
            }
            return quaternion;
        }

        /// <summary>
        /// Speziell zum Rotieren der Walls!!!
        /// </summary>
        /// <param name="f"></param>
        public void AddNotAllowedField(Field f)
        {
            // Duplicates are ignored. A wall model turns to face the most recently barred cell.
            if (noArrowToFieldList.Contains(f))
                return;
            noArrowToFieldList.Add(f);
            if (this._type == FieldType.WALL)
                currentFieldObject.transform.rotation = rotateToNeighborField(f);
        }

        /// <summary>
        /// prüft auf Erwähnung verbotener Felder und ob sich zwischen den Mittelpunkten der Felder
        /// Wasser oder Berg befinden.
        /// </summary>
        /// <param name="nextField"></param>
        /// <returns>Darf ein Pfeil zu dem Feld gesetzt werden</returns>
        public bool ArrowIsAllowed(Field nextField)
        {
            // Checks run from cheapest to dearest: frozen, then the cached bar list, then the
            // geometric test, which may add new bars to both cells.
            if(IsFrozen)
            {
                return false;
            }
            if ((noArrowToFieldList.Contains(nextField)))
                return false;
            if (!fieldCanBeReached(nextField))
                return false;

            return true;
        }
        
        /// <summary>
        /// prüfe von Mittelpunkt zu Mittelpunkt der Felder ob etwas den weg blockiert.
        /// </summary>
        /// <param name="targetField"></param>
        /// <returns></returns>
        private bool fieldCanBeReached(Field targetField)
        {
            Vector2 point1, point2;
            Vector2  p;
            int i;
            // Both centres are projected onto the XZ plane. point2 is this cell and point1 is the
            // target, so sampling runs from here outward.
            point1 = new Vector2(targetField.transform.position.x, targetField.transform.position.z);
            point2 = new Vector2(transform.position.x, transform.position.z);
            p = Vector2.zero;

            for(i = 1; i <= _CheckInterval; i++)
            {
                // The sample points run from the ratio 0.1 up to 1.0, so this field's own centre
                // is never tested. With _CheckInterval at 10, the points for a neighbour 10 units
                // away fall 1, 2, ... 10 units along the line, and the last one is the target's
                // centre.
                p = Vector2.Lerp(point2, point1, i * 1f / _CheckInterval);

                // Rectangles linked to either cell are tested. A hit bars the pair in both
                // directions, so later checks are answered by the bar list without sampling again.
                // Contains with allowInverse accepts negative-size rectangles like the one GetRect
                // builds.
                if (UnitBlockAndCurrentField.FieldRectLink.ContainsKey(this))
                    foreach (Rect r in UnitBlockAndCurrentField.FieldRectLink[this])
                    {
                        if (r.Contains(p, true))
                        {
                            AddNotAllowedField(targetField);
                            targetField.AddNotAllowedField(this);
                            return false;
                        }
                    }
                if (UnitBlockAndCurrentField.FieldRectLink.ContainsKey(targetField))
                    foreach (Rect r in UnitBlockAndCurrentField.FieldRectLink[targetField])
                    {
                        if (r.Contains(p, true))
                        {
                            AddNotAllowedField(targetField);
                            targetField.AddNotAllowedField(this);
                            return false;
                        }
                    }
            }
            return true;
        }
        /// <summary>
        /// Löscht das Feld aus der noArrowTofieldList (verbotene Felder) wenn
        /// eine Einheit von dem Feld entfernt wird ist es wieder frei für jede Farbe
        /// </summary>
        /// <param name="f"></param>
        public void RemoveFromNoArrowToFieldList(Field f)
        {
            // Removes the first matching entry, and does nothing if the cell is not in the list.
            noArrowToFieldList.Remove(f);
        }

        /// <summary>
        /// Löscht alle Felder aus der noArrowTofieldList (verbotene Felder)
        /// wenn eine Einheit entfernt wird sind alle Felder in Reichweite
        /// und Sichtbereich wieder frei
        /// </summary>
        public void ClearNoArrowToFieldList() {
            // Clears this cell's bars and removes this cell from each direct neighbour's list.
            // Bars that other cells hold toward non-neighbours stay in place.
            noArrowToFieldList.Clear();
            foreach (Field f in GetNeighbors())
            {
                if (f != null)
                {
                    f.RemoveFromNoArrowToFieldList(this);
                }
            }
        }

        /// <summary>
        /// Testet ob der Pfeil im gesetzten Feld liegt und bereits gezeichnet ist
        /// </summary>
        /// <param name="nextField"></param>
        /// <returns></returns>
        public bool ArrowAlreadyExist(Field nextField, int Player)
        {
            // Linear scan over the player's links, comparing with Unity's == operator for objects.
            foreach (Field f in nextFields[Player])
            {
                if (f == nextField)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasArrows(int Player)
        {
            return nextFields[Player].Count > 0;
        }

        public void RemoveAllArrows(int player, bool isServer)
        {  
            // Iterates a clone because removeArrow removes from nextFields[player]. Enumerating
            // the original list while it changes would throw InvalidOperationException.
            foreach (Field f in (ArrayList)nextFields[player].Clone())
                this.removeArrow(f, player, isServer);
        }

        /// <summary>
        /// einem Feld wird ein anderes Feld als Pfeil hinzugefügt.
        /// Es wird eine Pfeilgameobject erzeugt und letztendlich die nextFieldListe erweitert.
        /// </summary>
        /// <param name="nextField">ausgehende Feld</param>
        /// <param name="Player">int Farbe</param>
        public void giveArrow(Field nextField, int player, bool isServer)
        {
            // The link is added first; then, when not on the server, the create message is sent.
            nextFields[player].Add(nextField);
            if(!isServer)
            {
                OwnLobbyManager.main.Client.Send(FieldMessageCreatedMsgTyp, FieldMessageCreate(nextField, player));
            }
            Vector3 differenz = nextField.transform.position - this.transform.position;
            // The arrow sits at the midpoint and faces the target. For this cell at (0,0,0) and
            // next at (10,0,0), the arrow is at (5,0,0) and LookRotation gives yaw 90.
            Quaternion SpawnRotation = Quaternion.LookRotation(differenz.normalized);
            // Subtracting -90 adds 90 to the yaw, so the example's 90 becomes 180.
            SpawnRotation.eulerAngles -= new Vector3(0f, -90f, 0f);
            
            GameObject arrow = Instantiate(
                    fieldscriptObject.Gamefield.Prefab_ARROW,
                    (this.transform.position + differenz * 0.5f),
                    SpawnRotation
                    );

            // Parented to this cell so it moves with the cell and is found among its children.
            arrow.transform.parent = this.transform;
            arrowGameObjects[player].Add(arrow);
        }

        public void removeArrow(Field rmField, int player, bool isServer)
        {
            // Removes one occurrence of the link. The arrow is found by matching the same midpoint
            // that giveArrow used; Unity's Vector3 == tolerates tiny float differences. If several
            // arrows match, the last one wins. The arrow is not destroyed here; it only plays its
            // deactivation animation.
            nextFields[player].Remove(rmField);
            if (!isServer)
            {
                OwnLobbyManager.main.Client.Send(FieldMessageDeletedMsgTyp, FieldMessageCreate(rmField, player));
            }
            Vector3 differenz = rmField.transform.position - this.transform.position;
            GameObject rmArrow = null;
            foreach (GameObject arrow in arrowGameObjects[player])
            {
                if (arrow.transform.position == (this.transform.position + differenz * 0.5f))
                    rmArrow = arrow;
            }
            if (rmArrow)
            {
                arrowGameObjects[player].Remove(rmArrow);
                rmArrow.GetComponentInChildren <Animator>().Play("WaypointDeactivate");
            }
        }

        /// <summary>
        /// Changes the link list only: no arrow object and no network message. removeKIArrow is its
        /// counterpart.
        /// </summary>
        public void giveKIArrow(Field nextField, int Player)
        {
            nextFields[Player].Add(nextField);
        }

        public void removeKIArrow(Field rmField, int Player)
        {
            nextFields[Player].Remove(rmField);
        }

        /// <summary>
        /// Returns all valid neighboring fields
        /// 0 = Right
        /// 1 = Left
        /// 2 = Up
        /// 3 = Down
        /// </summary>
        /// <returns></returns>
        public Field[] GetNeighbors()
        {
            // Fixed slot order: 0 is n+1, 1 is n-1, 2 is m+1, 3 is m-1. Slots outside the grid
            // stay null, so callers must check each entry.
            Field[] list = new Field[4];
            if (n + 1 < fieldscriptObject.n) //rechts
                list[0] = fieldscriptObject.GetFields()[n + 1, m].GetComponent<Field>();
            if (n - 1 >= 0) //links
                list[1] = fieldscriptObject.GetFields()[n - 1, m].GetComponent<Field>();
            if (m + 1 < fieldscriptObject.m) //oben
                list[2] = fieldscriptObject.GetFields()[n, m + 1].GetComponent<Field>();
            if (m - 1 >= 0) //unten
                list[3] = fieldscriptObject.GetFields()[n, m - 1].GetComponent<Field>();

            return list;
        }

        public Field getNeighborInDirection(Vector2 direction)
        {
            // Rounding keeps one axis. (1,1) normalises to about (0.71,0.71), which rounds to
            // (1,1), and y is dropped to give the right-hand neighbour. (0.3,1) rounds to (0,1). A
            // zero vector stays zero and returns this cell itself.
            direction.Normalize();
            int x = Mathf.RoundToInt(direction.x);
            int y = Mathf.RoundToInt(direction.y);
            if(x != 0 && y != 0)
            {
                y = 0;
            }

            if(n + x < fieldscriptObject.n && n +x >= 0 && m + y < fieldscriptObject.m && m + y >= 0)
            {
                return fieldscriptObject.GetFields()[n + x, m + y].GetComponent<Field>();
            }
            return null;
        }

        public bool HasNeighbor(Field field)
        {
            foreach (Field f in GetNeighbors())
            {
                if (field == f)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Prüft ob das Feld im Raster ein Farbfeld ist.
        /// </summary>
        /// <returns></returns>
        public bool IsElementField()
        {
            // The colour cells are RED, GREEN and BLUE. Contains compares the boxed enum values by
            // Equals.
            ArrayList colors = new ArrayList() { FieldType.BLUE, FieldType.GREEN, FieldType.RED };
            return colors.Contains(this._type);
        }

        /// <summary>
        /// Cached rectangle; the default value means it has not been computed yet.
        /// </summary>
        Rect rect = new Rect();

        public Rect GetRect()
        {
            if (rect.Equals(default(Rect)))
            {
                // A 10x10 rectangle around the centre, built with negative width. For a cell at
                // (20,0,30), x spans 15 to 25 and y spans 25 to 35. It is cached once, so later
                // moves of the cell are not reflected.
                rect = new Rect(this.transform.position.x + 5, this.transform.position.z - 5, -10, 10);
            }
            return rect;
        }

        /// <summary>
        /// Fusioniert alle Meshes auf einem Feld zu Drawcalls
        /// </summary>
        public void batchField()
        {
            // Enabled child renderers without an Animator are grouped by shared material name
            // under new holder objects. Each group is then combined by
            // MeshUtility.CombineMeshesInChildren, using the material of the first renderer found
            // in that group.
            Dictionary<string, GameObject> batches = new Dictionary<string, GameObject>();
            var fieldObject = currentFieldObject;
            ArrayList tmpList = new ArrayList();
            tmpList.AddRange(fieldObject.GetComponentsInChildren<MeshRenderer>());
            // The model's own root renderer is left out, so the root mesh is not moved under a
            // holder.
            tmpList.Remove(fieldObject.GetComponent<MeshRenderer>());
            foreach (MeshRenderer mr in tmpList)
            {
                if (mr.enabled && mr.GetComponent<Animator>() == null)
                {
                    if (!batches.ContainsKey(mr.sharedMaterial.name))
                    {
                        GameObject go = new GameObject(mr.sharedMaterial.name);
                        batches.Add(mr.sharedMaterial.name, go);
                    }
                    mr.transform.parent = batches[mr.sharedMaterial.name].transform;
                }
            }
            // combine mesh batches
            foreach (GameObject go in batches.Values)
            {
                // Holders are parented under the model so they are destroyed along with it.
                go.transform.parent = currentFieldObject.transform;
                MeshUtility.CombineMeshesInChildren(go, go.GetComponentInChildren<MeshRenderer>().sharedMaterial);
                go.GetComponent<MeshRenderer>().enabled = true;
            }
        }

        /// <summary>
        /// Picks one 2x1 model and applies it to both cells: this cell gets part 1 and f gets part
        /// 2, each linked to the other. The field type is not changed here.
        /// </summary>
        public void Spawn2x1Mountain(Field f)
        {
            var weightedList = LevelSkin.generateWeightRandomList(FieldGeneration.main.GetSkin().Field_Objects.Mountain2x1);
            var random = UnityEngine.Random.Range(0, weightedList.Length);
            _FieldModel = weightedList[random];
            this.SetSecondMountainField(_FieldModel, f, false);
            f.SetSecondMountainField(_FieldModel, this, true);
        }

        public void SetSecondMountainField(LevelSkin.FieldObjectModel model, Field f, bool second = false)
        {
            _FieldModel = model;
            IsBigMountain = true;
            BigMountainFieldTwo = f;
            IsSecondBigMountainField = second;
            GameObject new_field = null;
            Vector3 directionToSecondField = (f.transform.position - this.transform.position).normalized;
            var quaternion = _FieldModel.MountainPart1.transform.rotation;

            // Each part faces its partner cell, with the pitch forced to 90 degrees.
            quaternion = Quaternion.LookRotation(directionToSecondField, Vector3.up);
            quaternion.eulerAngles = new Vector3(90f, quaternion.eulerAngles.y, quaternion.eulerAngles.z);
            Vector3 position = transform.position;
            position.y = position.y - 0.01f;

            if (second)
            {

                new_field = Instantiate(_FieldModel.MountainPart2, position, quaternion);
            }
            else
            {
                new_field = Instantiate(_FieldModel.MountainPart1, position, quaternion);
            }
            new_field.transform.SetParent(transform);
            this.currentFieldObject = new_field;

            this._FieldRotation = quaternion;

            if (currentFieldObject.GetComponent<MeshFilter>() != null && !IsElementField())
            {
                fieldscriptObject.FixFieldUVs(this);
            }
        }

        /// <summary>
        /// Sucht einen möglichen Pfad zwischen Feld 1 und Feld 2
        /// </summary>
        /// <param name="target"></param>
        /// <param name="last"></param>
        /// <returns></returns>
        public bool isPathable(Field target, Field last)
        {
            // Order matters. Impassable, unbridged cells fail first. Reaching the target then
            // succeeds, even if the target is BASE. Next come arrow rules in both directions,
            // which need last to be non-null and may record new bars. Last, a BASE cell blocks
            // passage when it is not the target.
            if (GetFieldType() == FieldType.MOUNTAIN || GetFieldType() == FieldType.HOLE || GetFieldType() == FieldType.WATER)
            {
                if (!Bridge)
                    return false;
            }
            if (this == target)
            {
                return true;
            }
            if (!this.ArrowIsAllowed(last))
            {
                return false;
            }
            if (!last.ArrowIsAllowed(this))
            {
                return false;
            }
            if (this.GetFieldType() == FieldType.BASE)
            {
                return false;
            }
            return true;
        }
        public bool Test = false;
        /// <summary>
        /// Setting Test, for example from the Inspector, clears the bars once and resets the flag
        /// on the next frame.
        /// </summary>
        void Update()
        {
            if (Test)
            {
                Test = false;
                ClearNoArrowToFieldList();
            }
        }
    }
}
