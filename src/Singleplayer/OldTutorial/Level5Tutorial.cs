using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.UI;
using Brimerel.UnitScripts;
using System.Collections.Generic;
using UnityEngine;

namespace Brimerel.Singleplayer.OldTutorial
{
    /// <summary>
    /// Class for triggerring the tutorial steps for the fifth level
    /// </summary>
    public class Level5Tutorial : MonoBehaviour
	{
		// Player of this game
		[Header("PlayerController Stuff")]
		public int Player;

		// State machine step for counting the tutorial steps
		[Header("Tutorial Stuff")]
		public int Step;
		
		// Object for animating a camera movement
		public GameObject MovementAnimationObject;
		private GameObject MovementAnimationObjectInstance;
		// Object for animating a zooming in and out
		public GameObject ZoomAnimationObject;
		private GameObject ZoomAnimationObjectInstance;
		
		// Flag for moving the camera
		public bool CameraMovement;
		// Flag for zooming the game view
		public bool CameraZoom;
		
		// Reference to the player object of this player
		private PlayerController playerController;
		// Generated battlefield
		private FieldGeneration FieldScript;
		// Reference to the start menu
		private StartGameScript startScript;

		// List of fields for sending a simulated path to the server
		private List<Field> path = new List<Field>();
		// Flag if a path should be created for the auto send
		private bool _StartPathCreation;
		// Flag if a touch event was triggered
		private bool _StartTouche;
		// Value of the current distance between the two touches on the screen
		private float _StartTouchDistance;
		// Flag if a zoom touch event is happening
		private bool _TouchIsZoom;
		// Flag for a starting a camera movement with just one finger
		private bool oneFingerMovement;
		// Reference for the cameras starting vertical position
		public float cameraY = 40f;
		// Factor for the camera zoom in and out
		public float perspectiveZoomSpeed = 0.5f;

		// Reference to the pause menu
		private GameObject pauseMenu;
		// Timer for reaching specific values in a specific time
		private float MovementTimer;
		// Timer for reaching specific values in a specific time
		private float ZoomTimer;
		// Helpful timer
		private float Timer;
		
		// Starts the tutorial if it was not finished yet, otherwise the tutorial is deleted after loading
		void Start()
		{
			// Is this the first start with an empty save file?
			if (PlayerPrefSave.GetTutorialFinished() == false)
			{
				// Read the player and the needed values
				playerController = PlayerController.main;
				// Player is copied once here, so a later change of PlayerController.main.Player is
				// not seen by this tutorial.
				Player = playerController.Player;
				// Read the pause menu for the pause check
				pauseMenu = CollectionUI.main.transform.parent.FindChild("PauseMenu").gameObject;

				// Connect the events for the starting push
				startScript = FindObjectOfType<StartGameScript>();

				// The start notification is the only thing that moves Step from 0 to 1, so nothing
				// in Update runs before the player presses start.
				startScript.StartNotification += new System.EventHandler<StartGameScript.StartGameNotification>(OnTouchStepZero);
			}
			else
			{
				// Destroy the whole tutorial
				Destroy(this.gameObject);
			}
		}

		/// <summary>
		/// Method for the first click on the galaxy
		/// </summary>
		/// <param name="sender">Launcher of the event</param>
		/// <param name="sgn">Sent signal</param>
		public void OnTouchStepZero(System.Object sender, StartGameScript.StartGameNotification sgn)
		{
			// Only a first notification leads anywhere; a second one while Step is 1 would move
			// straight to 2 and skip the setup in Step 1.
			Step++;
		}

		/// <summary>
		/// Returns the unscaled delta time if the pause menu is not shown, otherwise it is static
		/// </summary>
		/// <returns>unscaled delta time / 0</returns>
		private float getUnscaledDeltaTime()
		{
			// While the pause menu is open, every timer that uses this helper stands still; Step 2
			// uses Time.deltaTime and does not stop this way.
			if (pauseMenu.activeSelf)
				return 0;
			else
				return Time.unscaledDeltaTime;
		}

