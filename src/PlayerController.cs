/*
 * Drives the player's camera and arrow-path input on the field grid. Once FieldGeneration.main has
 * fields, Update sets up the path creator, and calculateCenterOfMap works out the pan bounds and
 * the intro's target view. The intro then glides the camera from the base of player 0 to that view
 * and raises AnimationFinishedEvent. After that, each frame routes input. An active skill takes
 * all of it; two touches pinch-zoom or pan; otherwise the right mouse button and the scroll wheel
 * move the view, while the left-button handlers run in press, hold, release order and grow the
 * shared path list. OnPathChanged previews that list as arrow pairs, and a release with two or
 * more fields hands it to createPath, which sets or removes arrows on the fields.
 */
using System;
using System.Collections.Generic;
using Brimerel.BaseScripts;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Assertions;

using Brimerel.UI;
using Brimerel.AudioScripts;

namespace Brimerel
{
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Raised once, when the intro timer passes 4.25 and right after CollectionUI is shown
        /// again.
        /// </summary>
        public event EventHandler<EventArgs> AnimationFinishedEvent;
        /// <summary>
        /// Raised on the first frame after the intro where the field generator is running or
        /// FirstPath is set, unless that frame has a left-button release, at the moment path
        /// control is switched on.
        /// </summary>
        public event EventHandler<EventArgs> CastleHasBeenClickedEvent;
        /// <summary>
        /// Raised through TriggerKnightSpawnEvent, which Update calls on the left-button release
        /// that ends FirstActivation.
        /// </summary>
        public event EventHandler<EventArgs> KnightsStartSpawningEvent;

        /// <summary>
        /// Assigned in Start, so other scripts can only reach the instance from the first frame on.
        /// </summary>
        public static PlayerController main;

        /// <summary>
        /// The path being dragged, starting at the pressed field. The three left-button handlers,
        /// the two-finger branch and OnPathChanged all edit or read this one list, and
        /// CollectionGUI's showPath holds a reference to it.
        /// </summary>
        private List<Field> path = new List<Field>();

        /// <summary>
        /// Stays null until FieldGeneration.main has fields; Update uses that null as its one-time
        /// trigger for setup.
        /// </summary>
        public FieldGeneration fieldGeneration;

        // ------ FOREIGN COMPONENTS ------
        public int Player;
        /// <summary>
        /// The field pressed with the left button. It is null when no drag is running, and
        /// LeftMouseButtonDown only starts a camera pan while it is null.
        /// </summary>
        public Field selected_Field;

        // ------ VARIABLES ------
        // State variables
        private bool _StartTouch = false; // check if the player starts to touch something on the screen to observe gestures
        private float _StartTouchDistance = 0f; // distance between the two first touches in a multitouch gesture

        /// <summary>
        /// Latched once two touches drift more than 150 pixels from their starting distance, so the
        /// gesture keeps zooming even if the fingers move back. It is cleared when fewer than two
        /// touches remain.
        /// </summary>
        private bool _TouchIsZoom = false;
        /// <summary>
        /// Set when a left press starts a camera drag instead of a path; LeftMouseButtonUpdate pans
        /// only while it is set.
        /// </summary>
        private bool oneFingerMovement;
        /// <summary>
        /// True from a left press on a pathable field until the release, and it routes held-button
        /// movement to path building instead of panning.
        /// </summary>
        private bool _StartPathCreation = false;
        /// <summary>
        /// Screen position of the left press. It is not updated while dragging, so the 10-pixel
        /// threshold in LeftMouseButtonUpdate is measured from the press point.
        /// </summary>
        private Vector3 _LastMousePosition = Vector3.zero;
        /// <summary>
        /// Step factor for the scroll wheel; each notch changes the orthographic size by max(ln
        /// size, 1) times this value.
        /// </summary>
        public float perspectiveZoomSpeed = 0.5f;
        public float touchZoomSpeed = 0.015f;
        /// <summary>
        /// maxZoom and minZoom bound the orthographic size only for the wheel and pinch zoom; the
        /// intro and ZoomCameraFromTo ignore them.
        /// </summary>
        public float maxZoom = 35f;
        public float minZoom = 10f;
        public float cameraY = 40f;

        /// <summary>
        /// True while the intro camera flight runs; Update handles no input until it turns false.
        /// </summary>
        private bool startAnimation = true;
        private Vector3 cameraAnimationEndPosition;

        private float animationSpeed;

        //--------ABILITY VARIABLES-----
        public Brimerel.Skills.AbilityScript ActiveSkill;

        /// <summary>
        /// Unscaled time of a left release over the same field that was pressed; a second release
        /// within 0.3 seconds counts as a double click.
        /// </summary>
        private float doubleClickStart;

        // Private Zoom Variables
        public Vector3 moveDownPosition = Vector3.zero;
        /// <summary>
        /// The base whose Player is 0, picked in calculateCenterOfMap; if several match, the last
        /// one in Base.BaseList wins.
        /// </summary>
        public Base BaseField;

        /// <summary>
        /// While set, Update moves the camera from CameraMovmentStart to CameraMovmentEnd and skips
        /// all input.
        /// </summary>
        bool AutoCameraMovment = false;
        Vector3 CameraMovmentStart = Vector3.zero;
        Vector3 CameraMovmentEnd = Vector3.zero;
        float CameraMovmentTime;
        /// <summary>
        /// Counts down from CameraMovmentTime in unscaled time, so the move also runs when the time
        /// scale is zero.
        /// </summary>
        float CameraMovmentTimer;

