/*
 * Runs a tutorial made of triggers and steps once field generation has finished, and while it runs
 * it handles the player's camera and path input itself. Awake hooks Initialise to the generation
 * event. Initialise reads the level's tutorial and starts its start trigger, or turns the
 * component off if the level has none. Each frame Update polls the current trigger. When that
 * trigger fires, the trigger's next step applies its actions to this controller, and the step's
 * end trigger becomes current. Steps switch the ability flags that gate the camera and path code
 * in Update, start timed camera moves that pause input, and spawn objects that are kept in a list
 * so later steps can find them and Skip can destroy them.
 */
using Brimerel;
using Brimerel.AudioScripts;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using Brimerel.LevelScripts;
using Brimerel.UI;
using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Stands in for the player controller's input loop while a tutorial is active; steps change
    /// its public flags to unlock controls one by one.
    /// </summary>
    public class TutorialController : MonoBehaviour
    {
        /// <summary>
        /// The trigger polled each frame. It becomes null when a step has no end trigger, and the
        /// next Update then ends the tutorial.
        /// </summary>
        private Trigger currentTrigger;
        private TutorialStep currentStep;
        private PlayerController playerController;
        /// <summary>
        /// Set only by Initialise when the level has a tutorial; while false, Update returns at
        /// once.
        /// </summary>
        private bool active;
        /// <summary>
        /// Makes sure the castle-clicked event and the game-start audio fire only once.
        /// </summary>
        private bool ClickTriggerSended;

        private FieldGeneration FieldScript;
        private SpawnScript ownSpawnScript;
        private Path pathCreator;
        
        /// <summary>
        /// True from a left press that selected a field until its release; only then does dragging
        /// extend the path.
        /// </summary>
        private bool PathCreation;
        /// <summary>
        /// Field where the current left press started a path; null when no path is being drawn. It
        /// is cleared on release and whenever a skill takes over input.
        /// </summary>
        public Field selected_Field;
        
        #region Abilities
        /// <summary>
        /// Each flag gates one part of Update's input handling and is switched by step actions.
        /// </summary>
        public bool CameraMovement;
        public bool CameraZoom;
        public bool PathCreationActivation;
        public bool ArrowRemovingAllowed;
        #endregion

        #region Update Variablen
        /// <summary>
        /// While this or AutoCameraZoom is true, Update plays the timed motion and skips all player
        /// input.
        /// </summary>
        public  bool AutoCameraMovment;
        /// <summary>
        /// Counts down from CameraMovmentTime in unscaled seconds; progress is (time - timer) /
        /// time, so time 2 and timer 0.5 give 0.75.
        /// </summary>
        private float CameraMovmentTimer;
        private Vector3 CameraMovmentStart;
        private Vector3 CameraMovmentEnd;
        private float CameraMovmentTime;

        public  bool AutoCameraZoom;
        private float StartZoom;
        private float EndZoom;
        private float ZoomTime;
        private float ZoomTimer;
        #endregion

        #region Keys and Touch Variablen
        /// <summary>
        /// True from the first frame with two touches until fewer remain, so the start distance and
        /// pan anchor are taken once per gesture.
        /// </summary>
        private bool StartTouch;
        private float startTouchDistance;

        /// <summary>
        /// Once the pinch distance has changed by more than 150 pixels, the gesture stays a zoom
        /// until the touches end.
        /// </summary>
        private bool touchIsZoom;
        /// <summary>
        /// Set when a left press selects no field, so dragging with the left button pans the camera
        /// instead.
        /// </summary>
        private bool oneFingerMovement;

        /// <summary>
        /// Time of a release that ended on the field where the press began; another release within
        /// 0.3 s counts as a double click.
        /// </summary>
        private float doubleClickStart;
        /// <summary>
        /// Pointer position at the press; drag frames closer than 10 pixels to it do not extend the
        /// path.
        /// </summary>
        private Vector3 lastMousePosition;
        #endregion

        #region Path Variablen
        /// <summary>
        /// True until the first left release after the game is running or the player controller's
        /// first-path flag is set.
        /// </summary>
        private bool firstPathActivation = true;
        /// <summary>
        /// Fields of the path being drawn. It starts with the pressed field, and each later entry
        /// neighbours the one before it.
        /// </summary>
        private System.Collections.Generic.List<Field> path = new System.Collections.Generic.List<Field>();
        #endregion

        #region InitialisedObjects
        /// <summary>
        /// Every object spawned through InitialiseGameobject, in creation order; GetTarget searches
        /// it and Skip destroys its contents.
        /// </summary>
        private System.Collections.Generic.List<GameObject> InitialisedObjects = new System.Collections.Generic.List<GameObject>();
        #endregion

        #region Unity Basic Functions
        private void Awake() {
            // Initialise needs the generated level and field grid, so it waits for the generation
            // event instead of running here.
            FieldGeneration.AfterGenerationEvent += Initialise;
        }
        #endregion

        #region Initialise
        public void Initialise() {
            Level level = FieldGeneration.main.Level;
            FieldScript = FieldGeneration.main;

            // Disabling the component stops Unity from calling Update, so a level without a
            // tutorial keeps normal control.
            if (level.Tutorial == null) {
                enabled = false;
                return;
            }
            
            playerController = PlayerController.main;
            ownSpawnScript = FieldGeneration.main.ownPlayerSpawnPoint;
            pathCreator = playerController.GetComponent<Path>();
            // The path helper on the player is prepared before any preview is drawn through it.
            pathCreator.Initialize();

            currentTrigger = level.Tutorial.StartTrigger;
            // The start trigger is initialised before its first checkTrigger poll on the next
            // Update.
            currentTrigger.Initialize(this);
            active = true;

        }
        #endregion

        #region Skip
        /// <summary>
        /// Ends the tutorial early: destroys its spawned objects, runs the optional skip step,
        /// hands control back to the player controller and stops polling.
        /// </summary>
        public void Skip() {
            // Destroy all created Objects
            foreach (var obj in InitialisedObjects) {
                Destroy(obj);
            }
            
            if (FieldScript.Level.Tutorial.SkipTutorialStep != null) {
                FieldScript.Level.Tutorial.SkipTutorialStep.Initialize(this);
            }

            // This runs after the skip step, so the player controller ends up enabled even if a
            // skip action turned it off.
            SetPlayerControllerActiv(true);
            DeactivateTutorial();
        }
        #endregion

        #region Control Function
        /// <summary>
        /// Gets the current Trigger if there is one ongoing.
        /// </summary>
        /// <returns>The Current Trigger, return null otherwise</returns>
        public Trigger GetCurrentTrigger() {
            return currentTrigger;
        }

        /// <summary>
        /// Checks every frame if a new Trigger is reached.
        /// </summary>
        public void Update() {
            // Nothing runs before Initialise found a tutorial, or after it ended.
            if (!active) {
                return;
            }
            

            if (currentTrigger == null) {
                DeactivateTutorial();
                return;
            }

            // Escape skips the tutorial at any point.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Skip();
            }
            
            // When the trigger fires, the next step's actions run at once, and its end trigger is
            // initialised and first polled on the following frame.
            if (currentTrigger.checkTrigger()) {
                currentStep = currentTrigger.GetNextStep();
                if (currentStep == null) {
                    // An ExitTrigger gives no step on purpose: the tutorial ends. For any other
                    // trigger the step is missing; it stays current and this error is logged
                    // again every frame it fires.
                    if (currentTrigger is ExitTrigger) {
                        DeactivateTutorial();
                        return;
                    }
                    Debug.LogError("Es fehlt ein Step beim letzten Trigger.");
                } else {
                    currentStep.Initialize(this);
                    currentTrigger = currentStep.EndTrigger;
                    // A step without an end trigger leaves currentTrigger null, and the next frame
                    // deactivates the tutorial.
                    if (currentTrigger != null) {
                        currentTrigger.Initialize(this);
                    }
                }
            }

            #region Automatic
            // A scripted zoom or move owns the camera: while either runs, all player key, mouse
            // and touch handling below is skipped.
            if (AutoCameraMovment || AutoCameraZoom) {
                if (AutoCameraZoom) {
                    ZoomTimer -= Time.unscaledDeltaTime;
                    // Progress can pass 1 on the last frame: with ZoomTime 1 and a timer of -0.02
                    // after the decrement, it is 1.02.
                    playerController.ZoomCameraFromTo(StartZoom, EndZoom, (ZoomTime - ZoomTimer) / ZoomTime);
                    if (ZoomTimer <= 0) {
                        AutoCameraZoom = false;
                    }
                }

                if (AutoCameraMovment) {
                    CameraMovmentTimer -= Time.unscaledDeltaTime;
                    playerController.MoveCameraToPositionOnField(CameraMovmentStart, CameraMovmentEnd, (CameraMovmentTime - CameraMovmentTimer) / CameraMovmentTime);
                    if (CameraMovmentTimer <= 0) {
                        AutoCameraMovment = false;
                    }
                }
            } else {
            #endregion
            #region Start TriggerCastleHasBeenClicked
                // On the first left release this refreshes the path's field list and raises the
                // knight spawn event. On earlier frames it raises the castle-clicked event and
                // starts the game audio once.
                if (firstPathActivation && (FieldScript.running || playerController.FirstPath)) {
                    if (Input.GetMouseButtonUp(0)) {
                        pathCreator.UpdateFieldList();
                        firstPathActivation = false;
                        playerController.TriggerKnightSpawnEvent();
                    } else if (!ClickTriggerSended) {
                        if (AudioController.main)
                        {
                            AudioController.main.StartGame();
                        }
                        ClickTriggerSended = true;
                        playerController.TriggerCastleHasBeenClickedEvent();
                    }
                }
            #endregion
            #region Keys
                // Key handling is delegated to the player controller every frame without a
                // scripted camera motion.
                playerController.KeyUpdate();
            #endregion

            #region Mouse
                // Mouse and touch input is ignored while the pointer is over UI.
                if (PlayerController.IsPointerNotOverGameObject()) {
                    // An active skill takes over the input. The pending path selection is dropped,
                    // the skill runs its own mechanism with this controller, and the return skips
                    // camera and path handling for the frame.
                    if (playerController.ActiveSkill != null) {
                        if (selected_Field != null) {
                            selected_Field.toggleSelect();
                            selected_Field = null;
                        }
                        playerController.ActiveSkill.PlayerControllerMechanism(this);
                        return;
                    }
            #region Touch
                    // Zoomen (Pinch) & Vorübergehende Bewegung                    
                    if (Input.touchCount >= 2) {
                        if (CameraMovement) {
                            // A two-finger gesture discards the path being drawn.
                            if (path.Count > 0) {
                                path.Clear();
                            }

                            if (!StartTouch) {
                                // Both the pinch start distance and the pan anchor are taken from
                                // this first two-touch frame.
                                startTouchDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                                playerController.moveDownPosition = Input.mousePosition;
                                StartTouch = true;
                            } else {
                                if (CameraZoom) {
                                    // For example, a start distance of 400 that is now 240 differs
                                    // by 160, which is more than 150, so the gesture becomes a
                                    // zoom.
                                    if (Mathf.Abs(startTouchDistance - Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position)) > 150) {
                                        touchIsZoom = true;
                                    }
                                }
                                if (!touchIsZoom) {
                                    playerController.MoveCamera(Input.mousePosition);
                                } else {
                                    playerController.TouchZoom();
                                }
                            }
                        }
                    } else {
                        if (CameraMovement) {
                            // After a two-touch gesture ends, the pan anchor and pinch state are
                            // reset once so the next gesture starts fresh.
                            if (StartTouch) {
                                playerController.moveDownPosition = Vector3.zero;
                                StartTouch = false;
                                touchIsZoom = false;
                                startTouchDistance = 0;
                            }

                            // Bewegen
                            if (Input.GetMouseButtonDown(1)) {
                                playerController.moveDownPosition = Input.mousePosition;
                            } else if (Input.GetMouseButton(1)) {
                                playerController.MoveCamera(Input.mousePosition);
                            }
                            if (Input.GetMouseButtonUp(1)) {
                                playerController.moveDownPosition = Vector2.zero;
                            }

                            // Zommen (Mausrad)
                            playerController.ScrollWheelZoom();
                        }
                    }
            #endregion
            #region PathCreation
                    // Punkte zugleich hinzufügen
                    bool pathChanged = LeftMouseButtonDown();
                    // Press, hold and release are handled in this order every frame, each passing
                    // the flag on, so OnPathChanged runs at most once per frame even when press
                    // and release fall in the same frame.
                    pathChanged = LeftMouseButtonUpdate(pathChanged);
                    pathChanged = LeftMouseButtonUp(pathChanged);
                    if (pathChanged) {
                        OnPathChanged();
                    }
            #endregion
                }
            #endregion
            }
        }

        public void OnPathChanged() {
            // The GUI gets a reference to the same list instance, so its later changes are visible
            // there until a new press replaces the list.
            CollectionGUI.main.showPath.path = path;


            // Pfad in ListOfArrowFields umwandeln
            pathCreator.CreatePathPreview(PlayerController.PathList2ListOfArrowFields(path, playerController.Player), false);
        }
        #endregion

        #region Mouse Button Up
        /// <summary>
        /// Handles the left release. It stops one-finger panning, then either removes arrows on a
        /// double click or adds the release field to the path and commits a path of two or more
        /// fields. Finally it deselects every field on the grid.
        /// </summary>
        private bool LeftMouseButtonUp(bool pathChanged) {
            if (Input.GetMouseButtonUp(0)) {
                #region Camera
                if (CameraMovement) {
                    playerController.moveDownPosition = Vector3.zero;
                    oneFingerMovement = false;
                }
                #endregion

                // These early returns also skip the grid deselection and the clearing of
                // selected_Field at the end.
                if (!PathCreationActivation) {
                    return pathChanged;
                }

                if (selected_Field == null) {
                    return pathChanged;
                }

                // For example, releases at 10.0 and 10.25 are 0.25 s apart, which is at most 0.3,
                // so all arrows from the selected field are removed. If removal is not allowed,
                // the method returns before the deselection.
                if (Time.unscaledTime - doubleClickStart <= .3f)
                {
                    if (!ArrowRemovingAllowed)
                    {
                        return pathChanged;
                    }
                    playerController.RemoveAllArrows(selected_Field);
                }
                else
                {
                    // Den id bekommen, auf den es gelegt wird.
                    RaycastHit hit;
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    Debug.DrawRay(ray.origin, ray.direction * 500, Color.black, 5);
                    int layer_mask = LayerMask.GetMask("Field");
                    if (Physics.Raycast(ray, out hit, 500, layer_mask) && hit.collider.gameObject.tag == "Field")
                    {
                        // The release field is appended only when it differs from the pressed
                        // field, neighbours the path's last field and passes the same base and
                        // pathable checks as a drag.
                        if (selected_Field != hit.collider.gameObject.GetComponent<Field>())
                        {
                            Field field = hit.collider.gameObject.GetComponent<Field>();
                            if (path[path.Count - 1].HasNeighbor(field) && path[path.Count - 1] != field && field != null)
                            {
                                // From the base field only the spawn's forward field may come
                                // next; any other choice plays the wrong-interaction sound.
                                if (playerController.BaseField.BaseField == path[path.Count - 1] && field != ownSpawnScript.ForwardField)
                                {
                                    if (ownSfxAudioController.main != null)
                                    {
                                        ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.WrongInteraction);
                                    }
                                }
                                else
                                {
                                    if (hit.collider.gameObject.GetComponent<Field>() != playerController.BaseField.BaseField && field.isPathable(field, path[path.Count - 1]))
                                    {
                                        path.Add(field);
                                        pathChanged = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A release back on the pressed field records the time for a double
                            // click.
                            doubleClickStart = Time.unscaledTime;
                        }

                    }
                    PathCreation = false;
                    // A one-field path is never committed. For longer paths the current trigger
                    // decides, and a rejected path has its preview cleared with an empty list.
                    if (path.Count >= 2)
                    {
                        if (currentTrigger.PathAllowed(path))
                        {
                            playerController.createPath(path, ArrowRemovingAllowed);
                        }
                        else
                        {
                            pathCreator.CreatePathPreview(new System.Collections.Generic.List<Field>(), false);
                        }
                    }
                }

                Field loopField;
                // Every field in the grid is deselected, not only selected_Field, so no field
                // stays marked after the release.
                Field[,] fields = FieldScript.GetFields();

                var fieldsLength = fields.GetLength(0);
                var fields2Length = fields.GetLength(1);
                for (int i = 0; i < fieldsLength; i++) {
                    for (int j = 0; j < fields2Length; j++) {
                        loopField = fields [i, j];
                        if (loopField.isSelected) {
                            loopField.toggleSelect ();
                        }
                    }
                }
                selected_Field = null;

            }

            return pathChanged;
        }
        #endregion
        #region Mouse Button Update
        /// <summary>
        /// While the left button is held, it either extends or shortens the path under the pointer,
        /// or pans the camera when no path is being drawn.
        /// </summary>
        private bool LeftMouseButtonUpdate(bool pathChanged) {
            if (Input.GetMouseButton(0)) {
                if (PathCreation) {
                    if (PathCreationActivation) {
                        // For example, a press at (100,100) and a pointer at (106,108) are exactly
                        // 10 pixels apart, so nothing happens. The anchor is not moved afterwards,
                        // so any point further out is raycast on every frame.
                        if (Vector3.Distance(lastMousePosition, Input.mousePosition) <= 10f) {
                            return pathChanged;
                        }

                        // Den Pfad erweitern wenn zutreffend
                        RaycastHit hit;
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        Debug.DrawRay(ray.origin, ray.direction * 500, Color.black, 5);
                        int layer_mask = LayerMask.GetMask("Field");
                        if (!Physics.Raycast(ray, out hit, 500, layer_mask)) {
                            return pathChanged;
                        }
                        if (hit.collider.gameObject.tag != "Field") {
                            return pathChanged;
                        }

                        Field f = hit.collider.gameObject.GetComponent<Field>();
                        // Checkt ob er out of Range ist
                        if (selected_Field == null) {
                            return pathChanged;
                        }
                        if (f == null) {
                            return pathChanged;
                        }
                        // Moving back onto the second-to-last field removes the last one, so a
                        // drag can be undone step by step: A,B,C with the pointer on B gives A,B.
                        if (path.Count > 1 && path[path.Count - 2] == f) {
                            path.RemoveAt(path.Count - 1);
                            pathChanged = true;
                        } else if (path[path.Count - 1] != f && path[path.Count - 1].HasNeighbor(f)) {
                            if (playerController.BaseField.BaseField == path[path.Count - 1] && f != ownSpawnScript.ForwardField) {
                                if (ownSfxAudioController.main != null) {
                                    ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.WrongInteraction);
                                }
                            } else {
                                if (hit.collider.gameObject.GetComponent<Field>() != playerController.BaseField.BaseField && f.isPathable(f, path[path.Count - 1])) {
                                    path.Add(f);
                                    pathChanged = true;
                                }
                            }
                        }
                    }
                } else { // !PathCreation
                    // When no path is being drawn, a left drag pans only if the press set
                    // oneFingerMovement and an anchor.
                    if (!CameraMovement) {
                        return pathChanged;
                    }
                    if (oneFingerMovement && playerController.moveDownPosition != Vector3.zero) {
                        playerController.MoveCamera(Input.mousePosition);
                    }
                }
            }
            return pathChanged;
        }
        #endregion
        #region Mouse Button Down
        /// <summary>
        /// A left press on a field that is not forbidden starts a new path at that field. If no
        /// field is selected, camera panning can start instead.
        /// </summary>
        private bool LeftMouseButtonDown() {
            bool pathChanged = false;

            if (Input.GetMouseButtonDown(0)) {
                // Den id des geklickten bekommen
                RaycastHit hit = new RaycastHit();

                if (PathCreationActivation) {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    Debug.DrawRay(ray.origin, ray.direction * 500, Color.black, 5);
                    int layer_mask = LayerMask.GetMask("Field");
                    if (Physics.Raycast(ray, out hit, 500, layer_mask) && hit.collider.gameObject.tag == "Field") {
                        // Whether the field may start a path depends on both its field type and
                        // its bridge flag.
                        if (!playerController.IsForbiddonField(hit.collider.gameObject.GetComponent<Field>().GetFieldType(), hit.collider.gameObject.GetComponent<Field>().Bridge)) {
                            selected_Field = hit.collider.gameObject.GetComponent<Field>();
                            selected_Field.toggleSelect();
                            // A new list replaces the old one rather than clearing it; since
                            // pathChanged is set, OnPathChanged hands it to the GUI in the same
                            // frame.
                            path = new System.Collections.Generic.List<Field>();
                            path.Add(selected_Field);
                            lastMousePosition = Input.mousePosition;
                            PathCreation = true;
                            pathChanged = true;
                        }
                    }
                }
                if (CameraMovement) {
                    // A press that selected a field never pans, so drawing a path does not move
                    // the camera.
                    if (selected_Field == null) {
                        playerController.moveDownPosition = Input.mousePosition;
                        oneFingerMovement = true;
                    }
                }
            }

            return pathChanged;
        }
        #endregion

        #region Camera Movment
        /// <summary>
        /// Starts a timed move from the player controller's current position; Update plays it over
        /// `time` unscaled seconds and blocks input until it finishes.
        /// </summary>
        public void StartAutomaticCameraMovement(Vector3 endFieldPoint, float time) {
            CameraMovmentStart = playerController.transform.position;
            CameraMovmentEnd = endFieldPoint;
            CameraMovmentTime = time;
            CameraMovmentTimer = time;
            AutoCameraMovment = true;
        }

        public void StartAutoZoom(float endZoom, float time) {
            // The zoom starts from the main camera's current orthographic size.
            StartZoom = Camera.main.orthographicSize;
            EndZoom = endZoom;
            ZoomTime = time;
            ZoomTimer = time;
            AutoCameraZoom = true;
        }
        #endregion

        #region Controller Functions
        /// <summary>
        /// Deaktivate the Tutorial
        /// </summary>
        private void DeactivateTutorial() {
            // Both flags are cleared: active stops the current Update pass logic, and enabled
            // stops further calls.
            active = false;
            enabled = false;
        }
        #endregion

        #region Tutorial Object initialise
        /// <summary>
        /// Sets the active status of the PlayerController
        /// </summary>
        /// <param name="active">The new status</param>
        public void SetPlayerControllerActiv(bool active) {
            // Turns the player controller's own component on or off; the tutorial's input handling
            // here runs either way.
            playerController.enabled = active;
        }

        public GameObject[] GetInitialisedObjects() {
            // Returns a copy, so callers can destroy listed objects while iterating it.
            return InitialisedObjects.ToArray();
        }

        /// <summary>
        /// Spawns the prefab and records it so GetTarget and Skip can find it; returns the new
        /// instance.
        /// </summary>
        public GameObject InitialiseGameobject(GameObject gameobject) {
            
            InitialisedObjects.Add(Instantiate(gameobject));
            return InitialisedObjects[InitialisedObjects.Count - 1];
        }
        
        public GameObject InitialiseGameobject(GameObject gameobject, Vector3 position, Quaternion rotation) {
            InitialisedObjects.Add(Instantiate(gameobject, position, rotation));
            return InitialisedObjects[InitialisedObjects.Count-1];
        }

        public void DestroyInitialisedObject(GameObject gameobject) {
            // Removing an object that is not in the list leaves the list unchanged, but the object
            // is still destroyed.
            InitialisedObjects.Remove(gameobject);
            Destroy(gameobject);
        }
        #endregion
    }
}
