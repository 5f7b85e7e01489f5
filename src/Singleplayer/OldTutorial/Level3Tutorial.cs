/*
 * Runs a scripted tutorial for one level as a step counter that Update, the controller's animation
 * event and the game-start notification move forward. Start subscribes to the player controller's
 * animation-finished event and the start script's notification, unless the tutorial is already
 * finished. Later steps count down Timer, pan and zoom the camera through the player controller,
 * and call Tutorial.main.Trigger or Next between moves. After the camera tour, path drawing is
 * unlocked and the level waits for the player to drag one specific path before going on. The same
 * Update handles mouse path drawing: a press picks a start field, dragging extends or backtracks
 * the path, and release commits it.
 */
using UnityEngine;
using Brimerel.GenerationScripts;
using System.Collections.Generic;
using Brimerel.Enumerations;
using Brimerel.UnitScripts;
using Brimerel.UI;
using System;
using Brimerel.AudioScripts;

namespace Brimerel.Singleplayer.OldTutorial
{
    public class Level3Tutorial : MonoBehaviour
    {
        /// <summary>
        /// Start overwrites this with the controller's player index when the tutorial runs.
        /// </summary>
        [Header("PlayerController Stuff")]
        public int Player = 0;

        /// <summary>
        /// Set lazily from FieldGeneration.main at the top of the touch section in Update;
        /// moveCamera reads its n and m for clamping.
        /// </summary>
        private FieldGeneration FieldScript;
        /// <summary>
        /// Screen position of the last valid press. Dragging never updates it, so the 10-pixel drag
        /// threshold is measured from where the press began.
        /// </summary>
        private Vector3 _LastMousePosition = Vector3.zero;
        /// <summary>
        /// True from a valid press until the release is handled; gates the drag branch.
        /// </summary>
        private bool _StartPathCreation = false;
        /// <summary>
        /// Field the current press started on. Non-null means a gesture is in progress and the
        /// release branch must run its cleanup.
        /// </summary>
        private Field selected_Field = null;
        /// <summary>
        /// Unscaled time of the last release back on the pressed field; a later release within 0.3
        /// s of it counts as a double click.
        /// </summary>
        private float doubleClickStart;

        /// <summary>
        /// Screen position passed to the previous moveCamera call, so each call moves by the
        /// difference since then.
        /// </summary>
        private Vector3 moveDownPosition = Vector3.zero;

        /// <summary>
        /// Scales screen-space drag into world motion in moveCamera, together with the camera size.
        /// </summary>
        [SerializeField]
        private float damping = 0.02f;
        /// <summary>
        /// Height moveCamera keeps the camera at; also the distance along forward used for clamping
        /// and for moving the audio listener.
        /// </summary>
        public float cameraY = 40.0f;
        public float perspectiveZoomSpeed = 0.5f;
        /// <summary>
        /// Bounds for the orthographic size in touchzoom and scrollWheelZoom.
        /// </summary>
        public float maxZoom = 35;
        public float minZoom = 10;

        /// <summary>
        /// Step states: 0 waits for the intro animation, 1 for the start notification, 2 and 3 are
        /// short delays, 4 to 6 are the camera tour with the game paused, 7 waits for the correct
        /// path, 8 is a one-second pause before the final Next.
        /// </summary>
        [Header("Tutorial Stuff")]
        public int Step = 0;
        public GameObject ShowPathAnimationPanel;
        GameObject InstanceOfShowPathPanel;
        public bool CameraMovement = false;
        /// <summary>
        /// Set at the end of step 6; the touch section in Update does nothing until it is true.
        /// </summary>
        public bool PathCreationActivation = false;