        private bool initUI;
        /// <summary>
        /// The UI.Path component on this object, fetched in Start; it draws path previews and keeps
        /// the arrow field list.
        /// </summary>
        private UI.Path pathCreator;

        //--------CAMERA VARIABLES------
        private Vector3 centerOfMap;
        public bool FirstPath;

        public float time;
        public bool speedIntro;

        /// <summary>
        /// Pan bounds in the camera's ground axes, which are world axes turned by the negative
        /// camera yaw. calculateCenterOfMap replaces them with the extent of the walkable fields,
        /// and MoveCamera clamps against them.
        /// </summary>
        private float minX = 1000;
        private float maxX = -1000;
        private float minY = 1000;
        private float maxY = -1000;

        [Range(0, 1)]
        public float value = 1f;
        /// <summary>
        /// Written in OnEnable, then replaced by the base position in calculateCenterOfMap; it is
        /// where the intro starts.
        /// </summary>
        private Vector3 CameraStartPosition = Vector3.zero;
        /// <summary>
        /// Target of the intro: the middle of the walkable area and the orthographic size that fits
        /// it.
        /// </summary>
        private Vector3 CameraCenterPosition = Vector3.zero;
        float CameraCenterOrthographicSize = 0;
        float CameraStartOrthographicSize = 0;

        /// <summary>
        /// True until the first left release while the generator runs or FirstPath is set, which
        /// also starts the game audio and the knight spawning.
        /// </summary>
        public bool FirstActivation = true;
        /// <summary>
        /// Returns 5.1 times the larger of n and two thirds of m of FieldGeneration.main, taken
        /// here as height and width. For example, n = 10 and m = 12 give 10 &gt; 8, so 51; n = 6
        /// and m = 12 give 8 × 5.1 = 40.8.
        /// </summary>
        public  float CameraZoomSize
        {
            get
            {
                var field = FieldGeneration.main;
                var height = field.n;
                var width = field.m;
                if (height == width || height > width * (2f/3f))
                {
                    return height * 5.1f;
                }
                else
                {
                    return width * (2f/3f) * 5.1f;
                }
            }
        }

        /// <summary>
        /// Spawn script of BaseField's spawn point, fetched when path control is first switched on.
        /// Its ForwardField is the only field a path may step onto from the base.
        /// </summary>
        SpawnScript ownSpawnScript;
        public bool CameraMovementIsActivated = false;
        /// <summary>
        /// Together with CameraMovementIsActivated, this gates all left-button path handling;
        /// before the game runs, only the camera can be moved.
        /// </summary>
        public bool PathControlleIsActivated = false;

        private bool animating = false;

        /// <summary>
        /// Cached child named "AudioListener" under the main camera, found on the first zoom.
        /// </summary>
        private GameObject AudioListener;

        /// <summary>
        /// Keeps the current position as the intro start until calculateCenterOfMap sets the base
        /// position.
        /// </summary>
        void OnEnable()
        {
            CameraStartPosition = transform.position;
        }

        /// <summary>
        /// Hides the level name banner, checking each step for null because the GUI may already be
        /// gone.
        /// </summary>
        private void OnDisable()
        {
            if(CollectionGUI.main != null)
                if(CollectionGUI.main.LevelName != null)
                    CollectionGUI.main.LevelName.gameObject.SetActive(false);
        }