		// Do the given animations to reach the goals
		void Update()
		{
			// Show message and activate the ui button
			if (Step == 1)
			{
				// Step is advanced first so this setup block runs only once, even though Update
				// runs every frame.
				Step++;

				// Open the collection
				CollectionUI.main.gameObject.SetActive(true);
				// Disable the speed button
				CollectionUI.main.speedButton.DisableSpeedButton();

				// Disable the regular movement movement
				playerController.enabled = false;

				// Continue with tutorial
				Tutorial.main.ExternalNext = true;

				// Timer counts down in Step 2 before the movement hint appears; for example, at 60
				// frames per second that is about 60 frames.
				Timer = 1;
			}

			// Hide and start the camera movement animation
			if (Step == 2)
			{
				// Scaled time is used here, so with Time.timeScale at 0 this countdown never ends.
				Timer -= Time.deltaTime;
				// Wait until the animation is finished
				if (Timer <= 0)
				{
					Step++;

					// Start the animation
					if (MovementAnimationObject != null)
					{
						MovementAnimationObjectInstance = Instantiate(MovementAnimationObject);

						// Set transform
						MovementAnimationObjectInstance.transform.SetParent(CollectionGUI.main.transform,true);

						// Set the position
						MovementAnimationObjectInstance.GetComponent<RectTransform>().localPosition = Vector3.zero;
					}

					MovementTimer = 0.5f;

					CameraMovement = true;

					// Step is now 3 and waits in the input code below, which moves it to 4 once
					// MovementTimer runs out.
					Tutorial.main.Trigger(false);
				}
			}

			// Wait until the player moved the camera and started the zoom animation
			if (Step == 4)
			{
				// State machine can not continue until
				// 1. the move time is reached
				Timer -= getUnscaledDeltaTime();
				// Timer was set to 2 when Step 3 ended, so the zoom part starts two unpaused
				// seconds after the camera movement is done.
				if (Timer <= 0)
				{
					Step++;

					// 2. the movement was canceled
					Tutorial.main.Next(false);

					// Zooming has to go on for half a second of unpaused time before Step 5 can
					// move to 6.
					ZoomTimer = 0.5f;

					// Start to zoom in and out
					CameraZoom = true;

					// Start the animation
					if (ZoomAnimationObject != null)
					{
						ZoomAnimationObjectInstance = Instantiate(ZoomAnimationObject);

						// Set transform
						ZoomAnimationObjectInstance.transform.SetParent(CollectionGUI.main.transform, true);

						// Set the position
						ZoomAnimationObjectInstance.GetComponent<RectTransform>().localPosition = Vector3.zero;
					}
				}
			}

			// Wait until the player zommed and enable the unit movement
			if (Step == 6)
			{
				Timer -= getUnscaledDeltaTime();

				// Timer was set to 2 when Step 5 ended, which gives the hint time to show before
				// unit control comes back.
				if (Timer <= 0)
				{
					Step++;

					// Normal player input is turned back on here; in Step 1 it was turned off so
					// the scripted camera code could take over.
					playerController.enabled = true;

					// Continue on next trigger
					Tutorial.main.ExternalNext = false;

					Tutorial.main.Next(false);
				}
			}

			// Wait until player moved a unit
			if (Step == 7)
			{
				// Any unit with attack set counts, whoever owns it. The first one found ends the
				// wait, so Step rises once however many units attack in the same frame.
				foreach (Unit u in Unit.UnitList)
				{
					if(u.attack == true)
					{
						Step++;

						Tutorial.main.ExternalNext = true;

						// Show isolation tutorial text
						Tutorial.main.Trigger(false);

						Timer = 1;
						break;
					}
				}
			}

			// Wait until player nododes for x seconds
			if (Step == 8)
			{
				// Step 8 waits one unpaused second after a unit first moves, then Step 9 marks the
				// tutorial as finished.
				Timer -= getUnscaledDeltaTime();
				if (Timer <= 0)
				{
					Step++;
				}
			}

			// Delete the tutorial
			if (Step == 9)
			{
				// Set tutorial finished
				PlayerPrefSave.SetTutorialFinished(true);
				// Stop waiting for the next trigger
				Tutorial.main.ExternalNext = false;
				// Destroy tutorial
				Destroy(this.gameObject);
			}


			// Establish connection to the game script
			if (FieldScript == null)
				FieldScript = FieldGeneration.main;

			// Is the battlefield prozessed?
			if (FieldScript.running == true)
			{
				// Start tutorial stuff
				if (CameraMovement || CameraZoom)
				{
					// Moving and zooming is only allowed for more than one touch
					if (Input.touchCount >= 2)
					{
						// Delete currently simulated path
						if (path.Count > 0)
							path.Clear();

						// Start the listen phase for moving around with two fingers
						if (_StartTouche == false)
						{ // Save the distance between the two touch events
							// The first frame with two touches stores the starting finger
							// distance. Later frames compare against it to choose between zoom and
							// move.
							_StartTouchDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
							// The move anchor is taken from Input.mousePosition, which on touch
							// devices is based on the touches, not an exact touch position.
							playerController.moveDownPosition = Input.mousePosition;
							_StartTouche = true;

						}
						// Use the previous distance to check which action is triggered
						else
						{
							// Is this a zoom event?
							if (Mathf.Abs(_StartTouchDistance - Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position)) > 150f)
								_TouchIsZoom = true;

							// Once the finger distance changes by more than 150 pixels, the
							// gesture stays a zoom until the fingers are lifted.
							if (!_TouchIsZoom)
							{
								// Move the camera and count the step call
								if (CameraMovement)
								{
									// The camera is moved only while the gesture is not a zoom;
									// the movement timer runs only while the camera is really
									// being dragged.
									playerController.MoveCamera(Input.mousePosition);

									// Wait until has walked long enough
									if (Step == 3)
									{
										MovementTimer -= getUnscaledDeltaTime();

										// Stop movement
										if (MovementTimer <= 0)
										{
											// This block that ends the movement appears three
											// times, for touch, right mouse and left mouse; keep
											// all three the same when changing one.
											Step++;

											// Stop animation
											if (MovementAnimationObjectInstance != null)
											{
												Destroy(MovementAnimationObjectInstance);
											}

											// Stop movement
											Tutorial.main.Next(false);
											CameraMovement = false;

											Timer = 2;
										}
									}
								}
							}
							else
							{
								// Zoom the camera
								if (CameraZoom)
								{
									touchzoom();

									// Stop zoom animation
									if (Step == 5)
									{
										ZoomTimer -= getUnscaledDeltaTime();
										// Stop movement
										if (ZoomTimer <= 0)
										{
											Step++;

											// Stop animation
											if (ZoomAnimationObjectInstance != null)
											{
												Destroy(ZoomAnimationObjectInstance);
											}

											// Stop movement
											Tutorial.main.Next(false);
											CameraZoom = false;

											Timer = 2;
										}
									}
								}
							}
						}
					}
					else
					{
						// Clear cache
						if (_StartTouche == true)
						{
							// clear movement
							playerController.moveDownPosition = Vector3.zero;
							// These are reset only when a two-finger gesture ends, so a new
							// gesture measures its distance again.
							this._StartTouche = false;
							this._TouchIsZoom = false;
							this._StartTouchDistance = 0;
						}

						// Move the camera and count the step call
						if (CameraMovement)
						{
							// Start cameramovement with the right mouse button
							if (Input.GetMouseButtonDown(1))
							{
								// On the frame the button goes down, only the anchor is set.
								// Movement starts on later frames while the button is held.
								playerController.moveDownPosition = Input.mousePosition;
							}
							else if (Input.GetMouseButton(1))
							{
								playerController.MoveCamera(Input.mousePosition);

								// Wait until has walked long enough
								if (Step == 3)
								{
									MovementTimer -= getUnscaledDeltaTime();

									// Stop movement
									if (MovementTimer <= 0)
									{
										Step++;

										// Stop animation
										if (MovementAnimationObjectInstance != null)
										{
											Destroy(MovementAnimationObjectInstance);
										}

										// Stop movement
										Tutorial.main.Next(false);
										CameraMovement = false;

										Timer = 2;
									}
								}
							}

							if (Input.GetMouseButtonUp(1))
							{
								// A zero anchor means no drag is active; the left-button branch
								// checks for zero before moving.
								playerController.moveDownPosition = Vector2.zero;
							}
						}

						// Zoom the camera
						if (CameraZoom)
						{
							// In this path ZoomTimer is only lowered inside scrollWheelZoom, once
							// for each frame the wheel turns.
							scrollWheelZoom();

							// Stop zoom animation
							if (Step == 5 && ZoomTimer <= 0)
							{
								Step++;

								// Stop animation
								if (ZoomAnimationObjectInstance != null)
								{
									Destroy(ZoomAnimationObjectInstance);
								}

								// Stop movement
								Tutorial.main.Next(false);
								CameraZoom = false;

								Timer = 2;
							}
						}

						// Move by holding the left mouse button down
						if (CameraMovement)
						{
							// Check what was pressed
							if (Input.GetMouseButtonDown(0))
							{
								// Read world position
								Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
								RaycastHit rayHit;
								Debug.DrawRay(ray.origin, ray.direction * 500, Color.black, 5);
								// Only colliders on the Field layer are hit, within 500 units.
								int layerMask = LayerMask.GetMask("Field");

								// Is something hitted?
								if (Physics.Raycast(ray, out rayHit, 500, layerMask))
								{
									// Is it a field?
									if (rayHit.collider.gameObject.tag == "Field" && !isForbiddonField(rayHit.collider.gameObject.GetComponent<Field>().GetFieldType()) && rayHit.collider.gameObject.GetComponent<Field>() != playerController.BaseField.BaseField)
									{
										// A press on a field that can be walked on, other than the
										// own base, counts as starting a path, so no camera drag
										// happens for it.
										this._StartPathCreation = true;
									}

									// Is a base hitted?
									if (rayHit.collider != null && rayHit.collider.gameObject.GetComponent<Field>() != playerController.BaseField.BaseField)
									{
										// Start move without any other input
										playerController.moveDownPosition = Input.mousePosition;
										// A press on anything that is not the own base field can
										// start a one-finger drag.
										oneFingerMovement = true;
									}
								}
							}

							// Move around with just one finger in pausemode
							if (Input.GetMouseButton(0) && _StartPathCreation == false)
							{
								// A zero anchor means the button went down on the own base or on
								// nothing, so no drag happens.
								if (oneFingerMovement && playerController.moveDownPosition != Vector3.zero)
								{
									playerController.MoveCamera(Input.mousePosition);

									// Wait until has walked long enough
									if (Step == 3)
									{
										MovementTimer -= getUnscaledDeltaTime();

										// Stop movement
										if (MovementTimer <= 0)
										{
											Step++;

											// Stop animation
											if (MovementAnimationObjectInstance != null)
											{
												Destroy(MovementAnimationObjectInstance);
											}

											// Stop movement
											Tutorial.main.Next(false);
											CameraMovement = false;

											Timer = 2;
										}
									}
								}
							}


							// Clear stored input
							if (Input.GetMouseButtonUp(0))
							{
								playerController.moveDownPosition = Vector3.zero;
								// _StartPathCreation is never reset in this class, so after the
								// first path press left-drag movement stays blocked.
								oneFingerMovement = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks if one special type of fields is forbidden
		/// </summary>
		/// <param name="Typ">Fieldtyp</param>
		/// <returns>Is the given type forbidden?</returns>
		public bool isForbiddonField(FieldType Typ)
		{
			// Is this a forbidden field?
			if (Typ == FieldType.HOLE || Typ == FieldType.MOUNTAIN)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Method to realize zooming in and out with two touches
		/// </summary>
		void touchzoom()
		{
			// Get touch references
			Touch TouchA = Input.GetTouch(0);
			// The caller makes sure there are at least two touches, so index 1 is valid.
			Touch TouchB = Input.GetTouch(1);

			// Zoom animation http://unity3d.com/learn/tutorials/modules/beginner/2d/2dtools-cameramovement
			// Find where the touches are moving.
			Vector2 TouchAPreviousPosition = TouchA.position - TouchA.deltaPosition;
			// This is the position each touch had in the previous frame.
			Vector2 TouchBPreviousPosition = TouchB.position - TouchB.deltaPosition;

			// Find the magnitude of the vector (the distance) between the touches in each frame.
			float distanceBetweenTouches = (TouchAPreviousPosition - TouchBPreviousPosition).magnitude;
			// Find the magnitude between the touches in the current frame.
			float currentDistance = (TouchA.position - TouchB.position).magnitude;

			// Find the difference in the distances between each frame.
			float DistanceWay = distanceBetweenTouches - currentDistance;

			// Get the current camera position
			float newPos = playerController.GetComponent<Camera>().orthographicSize;

			// Move the camera on the y achse depending on the two touches
			newPos = newPos + (DistanceWay * perspectiveZoomSpeed);

			// Limmit the moving
			newPos = Mathf.Clamp(newPos, playerController.minZoom, playerController.maxZoom);

			// Set zoom value
			playerController.GetComponent<Camera>().orthographicSize = newPos;
		}

		/// <summary>
		/// Method for zooming in and out by using the maousescroll wheel
		/// </summary>
		void scrollWheelZoom()
		{
			// Zoom animation using smoothing and the scrollwheel
			Camera myCam;
			myCam = Camera.main;

			// Check if the scrollwheel was moved
			if (Input.GetAxis("Mouse ScrollWheel") > 0 || Input.GetAxis("Mouse ScrollWheel") < 0)
			{
				// Get current position
				float curPos = myCam.orthographicSize;

				// Zoom accodring to the scrollwheel movement
				if (Input.GetAxis("Mouse ScrollWheel") < 0) // back
				{
					// Each wheel tick changes the size by 1 + perspectiveZoomSpeed, no matter how
					// far the wheel moved; with 0.5 that is 1.5 units.
					curPos = curPos + (1 + perspectiveZoomSpeed);
				}
				else
				{
					curPos = curPos - (1 + perspectiveZoomSpeed);
				}

				// Limmit the zooming
				curPos = Mathf.Clamp(curPos, playerController.minZoom, playerController.maxZoom);
				// Set the camera size to the result of the caluclation
				myCam.orthographicSize = curPos;
				
				// Wait until has zoomed enough
				if (Step == 5)
				{
					// Only frames in which the wheel turns count, so the player has to keep
					// scrolling until 0.5 unpaused seconds have passed.
					ZoomTimer -= getUnscaledDeltaTime();
				}
			}
		}
	}
}
