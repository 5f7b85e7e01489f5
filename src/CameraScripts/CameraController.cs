/*
 * Drives the scene camera from keyboard and mouse every frame. Hotkeys toggle two collection
 * panels, widen the PlayerController zoom limits, hide unit overlays, and switch between the main
 * camera and a spawned follow camera. Middle-mouse drags set a horizontal pan velocity, and this
 * object keeps moving at that velocity until a double click stops it. D and S step through
 * Unit.UnitList to choose a follow target. While following is on, the PlayerController is told to
 * move toward that target, or the follow camera is placed on a keypad-controlled orbit around it;
 * all state lives in fields carried between Update calls.
 */
using Brimerel.LevelScripts;
using UnityEngine;
using UnityEngine.UI;
using Brimerel.UnitScripts;
using Brimerel.BaseScripts;
using Brimerel.UI;

namespace Brimerel.CameraScripts
{
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Prefab cloned once in Start; its Camera becomes the second view that the C key switches
        /// to.
        /// </summary>
        [SerializeField] private GameObject followCamera;

        /// <summary>
        /// Screen position where the current middle-mouse drag began; the pan vector is measured
        /// from it.
        /// </summary>
        private Vector3 mousePositionDown = Vector3.zero;
        /// <summary>
        /// Pan velocity in world units. It stays set after the button is released, so the camera
        /// keeps drifting until a double click zeroes it.
        /// </summary>
        private Vector3 direction = Vector3.zero;

        /// <summary>
        /// Unscaled time of the last single middle-mouse release, used to detect a second release
        /// within 0.3 s.
        /// </summary>
        private float doubleClickStart = 0;

        /// <summary>
        /// While true, the block at the end of Update hides unit overlays again on every frame, so
        /// units and arrows that appear later are hidden too.
        /// </summary>
        private bool DeactivateUnitUI = false;

        private bool followUnit = false;
        private GameObject followTarget = null;
        private Camera followCameraInstance = null;
        /// <summary>
        /// Position in Unit.UnitList of the followed unit. It starts at 0, so the first D press
        /// selects index 1.
        /// </summary>
        private int unitIndex = 0;
        private Camera mainCamera = null;
        /// <summary>
        /// Whichever of mainCamera and followCameraInstance is active; the C key swaps it.
        /// </summary>
        private Camera currentCamera = null;
        /// <summary>
        /// Orbit settings for the follow camera: distance and height in world units, and angle in
        /// degrees around the target's up axis. All three are changed by the keypad.
        /// </summary>
        private float followCameraDistance = 10;
        private float followCameraAngle = 0;
        private float followCameraHeight = 5;
        /// <summary>
        /// Fetched lazily from this object the first time Z or following needs it.
        /// </summary>
        private PlayerController playerController;