        /// <summary>
        /// Grid coordinates (n, m) of the field the expected path must start on. The Vector3
        /// literal converts implicitly to Vector2 and loses z; on release x and y are compared with
        /// Field.n and Field.m.
        /// </summary>
        public Vector2 PathStartFieldNAndM = new Vector3(2,0);
        /// <summary>
        /// Field that must come directly before the last field, so the expected path has to enter
        /// the end field from here.
        /// </summary>
        public Vector2 PathPreviousEndFieldNAndM = new Vector3(3,3);
        public Vector2 PathEndFieldNAndM = new Vector3(2,3);
        /// <summary>
        /// The Field n and m.
        /// </summary>
        public Vector2 BaseFrontFieldNAndM = new Vector3(1,3);
        /// <summary>
        /// Camera target for step 5; BaseFrontFieldNAndM is the target for step 4.
        /// </summary>
        public Vector2 BaseBackFieldNAndM = new Vector3(3,3);

        /// <summary>
        /// Fields of the path being drawn, in order from the press field.
        /// </summary>
        List<Field> path = new List<Field>();

        PlayerController playerController;
        StartGameScript startScript;

        /// <summary>
        /// Start and target of the current camera pan; each panning step sets them as the step
        /// before it ends.
        /// </summary>
        private Vector3 CameraMovementStartPosition;
        private Vector3 CameraMovementEndPosition;
        /// <summary>
        /// Orthographic sizes the zoom steps interpolate between.
        /// </summary>
        private float StartZoom;
        private float EndZoom;

        GameObject pauseMenu;

        /// <summary>
        /// Set by the controller's AnimationFinishedEvent; Step 0's branch in Update waits for it.
        /// </summary>
        bool animationFinished;
        /// <summary>
        /// Timer counts down and nextTime keeps its start value, so (nextTime - Timer) / nextTime
        /// goes from 0 to 1. For example, with nextTime 2 and Timer 1.5 the progress is 0.25.
        /// </summary>
        private float Timer;
        private float nextTime;

        private void OnStartAnimationFinished(object sender, EventArgs e)
        {
            animationFinished = true;
        }

        /// <summary>
        /// If the tutorial is already finished, the component destroys its own object and none of
        /// the logic below runs.
        /// </summary>
        void Start()
        {
			if(!PlayerPrefSave.GetTutorialFinished())
			{
	            playerController = PlayerController.main;
	            PlayerController.main.AnimationFinishedEvent += OnStartAnimationFinished;
	            Player = playerController.Player;
	            // The child named PauseMenu under CollectionUI's parent; getUnscaledDeltaTime
	            // reads it every frame, so it must be found here.
	            pauseMenu = CollectionUI.main.transform.parent.FindChild("PauseMenu").gameObject;

	            startScript = FindObjectOfType<StartGameScript>();
	            startScript.StartNotification += OnTouchStepZero;
			}
			else
			{
				Destroy(gameObject);
			}

        }

        /// <summary>
        /// Moves Step on by one, sets the 0.5 s delay that step 2 counts down, and starts the game
        /// audio if an AudioController exists.
        /// </summary>
        public void OnTouchStepZero(object sender, StartGameScript.StartGameNotification sgn)
        {
            Timer = 0.5f;
            Step++;
            if(AudioController.main)AudioController.main.StartGame();
        }



        /// <summary>
        /// Returns the unscaled frame time, or zero while the pause menu is shown. Camera steps
        /// that run with Time.timeScale at 0 therefore freeze while the game is paused instead of
        /// running on.
        /// </summary>
        private float getUnscaledDeltaTime()
        {
            if (!pauseMenu.activeSelf)
                return Time.unscaledDeltaTime;
            return 0;
        }

        /// <summary>
        /// Child named "AudioListener", looked up on first use and moved along its forward when the
        /// zoom changes.
        /// </summary>
        GameObject AudioListener;

