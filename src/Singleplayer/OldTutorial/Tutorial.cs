/*
 * Runs a scripted tutorial for the singleplayer level whose name matches a configured
 * TutorialLevel entry. After field generation, StartTutorial picks that entry. Update then polls
 * the current step's trigger and opens a dialog panel, which normally pauses time. Each mouse
 * release moves through the step's dialog elements until Next hides the panel and moves to the
 * following step. Other code can fire FunctionCall steps through Trigger, and the static main
 * points at the most recently awoken instance.
 */
using System;
using System.Collections.Generic;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.UI;
using Brimerel.UnitScripts;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Brimerel.Singleplayer.OldTutorial
{
	public class Tutorial : MonoBehaviour
	{
		public static Tutorial main;
		/// <summary>
		/// Raised only after a click-driven Next in Update; calls to Next from other code do not
		/// raise it.
		/// </summary>
		public event EventHandler<TutorialClickNotifiere> TutorialClickNotifications;

		[SerializeField]
		private GameObject DefaultTutorialTextPanel;
		public GameObject currentTutorialTextPanel;
		public TutorialLevel[] Tutorials;


		private SP_FieldGeneration fieldgeneration;
		private TutorialLevel currentTutorial;

		private int currentStep;
		private bool FunctionTrigger;
		private bool isStarted;
		/// <summary>
		/// When true, mouse clicks no longer advance the dialog, so only outside calls to Next move
		/// it on.
		/// </summary>
		public bool ExternalNext;
		/// <summary>
		/// Set by Next and Trigger. When true, the next panel opened by openTutorialPanel runs at
		/// time scale 1 instead of 0.
		/// </summary>
		private bool dontStopTime;

		/// <summary>
		/// Index into the current step's Dialog array; reset to 0 each time a step's panel opens.
		/// </summary>
		private int DialogIndex;

		/// <summary>
		/// Snapshot of each unit's type for the KnightGetElement trigger. It is cleared when a step
		/// ends, so the next step compares against fresh types.
		/// </summary>
		private Dictionary<Unit, Unit.UnitType> LastUnitTyp = new Dictionary<Unit, Unit.UnitType>();

		private void Awake ()
		{
			main = this;
			// Subscribes to a static event, so StartTutorial runs after each field generation.
			FieldGeneration.AfterGenerationEvent += StartTutorial;
		}

		public void StartTutorial ()
		{
			Dictionary<string, TutorialLevel> dic = new Dictionary<string, TutorialLevel> ();
			Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject> ();
			foreach (TutorialLevel tL in Tutorials) {
				// Dictionary.Add throws on a repeated key, so every entry needs a distinct
				// LevelName.
				dic.Add (tL.LevelName, tL);
				if (tL.SpecialTutorialPrefab != null) {
					prefabs.Add (tL.LevelName, tL.SpecialTutorialPrefab);
				}
			}
			fieldgeneration = PlayerController.main.GetComponent<SP_FieldGeneration> ();

			if (fieldgeneration != null && dic.ContainsKey (fieldgeneration.Level.Name)) {
				if (prefabs.ContainsKey (fieldgeneration.Level.Name)) {
					Instantiate (prefabs [fieldgeneration.Level.Name]);
				}
				isStarted = true;
				currentTutorial = dic [fieldgeneration.Level.Name];
			} else {
				// No matching level: disabling the component stops Update, so no tutorial runs for
				// this level.
				this.enabled = false;
			}
		}

		private void Update ()
		{
			if (isStarted) {
				// A click advances only if all of these hold: the panel is showing, clicks are not
				// handed to outside code, the release is not over the menu button, and the pause
				// menu is closed.
				if (currentTutorialTextPanel != null && currentTutorialTextPanel.activeSelf && !ExternalNext && Input.GetMouseButtonUp (0)
				    && !checkForPauseButton () && !CanvasCollection.main.pauseMenu.gameObject.activeSelf) {
					Next ();
					if (TutorialClickNotifications != null) {
						TutorialClickNotifications (this, new TutorialClickNotifiere ());
					}
				}
				// Polled every frame even while the panel is open. For FunctionCall this consumes
				// the flag, so a Trigger call made during the step's own dialog is used up without
				// opening anything. Once currentStep passes the last index, no trigger is checked.
				if (currentStep < currentTutorial.TutorialSteps.Length && checkTrigger (currentTutorial.TutorialSteps [currentStep].Trigger)) {
					if (currentTutorialTextPanel == null || !currentTutorialTextPanel.activeSelf) {
						openTutorialPanel ();
					}
				}
			}
		}

		/// <summary>
		/// Raycasts the UI under the mouse and reports whether the menu button is among the hits,
		/// so pressing it does not also advance the dialog.
		/// </summary>
		private bool checkForPauseButton ()
		{
			PointerEventData pointer = new PointerEventData (EventSystem.current);
			pointer.position = Input.mousePosition;
			List<RaycastResult> results = new List<RaycastResult> ();
			EventSystem.current.RaycastAll (pointer, results);
			foreach (RaycastResult result in results) {
				if (result.gameObject == CollectionUI.main.MenuButton.gameObject) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Conditions are tested as current states on every poll. FunctionCall is the exception: it
		/// clears its flag when read.
		/// </summary>
		private bool checkTrigger (TutorialTrigger trigger)
		{
			switch (trigger) {
			case TutorialTrigger.LevelStart:
				return true;

			case TutorialTrigger.KnightSpawn:
				if (Unit.UnitList.Count > 0) {
					return true;
				}
				break;

			case TutorialTrigger.FunctionCall:
				if (FunctionTrigger) {
					FunctionTrigger = false;
					return true;
				}
				break;

			case TutorialTrigger.KnightAttacks:
				foreach (Unit unit in Unit.UnitList) {
					if (unit.attack) {
						return true;
					}
				}
				break;

			case TutorialTrigger.KnightAttacksBase:
				foreach (Unit unit in Unit.UnitList) {
					if (unit.attack && unit.attack_Base) {
						return true;
					}
				}
				break;

			case TutorialTrigger.KnightGetElement:
				// The first check after a step ends stores every unit's current type. Later checks
				// add newly seen units and fire once any stored type differs from that unit's
				// present type.
				if (LastUnitTyp.Count == 0) {
					foreach (Unit unit in Unit.UnitList) {
						LastUnitTyp.Add (unit, unit.Type);
					}
				}
				foreach (Unit unit in Unit.UnitList) {
					if (!LastUnitTyp.ContainsKey (unit)) {
						LastUnitTyp.Add (unit, unit.Type);
					}
					if (LastUnitTyp [unit] != unit.Type) {
						return true;
					}
				}
				break;
			}
			return false;
		}

		private void openTutorialPanel ()
		{
			
			// Uses the field set by the last Next or Trigger call and resets it, so the skip
			// applies to one opening.
			if (!dontStopTime) {
				Time.timeScale = 0.0f;
			} else {
				Time.timeScale = 1.0f;
				dontStopTime = false;
			}
			// The step needs at least one dialog element here.
			DialogElement dialog = currentTutorial.TutorialSteps [currentStep].Dialog [0];
			DialogIndex = 0;
			editDialogPanel (dialog);
		}

		private void editDialogPanel (DialogElement dialog)
		{
			// Hides the previous panel first, so switching between a special panel and the default
			// one leaves only one visible.
			if (currentTutorialTextPanel != null) {
				currentTutorialTextPanel.SetActive (false);
			}
			if (dialog.SpecialTutorialDialogPanel != null) {
				currentTutorialTextPanel = dialog.SpecialTutorialDialogPanel;


			} else {
				currentTutorialTextPanel = DefaultTutorialTextPanel;
			}
			currentTutorialTextPanel.SetActive (true);
			// The panel must have children named DialogText, LeftImage, RightImage, LeftTalkerName
			// and RightTalkerName, and each name object's first child must hold its Text.
			Text action = currentTutorialTextPanel.transform.FindChild ("DialogText").GetComponent<Text> ();

			Image left = currentTutorialTextPanel.transform.FindChild ("LeftImage").GetComponent<Image> ();
			Image right = currentTutorialTextPanel.transform.FindChild ("RightImage").GetComponent<Image> ();
			if (dialog.LeftImage != null) {
				left.enabled = true;
				left.sprite = dialog.LeftImage;
			} else {
				left.enabled = false;
			}
			if (dialog.RightImage != null) {
				right.enabled = true;
				right.sprite = dialog.RightImage;
			} else {
				right.enabled = false;
			}
			GameObject leftName = currentTutorialTextPanel.transform.FindChild ("LeftTalkerName").gameObject;
			GameObject rightName = currentTutorialTextPanel.transform.FindChild ("RightTalkerName").gameObject;
			// Only the speaking side's name plate is shown; the two images are set independently
			// of the talker.
			if (dialog.talker == DialogElement.Talker.left) {
				Text leftText = leftName.transform.GetChild (0).GetComponent<Text> ();
				leftName.SetActive (true);
				rightName.SetActive (false);
				leftText.text = LanguageSystem.GetString(dialog.TalkerName);
			} else {
				Text rightText = rightName.transform.GetChild (0).GetComponent<Text> ();
				rightName.SetActive (true);
				leftName.SetActive (false);
				rightText.text = LanguageSystem.GetString(dialog.TalkerName);
			}
			action.text = LanguageSystem.GetString(dialog.DialogText);
		}

		public void Next (bool dontStopTime = false)
		{
			// The field keeps this value after a step ends, so Next(true) on a step's last dialog
			// also lets the next step's panel open without pausing.
			this.dontStopTime = dontStopTime;
			DialogIndex++;
			if (DialogIndex < currentTutorial.TutorialSteps [currentStep].Dialog.Length) {

				if (!dontStopTime) {
					Time.timeScale = 0.0f;
				} else {
					Time.timeScale = 1.0f;
					dontStopTime = false;
				}
				DialogElement dialog = currentTutorial.TutorialSteps [currentStep].Dialog [DialogIndex];
				editDialogPanel (dialog);
			} else {
				// Step finished: time resumes at the speed button's current speed and the step
				// index moves on.
				LastUnitTyp.Clear ();
				Time.timeScale = CollectionUI.main.speedButton.CurrentSpeed;
				currentTutorialTextPanel.SetActive (false);
				currentStep++;
			}
		}

		public void Trigger (bool dontStopTime = false)
		{
			this.dontStopTime = dontStopTime;
			// Read and cleared by checkTrigger on a later Update when the current step uses
			// FunctionCall.
			FunctionTrigger = true;
		}

		/// <summary>
		/// One line of dialog. A null SpecialTutorialDialogPanel uses the default panel, and a null
		/// image hides that side's picture.
		/// </summary>
		[Serializable]
		public struct DialogElement
		{
			public GameObject SpecialTutorialDialogPanel;
			public Sprite LeftImage;
			public Sprite RightImage;
			public Talker talker;
			public string TalkerName;
			[Brimerel.Enumerations.LanguageKey]
			public string DialogText;

			public enum Talker{
				left = 0,
				right,
			}
		}

		/// <summary>
		/// Matched to the loaded level by LevelName; SpecialTutorialPrefab, if set, is instantiated
		/// once when the tutorial starts.
		/// </summary>
		[Serializable]
		public struct TutorialLevel
		{	
			public string LevelName;
			public TutorialPoint[] TutorialSteps;
			public GameObject SpecialTutorialPrefab;
		}

		[Serializable]
		public struct TutorialPoint
		{
			public TutorialTrigger Trigger;
			public DialogElement[] Dialog;
		}


		/// <summary>
		/// Unity serializes enum fields by number, so changing values or order remaps the triggers
		/// stored in existing steps.
		/// </summary>
		public enum TutorialTrigger
		{
			LevelStart = 0,
			KnightSpawn,
			KnightAttacks,
			KnightGetElement,
			KnightAttacksBase,
			FunctionCall,
		}

		public class TutorialClickNotifiere : EventArgs
		{
		}

		/// <summary>
		/// This Method converts a World Space Position to a UI Element Position
		/// </summary>
		/// <param name="canvas">The Canvas that Shows the UI Element</param>
		/// <param name="Worldposition">The Position in World Space</param>
		/// <param name="UIElement">The UI element to modify it's position</param>
		public static void SetUIElementToWorldPosition (Canvas canvas, Vector3 Worldposition, GameObject UIElement)
		{
			RectTransform UIRectTransform = UIElement.GetComponent<RectTransform>();
			Vector2 screenPosition;
			// Projects the world point through Camera.main, then maps that screen point into the
			// canvas's local space using the canvas's own camera. Z is zeroed to keep the element
			// on the canvas plane.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.
				GetComponent<RectTransform>(),Camera.main.WorldToScreenPoint(Worldposition),
				canvas.worldCamera, out screenPosition);
			UIRectTransform.localPosition = new Vector3(screenPosition.x, screenPosition.y, 0);
			UIRectTransform.rotation = Quaternion.identity;
		}
	}
}