        private void Start()
        {
            currentCamera = Camera.main; mainCamera = Camera.main;
            followCameraInstance = Instantiate(followCamera).GetComponent<Camera>();
        }
        private void Update()
        {
            if(Input.GetKeyUp(KeyCode.U))
            {
                if (CollectionUI.main.gameObject.activeSelf)
                {
                    CollectionUI.main.gameObject.SetActive(false);
                }
                else
                {
                    CollectionUI.main.gameObject.SetActive(true);
                }
            }

            // Z widens the PlayerController zoom range to 0..100.
            if (Input.GetKeyUp(KeyCode.Z))
            {
                if (playerController == null)
                {
                    playerController = GetComponent<PlayerController>();
                }
                playerController.minZoom = 0;
                playerController.maxZoom = 100;
            }

            if (Input.GetKeyUp(KeyCode.G))
            {
                if (CollectionGUI.main.gameObject.activeSelf)
                {
                    CollectionGUI.main.gameObject.SetActive(false);
                }
                else
                {
                    CollectionGUI.main.gameObject.SetActive(true);
                }
            }

            if (Input.GetKeyUp(KeyCode.A))
            {
                if (DeactivateUnitUI)
                {
                    DeactivateUnitUI = false;
                    GameObject[] arrows = GameObject.FindGameObjectsWithTag("Arrow");
                    foreach (GameObject arrow in arrows)
                    {
                        if (!arrow.activeSelf)
                        {
                            arrow.SetActive(true);
                        }
                    }
                }
                else
                {
                    DeactivateUnitUI = true;
                }
            }

            // Following only does anything once D or S has set followTarget.
            if(Input.GetKeyUp(KeyCode.F))
            {
                if(followUnit)
                {
                    followUnit = false;
                }
                else
                {
                    followUnit = true;
                }
            }

            // Swaps the view and the audio listener together so that only one listener stays
            // enabled. The main camera's listener is looked up among its children, while the
            // follow camera's is on the camera object itself.
            if(Input.GetKeyDown(KeyCode.C))
            {
                if(currentCamera != followCameraInstance)
                {
                    currentCamera.gameObject.GetComponentInChildren<AudioListener>().enabled = false;
                    currentCamera = followCameraInstance;
                    currentCamera.gameObject.GetComponent<AudioListener>().enabled = true;
                    currentCamera.enabled = true;
                }
                else
                {
                    currentCamera.enabled = false;
                    currentCamera.gameObject.GetComponent<AudioListener>().enabled = false;
                    currentCamera = mainCamera;
                    currentCamera.gameObject.GetComponentInChildren<AudioListener>().enabled = true;                
                }
            }

            // Wraps past the end of the list: with 3 units, index 2 goes to 3 and is reset to 0.
            if(Input.GetKeyDown(KeyCode.D))
            {
                unitIndex++;
                if(unitIndex >= Unit.UnitList.Count)
                {
                    unitIndex = 0;
                }
                followTarget = Unit.UnitList[unitIndex].gameObject;

            }

            // Wraps below the start of the list: index 0 goes to -1 and becomes Count-1.
            if(Input.GetKeyDown(KeyCode.S))
            {
                unitIndex--;
                if(unitIndex < 0)
                {
                    unitIndex = Unit.UnitList.Count-1;
                }
                followTarget = Unit.UnitList[unitIndex].gameObject;
            }

            if(Input.GetMouseButtonDown(2))
            {
                mousePositionDown = Input.mousePosition;
            }

            if(Input.GetMouseButton(2))
            {
                // Takes the pixel offset from the press point, turns it into world space with this
                // object's rotation, and flattens it onto the horizontal plane, so a drag moves
                // over the ground without changing height.
                direction = Input.mousePosition - mousePositionDown;
                direction = Vector3.ProjectOnPlane(transform.rotation * direction, Vector3.up);
            }

            if(Input.GetMouseButtonUp(2))
            {
                // A release within 0.3 s of the previous single release counts as a double click
                // and stops the pan. Any other release starts a new timing window.
                if(Time.unscaledTime - doubleClickStart < 0.3f)
                {
                    direction = Vector3.zero;
                }
                else
                {
                    mousePositionDown = Vector3.zero;
                    doubleClickStart = Time.unscaledTime;

                }
            }

            // Keypad steps are applied on every frame the key is held, so the rate depends on
            // frame rate: 0.1 units or 1 degree per frame.
            if(Input.GetKey(KeyCode.Keypad8))
            {
                followCameraHeight+=0.1f;
            }
            if(Input.GetKey(KeyCode.Keypad5))
            {
                followCameraHeight-=0.1f;
            }

            if(Input.GetKey(KeyCode.Keypad7))
            {
                followCameraDistance-=0.1f;
            }
            if(Input.GetKey(KeyCode.Keypad9))
            {
                followCameraDistance+=0.1f;
            }

            if(Input.GetKey(KeyCode.Keypad4))
            {
                followCameraAngle++;
            }
            if(Input.GetKey(KeyCode.Keypad6))
            {
                followCameraAngle--;
            }

            if(direction != Vector3.zero)
            {
                // The pan vector acts as a velocity. A 200-pixel horizontal drag gives a length of
                // 200 before projection, which moves 200*0.1 = 20 units per second when the
                // camera's right axis is level.
                transform.position +=direction*0.1f*Time.deltaTime;
            }

            if(followUnit && followTarget != null)
            {
				// When the main camera is active, movement toward the target is handed to
				// PlayerController. When the follow camera is active, it is placed directly.
				if(currentCamera != followCameraInstance)
				{
					if (playerController == null)
					{
						playerController = GetComponent<PlayerController>();
					}
                    playerController.MoveCameraToPositionOnField(Vector3.zero, followTarget.transform.position, 1f);
				}
				else
 				{
                    // Rotates world forward by the orbit angle around the target's up axis, scales
                    // it by distance, and adds height along up. With angle 0, distance 10, height
                    // 5 and an upright target, the camera sits at target + (0, 5, 10).
                    currentCamera.transform.position = followTarget.transform.position + Quaternion.AngleAxis(followCameraAngle ,followTarget.transform.up)*Vector3.forward*followCameraDistance+followTarget.transform.up*followCameraHeight;
           			// Aims the camera back at the target's position once it has been moved.
           			currentCamera.transform.rotation = Quaternion.LookRotation(followTarget.transform.position - currentCamera.transform.position);
				}
            }

            if(DeactivateUnitUI)
            {
                foreach(Unit unit in Unit.UnitList)
                {
                    if(unit.TypeSymbolObject != null)
                    {
                        Renderer rend = unit.TypeSymbolObject.GetComponent<Renderer>();
                        if(rend.enabled)
                        {
                            rend.enabled = false;
                        }
                    }
                    // Looks up direct children by name; units without a Circle or CircleArrow
                    // child are skipped.
                    var circleTransform = unit.transform.FindChild("Circle");
                    if(circleTransform != null)
                    {
                        circleTransform.gameObject.GetComponent<Renderer>().enabled = false;                        
                    }

                    var circleArrowTransform = unit.transform.FindChild("CircleArrow");
                    if (circleArrowTransform != null)
                    {
                        circleArrowTransform.gameObject.SetActive(false);
                    }

                }

                GameObject[] arrows = GameObject.FindGameObjectsWithTag("Arrow");
                foreach (GameObject arrow in arrows)
                {
                    if (arrow.activeSelf)
                    {
                        arrow.SetActive(false);
                    }
                }
            }
        }

    }
}