        void Update()
        {
            #region Level 3 Tutorial

            // Shows the UI and disables the speed button and the player controller, so the player
            // cannot act during the tour. It also sets Tutorial.main.ExternalNext.
            if (Step == 0 && animationFinished)
            {
                Step++;
                CollectionUI.main.gameObject.SetActive(true);
                CollectionUI.main.speedButton.DisableSpeedButton();
                playerController.enabled = false;
                Tutorial.main.ExternalNext = true;
            }

            // Steps 2 and 3 count down with scaled Time.deltaTime because the game still runs.
            // Step 2 waits out the 0.5 s from OnTouchStepZero and step 3 a further 1 s.
            if (Step == 2)
            {
                Timer -= Time.deltaTime;
                if (Timer <= 0)
                {
                    Step++;
                    Timer = 1;
                }
            }

            if (Step == 3)
            {
                Timer -= Time.deltaTime;
                if (Timer <= 0)
                {
                    Step++;
                    // The game is paused from here on, which is why steps 4 to 8 count down with
                    // getUnscaledDeltaTime; scaled delta would stay zero.
                    Time.timeScale = 0;
                    Timer = 2;
                    nextTime = 2;
                    CameraMovementStartPosition = playerController.transform.position;
                    CameraMovementEndPosition = FieldGeneration.main.GetFields()[(int)BaseFrontFieldNAndM.x, (int)BaseFrontFieldNAndM.y].transform.position;

                    Tutorial.main.Trigger(false);

                    StartZoom = Camera.main.orthographicSize;
                    EndZoom = 15;
                }

            }
            if (Step == 4)
            {
                Timer -= getUnscaledDeltaTime();
                // Pan and zoom get the same progress value. On the last frame Timer can drop below
                // zero, so progress can be slightly above 1.
                playerController.MoveCameraToPositionOnField(CameraMovementStartPosition, CameraMovementEndPosition, (nextTime - Timer) / nextTime);
                playerController.ZoomCameraFromTo(StartZoom, EndZoom, (nextTime - Timer) / nextTime);

                if (Timer <= 0)
                {
                    Step++;
                    Tutorial.main.Next(false);
                    Timer = 2;
                    nextTime = 2;
                    CameraMovementStartPosition = playerController.transform.position;
                    // Next pan, with no zoom change, goes from the current camera position to the
                    // base back field.
                    CameraMovementEndPosition = FieldGeneration.main.GetFields()[(int)BaseBackFieldNAndM.x, (int)BaseBackFieldNAndM.y].transform.position;
                }
            }

            if (Step == 5)
            {
                Timer -= getUnscaledDeltaTime();
                playerController.MoveCameraToPositionOnField(CameraMovementStartPosition, CameraMovementEndPosition, (nextTime - Timer) / nextTime);
                if (Timer <= 0)
                {
                    Step++;
                    Timer = 2;
                    nextTime = 2;
                    CameraMovementStartPosition = playerController.transform.position;
                    // Returns the camera to the centre field [n/2, m/2], e.g. [3,3] on a 7 by 7
                    // grid, and the zoom to the controller's normal size.
                    CameraMovementEndPosition = FieldGeneration.main.GetFields()[FieldGeneration.main.n / 2, FieldGeneration.main.m / 2].transform.position;

                    StartZoom = Camera.main.orthographicSize;
                    EndZoom = playerController.CameraZoomSize;
                }
            }

            if (Step == 6)
            {
                Timer -= getUnscaledDeltaTime();
                playerController.MoveCameraToPositionOnField(CameraMovementStartPosition, CameraMovementEndPosition, (nextTime - Timer) / nextTime);
                playerController.ZoomCameraFromTo(StartZoom, EndZoom, (nextTime - Timer) / nextTime);

                if (Timer <= 0)
                {
                    Step++;
                    // Unlocks the touch section below; Step is now 7 and waits for the correct
                    // path.
                    PathCreationActivation = true;

                    if (ShowPathAnimationPanel != null)
                    {
                        InstanceOfShowPathPanel = Instantiate(ShowPathAnimationPanel);
                        var TutorialCanvas = FindObjectOfType<Canvas>();
                        InstanceOfShowPathPanel.transform.SetParent(CollectionGUI.main.transform);
                        // Places the hint panel over the path start field's world position,
                        // converted through the first Canvas FindObjectOfType returns.
                        Tutorial.SetUIElementToWorldPosition(TutorialCanvas, FieldGeneration.main.GetFields()[(int)PathStartFieldNAndM.x, (int)PathStartFieldNAndM.y].transform.position, InstanceOfShowPathPanel);
                    }
                }
            }

            // Entered from the release handler after the correct path is drawn, with Timer set to
            // 1.
            if (Step == 8)
            {
                Timer -= getUnscaledDeltaTime();
                if (Timer <= 0)
                {
                    Step++;
                    Tutorial.main.Next(false);
                }
            }

            #endregion Level 3 Tutorial

            #region Touch Controls

            if (FieldScript == null)
            {
                FieldScript = FieldGeneration.main;
            }

            // Path input is handled only while field generation reports running and drawing is
            // unlocked.
            if (FieldScript.running && PathCreationActivation)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    RaycastHit hit;
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                    Debug.DrawRay(ray.origin, ray.direction * 500, Color.black, 5);

                    // Raycasts are limited to the Field layer and 500 units.
                    int layerMask = LayerMask.GetMask("Field");

                    //this si for selecting a field

                    if (Physics.Raycast(ray, out hit, 500, layerMask))
                    {
                        if (hit.collider.gameObject.tag == "Field")
                        {
                            // The start field must not be a hole or mountain and must not be the
                            // player's base field. The second if is the body of the first, so both
                            // must hold.
                            if (!isForbiddonField(hit.collider.gameObject.GetComponent<Field>().GetFieldType()))

                                if (hit.collider.gameObject.GetComponent<Field>() != playerController.BaseField.BaseField)
                                {
                                    selected_Field = hit.collider.gameObject.GetComponent<Field>();
                                    selected_Field.toggleSelect();
                                    // A new list replaces the old one, so a list already handed to
                                    // createPath or showPath is not changed by this gesture.
                                    path = new List<Field>();
                                    path.Add(selected_Field);
                                    _LastMousePosition = Input.mousePosition;
                                    _StartPathCreation = true; //künstlich hinzugefügt!
                                }
                        }
                    }
                }

