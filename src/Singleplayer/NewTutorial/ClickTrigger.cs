using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for triggering a tutorial event on releasing the left mouse button
    /// </summary>
    public class ClickTrigger : Trigger
    {
        public override bool checkTrigger()
        {
            // This is true only in the frame the left button is released, so it must be checked
            // every frame or the click is missed.
            return Input.GetMouseButtonUp(0);
        }
    }
}
