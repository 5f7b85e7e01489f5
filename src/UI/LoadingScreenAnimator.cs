/*
 * Plays the loading screen's cloud transition. Start stores the instance in the static main field,
 * gives both cloud images one shared copy of the cloud material and fades in. Update then feeds
 * the animated cloudBrighness value into that material. FadeIn and FadeOut fire animator triggers
 * along with their sounds and audio fades.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    public class LoadingScreenAnimator : MonoBehaviour
    {
        public static LoadingScreenAnimator main;

        public Image cloudRight;
        public Image cloudLeft;

        public Material cloudMaterial;
        public float cloudBrighness;

        public AudioSource fadein;
        public AudioSource fadeout;

        private Animator animator;

        private Material mat;

        private void Start()
        {
            main = this;
            animator = GetComponent<Animator>();
            // Instantiating makes a separate copy, so brightness changes do not alter the material
            // asset; both clouds share this copy.
            mat = Instantiate(cloudMaterial);
            cloudRight.material = mat;
            cloudLeft.material = mat;
            FadeIn();
        }

        private float emergencyTimer = 0;
        void Update()
        {
            // Brightness is applied only after 0.1 seconds of unscaled time, which still advances
            // while time scale is zero; squaring maps 0-1 onto 0-0.5, so 0.5 gives 0.125.
            if (emergencyTimer >= 0.1f)
            {
                mat.SetFloat("_Brightness", Mathf.Lerp(0, 0.5f, Mathf.Pow(cloudBrighness, 2)));
            }
            else
            {
                emergencyTimer += Time.unscaledDeltaTime;
            }
        }

        public void FadeIn()
        {
            animator.SetTrigger("FadeIn");
            fadein.Play();
            Audio.FadeIn(false);
        }

        public void FadeOut(bool videoPlayed = false, bool fadeAudio = true)
        {
            print("Fade Clouds out");
            animator.SetTrigger("FadeOut");
            // With videoPlayed true only the animator trigger fires; fadeAudio matters only when
            // no video played.
            if (!videoPlayed)
            {
                fadeout.Play();

                if (fadeAudio)
                {
                    Audio.FadeOut(false);
                }
            }
        }
    }
}