                if (Input.GetMouseButton(0) && _StartPathCreation)
                {
                    // No raycast until the pointer is more than 10 pixels from the press point;
                    // after that every frame raycasts.
                    if (Vector3.Distance(_LastMousePosition, Input.mousePosition) > 10)
                    {
                        RaycastHit hit;
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                        Debug.DrawRay(ray.origin, ray.direction * 500, Color.black, 5);

                        int layerMask = LayerMask.GetMask("Field");
                        if (Physics.Raycast(ray, out hit, 500, layerMask))
                        {
                            if (hit.collider.gameObject.tag == "Field")
                            {
                                Field newField = hit.collider.gameObject.GetComponent<Field>();

                                if (selected_Field != null)
                                {
                                    // Moving back onto the second-to-last field drops the last
                                    // one: A,B,C back over B gives A,B. Otherwise the hovered
                                    // field is added when it differs from the last, neighbours it
                                    // and is pathable from it.
                                    if (path.Count > 1 && path[path.Count - 2] == newField)
                                    {
                                        path.RemoveAt(path.Count - 1);
                                    }
                                    else if (path[path.Count - 1] != newField && newField != null && path[path.Count - 1].HasNeighbor(newField) && newField.isPathable(newField, path[path.Count - 1]))
                                    {
                                        path.Add(newField);
                                        CollectionGUI.main.showPath.path = path;
                                    }
                                }
                            }
                        }
                    }
                }

