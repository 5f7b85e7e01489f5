/*
 * The trigger kinds that a tutorial step can wait on, such as time, clicks, camera movement, unit
 * and ability events on fields, or a won game.
 */
using UnityEngine;

namespace Brimerel.Enumerations
{
    public enum TriggerType
    {
        TimeTrigger,
        WaitForStartAnimationTrigger,
        WaitForCastleClick,
        WaitForSpecialPath,
        Condition,
        ClickTrigger,
        ExitTrigger,
        ButtonClickTrigger,
        WaitForCameraMovement,
        WaitForZoom,
        UnitOnField,
        AbilityUsedOnField,
        UnitGetsElement,
        WaitForGameWon
    }
}
