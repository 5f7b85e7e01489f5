/*
 * Defines the tutorial data assets and the step logic that applies them. A TutorialObject names
 * the trigger that starts a tutorial and an optional step run on skip. Each TutorialStep holds an
 * ordered list of actions and the trigger that ends it. When the controller reaches a step,
 * Initialize stores the controller and applies the actions in list order through HandleAction.
 * HandleAction maps each action type onto scene objects, controller flags, time, camera, audio or
 * level loading. GetTarget turns an action's target string into scene objects found by name, tag,
 * component type, or among the controller's own spawned objects.
 */
using Brimerel.Enumerations;
using Brimerel.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Brimerel.Singleplayer.NewTutorial
{
    #region Tutorial
    /// <summary>
    /// Asset that a level refers to; the controller starts at StartTrigger and runs
    /// SkipTutorialStep, if set, when the player skips.
    /// </summary>
    public class TutorialObject : ScriptableObject {
        public  TutorialStep    SkipTutorialStep;
        public  Trigger         StartTrigger;
    }
    #endregion

    #region Step
    /// <summary>
    /// One tutorial stage: its actions run together when it starts, and EndTrigger decides when the
    /// next stage begins.
    /// </summary>
    public class TutorialStep : ScriptableObject {
        #region Editor Variablen
        public string                   Name = string.Empty;
        public Color                    Color = Color.black;

        /// <summary>
        /// In the inspector, this field's context menu gets a Remove entry.
        /// </summary>
        [ContextMenuItem("Remove", "RemoveElement")]
        public List<TutorialAction>     Actions = new List<TutorialAction>();
        public UnityEngine.Object       Parent;

        /// <summary>
        /// Becomes the controller's current trigger right after this step's actions run; null ends
        /// the tutorial on the next frame.
        /// </summary>
        public Trigger                  EndTrigger;
        #endregion
        #region Variablen
        /// <summary>
        /// Set by Initialize. HandleAction relies on it, so actions must not be handled before
        /// Initialize.
        /// </summary>
        private TutorialController      tutorial;
        #endregion
        #region Initializer
        /// <summary>
        /// Actions run one after another in list order within a single frame, so a later action can
        /// target an object spawned by an earlier one.
        /// </summary>
        public virtual void Initialize(TutorialController controller) {
            tutorial = controller;

            foreach (TutorialAction action in Actions) {
                HandleAction(action);
            }
        }
        #endregion
        #region Action Functions
        /// <summary>
        /// Applies one action; a type with no case here does nothing.
        /// </summary>
        public virtual void HandleAction(TutorialAction action) {
            switch (action.Type) {
                case TutorialActionType.SetActivateObject: {
                        foreach (var result in GetTarget(action.TargetType, action.Target, tutorial)) {
                            result.SetActive(action.Flag);
                        }
                    }
                    break;
                case TutorialActionType.SendMessage: {
                        foreach (var result in GetTarget(action.TargetType, action.Target, tutorial)) {
                            // With DontRequireReceiver, targets without the named method are
                            // skipped without an error; the action's Value is the argument.
                            result.SendMessage(action.MethodName, action.Value, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    break;
                case TutorialActionType.SetAbilityToCreatePath: {
                        // The ability cases only set controller flags; their effect is read on the
                        // controller's next Update.
                        tutorial.PathCreationActivation = action.Flag;
                    }
                    break;
                case TutorialActionType.SetAbilityToMoveCamera: {
                        tutorial.CameraMovement = action.Flag;
                    }
                    break;
                case TutorialActionType.SetAbilityToZoom: {
                        tutorial.CameraZoom = action.Flag;
                    }
                    break;
                case TutorialActionType.Destroy: {
                        foreach (var result in GetTarget(action.TargetType, action.Target, tutorial)) {
                            // Destroying through the controller also drops the object from its
                            // spawned list, so later name searches no longer see it.
                            tutorial.DestroyInitialisedObject(result);
                        }
                    }
                    break;
                case TutorialActionType.Initialize: {
                        // The rotation comes from Euler angles in the action. The instance is
                        // renamed so that later CreatedFromMeByName lookups can match it.
                        var rotation = Quaternion.identity;
                        rotation.eulerAngles = action.TargetRotation;
                        GameObject obj = tutorial.InitialiseGameobject(action.Prefab, action.TargetPosition, rotation);
                        obj.name = action.PrefabName;
                    }
                    break;
                case TutorialActionType.InitializeUI: {
                        GameObject obj = tutorial.InitialiseGameobject(action.Prefab);
                        // With worldPositionStays false the prefab keeps its local layout under
                        // the UI root instead of its world position.
                        obj.transform.SetParent(CollectionUI.main.transform, false);
                    }
                    break;
                case TutorialActionType.SetGUIActive: {
                    CollectionGUI.main.gameObject.SetActive(action.Flag);
                    }
                    break;
                case TutorialActionType.SetTimeScale: {
                        // The value is written with a decimal point, whatever the device's culture.
                        // 0 freezes scaled time, while camera motion still runs on unscaled time.
                        Time.timeScale = float.Parse(action.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    break;
                case TutorialActionType.SetPlayerControllerActiv: {
                        tutorial.SetPlayerControllerActiv(action.Flag);
                    }
                    break;
                case TutorialActionType.AllowPathRemoving: {
                        tutorial.ArrowRemovingAllowed = action.Flag;
                    }
                    break;
                case TutorialActionType.SetLockCastleClick:
                {
                    // Only the first StartGameScript found is locked or unlocked.
                    FindObjectOfType<StartGameScript>().isLocked = action.Flag;
                    break;
                }
                case TutorialActionType.SendDebugMessage: {
                        Debug.Log(action.Value);
                    }
                    break;
                case TutorialActionType.SetCustomVariable: {
                        PlayerPrefSave.SetValueForCustomTutorialVariable(action.Key, action.Value);
                    }
                    break;
                case TutorialActionType.SendUIChanges: {
                        foreach (var result in GetTarget(action.TargetType, action.Target, tutorial)) {
                            // SendChanges is called on each component of the target that
                            // implements the interface, with the controller and the action's
                            // images and texts.
                            ExecuteEvents.Execute<ISendTutorialUIChanges>(result, null, (x, y) =>
                            x.SendChanges(tutorial, action.Images, action.Texts));
                        }
                    }
                    break;
                case TutorialActionType.MoveCameraToField: {
                        // The field's vector components are truncated to grid indices, so (3, 5)
                        // picks fields[3,5] and 2.9 would become 2; the camera moves to that
                        // field's position over the action's time.
                        tutorial.StartAutomaticCameraMovement(GenerationScripts.FieldGeneration.main.GetFields()[(int)action.Field.x, (int)action.Field.y].transform.position, action.Time);
                    }
                    break;
                case TutorialActionType.ZoomCamera: {
                        tutorial.StartAutoZoom(action.ZoomValue, action.Time);
                    }
                    break;
                case TutorialActionType.ResetAbility: {
                        ResetAbilityCooldown(action.Ability);
                    }
                    break;
                case TutorialActionType.MoveObject: {
                        foreach (var result in GetTarget(action.TargetType, action.Target, tutorial)) {
                            // A new MoveObject is added on every such action, so repeated actions
                            // on one object stack components.
                            MoveObject moveObj = result.AddComponent<MoveObject>();
                            moveObj.Move = true;
                            moveObj.TargetPosition = action.TargetPosition;
                            moveObj.TimeToFinish = action.TimeToFinish;
                            moveObj.useBezier = false;
                            moveObj.RotateToMovement = action.RotateToMovement;
                            moveObj.MaxRotationSpeed = action.MaxRotationSpeed;
                            moveObj.SetMovementMultipliere = action.SetWalkMultiplier;
                            moveObj.MultipliereName = action.AnimationEventName;
                        }
                    }
                    break;
                case TutorialActionType.MoveObjectBezier: {
                        foreach (var result in GetTarget(action.TargetType, action.Target, tutorial)) {
                            MoveObject moveObj = result.AddComponent<MoveObject>();
                            moveObj.Move = true;
                            moveObj.TargetPosition = action.TargetPosition;
                            // For the curve, the start position is captured now, when the
                            // component is added, not when it begins moving.
                            moveObj.startPos = moveObj.transform.position;
                            moveObj.bezierPoint = action.BezierPosition;
                            moveObj.useBezier = true;
                            moveObj.TimeToFinish = action.TimeToFinish;
                            moveObj.RotateToMovement = action.RotateToMovement;
                            moveObj.MaxRotationSpeed = action.MaxRotationSpeed;
                            moveObj.SetMovementMultipliere = action.SetWalkMultiplier;
                            moveObj.MultipliereName = action.AnimationEventName;
                        }
                    }
                    break;
                case TutorialActionType.RotateObject: {
                        foreach (var result in GetTarget(action.TargetType, action.Target, tutorial)) {
                            MoveObject moveObj = result.AddComponent<MoveObject>();
                            moveObj.Rotate = true;
                            moveObj.TargetRotation.eulerAngles = action.TargetRotation;
                            moveObj.TimeToFinish = action.TimeToFinish;
                        }
                    }
                    break;
                case TutorialActionType.SetAnimationTrigger: {
                        foreach (var result in GetTarget(action.TargetType, action.Target, tutorial)) {
                            Animator anim = result.GetComponent<Animator>();
                            if (anim != null) {
                                // A target without an Animator logs an error, and the loop goes on
                                // with the remaining targets.
                                anim.SetTrigger(action.AnimationEventName);
                            } else {
                                Debug.LogErrorFormat("TUTORIAL ERROR: {0} hat keinen Animator!!!", result.name);
                            }
                        }
                    }
                    break;
                case TutorialActionType.SetAnimationFloat: {
                        foreach (var result in GetTarget(action.TargetType, action.Target, tutorial)) {
                            Animator anim = result.GetComponent<Animator>();
                            if (anim != null) {
                                anim.SetFloat(action.AnimationEventName, float.Parse(action.AnimationEventValue, System.Globalization.CultureInfo.InvariantCulture));
                            } else {
                                Debug.LogErrorFormat("TUTORIAL ERROR: {0} hat keinen Animator!!!", result.name);
                            }
                        }
                    }
                    break;
                case TutorialActionType.SetAnimationBoolean: {
                        foreach (var result in GetTarget(action.TargetType, action.Target, tutorial)) {
                            Animator anim = result.GetComponent<Animator>();
                            if (anim != null) {
                                // bool.Parse accepts "true" or "false" in any letter case and
                                // throws on anything else.
                                anim.SetBool(action.AnimationEventName, bool.Parse(action.AnimationEventValue));
                            } else {
                                Debug.LogErrorFormat("TUTORIAL ERROR: {0} hat keinen Animator!!!", result.name);
                            }
                        }
                    }
                    break;
                case TutorialActionType.UnblockWin: {
                        FindObjectOfType<WinScreen>().UnBlockWin();
                    }
                    break;
                case TutorialActionType.SetTimeOfDay: {
                        TimeOfDay.SetTime(action.Daytime);
                    }
                    break;
                case TutorialActionType.PlaySoundEffect: {
                        // The clip plays on the controller's own AudioSource as a one-shot, so it
                        // overlaps other sounds.
                        tutorial.GetComponent<AudioSource>().PlayOneShot(action.AudioClip, action.AudioClipVolume);
                    }
                    break;
                case TutorialActionType.GoToSpecialLevel: {
                        LevelManager.main.LoadSpecialLevel(action.NextLevel);
                    }
                    break;
                case TutorialActionType.SetCutsceneMusic: {
                        // The fade target and duration are static fields on Audio, read by the
                        // Audio component found in the scene. The cutscene track is restarted only
                        // when it is being turned on.
                        Audio.cutsceneVolumeTarget = action.Flag;
                        Audio.cutsceneVolumeTime = action.AudioFadeVolumeTime;
                        FindObjectOfType<Brimerel.Audio>().cutsceneMusic.clip = action.AudioClip;
                        FindObjectOfType<Brimerel.Audio>().cutsceneMusic.volume = action.AudioClipVolume;
                        if (action.Flag) {
                            FindObjectOfType<Brimerel.Audio>().RestartCutsceneMusic();
                        }

                    }
                    break;
                case TutorialActionType.PlayNormalMusic: {
                        // Turning normal music on also restarts the in-game track; turning it off
                        // only sets the fade target.
                        Audio.musicVolumeTarget = action.Flag;
                        Audio.musicVolumeTime = action.AudioFadeVolumeTime;
                        if (action.Flag) {
                            FindObjectOfType<Brimerel.Audio>().RestartIngameMusic();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Takes a type and a identifier to build a list of GameObjects that match the information of the given parameters
        /// </summary>
        /// <param name="TargetType">The type of how to search</param>
        /// <param name="Target">The identifier used</param>
        public static List<GameObject> GetTarget(TutorialActionTargetType TargetType, string Target, TutorialController tutorial) {
            // The list can hold null, for example when FindByName matches nothing or
            // FindFirstByType finds no component, and callers iterate it as it is.
            List<GameObject> targetList = new List<GameObject>();

            switch (TargetType) {
                case TutorialActionTargetType.FindByName: {
                        // GameObject.Find matches only active objects.
                        targetList.Add(GameObject.Find(Target));
                    }
                    break;
                case TutorialActionTargetType.FindAllByTag: {
                        // Resources.FindObjectsOfTypeAll also returns inactive objects and assets,
                        // and the scene check keeps only objects in the active scene, so inactive
                        // tagged objects can be targeted.
                        foreach (GameObject obj in Resources.FindObjectsOfTypeAll<GameObject>())
                            if (obj.scene == SceneManager.GetActiveScene() && obj.tag == Target)
                                targetList.Add(obj);
                    }
                    break;
                case TutorialActionTargetType.FindByTag: {
                        foreach (GameObject obj in Resources.FindObjectsOfTypeAll<GameObject>())
                            if (obj.scene == SceneManager.GetActiveScene() && obj.tag == Target) {
                                targetList.Add(obj);
                                // FindByTag keeps only the first matching object.
                                break;
                            }
                    }
                    break;
                case TutorialActionTargetType.FindAllByType: {
                        // Target must be a component type name that Type.GetType can resolve; each
                        // found component gives its object.
                        foreach (Component component in FindObjectsOfType(System.Type.GetType(Target)))
                            targetList.Add(component.gameObject);
                    }
                    break;
                case TutorialActionTargetType.FindFirstByType: {
                        // Type.GetType resolves a plain name only in the calling assembly or the
                        // core library; other types need an assembly-qualified name.
                        Component component = (Component)FindObjectOfType(System.Type.GetType(Target));
                        targetList.Add(component != null ? component.gameObject : null);
                    }
                    break;
                case TutorialActionTargetType.CreatedFromMeByName: {
                        foreach (var initialisedObject in tutorial.GetInitialisedObjects()) {
                            // This is a substring match: "Arrow" finds "Arrow" and "Arrow(Clone)",
                            // since Unity appends "(Clone)" to instances that are not renamed.
                            if (initialisedObject.name.Contains(Target)) {
                                targetList.Add(initialisedObject);
                            }
                        }
                    }
                    break;
                case TutorialActionTargetType.LastCreated: {
                        // This targets the most recent object the controller spawned.
                        targetList.Add(tutorial.GetInitialisedObjects()[tutorial.GetInitialisedObjects().Length-1]);
                    }
                    break;
            }

            return targetList;
        }

        /// <summary>
        /// Finds the skill's UI button by its tag and resets its cooldown to zero.
        /// </summary>
        private void ResetAbilityCooldown(SkillType type) {
            AbilityButton button = null;
            switch (type) {
                case SkillType.Thorns: {
                        button = GameObject.FindGameObjectWithTag("ThornsButton").GetComponent<AbilityButton>();
                    }
                    break;
                case SkillType.Meteor: {
                        button = GameObject.FindGameObjectWithTag("MeteorButton").GetComponent<AbilityButton>();
                    }
                    break;
                case SkillType.Blizzard: {
                        button = GameObject.FindGameObjectWithTag("BlizzardButton").GetComponent<AbilityButton>();
                    }
                    break;
            }
            button.ResetCooldownToZero();
        }
        #endregion
    }
    #endregion
}
