/*
 * Runs a scripted tutorial section that waits for a unit of player 0 to change its type. It then
 * pauses the game, pans and zooms the camera to that unit, to a water field and back to the grid
 * centre, calling Tutorial.main between moves, and ends on a click. Step is the state, advanced in
 * Update by timers in unscaled time, with camera moves going through PlayerController.main. The
 * final click re-enables the player controller, reports the finished tutorial to TrophySystem and
 * destroys this object.
 */
using UnityEngine;
using Brimerel.UnitScripts;
using Brimerel.UI;
using Brimerel.GenerationScripts;
using System.Collections.Generic;
using Brimerel.GooglePlay;

namespace Brimerel.Singleplayer.OldTutorial
{
    public class Level4Tutorial : MonoBehaviour
    {
        [Header("Tutorial Stuff")]
        public int Step = 0;

        /// <summary>
        /// Type each player-0 unit had when first seen; UnitElementTrigger compares current types
        /// against it.
        /// </summary>
        Dictionary<Unit, Unit.UnitType> LastUnitTyp = new Dictionary<Unit, Unit.UnitType>();
        /// <summary>
        /// Prefab shown centred under CollectionGUI at the end of step 5 and destroyed on the final
        /// click.
        /// </summary>
        public GameObject ElementPanel;
        GameObject ElementPanelInstance;

        /// <summary>
        /// The Field n and m.
        /// </summary>
        public Vector2 WaterFieldNAndM = new Vector3(3, 4);

        public bool CameraMovement = false;
        public bool PathCreationActivation = false;

        PlayerController playerController;
        private Vector3 CameraMovementStartPosition;
        private Vector3 CameraMovementEndPosition;
        private float StartZoom;
        private float EndZoom;
        GameObject pauseMenu;

        /// <summary>
        /// Timer counts down from nextTime, so (nextTime - Timer) / nextTime is the 0-to-1 progress
        /// of a camera move.
        /// </summary>
        private float Timer;
        private float nextTime;

        /// <summary>
        /// If the tutorial is already finished, the object destroys itself before any step runs.
        /// </summary>
        void Start()
        {
			if(!PlayerPrefSave.GetTutorialFinished())
			{
	            playerController = PlayerController.main;
	            CollectionUI.main.speedButton.DisableSpeedButton();
	            pauseMenu = CollectionUI.main.transform.parent.FindChild ("PauseMenu").gameObject;
			}
			else
			{
				Destroy(gameObject);
			}
        }

        /// <summary>
        /// Unscaled frame time, or zero while the pause menu is shown.
        /// </summary>
        private float getUnscaledDeltaTime()
        {
            if (!pauseMenu.activeSelf)
                return Time.unscaledDeltaTime;
            return 0;
        }