        /// <summary>
        /// Walks every field of type EMPTY, GREEN, RED, BLUE or BASE, turns its position into the
        /// camera's ground axes and keeps the smallest and largest x and z. From that box it
        /// derives the intro target position and size. Finally it moves the camera to the base with
        /// size 10 so the intro starts there.
        /// </summary>
        private void calculateCenterOfMap()
        {
            // centerOfMap is taken from the middle cell of the grid, using integer halves of n and
            // m.
            if (FieldGeneration.main.GetFields() != null)
                centerOfMap = FieldGeneration.main.GetFields()[FieldGeneration.main.n/2,FieldGeneration.main.m/2].transform.position;

            // Reset far beyond any field so the first walkable field sets all four bounds.
            minX = 1000000;
            maxX = -1000000;
            minY = 1000000;
            maxY = -1000000;

            // Each flag records whether the current extreme came from a base field. Within 1 unit
            // of an extreme, a base takes the flag over.
            bool minYBase = false;
            bool maxXBase = false;
            bool maxYBase = false;
            bool minXBase = false;

            foreach (var basee in Base.BaseList)
            {
                if (basee.Player == 0)
                    BaseField = basee;
            }

            // Pitches the view 45 degrees down and turns it 135 degrees from the base's yaw, so
            // the view follows the base's facing.
            transform.rotation = Quaternion.Euler(45, BaseField.transform.eulerAngles.y + 135, 0);

            // QXZ turns world positions by the negative yaw of the main camera's parent, so the
            // view's left-right and forward axes become x and z. It reads that yaw after the
            // rotation above has been set.
            var QXZ = Quaternion.Euler(0, -Camera.main.transform.parent.rotation.eulerAngles.y, 0);

            for (int j = 0; j < fieldGeneration.m; j++)
            {
                for (int i = 0; i < fieldGeneration.n; i++)
                {

                    FieldType t = fieldGeneration.Fields[i, j].GetFieldType();
                    if (t == FieldType.EMPTY ||
                        t == FieldType.GREEN ||
                        t == FieldType.RED ||
                        t == FieldType.BLUE ||
                        t == FieldType.BASE
                    )
                    {
                        // The bounds test uses the rotated position, so the box fits the view and
                        // not the world axes.
                        Vector3 realPosition = QXZ * fieldGeneration.Fields[i,j].transform.position;

                        // The less-than-1 test also lets near-equal positions through, so a base
                        // within 1 unit can take over the extreme. minX moves to that position
                        // even if it is slightly larger.
                        if (realPosition.x < minX || Mathf.Abs(realPosition.x - minX) < 1)
                        {
                            if (t == FieldType.BASE)
                                i *= 1;

                            if(Mathf.Abs(realPosition.x - minX) > 1 || (Mathf.Abs(realPosition.x - minX) < 1 && t == FieldType.BASE))
                            {
                                if (t == FieldType.BASE)
                                    minXBase = true;
                                else
                                    minXBase = false;
                            }

                            minX = realPosition.x;
                        }

                        if (realPosition.x > maxX || Mathf.Abs(realPosition.x - maxX) < 1)
                        {
                            if (t == FieldType.BASE)
                                i *= 1;

                            if (Mathf.Abs(realPosition.x - maxX) > 1 || (Mathf.Abs(realPosition.x - maxX) < 1 && t == FieldType.BASE))
                            {
                                if (t == FieldType.BASE)
                                    maxXBase = true;
                                else
                                    maxXBase = false;
                            }

                                maxX = realPosition.x;
                        }

                        if (realPosition.z < minY || Mathf.Abs(realPosition.z - minY) < 1)
                        {
                            if (t == FieldType.BASE)
                                i *= 1;

                            if (Mathf.Abs(realPosition.z - minY) > 1 || (Mathf.Abs(realPosition.z - minY) < 1 && t == FieldType.BASE))
                            {
                                if (t == FieldType.BASE)
                                    minYBase = true;
                                else
                                    minYBase = false;
                            }

                                minY = realPosition.z;
                        }


                        if (realPosition.z > maxY || Mathf.Abs(realPosition.z - maxY) < 1)
                        {
                            if (t == FieldType.BASE)
                                i *= 1;

                            if (Mathf.Abs(realPosition.z - maxY) > 1 || (Mathf.Abs(realPosition.z - maxY) < 1 && t == FieldType.BASE))
                            {
                                if (t == FieldType.BASE)
                                    maxYBase = true;
                                else
                                    maxYBase = false;
                            }

                                maxY = realPosition.z;
                        }
                    }
                }
            }

            Debug.DrawLine(new Vector3(0, -5, 0), new Vector3(0, 5, 0), Color.white);
            //calculated camera vektor
            Vector3 ul = new Vector3(minX, 0, minY);
            Vector3 or = new Vector3(maxX, 0, maxY);

            // These four lines outline the bounds box in the scene view only; they do not affect
            // the game.
            Debug.DrawLine(new Vector3(ul.x, 0, ul.z), new Vector3(ul.x, 0, or.z), Color.red);
            Debug.DrawLine(new Vector3(ul.x, 0, or.z), new Vector3(or.x, 0, or.z), Color.green);
            Debug.DrawLine(new Vector3(or.x, 0, or.z), new Vector3(or.x, 0, ul.z), Color.blue);
            Debug.DrawLine(new Vector3(or.x, 0, ul.z), new Vector3(ul.x, 0, ul.z), Color.yellow);

            float cameraDirection = Mathf.Abs(Vector3.Dot(Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized, new Vector3(0.707f, 0, 0.707f)));


            Vector3 Z = new Vector3(Mathf.Abs(minX - maxX), 0 , Mathf.Abs(minY - maxY));
            // Adds 21.21 units on both axes as a margin around the field positions.
            Vector3 ZK = new Vector3(Z.x + 21.21f, 0, Z.z + 21.21f);

            // The ground depth seen by the 45-degree camera is shortened by 0.707, so half of it
            // is the needed size. Width is halved and divided by the aspect ratio. For a 30 by 20
            // box at aspect 16:9, ZK = (51.21, 41.21), shiftZ ≈ 14.57 and shiftX ≈ 14.40.
            float shiftZ = ZK.z * 0.707f / 2;
            float shiftX = ZK.x / 2 / Camera.main.aspect;

            // Takes the larger need, so both width and depth fit; in the example above it is
            // 14.57.
            CameraCenterOrthographicSize = Mathf.Max(shiftX, shiftZ);

            // The box corners are turned back into world axes and averaged to get the view center.
            CameraCenterPosition =(Quaternion.Inverse(QXZ) * ul + Quaternion.Inverse(QXZ) * or) / 2;

            // When the far edge of the box is a base, the center moves 7.07 units toward the view
            // direction and the size grows by 5, so that base has room on screen.
            if (maxYBase)
            {
                CameraCenterPosition += Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized * 7.07f;
                CameraCenterOrthographicSize += 5;
            }

            // The intro starts on the player's base at a tight zoom of 10.
            CameraStartPosition = BaseField.transform.position;
            CameraStartOrthographicSize = 10;

            transform.position = CameraStartPosition;
            Camera.main.orthographicSize = CameraStartOrthographicSize;
        }

        /// <summary>
        /// Start runs before the first Update, so pathCreator is set when Update first needs it.
        /// </summary>
        void Start()
        {
            main = this;
            pathCreator = GetComponent<UI.Path>();
            animationSpeed = 1;
            // The collection UI stays hidden during the intro; Update shows it again when the
            // intro ends.
            CollectionUI.main.gameObject.SetActive(false);
            // The text gets null if there is no LevelManager or no current level file.
            CollectionGUI.main.LevelNameText.text = LevelManager.main?.currentLevelFile?.Name;
        }

