/*
 * Describes tutorial steps in two parts: how a step finds its target objects and what action it
 * then performs on them.
 */
using UnityEngine;

namespace Brimerel.Enumerations
{
    /// <summary>
    /// How a target is located: by name, type or tag, either the first match or all matches, or by
    /// what was created.
    /// </summary>
    public enum TutorialActionTargetType
    {
        CreatedFromMeByName,
        FindAllByType,
        FindFirstByType,
        FindByName,
        FindByTag,
        FindAllByTag,
        LastCreated
    };
    /// <summary>
    /// The operation a step performs, from sending messages and toggling abilities to moving the
    /// camera, animating objects and changing music.
    /// </summary>
    public enum TutorialActionType
    {
        Initialize,
        SendMessage,
        Destroy,
        SetAbilityToCreatePath,
        SetAbilityToMoveCamera,
        SetAbilityToZoom,
        SetActivateObject,
        SetTimeScale,
        SetPlayerControllerActiv,
        SetLockCastleClick,
        SendDebugMessage,
        SendUIChanges,
        InitializeUI,
        SetGUIActive,
        SetCustomVariable,
        MoveCameraToField,
        ZoomCamera,
        ResetAbility,
        MoveObject,
        RotateObject,
        SetAnimationTrigger,
        SetAnimationFloat,
        SetAnimationBoolean,
        AllowPathRemoving,
        UnblockWin,
        SetTimeOfDay,
        MoveObjectBezier,
        PlaySoundEffect,
        GoToSpecialLevel,
        PlayNormalMusic,
        SetCutsceneMusic
    }
}