        void Update()
        {
            if (Step == 0)
            {
                // Both calls see the same snapshot, which a type change does not update, so they
                // find the same unit; the first result becomes the camera target.
                Unit element_unit = UnitElementTrigger();
                if (UnitElementTrigger())
                {
                    Step++;


                    playerController.enabled = false;
                    // The game is paused here, so every later countdown uses
                    // Time.unscaledDeltaTime.
                    Time.timeScale = 0;
                    Tutorial.main.ExternalNext = true;

                    nextTime = 2;

                    Timer = 2;
                    CameraMovementStartPosition = playerController.transform.position;
                    CameraMovementEndPosition = element_unit.currentField.transform.position;

                    StartZoom = Camera.main.orthographicSize;
                    EndZoom = 10;
                }
            }

            if (Step == 1)
            {
                Timer -= Time.unscaledDeltaTime;

                // Pan and zoom share one progress value over the 2 s move, ending at orthographic
                // size 10 on the unit's field.
                playerController.MoveCameraToPositionOnField(CameraMovementStartPosition, CameraMovementEndPosition, (nextTime-Timer) / nextTime);
                playerController.ZoomCameraFromTo(StartZoom, EndZoom, (nextTime - Timer) / nextTime);

                if (Timer <= 0)
                {
                    Step++;
                    Tutorial.main.Trigger(false);
                    Timer = 3;
                }
            }

            if (Step == 2)
            {
                Timer -= Time.unscaledDeltaTime;

                if (Timer <= 0)
                {
                    Step++;
                    Tutorial.main.Next(false);
                    // Sets the time scale to 0 again before panning to the water field at
                    // WaterFieldNAndM.
                    Time.timeScale = 0;
                    Timer = 2;
                    nextTime = 2;

                    CameraMovementStartPosition = playerController.transform.position;
                    CameraMovementEndPosition = FieldGeneration.main.GetFields()[(int)WaterFieldNAndM.x, (int)WaterFieldNAndM.y].transform.position;
                }
            }

            if (Step == 3)
            {
                Timer -= Time.unscaledDeltaTime;
                playerController.MoveCameraToPositionOnField(CameraMovementStartPosition, CameraMovementEndPosition, (nextTime - Timer) / nextTime);

                if (Timer <= 0)
                {
                    Step++;
                    Tutorial.main.Trigger(false);
                    Timer = 3;
                }
            }

            if (Step == 4)
            {
                Timer -= Time.unscaledDeltaTime;
                if (Timer <= 0)
                {
                    Step++;
                    Tutorial.main.Next(false);
                    Time.timeScale = 0;
                    Timer = 3;
                    nextTime = 3;
                    CameraMovementStartPosition = playerController.transform.position;
                    // Moves back to the centre field [n/2, m/2] and the controller's normal zoom
                    // over 3 s.
                    CameraMovementEndPosition = FieldGeneration.main.GetFields()[FieldGeneration.main.n / 2, FieldGeneration.main.m / 2].transform.position;

                    StartZoom = Camera.main.orthographicSize;
                    EndZoom = playerController.CameraZoomSize;
                }
            }

            if (Step == 5)
            {
                Timer -= Time.unscaledDeltaTime;
                playerController.MoveCameraToPositionOnField(CameraMovementStartPosition, CameraMovementEndPosition, (nextTime - Timer) / nextTime);
                playerController.ZoomCameraFromTo(StartZoom, EndZoom, (nextTime - Timer) / nextTime);

                if (Timer <= 0)
                {
                    Step++;
                    Tutorial.main.Trigger(false);
                    if (ElementPanel != null)
                    {
                        ElementPanelInstance = Instantiate(ElementPanel);
                        ElementPanelInstance.transform.SetParent(CollectionGUI.main.transform);
                        ElementPanelInstance.GetComponent<RectTransform>().localPosition = Vector3.zero;
                    }
                }
            }

            // The final click is ignored when it lands on the menu button or while the pause menu
            // is open.
            if (Step == 6 && Input.GetMouseButtonDown(0) && !checkForPauseButton() && !CanvasCollection.main.pauseMenu.gameObject.activeSelf)
            {
                playerController.enabled = true;
                Tutorial.main.Next(false);
                Tutorial.main.ExternalNext = false;

                if(ElementPanelInstance != null)
                {
                    Destroy(ElementPanelInstance);
                }

                // Reports completion before the object is destroyed on the next line.
                TrophySystem.Main.NotifyTutorialFinished();

                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Raycasts all UI under the mouse position and returns true if any hit is the menu button.
        /// </summary>
        private bool checkForPauseButton()
        {
            UnityEngine.EventSystems.PointerEventData eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            eventData.position = Input.mousePosition;

            List<UnityEngine.EventSystems.RaycastResult> raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventData, raycastResults);

            foreach (var item in raycastResults)
            {
                if (item.gameObject == CollectionUI.main.MenuButton.gameObject)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Triggers the unit element.
        /// </summary>
        /// <returns>The unit element.</returns>
        public Unit UnitElementTrigger()
        {
            // The first call with player-0 units present snapshots their types.
            if (LastUnitTyp.Count == 0)
            {
                foreach (Unit unit in Unit.UnitList)
                {
                    if (unit.Player == 0)
                        LastUnitTyp.Add(unit, unit.Type);
                }
            }

            foreach (Unit unit in Unit.UnitList)
            {
                if (unit.Player == 0)
                {
                    // Units that appear later are added with their current type, so a unit never
                    // triggers on the frame it is first seen.
                    if (!LastUnitTyp.ContainsKey(unit))
                        LastUnitTyp.Add(unit, unit.Type);
                    // The first player-0 unit whose type differs from its snapshot is returned.
                    // The snapshot is never updated, so it keeps being returned; null means no
                    // change yet.
                    if (LastUnitTyp[unit] != unit.Type)
                    {
                        return unit;
                    }
                }
            }
            return null;
        }
    }
}
