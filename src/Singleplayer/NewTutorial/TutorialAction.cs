using Brimerel.Enumerations;
using Brimerel.LevelScripts;
using System.Collections.Generic;
using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Serializable datastruct with all necessary information for exeting one action.
    /// All attributes will be set if it belongs to the overgiven actiontype
    /// </summary>
    [System.Serializable]
    public class TutorialAction
    {
        // Kind of action that should be executed
        public TutorialActionType Type;

        // Type of the target
        public TutorialActionTargetType TargetType;
        // Target aim gameobject
        public string Target;

        // Flag for used with the type ActivateObject
        public bool Flag;

        // Prefab that should be shown
        public GameObject Prefab;
        // Name of the prefab that should be set for deletion
        public string PrefabName;
        // Method on Target that should be invoked
        public string MethodName;

        // Key and value that should be written
        public string Key;
        /// <summary>
        /// Key and Value are written as a custom tutorial variable, which ExitTrigger compares
        /// against.
        /// </summary>
        public string Value;

        // List of sprites that should be shown
        public List<Sprite> Images;
        // List of texts that should be shown
        public List<UILanguageText> Texts;

        // Field a skill should be used on
        public Vector2 Field;

        // Value for zoomaction
        public float ZoomValue;

        // Timecount for certain actions
        public float Time;

        // Time needed to execute an movement or rotation
        public float TimeToFinish = 2f;

        // Skill that should be shown as preview
        public SkillType Ability;

        // Position the object should move in
        public Vector3 TargetPosition;
        // Rotationoffset the object should rotate in
        public Vector3 TargetRotation;

        // Name of the animationevent on the object
        public string AnimationEventName;
        // Value that should be set for the animationevent
        public string AnimationEventValue;

        // Disction time for cameraticker
        public float Daytime;

        // Should the movement have a rotation during the move?
        public bool RotateToMovement;
        // How much degree should be rotated in the time window
        public float MaxRotationSpeed;

        // Should use the movmentdistance for multipliere as rotation offset?
        public bool SetWalkMultiplier;

        // Middle of the bezier curve if the movement shoult be an arc
        public Vector3 BezierPosition;

        // Clip that should be played
        public AudioClip AudioClip;
        // Fading option
        public float AudioClipVolume;
        /// <summary>
        /// AudioFadeVolumeTime is the time taken to fade the volume.
        /// </summary>
        public float AudioFadeVolumeTime;

        // Level that should be loaded
        public Level NextLevel;
    }
}