                if (Input.GetMouseButtonUp(0))
                {
                    // Clears the drag preview whatever the outcome of the release.
                    CollectionGUI.main.showPath.path = null;

                    if (selected_Field != null)
                    {
                        //doppelklick für alle Pfeile löschen
                        if (Time.unscaledTime - doubleClickStart <= 0.3f)
                        {
                            // A second click-release on the pressed field within 0.3 s removes all
                            // arrows from that field instead of making a path.
                            playerController.RemoveAllArrows(selected_Field);
                        }
                        else
                        {
                            //is this a selection or a path creation?

                            RaycastHit hit;
                            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                            Debug.DrawRay(ray.origin, ray.direction * 500, Color.black, 5);

                            int layerMask = LayerMask.GetMask("Field");
                            if (Physics.Raycast(ray, out hit, 500, layerMask))
                            {
                                if (hit.collider.gameObject.tag == "Field")
                                {
                                    // Releasing over another field tries one last append with the
                                    // same rules as dragging but no backtrack. Releasing over the
                                    // pressed field records the time for double-click detection.
                                    if (selected_Field != hit.collider.gameObject.GetComponent<Field>())
                                    {
                                        Field newField = hit.collider.gameObject.GetComponent<Field>();

                                        if (selected_Field != null && path[path.Count - 1].HasNeighbor(newField) && path[path.Count - 1] != newField && newField != null && newField.isPathable(newField, path[path.Count - 1]))
                                        {
                                            path.Add(newField);
                                            CollectionGUI.main.showPath.path = path;
                                        }
                                    }
                                    else
                                    {
                                        doubleClickStart = Time.unscaledTime;
                                    }
                                }
                            }

                            //if the selection is finnished, the selection is stoped
                            _StartPathCreation = false;

                            // A single-field path (a plain click) creates nothing. While Step is 7
                            // or lower, the path must start at (2,0) and end at (2,3) coming from
                            // (3,3); any other path plays the wrong-interaction sound and is
                            // discarded.
                            if (path.Count >= 2)
                            {
                                if (Step <= 7)
                                {
                                    if (path[0].n == PathStartFieldNAndM.x && path[0].m == PathStartFieldNAndM.y
                                        && path[path.Count - 1].n == PathEndFieldNAndM.x && path[path.Count - 1].m == PathEndFieldNAndM.y
                                        && path[path.Count - 2].n == PathPreviousEndFieldNAndM.x && path[path.Count - 2].m == PathPreviousEndFieldNAndM.y)
                                    {
                                        playerController.createPath(path);
                                        if (InstanceOfShowPathPanel != null)
                                        {
                                            Destroy(InstanceOfShowPathPanel);
                                        }
                                        // Step 7 becomes 8, and the one-second Timer is what step
                                        // 8 counts down.
                                        Step++;
                                        Tutorial.main.Next(true);
                                        Timer = 1;
                                    }
                                    else
                                    {
                                        if (ownSfxAudioController.main != null)
                                            ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.WrongInteraction);
                                    }
                                }
                                else
                                    playerController.createPath(path);
                            }
                        }
                        //remove all selections

                        Field[,] fields = FieldScript.GetFields();
                        // Clears every selection on the grid, including the one toggled on at
                        // press.
                        for (int i = 0, n = fields.GetLength(0); i < n; i++)
                        {
                            for (int j = 0, m = fields.GetLength(1); j < m; j++)
                            {
                                Field tempField = fields[i, j];

                                if (tempField.isSelected)
                                {
                                    tempField.toggleSelect();
                                }
                            }
                        }

                        // Ends the gesture so the next release is ignored until a new valid press.
                        selected_Field = null;
                    }
                }
            }

            #endregion Touch Controls
        }

        /// <summary>
        /// Returns true when at least one touch exists and the first touch is not over a UI
        /// element; with no touches it returns false.
        /// </summary>
        bool IsPointerNotOverGameObject()
        {
            if (Input.touchCount > 0)
                return !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
            return false;
        }

        void moveCamera(Vector3 position)
        {
            // Pixel delta since the last call, scaled by damping times camera size times 0.1 (0.02
            // × 20 × 0.1 = 0.04 world units per pixel), then mapped onto this object's right and
            // up axes.
            Vector3 delta = (position - moveDownPosition) * damping * Camera.main.orthographicSize * 0.1f;
            delta = transform.right * delta.x + transform.up * delta.y;

            // Subtracted so the view follows the finger or cursor.
            Vector3 newPosition = transform.position - delta; // Neue Posisiton -Differenz

            // Slides the position along forward until its height is back at cameraY.
            newPosition = newPosition + transform.forward * ((cameraY - newPosition.y) / transform.forward.y); // Neue Position = neuer Position + Vorne * ((alte Y - neue Position Y) / vorne Y)
            // Clamps the point cameraY units ahead along forward, with integer division in the
            // bound 10 × ((n + 1) / 2) + 5. For example, n = 7 gives ±45 and n = 6 gives ±35.
            newPosition.x = Mathf.Clamp(newPosition.x + transform.forward.x * cameraY, -(10 * ((FieldScript.n + 1) / 2) + 5), 10 * ((FieldScript.n + 1) / 2) + 5) - transform.forward.x * cameraY;
            newPosition.z = Mathf.Clamp(newPosition.z + transform.forward.z * cameraY, -(10 * ((FieldScript.m + 1) / 2) + 5), 10 * ((FieldScript.m + 1) / 2) + 5) - transform.forward.z * cameraY;

            transform.position = newPosition; // setzt die neue Position
            // Stored so the next call measures its delta from this position.
            moveDownPosition = position;
        }

        /// <summary>
        /// Hole and mountain fields cannot start a path.
        /// </summary>
        public bool isForbiddonField(FieldType Typ)
        {
            if (Typ == FieldType.HOLE || Typ == FieldType.MOUNTAIN)
                return true;
            return false;
        }

        /// <summary>
        /// Needs at least two touches. Fingers moving from 200 to 250 pixels apart give a
        /// difference of -50; with a speed of 0.5 the size drops by 25 (zoom in) before clamping.
        /// </summary>
        void touchzoom()
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroLastPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOneLastPos = touchOne.position - touchOne.deltaPosition;

            float lastMagnitude = (touchZeroLastPos - touchOneLastPos).magnitude;
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            float zoomDifference = lastMagnitude - currentMagnitude;

            float newCamPosZoom = GetComponent<Camera>().orthographicSize; // Bekommt Größe von Camera; Camera ist eigene Script mit ortographics;
            newCamPosZoom += zoomDifference * perspectiveZoomSpeed;

            // The listener moves only when the unclamped size is strictly inside the bounds, so it
            // does not drift while the zoom sits at a limit.
            if (newCamPosZoom < maxZoom && newCamPosZoom > minZoom)
            {
                if (AudioListener == null)
                    AudioListener = transform.FindChild("AudioListener").gameObject;
                AudioListener.transform.position += AudioListener.transform.forward * zoomDifference * 100 * cameraY * Time.deltaTime;
            }

            newCamPosZoom = Mathf.Clamp(newCamPosZoom, minZoom, maxZoom);    // Begrenzt newCamPosZoom, max 35 - min 10

            GetComponent<Camera>().orthographicSize = newCamPosZoom;    //neue Größe
        }

        /// <summary>
        /// Scrolling down adds 1 + perspectiveZoomSpeed (1.5 by default) to the size, zooming out
        /// and pulling the listener back; scrolling up does the reverse.
        /// </summary>
        void scrollWheelZoom()
        {
            if (Input.GetAxis("Mouse ScrollWheel") > 0 || Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                float newCamPosZoom = GetComponent<Camera>().orthographicSize; // Bekommt Größe von Camera; Camera ist eigene Script mit ortographics;

                if (Input.GetAxis("Mouse ScrollWheel") < 0)
                {
                    newCamPosZoom += 1 + perspectiveZoomSpeed;
                    if (newCamPosZoom < maxZoom && newCamPosZoom > minZoom)
                    {
                        if (AudioListener == null)
                            AudioListener = transform.FindChild("AudioListener").gameObject;
                        AudioListener.transform.position -= AudioListener.transform.forward * 10 * cameraY * Time.deltaTime;
                    }
                }
                else
                {
                    newCamPosZoom -= 1 + perspectiveZoomSpeed;
                    if (newCamPosZoom < maxZoom && newCamPosZoom > minZoom)
                    {
                        if (AudioListener == null)
                            AudioListener = transform.FindChild("AudioListener").gameObject;
                        AudioListener.transform.position += AudioListener.transform.forward * 10 * cameraY * Time.deltaTime;
                    }
                }

                newCamPosZoom = Mathf.Clamp(newCamPosZoom, minZoom, maxZoom);    // Begrenzt newCamPosZoom, max 35 - min 10

                GetComponent<Camera>().orthographicSize = newCamPosZoom;    //neue Größe
            }
        }
    }
}
