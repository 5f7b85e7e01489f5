/*
 * Turns the gameplay audio snapshot on when its own clock passes startDelay and off when it passes
 * startDelay + duration, counting scaled or unscaled time from its first Update.
 */
using UnityEngine;

namespace Brimerel
{
    public class GameplaySoundFader : MonoBehaviour
    {
        public float startDelay;
        public float duration;
        public bool unscaledTime;

        private float time;

        #region Messages
        private void Update()
        {
            float deltaTime = unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            // Each switch fires only on the single frame whose step crosses its mark.
            if (time <= startDelay && time + deltaTime > startDelay)
                Audio.GameplaySnapshot = true;

            if (time <= startDelay + duration && time + deltaTime > startDelay + duration)
                Audio.GameplaySnapshot = false;

            time += deltaTime;
        }
        #endregion
    }
}
