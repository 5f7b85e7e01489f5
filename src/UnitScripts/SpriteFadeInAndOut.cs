using UnityEngine;

namespace Brimerel.UnitScripts
{
    // A class for fading in and out a sprite on a unit
    public class SpriteFadeInAndOut : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private float fadeInTime = 0.2f;
        [SerializeField] private float stayTime = 0.2f;

        private Color color = new Color();
        private Vector3 startPosition;
        private Vector3 fixedPosition;
        private float Timer;
        private int currentStep; //0 = fadein. 1 wait. 2 fadeout.

        // Unity's function to initialize on load, before the first OnEnable
        private void Awake()
        {
            startPosition = transform.localPosition;
        }

        // Unity's function called when this object gets enabled
        private void OnEnable()
        {
            // Set the sprite renderer to enabled
            spriteRenderer.enabled = true;
            // Every enable, the first too, resets to the position captured in Awake.
            transform.localPosition = startPosition;
            // The world position is captured here and reapplied every frame, so the sprite stays
            // put while its parent moves.
            fixedPosition = transform.position;
            // Set the Alpha on image to zero
            color = spriteRenderer.color;
            color.a = 0;
            spriteRenderer.color = color;
            // Timer and step set to default values
            Timer = 0;
            currentStep = 0;
        }

        // Unity's function to called every tick
        private void Update()
        {
            transform.position = fixedPosition;

            Timer += Time.deltaTime;

            //Fade in
            if (currentStep == 0)
            {
                // Lerp clamps its factor, so alpha never goes past 1 even when Timer overshoots.
                color.a = Mathf.Lerp(0, 1, Timer / fadeInTime);
                spriteRenderer.color = color;
                if (Timer >= fadeInTime)
                {
                    currentStep += 1;
                    // Timer restarts for each step, and any overshoot from the previous frame is
                    // dropped.
                    Timer = 0;
                }
            }

            //Wait
            if (currentStep == 1 && Timer >= stayTime)
            {
                currentStep += 1;
                Timer = 0;
            }

            //Fade out
            if (currentStep == 2)
            {
                // Fade out reuses fadeInTime, while stayTime controls only the wait.
                color.a = Mathf.Lerp(1, 0, Timer / fadeInTime);
                spriteRenderer.color = color;
                if (Timer >= fadeInTime)
                {
                    // Deactivating stops Update, and the next enable restarts at step 0 with alpha
                    // 0.
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