        public void Update()
        {
            // On the first Update after FieldGeneration.main has built its fields (a multiplayer
            // map comes a second after the scene), the path creator is initialized and the camera
            // bounds are computed once. calculateCenterOfMap runs only this once, because
            // fieldGeneration stays set from then on.
            if (fieldGeneration == null && FieldGeneration.main.GetFields() != null)
            {
                fieldGeneration = FieldGeneration.main;
                pathCreator.Initialize();
                calculateCenterOfMap();
            }

            // The intro maps time from 0.25 to 4.25 onto f from 0 to 1. Zoom follows SmoothStep
            // applied twice to f, while position uses f squared through the same steps, so the
            // camera zooms out first and moves later. At f = 0.5 the zoom is halfway but the
            // position only about 7 percent along.
            if (startAnimation)
            {
                var f = Mathf.Clamp01((time - 0.25f) / 4);
                transform.position = Vector3.Lerp(CameraStartPosition, CameraCenterPosition, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, Mathf.Pow(f, 2))));
                Camera.main.orthographicSize = Mathf.Lerp(CameraStartOrthographicSize, CameraCenterOrthographicSize, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, f)));

                // Any key press sets speedIntro, which makes the intro four times faster and the
                // level name banner twice as fast.
                time += Time.deltaTime * (speedIntro ? 4 : 1);

                if (CollectionGUI.main.LevelName != null && CollectionGUI.main.LevelName.gameObject != null)
                    CollectionGUI.main.LevelName.gameObject.SetActive(true);

                if (CollectionGUI.main.LevelName != null)
                    CollectionGUI.main.LevelName.speed = speedIntro ? 2 : 1;

                if(Input.anyKeyDown)
                    speedIntro = true;

                // Ending the intro here means the next frames go through the initUI and input
                // branches.
                if (time > 4.25)
                {
                    startAnimation = false;
                    CollectionUI.main.gameObject.SetActive(true);

                    AnimationFinishedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
            else if (!initUI)
            {
                // Takes one frame after the intro before any input is handled.
                CollectionUI.main.gameObject.SetActive(true);
                initUI = true;
            }
            else if (AutoCameraMovment)
            {
                CameraMovmentTimer -= Time.unscaledDeltaTime;
                // The elapsed fraction rises from 0 to 1. For a 2-second move, after 0.5 seconds
                // it is 0.25, which SmoothStep turns into 0.156. An overshoot on the last frame is
                // clamped by SmoothStep.
                MoveCameraToPositionOnField(CameraMovmentStart, CameraMovmentEnd, (CameraMovmentTime - CameraMovmentTimer) / CameraMovmentTime);

                if (CameraMovmentTimer <= 0)
                {
                    AutoCameraMovment = false;
                }
            }
            else //If starting animation has finished
            {
                // Before the first path is finished, the only release handled here is the one that
                // starts the game. The press on the castle before it only switches on path control
                // and raises the castle event.
                if(FirstActivation)
                {
                    if(fieldGeneration.running || FirstPath)
                    {
                        // This release ends FirstActivation, and the same frame still runs the
                        // normal left-button handlers below.
                        if(Input.GetMouseButtonUp(0))
                        {
                            pathCreator.UpdateFieldList();
                            FirstActivation = false;
                            if(AudioController.main)
                                AudioController.main.StartGame();

                            TriggerKnightSpawnEvent();
                        }
                        else if(!PathControlleIsActivated)
                        {
                            // ownSpawnScript is set here, in the same step that first enables path
                            // control, because the path rules read it.
                            ownSpawnScript = BaseField.SpawnPoint.GetComponent<SpawnScript>();
                            CameraMovementIsActivated = true;
                            PathControlleIsActivated = true;

                            TriggerCastleHasBeenClickedEvent();
                        }
                    }
                    else
                    {
                        // While the generator is not running and FirstPath is false, only camera
                        // moves are possible.
                        CameraMovementIsActivated = true;
                        PathControlleIsActivated = false;
                    }
                }

                // Escape is handled even while a skill or touch gesture takes the other input.
                KeyUpdate();

                // Only touches are tested against UI elements. With mouse input and no touches
                // this is always true.
                if (IsPointerNotOverGameObject())
                {
                    // An active skill takes all pointer input: any selection is dropped, and no
                    // camera or path handling runs.
                    if (ActiveSkill != null)
                    {
                        if(selected_Field != null)
                        {
                            selected_Field.toggleSelect();
                            selected_Field = null;
                        }

                        ActiveSkill.PlayerControllerMechanism(null);
                    }
                    // MULTITOUCH ZOOM
                    else if (Input.touchCount >= 2)
                    {
                        if (CameraMovementIsActivated)
                        {
                            if(path.Count > 0)
                            {
                                // A second finger drops the path being dragged. The preview is not
                                // redrawn here.
                                path.Clear();
                            }

                            // The first two-finger frame only records the starting distance and
                            // the pan anchor. Later frames either zoom or pan.
                            if (!_StartTouch)
                            {
                                // Calculate the starting distance between the two touches
                                _StartTouchDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                                moveDownPosition = Input.mousePosition;
                                _StartTouch = true;
                            }
                            else if (Mathf.Abs(_StartTouchDistance - Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position)) > 150 || _TouchIsZoom)
                            {
                                // A change of more than 150 pixels from the starting distance
                                // turns the gesture into a zoom. For example, from 400 to 560
                                // pixels is 160, so it zooms. Smaller changes pan with the mouse
                                // position.
                                if (Mathf.Abs(_StartTouchDistance - Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position)) > 150)
                                    _TouchIsZoom = true;
                                TouchZoom();
                            }
                            else
                                MoveCamera(Input.mousePosition);
                        }
                    }
                    // INPUT FOR KEYBOARD AND MOUSE
                    else
                    {
                        if (CameraMovementIsActivated)
                        {
                            // Coming back from two touches, the gesture state and anchor are reset
                            // so the next gesture starts fresh.
                            if (_StartTouch)
                            {
                                moveDownPosition = Vector3.zero;
                                _StartTouch = false;
                                _TouchIsZoom = false;
                                _StartTouchDistance = 0f;
                            }
                            // move
                            if (Input.GetMouseButtonDown(1))
                            {
                                // On the press frame only the anchor is stored; panning starts on
                                // the next held frame because of the else.
                                moveDownPosition = Input.mousePosition;
                            }
                            else if (Input.GetMouseButton(1))
                            {
                                MoveCamera(Input.mousePosition);
                            }

                            if (Input.GetMouseButtonUp(1))
                            {
                                // Vector zero marks that no pan anchor is set.
                                moveDownPosition = Vector2.zero;
                            }

                            ScrollWheelZoom();
                        }

                        // The handlers run in press, hold, release order and pass on whether any
                        // of them changed the path. One preview update then covers all changes in
                        // this frame.
                        bool pathChanged = LeftMouseButtonDown();
                        pathChanged = LeftMouseButtonUpdate(pathChanged);
                        pathChanged = LeftMouseButtonUp(pathChanged);
                        if(pathChanged)
                            OnPathChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the path preview from the path list. arrowRemoved tells the preview whether this
        /// drag would remove an existing arrow instead of adding one.
        /// </summary>
        public void OnPathChanged()
        {
            // Hands over the list itself, not a copy, so later edits to path show up there too.
            CollectionGUI.main.showPath.path = path;
            // create path between with start and end
            var modPath = PathList2ListOfArrowFields(path, Player);
            bool pathReset = arrowRemoved(modPath);
            pathCreator.CreatePathPreview(modPath, pathReset);
        }

        /// <summary>
        /// Ends a left-button gesture. It stops any one-finger pan. A quick second release on the
        /// pressed field removes all of its arrows. Otherwise the release field may be added as a
        /// last step, and a path of two or more fields is committed through createPath. Every
        /// selected field on the grid is then deselected.
        /// </summary>
        bool LeftMouseButtonUp(bool pathChanged)
        {

            if (Input.GetMouseButtonUp(0))
            {
                if (CameraMovementIsActivated)
                {
                    moveDownPosition = Vector3.zero;
                    oneFingerMovement = false;
                }

                if (PathControlleIsActivated)
                {
                    if (selected_Field != null)
                    {
                        //check for doubleclick
                        if (Time.unscaledTime - doubleClickStart <= 0.3f)
                        {
                            // doubleClickStart was set by an earlier release over the same field;
                            // within 0.3 seconds this release removes that field's arrows instead
                            // of building a path.
                            RemoveAllArrows(selected_Field);
                        }
                        else // normal PathDrag and -Drop
                        {
                            RaycastHit hit;
                            Ray hitRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                            Debug.DrawRay(hitRay.origin, hitRay.direction * 500f, Color.black, 5);
                            int layerMask = LayerMask.GetMask("Field");

                            // Raycasts up to 500 units against the "Field" layer, and the hit
                            // object must also have the "Field" tag.
                            if (Physics.Raycast(hitRay, out hit, 500f, layerMask) && hit.collider.gameObject.tag == "Field")
                            {
                                if (selected_Field != hit.collider.gameObject.GetComponent<Field>())
                                {
                                    var hitField = hit.collider.gameObject.GetComponent<Field>();
                                    // This reads path's last element, which the press handler
                                    // put into path; a two-finger gesture may have cleared it
                                    // since. hitField is tested for null only after it has been
                                    // used.
                                    if (path.Count > 0 && path[path.Count - 1].HasNeighbor(hitField)
                                        && path[path.Count - 1] != hitField
                                        && hitField != null
                                    )
                                    {
                                        // From the base, the only allowed step is onto the spawn
                                        // script's ForwardField; any other step just plays the
                                        // wrong-interaction sound.
                                        if (BaseField.BaseField == path[path.Count - 1]
                                            && hitField != ownSpawnScript.ForwardField)
                                        {
                                            if (AudioScripts.ownSfxAudioController.main != null)
                                                AudioScripts.ownSfxAudioController.main.PlaySound(AudioScripts.ownSfxAudioController.SfxSoundTypes.WrongInteraction);

                                        }
                                        else
                                        {
                                            // The base field can never be added as a later step,
                                            // and isPathable decides whether hitField may follow
                                            // the last path field.
                                            if (
                                                hit.collider.gameObject.GetComponent<Field>() != BaseField.BaseField
                                                && hitField.isPathable(hitField, path[path.Count - 1])
                                            )
                                            {
                                                path.Add(hitField);
                                                pathChanged = true;
                                            }
                                        }

                                    }

                                }
                                else //doubleClick!!!
                                {
                                    // Releasing on the pressed field records the time that the
                                    // next release tests for a double click.
                                    doubleClickStart = Time.unscaledTime;
                                }
                            }

                            _StartPathCreation = false;
                            // A single field makes no path, so nothing is committed. The list is
                            // cleared and the empty preview shown only after a commit.
                            if (path.Count >= 2)
                            {
                                createPath(path);
                                path.Clear();
                                pathCreator.CreatePathPreview(path, false);
                            }
                        }

                        Field field;
                        Field[,] fields = fieldGeneration.GetFields();

                        int fieldLengthX = fields.GetLength(0);
                        int fieldLengthY = fields.GetLength(1);
                        int n;
                        int m;

                        // Clears every selection highlight on the grid, not just the one on
                        // selected_Field.
                        for (n = 0; n < fieldLengthX; n++)
                        {
                            for (m = 0; m < fieldLengthY; m++)
                            {
                                field = fields[n, m];
                                if (field.isSelected)
                                {
                                    field.toggleSelect();
                                }
                            }
                        }

                        // With selected_Field null again, the next left press can start a pan if
                        // it misses a field.
                        selected_Field = null;
                    }
                }
            }
            return pathChanged;
        }

        /// <summary>
        /// While the left button is held, this extends or shortens the path once the pointer is
        /// more than 10 pixels from the press point. Otherwise it pans the camera for a one-finger
        /// drag.
        /// </summary>
        bool LeftMouseButtonUpdate(bool pathChanged)
        {
            if (Input.GetMouseButton(0))
            {
                if (_StartPathCreation) //path
                {
                    if (PathControlleIsActivated)
                    {
                        if (Vector3.Distance(_LastMousePosition, Input.mousePosition) > 10f)
                        {
                            RaycastHit hit;
                            Ray hitRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                            Debug.DrawRay(hitRay.origin, hitRay.direction * 500f, Color.black, 5);
                            int layerMask = LayerMask.GetMask("Field");
                            if (Physics.Raycast(hitRay, out hit, 500f, layerMask) && hit.collider.gameObject.tag == "Field")
                            {
                                Field hitField = hit.collider.gameObject.GetComponent<Field>();
                                // Moving back onto the second-to-last field removes the last one,
                                // so the path can be shortened by retracing it.
                                if (selected_Field != null && hitField != null && path.Count > 0 && path.Count > 1 && path[path.Count - 2] == hitField)
                                {
                                    path.RemoveAt(path.Count - 1);
                                    pathChanged = true;
                                }
                                else if (selected_Field != null && hitField != null && path.Count > 0 && path[path.Count - 1] != hitField && path[path.Count - 1].HasNeighbor(hitField))
                                {
                                    // These are the same step rules as on release: from the base
                                    // only onto ForwardField, never back onto the base, and
                                    // isPathable must allow it.
                                    if (BaseField.BaseField == path[path.Count - 1]
                                        && hitField != ownSpawnScript.ForwardField)
                                    {
                                        if (AudioScripts.ownSfxAudioController.main != null)
                                            AudioScripts.ownSfxAudioController.main.PlaySound(AudioScripts.ownSfxAudioController.SfxSoundTypes.WrongInteraction);

                                    }
                                    else
                                    {
                                        if (
                                            hit.collider.gameObject.GetComponent<Field>() != BaseField.BaseField
                                                && hitField.isPathable(hitField, path[path.Count - 1])
                                        )
                                        {
                                            path.Add(hitField);
                                            pathChanged = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if(CameraMovementIsActivated)
                {
                    // Pans only for a drag that started away from any field and still has an
                    // anchor.
                    if(oneFingerMovement && moveDownPosition != Vector3.zero)
                        MoveCamera(Input.mousePosition);
                }
            }

            return pathChanged;
        }

        /// <summary>
        /// On a left press over a field that is not forbidden, this selects it and starts a new
        /// path with it. If no field was selected, it instead sets the pan anchor.
        /// </summary>
        bool LeftMouseButtonDown()
        {
            bool pathChanged = false;
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit = new RaycastHit();
                if (PathControlleIsActivated)
                {
                    Ray hitRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                    Debug.DrawRay(hitRay.origin, hitRay.direction * 500f, Color.black, 5);
                    int layerMask = LayerMask.GetMask("Field");
                    // IsForbiddonField keeps paths from starting on a hole, mountain or water
                    // field without a bridge.
                    if (Physics.Raycast(hitRay, out hit, 500f, layerMask) && hit.collider.gameObject.tag == "Field"//select field with "fields"
                        && !IsForbiddonField(hit.collider.gameObject.GetComponent<Field>().GetFieldType(), hit.collider.gameObject.GetComponent<Field>().Bridge))
                    {
                        selected_Field = hit.collider.gameObject.GetComponent<Field>();
                        selected_Field.toggleSelect();
                        // Any earlier path is dropped; each press starts over with one field.
                        path.Clear();
                        path.Add(selected_Field);
                        _LastMousePosition = Input.mousePosition;
                        _StartPathCreation = true;

                        pathChanged = true;
                    }
                }

                // A press that selected a field does not also start a pan.
                if(CameraMovementIsActivated && selected_Field == null)
                {
                    moveDownPosition = Input.mousePosition;
                    oneFingerMovement = true;
                }
            }
            return pathChanged;
        }

        public void TriggerKnightSpawnEvent()
        {
            KnightsStartSpawningEvent?.Invoke(this, EventArgs.Empty);
        }

        public void TriggerCastleHasBeenClickedEvent()
        {
            CastleHasBeenClickedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Plays the remove sound, clears the field's arrow previews, then removes the field's
        /// arrows for this player. The generator's isServer value is passed along.
        /// </summary>
        public void RemoveAllArrows(Field selected_Field)
        {
            if (AudioScripts.ownSfxAudioController.main != null)
                AudioScripts.ownSfxAudioController.main.PlaySound(AudioScripts.ownSfxAudioController.SfxSoundTypes.RemovePath);

            pathCreator.RemoveAllArrowsOfField(selected_Field);
            selected_Field.RemoveAllArrows(Player, fieldGeneration.isServer);
        }

        /// <summary>
        /// Only stores the move. Update plays it once the intro and UI setup are done, and during
        /// it all input is skipped. The time parameter hides the intro's time field here.
        /// </summary>
        public void StartAutomaticCameraMovement(Vector3 endFieldPoint, float time)
        {
            AutoCameraMovment = true;
            CameraMovmentStart = transform.position;
            CameraMovmentEnd = endFieldPoint;
            CameraMovmentTime = time;
            CameraMovmentTimer = time;
        }

        /// <summary>
        /// Escape toggles the pause menu, but not once the win screen reports the game is over.
        /// </summary>
        public void KeyUpdate()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && !WinScreen.main.gameOver)
            {
                if (!CanvasCollection.main.pauseMenu.PauseMenuIsOpened)
                    CanvasCollection.main.pauseMenu.OpenPauseMenu();
                else
                    CanvasCollection.main.pauseMenu.ClosePauseMenu();
            }
        }

        void StartAnimation()
        {
        }

        /// <summary>
        /// Returns false as soon as any touch that has not ended or been cancelled is over a UI
        /// element.
        /// </summary>
        public static bool IsPointerNotOverGameObject()
        {
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    var touch = Input.GetTouch(i);

                    if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled && EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Pans by the pointer's movement since moveDownPosition, so the ground under the pointer
        /// follows it, and keeps the view's center within the bounds calculateCenterOfMap found.
        /// </summary>
        public void MoveCamera(Vector3 position)
        {
            // The difference of the two world points is the drag in the camera plane; taking it
            // away moves the view against the drag.
            Vector3 move = transform.position - (Camera.main.ScreenToWorldPoint(position) - Camera.main.ScreenToWorldPoint(moveDownPosition));
            // Slides along the view direction back to the ground height.
            move += transform.forward * ((transform.position.y - move.y) / transform.forward.y);
            // The bounds are in the camera's ground axes, as in calculateCenterOfMap.
            var QXZ = Quaternion.Euler(0, -transform.eulerAngles.y, 0);
            move = QXZ * move;
            // Clamps the ground-axis x and z to the bounds, then turns the position back into
            // world axes. Dividing by forward.y above needs the pitched view from
            // calculateCenterOfMap.
            transform.position = Quaternion.Inverse(QXZ) * new Vector3(Mathf.Clamp(move.x, minX, maxX), move.y, Mathf.Clamp(move.z, minY, maxY));
            // The anchor moves to the current pointer position, so each call pans only by the
            // movement since the last frame.
            moveDownPosition = position;
        }

        /// <summary>
        /// Hole, mountain and water fields are forbidden unless Bridge is set; all other types are
        /// allowed.
        /// </summary>
        public bool IsForbiddonField(FieldType Typ, bool Bridge)
        {
            if (Typ == FieldType.HOLE || Typ == FieldType.MOUNTAIN || Typ == FieldType.WATER)
            {
                if (!Bridge)
                {
                    return true;
                }
            }

            return false;
        }

        public void TouchZoom()
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // This is positive when the fingers move closer, which makes the size larger and zooms
            // out.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
            float newOrthographicSize = Camera.main.orthographicSize;
            // The step grows with the natural log of the size, so wide views zoom faster. At size
            // 20 (ln ≈ 3.0), fingers 50 pixels closer give 50 × 3.0 × 0.015 ≈ 2.25, so the size
            // becomes about 22.25.
            newOrthographicSize += deltaMagnitudeDiff * Mathf.Max(Mathf.Log(newOrthographicSize), 1.0f) * touchZoomSpeed;
            // The size is kept between minZoom and maxZoom, 10 and 35 by default.
            newOrthographicSize = Mathf.Clamp(newOrthographicSize, minZoom, maxZoom);


            Camera.main.orthographicSize = newOrthographicSize;
            // Every zoom change moves the listener so the sound distance matches the new size.
            moveAudioListener();

        }

        /// <summary>
        /// The listener on the main camera's child "AudioListener" stays as far from the ground
        /// point in the view's center as the zoom is wide, so a wider view hears the map from
        /// farther away.
        /// </summary>
        void moveAudioListener()
        {
            // The lookup runs once; later calls use the cached object.
            if (AudioListener == null)
                AudioListener = Camera.main.transform.FindChild("AudioListener").gameObject;
            // Places the listener behind this object's position, along its own forward axis, by
            // the orthographic size.
            AudioListener.transform.position = transform.position - AudioListener.transform.forward * Camera.main.orthographicSize;
        }

        /// <summary>
        /// Only the sign of the wheel axis matters; each frame with wheel input changes the size by
        /// one step, whatever the amount.
        /// </summary>
        public void ScrollWheelZoom()
        {
            if (Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetAxis("Mouse ScrollWheel") < 0f)
            {
                float newOrthographicSize = Camera.main.orthographicSize;
                if (Input.GetAxis("Mouse ScrollWheel") < 0f) // scroll backwards
                {
                    // At size 20 a step is ln 20 × 0.5 ≈ 1.5, so scrolling backward gives about
                    // 21.5 and forward about 18.5, before clamping.
                    newOrthographicSize += Mathf.Max(Mathf.Log(newOrthographicSize), 1.0f) * perspectiveZoomSpeed;
                }
                else // scroll forward
                {
                    newOrthographicSize -= Mathf.Max(Mathf.Log(newOrthographicSize), 1.0f) * perspectiveZoomSpeed;
                }

                newOrthographicSize = Mathf.Clamp(newOrthographicSize, minZoom, maxZoom);
                Camera.main.orthographicSize = newOrthographicSize;
                moveAudioListener();
            }
        }

        /// <summary>
        /// Applies a path as arrows. When it turns into a single arrow pair, an existing arrow is
        /// removed, or the path is dropped if ArrowRemoveAllowed is false, and a missing arrow is
        /// added. Longer paths only add missing arrows. It then plays the remove or create sound,
        /// passes the pairs to the path creator and clears the preview.
        /// </summary>
        public void createPath(List<Field> path, bool ArrowRemoveAllowed = true )
        {
            var arrowPath = PathList2ListOfArrowFields(path, Player);
            bool arrowRemoved = false;
            // Walks the pair list two entries at a time: entries 0 and 1, then 2 and 3, and so on,
            // one arrow per pair.
            for (int i = 1; i < arrowPath.Count; i += 2)
            {
                Field first = arrowPath[i - 1], next = arrowPath[i];

                // A single pair toggles its arrow; this is the only case where createPath removes
                // one.
                if (arrowPath.Count <= 2)
                {
                    if (first.ArrowAlreadyExist(next, Player))
                    {
                        if (ArrowRemoveAllowed)
                        {
                            first.removeArrow(next, Player, fieldGeneration.isServer);
                            arrowRemoved = true;
                        }
                        else
                            arrowPath.Clear();
                    }
                    else
                    {
                        first.giveArrow(next, Player, fieldGeneration.isServer);
                    }
                }
                else if (!first.ArrowAlreadyExist(next, Player))
                {
                    first.giveArrow(next, Player, fieldGeneration.isServer);
                }
            }

            if (AudioScripts.ownSfxAudioController.main != null)
            {
                if (arrowRemoved)
                    AudioScripts.ownSfxAudioController.main.PlaySound(AudioScripts.ownSfxAudioController.SfxSoundTypes.RemovePath);
                else
                    AudioScripts.ownSfxAudioController.main.PlaySound(AudioScripts.ownSfxAudioController.SfxSoundTypes.CreatePath);
            }

            // arrowRemoved tells the path creator whether the one pair was removed rather than
            // added.
            pathCreator.UpdateFieldList(arrowPath, arrowRemoved);
            pathCreator.CreatePathPreview(new List<Field>(), false);
        }

        /// <summary>
        /// Uses the same test as createPath with removal allowed: true only for exactly one pair
        /// whose arrow already exists for this player. That lets the preview show a removal before
        /// it happens.
        /// </summary>
        bool arrowRemoved(List<Field> arrowFields)
        {
            bool arrowRemoved = false;
            for (int i = 1; i < arrowFields.Count; i += 2)
            {
                Field first = arrowFields[i - 1], next = arrowFields[i];

                if (arrowFields.Count <= 2)
                    if (first.ArrowAlreadyExist(next, Player))
                        arrowRemoved = true;
            }
            return arrowRemoved;
        }

        /// <summary>
        /// Turns a field path into a flat list of arrow pairs, [from, to, from, to, ...]. A step is
        /// kept if it is the first one, if its end differs from the last kept start in both n and
        /// m, or if its start already has arrows for the player.
        /// </summary>
        public static List<Field> PathList2ListOfArrowFields(List<Field> path, int player)
        {
            Field lastStart = null;
            List<Field> paths = new List<Field>();
            for (int i = 1; i < path.Count; i += 1)
            {
                Field first = path[i - 1], next = path[i];
                // && binds tighter than ||, so the middle condition needs both n and m to differ.
                // For A(0,0), B(0,1), C(0,2), D(1,2) with no arrows yet, B to C is dropped (C
                // shares n with A), and the result is [A, B, C, D].
                if (lastStart == null || lastStart.n != next.n && lastStart.m != next.m || first.HasArrows(player))
                {
                    paths.Add(first);
                    paths.Add(next);
                    // Only kept steps move lastStart, so later steps are compared with the start
                    // of the last kept step.
                    lastStart = first;
                }
            }
            return paths;
        }

        /// <summary>
        /// time is the fraction from 0 to 1; SmoothStep clamps it and eases the start and end.
        /// </summary>
        public void MoveCameraToPositionOnField(Vector3 startPosition, Vector3 endPosition, float time)
        {
            transform.position = Vector3.Lerp(startPosition, endPosition, Mathf.SmoothStep(0, 1 ,time));
        }

        /// <summary>
        /// Sets the size directly by SmoothStep between the two sizes, without the minZoom and
        /// maxZoom bounds, and moves the audio listener to match.
        /// </summary>
        public void ZoomCameraFromTo(float startZoom, float endZoom, float time)
        {
            Camera.main.orthographicSize = Mathf.SmoothStep(startZoom, endZoom ,time);
            moveAudioListener();
        }

        private void OnBaseDestroyed(Base destroyedBase)
        {
            pathCreator.RemoveBase(destroyedBase);
        }
    }
}
