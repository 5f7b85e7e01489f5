/*
 * Runs a numbered tutorial step sequence for a level and lets the player draw paths across grid
 * fields only when the current step allows it. Start subscribes to the start animation, the
 * start-game notification and tutorial clicks, and those handlers and Update advance the shared
 * Step counter, with Timer giving short pauses between steps. Update then handles mouse press,
 * drag and release: the press picks a start field, the drag grows or shrinks the path through
 * neighbouring fields, and the release hands a finished path to the player controller when it fits
 * the current step. The remaining helpers pan and zoom the camera on this object within the grid's
 * bounds.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Brimerel.GenerationScripts;
using Brimerel.UI;
using Brimerel.AudioScripts;
using System;
using Brimerel.Utility;

namespace Brimerel.Singleplayer.OldTutorial {
	public class Level2Tutorial : MonoBehaviour {
		[Header("PlayerController Stuff")]
		public int Player = 0;
		private FieldGeneration FieldScript;
		private Field selected_Field = null;
		private bool _StartPathCreation = false;
		/// <summary>
		/// Ordered fields from the press field to the current end; neighbouring entries are grid
		/// neighbours, and the first entry passed the start checks made on press.
		/// </summary>
		private List<Field> path = new List<Field>();
		private Vector3 _LastMousePosition = Vector3.zero;
		[Header("Tutorial Stuff")]
		public int Step = 0;
		/// <summary>
		/// x holds the field's n index and y its m index; they are cast to int to index GetFields
		/// and compared against path[0].n and path[0].m.
		/// </summary>
		public Vector2 PathStartFieldNAndM = new Vector2();
		/// <summary>
		/// A path is the first lesson path if its last field matches any entry here;
		/// SecondPathEndFieldNAndM plays the same role for the second lesson path.
		/// </summary>
		public List<Vector2> PathEndFieldNAndM = new List<Vector2>();
		public List<Vector2> SecondPathEndFieldNAndM = new List<Vector2>();
		/// <summary>
		/// Set once the matching path is created during steps up to 5; both must be set before the
		/// tutorial moves on to step 6.
		/// </summary>
		private bool FirstPathIsCreated = false;
		private bool SecoundPathIsCreated = false;
		public GameObject ShowPathAnimationPanel;
		private GameObject InstanceOfShowPathPanel;
		public GameObject ShowPathRemovePanel;
		private GameObject InstanceOfShowPathRemovePanel;
		public bool CameraMovement = false;
		public bool PathCreationActivation = false;

		private PlayerController playerController;
		private StartGameScript startScript;
		
		private GameObject pauseMenu;
		private bool animationFinished = false;

		void OnStartAnimationFinished(object sender, System.EventArgs e) {
			animationFinished = true;
		}

		private float Timer = 0.0f;

		/// <summary>
		/// Once the tutorial has been finished, the object destroys itself and no handler is
		/// subscribed. Otherwise PlayerController.main, CollectionUI.main, a StartGameScript and
		/// Tutorial.main must already exist.
		/// </summary>
		void Start () {
			if(!PlayerPrefSave.GetTutorialFinished()) {
				playerController = PlayerController.main;
				PlayerController.main.AnimationFinishedEvent+=OnStartAnimationFinished;
				Player = playerController.Player;
				// getUnscaledDeltaTime checks this pause menu.
				pauseMenu = CollectionUI.main.transform.parent.FindChild("PauseMenu").gameObject;
				startScript = FindObjectOfType<StartGameScript>();
				startScript.StartNotification += OnTouchStepZero;
				Tutorial.main.TutorialClickNotifications+=OnTutorialNormalClick;
			}
			else
				Destroy(gameObject);
			
		}

		private GameObject AudioListener;

		/// <summary>
		/// Counts tutorial clicks from step 8. The first click only moves to step 9. The second
		/// click moves to step 10, turns path drawing back on and places the panel over the start
		/// field. Clicks at other steps are ignored.
		/// </summary>
		public void OnTutorialNormalClick (object sender, Tutorial.TutorialClickNotifiere tcn) {
			if(Step == 8) {
				Step++;
			}
			else if(Step == 9) {
				Step++;
				Tutorial.main.ExternalNext = true;			
				PathCreationActivation = true;		
				if(ShowPathRemovePanel != null) {
					InstanceOfShowPathRemovePanel = Instantiate(ShowPathRemovePanel);
					Canvas FoundInCanvas = FindObjectOfType<Canvas>();
					InstanceOfShowPathRemovePanel.transform.SetParent(CollectionGUI.main.transform,true);		
					Tutorial.SetUIElementToWorldPosition(FoundInCanvas,FieldGeneration.main.GetFields()[(int)PathStartFieldNAndM.x,(int)PathStartFieldNAndM.y].transform.position,InstanceOfShowPathRemovePanel);
				}
			}
		}

		/// <summary>
		/// Increments Step from whatever value it holds. From step 1 it reaches step 2, whose timer
		/// is already zero, so Update moves on to step 3 on the next frame.
		/// </summary>
		public void OnTouchStepZero (object sender, StartGameScript.StartGameNotification sgn) {
			Timer = 0.0f;
			Step++;
			if (AudioController.main)
				AudioController.main.StartGame();
			
		}

		public float cameraY = 40;

		
		/// <summary>
		/// Returns 0 while the pause menu is visible, so the timers that use it (steps 3, 6 and 11)
		/// stop while paused.
		/// </summary>
		private float getUnscaledDeltaTime()
		{
			if (!pauseMenu.activeSelf)
				return Time.unscaledDeltaTime;
			return 0;
		}

		Vector3 moveDownPosition = Vector3.zero;
		[SerializeField]
		float damping = 0.02f;


		void Update () {
			// Step 0 waits for the start animation, then shows the UI and disables the speed
			// button and the player controller, so path input goes only through this script.
			if(Step == 0 && animationFinished) {
				Step++;
				CollectionUI.main.gameObject.SetActive(true);
				CollectionUI.main.speedButton.DisableSpeedButton();
				playerController.enabled = false;
				Tutorial.main.ExternalNext =true;
			}

			// Steps 2 and 4 subtract from a timer that was just set to zero, so each passes on its
			// first frame; step 3 between them waits one unpaused second. Example: at 0.25 s per
			// frame, step 3 lasts four frames.
			if(Step == 2) {
				Timer -= Time.deltaTime;
				if(Timer <= 0.0f) {
					Step++;
					Timer = 1.0f;
				}
			}
			if(Step == 3) {
				Timer-= getUnscaledDeltaTime();
				if(Timer <= 0.0f) {
					Step++;
					Timer = 0.0f;
				}
			}
			if(Step == 4) {
				Timer -= Time.deltaTime;
				if(Timer <= 0.0f) {
					Step++;
					Tutorial.main.Trigger(false);
					PathCreationActivation = true;		
					if(ShowPathAnimationPanel != null) {
						InstanceOfShowPathPanel = Instantiate(ShowPathAnimationPanel);
						Canvas FoundInCanvas = FindObjectOfType<Canvas>();
						InstanceOfShowPathPanel.transform.SetParent(CollectionGUI.main.transform,true);		
						Tutorial.SetUIElementToWorldPosition(FoundInCanvas,FieldGeneration.main.GetFields()[(int)PathStartFieldNAndM.x,(int)PathStartFieldNAndM.y].transform.position,InstanceOfShowPathPanel);
					}
				}
			}
			  
			if(Step == 6) {
				Timer -= getUnscaledDeltaTime();
				if(Timer <= 0.0f) {
					Step++;
					Tutorial.main.Next(false);
				}
			}
			// Step 7 waits for Statistics.main.hiddenStar, then turns drawing off until the second
			// click at step 9.
			if(Step == 7 && Statistics.main.hiddenStar) {
				Step++;
				Tutorial.main.Trigger(false);
				Tutorial.main.ExternalNext = false;
				PathCreationActivation = false;
			}
			if(Step == 11) {
				Timer -= getUnscaledDeltaTime();
				if(Timer <= 0.0f) {
					Step++;
					Tutorial.main.Next(false);
				}
			}
			// FieldScript is looked up on first use, so FieldGeneration.main must exist by then.
			// Drawing runs only while the field reports running and a step has activated it.
			if (FieldScript == null) {
				FieldScript = FieldGeneration.main;
			}

			if(FieldScript.running == true && PathCreationActivation == true) { 
					if(Input.GetMouseButtonDown(0)) {
						RaycastHit hit;
						Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
						Debug.DrawRay(ray.origin, ray.direction * 500, Color.black, 5);
						int layerMask = LayerMask.GetMask("Field");
						if (Physics.Raycast(ray, out hit, 500, layerMask) == true) {
							// A press starts a path only on a hit within 500 units on the Field
							// layer that is tagged Field, is not a hole or mountain, and is not
							// the player's base field. The path then restarts with that one field.
							if(hit.collider.gameObject.tag == "Field" && isForbiddonField(hit.collider.gameObject.GetComponent<Field>().GetFieldType()) == false && hit.collider.gameObject.GetComponent<Field>() != playerController.BaseField.BaseField) {
								selected_Field = hit.collider.gameObject.GetComponent<Field>();
								selected_Field.toggleSelect();
								path = new List<Field>();
								path.Add(selected_Field); 
								_LastMousePosition = Input.mousePosition;
								_StartPathCreation = true;
							}
						}	
					}
					if(Input.GetMouseButton(0)) {
						if(_StartPathCreation == true) {
							// _LastMousePosition is set only on press, so drag handling starts
							// once the pointer is more than 10 pixels from the press point and
							// then runs every frame.
							if(Vector3.Distance(_LastMousePosition,Input.mousePosition) >10) {
								RaycastHit hit;
								Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
								Debug.DrawRay(ray.origin, ray.direction * 500, Color.black, 5);
								int layerMask = LayerMask.GetMask("Field");
								if (Physics.Raycast(ray, out hit, 500, layerMask) == true) {
									if(hit.collider.gameObject.tag == "Field") {
										Field f = hit.collider.gameObject.GetComponent<Field>();
										if(selected_Field != null) {
											// Moving back onto the second-to-last field drops the
											// last one, so the player can retrace. Example: with
											// path A,B,C and the pointer over B, the path becomes
											// A,B.
											if(path.Count>1 && path[path.Count-2] == f) {
												path.RemoveAt(path.Count - 1);
											}
											else {
												// Otherwise a hovered field is appended only if it
												// differs from the last field, is its neighbour and
												// isPathable allows the step. The same list is
												// passed to showPath for the preview.
												if(path[path.Count-1] !=f && f!=null && path[path.Count-1].HasNeighbor(f) && f.isPathable(f,path[path.Count-1])) {
													path.Add(f);
													UI.CollectionGUI.main.showPath.path = path;
												}
											}

										}
									}
								}	
							}
						}
					}
					// On release the preview is cleared, and the field under the pointer can still
					// be appended by the same neighbour rules. A path of two or more fields is
					// then judged against the current step.
					if(Input.GetMouseButtonUp(0)) {
						CollectionGUI.main.showPath.path = null;
						if(selected_Field != null) {
							RaycastHit hit;
							Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
							Debug.DrawRay(ray.origin, ray.direction * 500, Color.black, 5);
							int layerMask = LayerMask.GetMask("Field");
							if (Physics.Raycast(ray, out hit, 500, layerMask) == true) {
								if(hit.collider.gameObject.tag == "Field" && selected_Field != hit.collider.gameObject.GetComponent<Field>()) {
									Field f = hit.collider.gameObject.GetComponent<Field>();
									if(selected_Field != null && path[path.Count-1].HasNeighbor(f) && path[path.Count-1] !=f && f!=null && f.isPathable(f,path[path.Count-1])) {
										path.Add(f);
										UI.CollectionGUI.main.showPath.path = path;
									}
								}
							}
							_StartPathCreation = false;
							if(path.Count >=2) {
								// Steps up to 5 accept the two lesson paths in either order; each
								// attempt is checked against both open targets, and the error
								// sound plays only for a path that matches neither.
								if(Step <=5) {
									// Keeps the state from before this attempt, so a path that has
									// just completed the first target is not flagged as wrong by
									// the second check. Example: with neither target done, a path
									// matching neither plays the sound once, from the second
									// block.
									bool firstWasCreated = FirstPathIsCreated;
									if(FirstPathIsCreated == false) {
										if(path[0].n == PathStartFieldNAndM.x && path[0].m == PathStartFieldNAndM.y && PathEndFieldNAndM.Any(x=>x.x == path[path.Count-1].n && x.y == path[path.Count-1].m)) {
											playerController.createPath(path,true);
											FirstPathIsCreated = true;
										}
										else if(SecoundPathIsCreated) {
											if(ownSfxAudioController.main != null)
												ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.WrongInteraction);
										}
									}
									if(SecoundPathIsCreated == false) {
										if(path[0].n == PathStartFieldNAndM.x && path[0].m == PathStartFieldNAndM.y && SecondPathEndFieldNAndM.Any(x=>x.x == path[path.Count-1].n && x.y == path[path.Count-1].m)) {
											playerController.createPath(path,true);
											SecoundPathIsCreated = true;
										}
										else if(FirstPathIsCreated == firstWasCreated) {
											if(ownSfxAudioController.main != null)
												ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.WrongInteraction);
										}
									}
									if(FirstPathIsCreated == true && SecoundPathIsCreated == true) {
										if(InstanceOfShowPathPanel != null) {
											Destroy(InstanceOfShowPathPanel);
										}
										Step++;
										Tutorial.main.Next(true);
										Timer = 1.0f;
									}
								}
								else if(Step == 10) {
									// Step 10 accepts only a path with the first lesson endpoints
									// and then advances. A path ending on a second-path endpoint
									// plays the error sound, and any other path is ignored.
									if(path[0].n == PathStartFieldNAndM.x && path[0].m == PathStartFieldNAndM.y && PathEndFieldNAndM.Any(x=>x.x == path[path.Count-1].n && x.y == path[path.Count-1].m)) {
										playerController.createPath(path,true);
										if(InstanceOfShowPathRemovePanel != null) {
											Destroy(InstanceOfShowPathRemovePanel);
										}
										Step++;
										Tutorial.main.Next(true);
										Timer = 1.0f;
									}
									else if(SecondPathEndFieldNAndM.Any(x=>x.x == path[path.Count-1].n && x.y == path[path.Count-1].m)) {
										if(ownSfxAudioController.main != null)
											ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.WrongInteraction);
									}
								}
								else {
									playerController.createPath(path,true);
								}
							}


						}
						// Clears the highlight on every selected field in the grid on each
						// release, including presses that never started a path.
						Field f1;
						Field[,] fieldArray = FieldScript.GetFields();
						for (int n = 0, nLength = fieldArray.GetLength(0); n < nLength; n++) {
							for (int m = 0, mLength = fieldArray.GetLength(1); m < mLength; m++) {
								f1 = fieldArray[n,m];
								if (f1.isSelected) {
									f1.toggleSelect();
								}
							}
						}
					selected_Field = null;
				}
			}
		}

		/// <summary>
		/// True only when at least one touch exists and the first touch is not over a UI element;
		/// with no touches it returns false.
		/// </summary>
		private bool IsPointerNotOverGameObject()
		{
			if(Input.touchCount > 0) {
				return !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
			}
			else {
				return false;
			}
		}

		/// <summary>
		/// Pans this object against the pointer movement since moveDownPosition, scaled by damping
		/// and the orthographic size, then stores the position for the next call.
		/// </summary>
		private void moveCamera(Vector3 position) {
			Vector3 translation =(position - moveDownPosition) * damping * Camera.main.orthographicSize * 0.1f;
			translation = (transform.right * translation.x) + (transform.up * translation.y);
			Vector3 newPosition = transform.position - translation;
			// Slides the position along forward until y equals cameraY. This divides by forward.y,
			// so forward must not be horizontal.
			newPosition += transform.forward * ((cameraY -newPosition.y)/ transform.forward.y);
			// Clamps the point cameraY units ahead along forward, not the transform, to
			// ±(10·((n+1)/2)+5), then shifts back. Example: n = 7 gives a limit of 45 on x.
			newPosition.x = Mathf.Clamp(newPosition.x+transform.forward.x * cameraY, -(10* ((FieldScript.n+1)/2) + 5), 10* ((FieldScript.n+1)/2) + 5) - transform.forward.x * cameraY;
			newPosition.z = Mathf.Clamp(newPosition.z+transform.forward.z * cameraY, -(10* ((FieldScript.m+1)/2) + 5), 10* ((FieldScript.m+1)/2) + 5) - transform.forward.z * cameraY;
			transform.position = newPosition;
			moveDownPosition = position;
		}

		/// <summary>
		/// Only decides whether a field can start a path; fields added later are judged by
		/// isPathable.
		/// </summary>
		public bool isForbiddonField(Enumerations.FieldType Typ) {
			if(Typ == Enumerations.FieldType.HOLE || Typ == Enumerations.FieldType.MOUNTAIN)
				return true;
			return false;
		}

		
		public float perspectiveZoomSpeed = 0.5f;
		public float maxZoom = 35;

		public float minZoom = 10;
		
		/// <summary>
		/// Needs at least two touches. Fingers moving apart make deltaMagnitudeDiff negative, which
		/// shrinks the size and zooms in. Example: fingers going from 200 to 180 pixels apart give
		/// 20, adding 10 to the size at speed 0.5.
		/// </summary>
		void touchzoom() {

			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
			float orthographicSize = GetComponent<Camera>().orthographicSize;
			orthographicSize += deltaMagnitudeDiff * perspectiveZoomSpeed;
			// The audio listener child moves only while the unclamped size stays strictly between
			// minZoom and maxZoom; the size is clamped afterwards.
			if(orthographicSize<maxZoom && orthographicSize > minZoom) {
				if(AudioListener == null)
					AudioListener = transform.FindChild("AudioListener").gameObject;
				AudioListener.transform.position += AudioListener.transform.forward * deltaMagnitudeDiff * 100 * cameraY * Time.deltaTime;
			}
			orthographicSize = Mathf.Clamp(orthographicSize, minZoom, maxZoom);
			GetComponent<Camera>().orthographicSize = orthographicSize;
		}
		/// <summary>
		/// Each scrolling frame changes the size by 1 + perspectiveZoomSpeed, 1.5 by default;
		/// scrolling down zooms out. Example: at 34 scrolling down gives 35.5, which is not below
		/// maxZoom 35, so the listener stays put and the size is clamped to 35.
		/// </summary>
		void scrollWheelZoom() {
			if(Input.GetAxis("Mouse ScrollWheel") >0 || Input.GetAxis("Mouse ScrollWheel") <0) {
				float orthographicSize = GetComponent<Camera>().orthographicSize;
				if(Input.GetAxis("Mouse ScrollWheel") <0) {
					orthographicSize += 1 + perspectiveZoomSpeed;
					if(orthographicSize<maxZoom && orthographicSize > minZoom) {
						if(AudioListener == null)
							AudioListener = transform.FindChild("AudioListener").gameObject;
						AudioListener.transform.position -= AudioListener.transform.forward * 10 * cameraY * Time.deltaTime;
					}
				}
				else {
					orthographicSize -= 1 + perspectiveZoomSpeed;
					if(orthographicSize<maxZoom && orthographicSize > minZoom) {
						if(AudioListener == null)
							AudioListener = transform.FindChild("AudioListener").gameObject;
						AudioListener.transform.position += AudioListener.transform.forward * 10 * cameraY * Time.deltaTime;
					}
				}
				orthographicSize = Mathf.Clamp(orthographicSize, minZoom, maxZoom);
				GetComponent<Camera>().orthographicSize = orthographicSize;
			}

		}
	}
}
