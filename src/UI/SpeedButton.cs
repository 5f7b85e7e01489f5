/*
 * Toggles game speed between minSpeed and maxSpeed by writing Time.timeScale, playing an animator
 * trigger and a sound for each state. Start caches the Animator and calls OnEnable again, because
 * on first activation OnEnable runs before Start while animator is still null. Once
 * DisableSpeedButton has run, any later enabling switches the object off again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    public class SpeedButton : MonoBehaviour
    {
        Animator animator;
        bool speedup = false;
        public float minSpeed = 1;
        public float maxSpeed = 2;
        public AudioSource speedFast;
        public AudioSource speedNormal;
        public bool Disabled = false;

        void Start()
        {
            animator = GetComponent<Animator>();
            // Replays the trigger for the current state now that the animator is known.
            OnEnable();
        }

        public void DisableSpeedButton()
        {
            Disabled = true;
            gameObject.SetActive(false);
        }

        void OnEnable()
        {
            if (Disabled)
                gameObject.SetActive(false);

            // Guards the first OnEnable, which runs before Start has fetched the Animator.
            if (animator == null) return;
            if (speedup)
                animator.SetTrigger("Enable");
            else
                animator.SetTrigger("Disable");
        }

        public void ToggleSpeed()
        {
            speedup = !speedup;
            if (speedup)
            {
                animator.SetTrigger("Enable");
                // Stopping first restarts the clip from the beginning even if it is still playing.
                speedFast.Stop();
                speedFast.Play();
            }
            else
            {
                animator.SetTrigger("Disable");
                speedNormal.Stop();
                speedNormal.Play();
            }

            Time.timeScale = CurrentSpeed;
        }

        public float CurrentSpeed
        {
            get
            {
                return speedup ? maxSpeed : minSpeed;
            }
        }
    }
}
