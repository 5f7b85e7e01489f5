/*
 * Holds the values WorldController's unlock reveal reads each frame: the fade, the camera speed
 * and two finish flags.
 */
using UnityEngine;

namespace Brimerel
{
    public class UiLockPropertyLinker : MonoBehaviour
    {
        [Range(0, 1)]
        public float AnimWorldFadeIn;
        public float AnimCameraSpeed;

        public bool finished;

        public bool finishedWithWait;

    }
}
