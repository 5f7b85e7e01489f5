/*
 * Runs a scripted first-level tutorial as a numbered state machine in Step, driven from Update.
 * Some steps advance on timers counted down in Timer, some on events (the start animation
 * finishing, the game start notification) and some on player actions (drawing the required path, a
 * unit attacking the enemy base). Camera pans and zooms go through the PlayerController, with
 * progress computed as (nextTime - Timer) / nextTime. While PathCreationActivation is set, the
 * class takes mouse input itself to build a path of neighbouring fields. At step 7 it checks that
 * path against PathStartFieldNAndM and PathEndFieldsNAndM before creating it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Brimerel.GenerationScripts;
using Brimerel.AudioScripts;
using Brimerel.UI;
using Brimerel.UnitScripts;
using Brimerel.Enumerations;

namespace Brimerel.Singleplayer.OldTutorial
{
    /// <summary>
    /// Must be enabled after PlayerController.main, CollectionUI.main, Tutorial.main and
    /// FieldGeneration.main exist, because Start and Update use them without null checks.
    /// </summary>
    public class Level1Tutorial : MonoBehaviour
    {
        /// <summary>
        /// Copied from the PlayerController in Start.
        /// </summary>
        [Header("PlayerController Stuff")] public int Player = 0;

        /// <summary>
        /// Filled lazily in Update from FieldGeneration.main.
        /// </summary>
        private FieldGeneration FieldScript;
        /// <summary>
        /// Field where the current drag started. It is non-null only between a valid mouse press
        /// and the following release.
        /// </summary>
        private Field selected_Field;
        /// <summary>
        /// Unscaled time of the last release over the starting field. A second release within 0.3 s
        /// of it counts as a double click.
        /// </summary>
        private float doubleClickStart = 0;

        /// <summary>
        /// Current tutorial state. Steps 2 and 7 have no timed block in Update. Step 2 waits for
        /// OnTouchStepZero, and step 7 waits for a correct path on mouse release.
        /// </summary>
        [Header("Tutorial Stuff")] public int Step = 0;
        /// <summary>
        /// Grid indices (n in x, m in y) of the field the step-7 path must start on. The camera
        /// also pans to this field in step 5.
        /// </summary>
        public Vector2 PathStartFieldNAndM;
        /// <summary>
        /// Grid indices of every field that is accepted as the last field of the step-7 path.
        /// </summary>
        public Vector2[] PathEndFieldsNAndM;
        /// <summary>
        /// Hint prefab placed over the start field in step 6. It is destroyed once the correct path
        /// is drawn.
        /// </summary>
        public GameObject ShowPathAnimationPanel;
        private GameObject InstanceOfShowPathPanel;
        public bool CameraMovement = false;
        /// <summary>
        /// Gates all of the mouse path handling at the end of Update. It is set when step 6 ends
        /// and cleared on a correct step-7 path.
        /// </summary>
        public bool PathCreationActivation = false;

        private PlayerController playerController;
        private StartGameScript startScript;
        private GameObject pauseMenu;
        /// <summary>
        /// Set by the PlayerController's AnimationFinishedEvent. Step 0 waits for it.
        /// </summary>
        private bool animationFinished = false;

        /// <summary>
        /// Endpoints of the current camera pan. They are captured when a step starts so the
        /// interpolation runs from a fixed origin.
        /// </summary>
        private Vector3 CameraMovementStartPosition;
        private Vector3 CameraMovementEndPosition;

        /// <summary>
        /// True from a valid press until release. Drag extension only happens while it is set.
        /// </summary>
        private bool _StartPathCreation = false;
        /// <summary>
        /// Fields of the path being drawn, in order. The same list object is given to
        /// CollectionGUI.main.showPath.path, so later Add and RemoveAt calls show up in the preview
        /// as well.
        /// </summary>
        private List<Field> path = new List<Field>();

        /// <summary>
        /// Screen position at the press. The drag only starts extending the path once the pointer
        /// is more than 10 pixels from it.
        /// </summary>
        private Vector3 _LastMousePosition = Vector3.zero;

        /// <summary>
        /// Last pointer position used by moveCamera to compute the drag delta.
        /// </summary>
        private Vector3 moveDownPosition = Vector3.zero;

        [SerializeField]
        private float damping = 0.02f;
        public float cameraY = 40;
        public float perspectiveZoomSpeed = 0.5f;
        public float maxZoom = 35f;
        public float minZoom = 10f;
        /// <summary>
        /// Start and target orthographic sizes for the current step's zoom.
        /// </summary>
        private float StartZoom;
        private float EndZoom;
        /// <summary>
        /// Ensures the skip and play button listeners are added only once.
        /// </summary>
        private bool FirstRun = true;

        /// <summary>
        /// Counts down each step's wait. nextTime holds the starting value, so that (nextTime -
        /// Timer) / nextTime rises from 0 to 1. For example, with nextTime 1 and Timer 0.25 the
        /// progress is 0.75. On the last frame Timer can drop below zero, which makes the fraction
        /// slightly above 1.
        /// </summary>
        private float Timer;
        private float nextTime;

        /// <summary>
        /// Child object found by name on first use. Its position is shifted along its forward axis
        /// when the zoom changes.
        /// </summary>
        private GameObject AudioListener;

        // Use this for initialization
        void Start()
        {
            // The tutorial runs only if it has not been finished yet or the settings force it.
            // Otherwise the component removes itself.
            if (PlayerPrefSave.GetTutorialFinished() == false || Settings.main.AlwaysTutorial == true)
            {
                //Init: PlayerController
                this.playerController = PlayerController.main;
                // Step 0 cannot leave until this event sets animationFinished.
                PlayerController.main.AnimationFinishedEvent += this.OnStartAnimationFinished;
                this.Player = this.playerController.Player;

                //Init: PauseMenu
                this.pauseMenu = CollectionUI.main.transform.parent.FindChild("PauseMenu").gameObject;

                //Init: StartScript
                this.startScript = FindObjectOfType<StartGameScript>();
                // The start notification moves step 2 on to step 3.
                this.startScript.StartNotification += this.OnTouchStepZero;
                // The game start stays locked until step 1 or SkipTutorial releases it.
                this.startScript.isLocked = true;

                //Init: Tutorial
                Tutorial.main.ExternalNext = true;
                // Shows the first tutorial panel. Its skip and play buttons are wired later in
                // Update, once currentTutorialTextPanel exists.
                Tutorial.main.Trigger(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Closes the current panel, records the tutorial as finished, releases the start lock
        /// taken in Start, and removes this component. No further steps run after that.
        /// </summary>
        public void SkipTutorial()
        {
            Tutorial.main.Next(false);
            PlayerPrefSave.SetTutorialFinished(true);
            this.startScript.isLocked = false;
            Destroy(gameObject);
        }

        /// <summary>
        /// Advances past the intro panel but stores the tutorial as unfinished. This way a later
        /// run still shows it unless the player skips.
        /// </summary>
        public void ContinueTutorial()
        {
            Tutorial.main.Next(false);
            PlayerPrefSave.SetTutorialFinished(false);
        }

        /// <summary>
        /// Resets Timer to 0, so step 3's countdown ends on its first run and moves straight to
        /// step 4.
        /// </summary>
        public void OnTouchStepZero(object sender, StartGameScript.StartGameNotification sgn)
        {
            Tutorial.main.Next(false);
            this.Timer = 0;
            this.Step++;
        }

        /// <summary>
        /// Unscaled time, so these waits ignore Time.timeScale. It returns 0 while the pause menu
        /// is open, so the steps that use it freeze during a pause.
        /// </summary>
        private float getUnscaledDeltaTime()
        {
            return (pauseMenu.activeSelf == true) ? 0 : Time.unscaledDeltaTime;
        }

        private void OnStartAnimationFinished(object sender, System.EventArgs e)
        {
            this.animationFinished = true;
        }

        // Update is called once per frame
        void Update()
        {
            // Waits until the tutorial panel exists before looking up its buttons by name.
            if (FirstRun == true && Tutorial.main.currentTutorialTextPanel != null)
            {
                Tutorial.main.currentTutorialTextPanel.transform.FindChild("SkipTutorialButton").GetComponent<Button>().onClick.AddListener(() => { this.SkipTutorial(); });
                Tutorial.main.currentTutorialTextPanel.transform.FindChild("PlayTutorialButton").GetComponent<Button>().onClick.AddListener(() => { this.ContinueTutorial(); });
                FirstRun = false;
            }

            #region Step 0
            // The step blocks are separate ifs in rising order. A step that advances therefore
            // runs the next step's block in the same frame. Here, for example, step 1 starts
            // counting down right away.
            if (this.Step == 0 && this.animationFinished == true)
            {
                Step++;
                CollectionUI.main.gameObject.SetActive(true);
                CollectionUI.main.speedButton.DisableSpeedButton();
                CollectionGUI.main.lifebarEnemy.SetActive(false);
                Tutorial.main.ExternalNext = true;
                // Disabling the PlayerController stops its own input while the tutorial drives the
                // camera and path creation.
                playerController.enabled = false;
                Timer = 1.0f;
                nextTime = 1.0f;
                CameraMovementStartPosition = playerController.transform.position;
                // The first pan goes to the player's base field over 1 second and zooms to size
                // 15.
                CameraMovementEndPosition = playerController.BaseField.BaseField.transform.position;
                StartZoom = Camera.main.orthographicSize;
                EndZoom = 15f;
            }
            #endregion

            #region Step 1
            if (Step == 1)
            {
                // This wait uses scaled Time.deltaTime, unlike the steps that use
                // getUnscaledDeltaTime.
                this.Timer -= Time.deltaTime;
                this.playerController.MoveCameraToPositionOnField(CameraMovementStartPosition, CameraMovementEndPosition, (this.nextTime - Timer) / nextTime);
                this.playerController.ZoomCameraFromTo(StartZoom, EndZoom, (this.nextTime - Timer) / nextTime);
                if (this.Timer <= 0)
                {
                    // Unlocks the game start. Step 2 then waits with no block here until the start
                    // notification calls OnTouchStepZero.
                    this.startScript.isLocked = false;
                    this.startScript.SetCanBeStarted(true);
                    this.Step++;
                    Tutorial.main.Trigger(true);
                }
            }
            #endregion

            #region Step 3

            if (this.Step == 3)
            {
                this.Timer -= Time.deltaTime;
                if (this.Timer <= 0)
                {
                    this.Step++;
                    this.Timer = 1.0f;
                    Tutorial.main.Trigger(true);
                }
            }
            #endregion

            #region Step 4

            if (this.Step == 4)
            {
                // After one unpaused second the next text is shown, and a 1.5-second wait begins.
                this.Timer -= this.getUnscaledDeltaTime();
                if (this.Timer <= 0)
                {
                    this.Step++;
                    Tutorial.main.Next(false);
                    this.Timer = 1.5f;
                }
            }
            #endregion

            #region Step 5

            if (this.Step == 5)
            {
                this.Timer -= this.getUnscaledDeltaTime();
                if (this.Timer <= 0)
                {
                    // Sets up a 1-second pan from the current camera position to the field at
                    // PathStartFieldNAndM, zooming to size 12.
                    this.Step++;
                    Tutorial.main.Trigger(false);
                    this.Timer = 1.0f;
                    this.nextTime = 1.0f;
                    this.CameraMovementStartPosition = this.playerController.transform.position;
                    // The float indices are cast to int to index the field grid.
                    this.CameraMovementEndPosition = FieldGeneration.main.GetFields()[(int)this.PathStartFieldNAndM.x, (int)this.PathStartFieldNAndM.y].transform.position;
                    StartZoom = Camera.main.orthographicSize;
                    EndZoom = 12f;
                }
            }
            #endregion

            #region Step 6

            if (this.Step == 6)
            {
                this.Timer -= this.getUnscaledDeltaTime();
                this.playerController.MoveCameraToPositionOnField(CameraMovementStartPosition, CameraMovementEndPosition, (this.nextTime - Timer) / nextTime);
                this.playerController.ZoomCameraFromTo(StartZoom, EndZoom, (this.nextTime - Timer) / nextTime);
                if (this.Timer <= 0)
                {
                    this.Step++;
                    // Turns on the path input below. Step 7 is only left through the path check on
                    // mouse release.
                    this.PathCreationActivation = true;

                    if (this.ShowPathAnimationPanel != null)
                    {
                        InstanceOfShowPathPanel = Instantiate(ShowPathAnimationPanel);
                        Canvas canvas = FindObjectOfType<Canvas>();

                        // Parented with world position kept, then moved over the start field with
                        // Tutorial.SetUIElementToWorldPosition.
                        InstanceOfShowPathPanel.transform.SetParent(CollectionGUI.main.transform, true);
                        Tutorial.SetUIElementToWorldPosition(canvas, FieldGeneration.main.GetFields()[(int)this.PathStartFieldNAndM.x, (int)this.PathStartFieldNAndM.y].transform.position, InstanceOfShowPathPanel);
                    }
                }
            }
            #endregion

            #region Step 8

            if (this.Step == 8)
            {
                this.Timer -= Time.deltaTime;
                if (this.Timer <= 0)
                {
                    this.Step++;
                    this.Timer = 1.0f;
                    this.nextTime = 1.0f;
                    this.CameraMovementStartPosition = this.playerController.transform.position;
                    // Pans to the middle field of the grid. Integer division means n = 9 gives
                    // index 4.
                    this.CameraMovementEndPosition = FieldGeneration.main.GetFields()[FieldGeneration.main.n / 2, FieldGeneration.main.m / 2].transform.position;
                    StartZoom = Camera.main.orthographicSize;
                    EndZoom = 15f;
                }
            }
            #endregion

            #region Step 9

            if (this.Step == 9)
            {
                this.Timer -= this.getUnscaledDeltaTime();
                this.playerController.MoveCameraToPositionOnField(CameraMovementStartPosition, CameraMovementEndPosition, (this.nextTime - Timer) / nextTime);
                this.playerController.ZoomCameraFromTo(StartZoom, EndZoom, (this.nextTime - Timer) / nextTime);
                if (this.Timer <= 0)
                {
                    this.Step++;
                    Tutorial.main.Next(false);
                    // Shows the next text and then waits 1.75 scaled seconds before the next step.
                    this.Timer = 1.75f;
                }
            }
            #endregion

            #region Step 10

            if (this.Step == 10)
            {
                this.Timer -= Time.deltaTime;
                if (this.Timer <= 0)
                {
                    this.Step++;
                    Tutorial.main.Trigger(false);
                    this.Timer = 1.0f;
                }
            }
            #endregion

            #region Step 11

            if (this.Step == 11)
            {
                this.Timer -= this.getUnscaledDeltaTime();
                if (this.Timer <= 0)
                {
                    this.Step++;
                    // ExternalNext is cleared once step 11's unpaused second has passed.
                    Tutorial.main.ExternalNext = false;
                }
            }
            #endregion

            #region Step 12

            if (this.Step == 12)
            {
                // The first unit that attacks the enemy base ends the wait, and the camera then
                // pans toward that unit.
                foreach (Unit u in Unit.UnitList)
                {
                    // The wait ends at the first unit in Unit.UnitList that is both attacking and
                    // targeting the base. The break stops the loop after that unit is handled.
                    if (u.attack == true && u.attack_Base == true)
                    {
                        this.Step++;
                        Tutorial.main.ExternalNext = true;
                        CollectionGUI.main.lifebarEnemy.SetActive(true);
                        Tutorial.main.Trigger(false);
                        this.CameraMovementStartPosition = this.playerController.transform.position;
                        this.CameraMovementEndPosition = u.transform.position;
                        // The pan to the attacking unit lasts 2 seconds and has no zoom change.
                        this.Timer = 2.0f;
                        this.nextTime = 2.0f;
                        break;
                    }
                }
            }
            #endregion

            #region Step 13

            // Nothing in this class moves Step past 13, so this block keeps running on every later
            // frame.
            if (this.Step == 13)
            {
                this.Timer -= this.getUnscaledDeltaTime();

                this.playerController.MoveCameraToPositionOnField(CameraMovementStartPosition, CameraMovementEndPosition, (this.nextTime - Timer) / nextTime);
                if (this.Timer <= 0)
                {
                    Tutorial.main.ExternalNext = false;
                }
            }
            #endregion

            if (this.FieldScript == null)
            {
                // Filled here rather than in Start, so the lookup happens on the first Update.
                this.FieldScript = FieldGeneration.main;
            }

            // Path handling has three phases: press starts a path, drag extends or shortens it,
            // and release finishes it. Each phase raycasts up to 500 units against the "Field"
            // layer only.
            if (FieldScript.running == true && PathCreationActivation == true)
            {
                //left Click For Path Creation

                if (Input.GetMouseButtonDown(0))
                {
                    RaycastHit hit;
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    Debug.DrawRay(ray.origin, ray.direction * 500f, Color.black, 5f);
                    int layermask = LayerMask.GetMask("Field");

                    if (Physics.Raycast(ray, out hit, 500f, layermask))
                    {

                        // A path cannot start on a HOLE or MOUNTAIN field or on the player's own
                        // base field.
                        if (hit.collider.gameObject.tag == "Field" && isForbiddonField(hit.collider.gameObject.GetComponent<Field>().GetFieldType()) == false)
                        {
                            if (hit.collider.gameObject.GetComponent<Field>() != playerController.BaseField.BaseField)
                            {
                                selected_Field = hit.collider.gameObject.GetComponent<Field>();
                                selected_Field.toggleSelect();
                                // A fresh list is made on each press, so the list held by the
                                // previous preview is not changed.
                                path = new List<Field>();
                                path.Add(selected_Field);
                                _LastMousePosition = Input.mousePosition;
                                _StartPathCreation = true;
                            }
                        }
                    }
                }

                //check hover over a path

                if (Input.GetMouseButton(0) && _StartPathCreation && Vector3.Distance(_LastMousePosition, Input.mousePosition) > 10)
                {
                    RaycastHit hit;
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    Debug.DrawRay(ray.origin, ray.direction * 500f, Color.black, 5f);
                    int layermask = LayerMask.GetMask("Field");

                    if (Physics.Raycast(ray, out hit, 500f, layermask))
                    {
                        if (hit.collider.gameObject.tag == "Field")
                        {
                            Field curr_Field = hit.collider.gameObject.GetComponent<Field>();
                            if (this.selected_Field != null)
                            {
                                // Moving back onto the second-to-last field removes the last one,
                                // which lets the player undo by dragging backwards.
                                if (path.Count > 1 && path[path.Count - 2] == curr_Field)
                                {
                                    path.RemoveAt(path.Count - 1);
                                }
                                else
                                {
                                    if (path[path.Count - 1] != curr_Field && curr_Field != null)
                                    {
                                        // A field is added only if it is a neighbour of the
                                        // current end field and isPathable accepts the step. This
                                        // stops jumps when the pointer skips a field within one
                                        // frame.
                                        if (path[path.Count - 1].HasNeighbor(curr_Field) && curr_Field.isPathable(curr_Field, path[path.Count - 1]))
                                        {
                                            path.Add(curr_Field);
                                            CollectionGUI.main.showPath.path = path;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Left Click is Released see if Path is Complete

                if (Input.GetMouseButtonUp(0))
                {
                    if (selected_Field != null)
                    {
                        // Double click: a release within 0.3 s of an earlier release over the
                        // starting field removes the arrows on that field instead of building a
                        // path. For example, releases at 10.0 s and 10.25 s give 0.25 ≤ 0.3.
                        if (Time.unscaledTime - doubleClickStart <= 0.3f)
                        {
                            playerController.RemoveAllArrows(selected_Field);
                        }
                        else
                        {
                            RaycastHit hit;
                            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                            Debug.DrawRay(ray.origin, ray.direction * 500f, Color.black, 5f);
                            int layermask = LayerMask.GetMask("Field");

                            if (Physics.Raycast(ray, out hit, 500f, layermask))
                            {
                                if (hit.collider.gameObject.tag == "Field")
                                {

                                    // If the release lands on a different field, it may add one
                                    // last neighbouring field, using the same checks as dragging
                                    // but without undo. If it lands on the starting field itself,
                                    // the double-click timer starts instead.
                                    if (selected_Field != hit.collider.gameObject.GetComponent<Field>())
                                    {
                                        Field curr_Field = hit.collider.gameObject.GetComponent<Field>();
                                        if (this.selected_Field != null)
                                        {
                                            if (path[path.Count - 1].HasNeighbor(curr_Field))
                                            {
                                                if (path[path.Count - 1] != curr_Field && curr_Field != null)
                                                {
                                                    if (curr_Field.isPathable(curr_Field, path[path.Count - 1]))
                                                    {
                                                        path.Add(curr_Field);
                                                        CollectionGUI.main.showPath.path = path;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //Time for Double click
                                        doubleClickStart = Time.unscaledTime;
                                    }
                                }
                            }
                            Debug.Log(path.Count);
                            _StartPathCreation = false;
                            // A path needs at least the start field and one more. A single-field
                            // release creates nothing.
                            if (path.Count >= 2)
                            {

                                if (this.Step == 7)
                                {
                                    bool isCorrectSelection = false;
                                    // The start field's n and m are compared with the float
                                    // components of PathStartFieldNAndM.
                                    if (path[0].n == PathStartFieldNAndM.x && path[0].m == PathStartFieldNAndM.y)
                                    {
                                        foreach (Vector2 StartFieldNAndM in PathEndFieldsNAndM)
                                        {
                                            // The last field must match any one entry of
                                            // PathEndFieldsNAndM. The loop keeps going after a
                                            // match, but the result stays true.
                                            if (path[path.Count - 1].n == StartFieldNAndM.x && path[path.Count - 1].m == StartFieldNAndM.y)
                                            {
                                                isCorrectSelection = true;
                                            }
                                        }

                                        if (isCorrectSelection == true)
                                        {
                                            playerController.createPath(path, true);
                                            if (this.InstanceOfShowPathPanel != null)
                                            {
                                                Destroy(this.InstanceOfShowPathPanel);
                                            }
                                            this.Step++;
                                            Tutorial.main.Next(true);
                                            this.PathCreationActivation = false;
                                            this.Timer = 1.0f;
                                        }
                                    }
                                    // A wrong start or wrong end plays the wrong-interaction
                                    // sound, as long as an audio controller exists.
                                    if (isCorrectSelection == false && ownSfxAudioController.main != null)
                                    {
                                        ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.WrongInteraction);
                                    }
                                }
                                else
                                {
                                    // At any step other than 7, every path of two or more fields
                                    // is created without the tutorial checks.
                                    playerController.createPath(path, true);
                                }
                            }
                        }

                        // Clears the selection on every field in the grid, not only on the path
                        // fields.
                        foreach (Field f in FieldScript.GetFields())
                        {
                            if (f.isSelected == true)
                            {
                                f.toggleSelect();
                            }
                        }
                        selected_Field = null;
                    }

                    // This runs on every release, even one that did not start a path, so the
                    // preview is always cleared.
                    CollectionGUI.main.showPath.path = null;
                }
            }
        }

        //-------------------------------------------------------

        private bool IsPointerNotOverGameObject()
        {
            // Only touches are checked. With no touch it returns false, so mouse input counts as
            // being over a game object.
            if (Input.touchCount > 0)
            {
                return (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) == false);
            }
            else
            {
                return false;
            }
        }

        //moveCamera
        private void moveCamera(Vector3 position)
        {
            // Pans by the pointer movement since moveDownPosition. The movement is scaled by
            // damping and orthographic size, so it pans faster when zoomed out. For example, a
            // 100-pixel drag with damping 0.02 at size 20 gives 100 × 0.02 × 20 × 0.1 = 4 units.
            Vector3 input = (position - moveDownPosition) * damping * Camera.main.orthographicSize * 0.1f;
            // Converts the screen movement to world movement along this object's right and up
            // axes, then subtracts it from the current position.
            input = transform.right * input.x + transform.up * input.y;
            Vector3 move = transform.position - input;
            // Slides the position along the view direction until its height equals cameraY.
            move += transform.forward * ((cameraY - move.y) / transform.forward.y);
            // The point cameraY units ahead along the view is clamped to the board's extent and
            // then shifted back. For example, n = 9 gives 10 × ((9 + 1) / 2) + 5 = 55, so x is
            // kept within ±55.
            move.x = Mathf.Clamp(move.x + transform.forward.x * cameraY, -(10 * ((FieldScript.n + 1) / 2) + 5), (10 * ((FieldScript.n + 1) / 2) + 5)) - transform.forward.x * cameraY;
            move.z = Mathf.Clamp(move.z + transform.forward.z * cameraY, -(10 * ((FieldScript.m + 1) / 2) + 5), (10 * ((FieldScript.m + 1) / 2) + 5)) - transform.forward.z * cameraY;
            transform.position = move;
            // Stored so the next call measures only the new movement.
            moveDownPosition = position;
        }

        //check if it's a forbidden Field
        public bool isForbiddonField(FieldType Typ)
        {
            // Only HOLE and MOUNTAIN count as forbidden. The check applies to the field a path
            // starts on.
            if (Typ == FieldType.HOLE || Typ == FieldType.MOUNTAIN)
                return true;

            return false;
        }

        //Touch zoom
        private void touchzoom()
        {
            // Needs at least two active touches. It reads the Camera on this same object.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // This is positive when the fingers move closer, which makes the orthographic size
            // larger. For example, a distance change from 200 to 180 with speed 0.5 adds 10.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            float newZoom = GetComponent<Camera>().orthographicSize;
            newZoom += deltaMagnitudeDiff * perspectiveZoomSpeed;
            // The audio listener moves only when the new size is strictly inside the limits, so it
            // is not moved once the size hits a bound.
            if (newZoom < maxZoom && newZoom > minZoom)
            {
                if (this.AudioListener == null)
                {
                    this.AudioListener = transform.FindChild("AudioListener").gameObject;
                }
                this.AudioListener.transform.position += this.AudioListener.transform.forward * deltaMagnitudeDiff * 100.0f * cameraY * Time.deltaTime;
            }
            // The clamp runs after the listener check, so the stored size always stays within
            // minZoom to maxZoom.
            newZoom = Mathf.Clamp(newZoom, minZoom, maxZoom);
            GetComponent<Camera>().orthographicSize = newZoom;
        }

        //Mouse zoom
        private void scrollWheelZoom()
        {
            // Reacts only to a non-zero scroll value. The size of the scroll is ignored and only
            // its direction matters.
            if (Input.GetAxis("Mouse ScrollWheel") > 0 || Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                float _zoom = GetComponent<Camera>().orthographicSize;

                if (Input.GetAxis("Mouse ScrollWheel") < 0)
                {
                    // Scrolling down makes the size larger by 1 + perspectiveZoomSpeed. With the
                    // default 0.5, size 20 becomes 21.5.
                    _zoom += (1) + perspectiveZoomSpeed;
                    if (_zoom < maxZoom && _zoom > minZoom)
                    {
                        if (this.AudioListener == null)
                        {
                            this.AudioListener = transform.FindChild("AudioListener").gameObject;
                        }
                        // The listener moves backward on zoom out and forward on zoom in. The
                        // distance depends on cameraY and the frame time.
                        this.AudioListener.transform.position -= this.AudioListener.transform.forward * 10 * cameraY * Time.deltaTime;
                    }
                }

                else
                {
                    // Scrolling up makes the size smaller by the same amount.
                    _zoom -= (1) + perspectiveZoomSpeed;

                    if (_zoom < maxZoom && _zoom > minZoom)
                    {
                        if (this.AudioListener == null)
                        {
                            this.AudioListener = transform.FindChild("AudioListener").gameObject;
                        }
                        this.AudioListener.transform.position += this.AudioListener.transform.forward * 10 * cameraY * Time.deltaTime;
                    }
                }

                // The clamp is applied to both directions before the size is written back.
                _zoom = Mathf.Clamp(_zoom, minZoom, maxZoom);
                GetComponent<Camera>().orthographicSize = _zoom;
            }
        }
    }
}
