/*
 * Cycles Time.timeScale through 1, 2 and 4 on each UpdateSpeed call and shows the factor on a
 * button as "x" followed by the number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    public class SpeedUpScript : MonoBehaviour
    {
        public Text ButtonText;
        int currentSpeed = 1;

        // Use this for initialization
        void Start()
        {
            // Cast truncates, so a timeScale of 1.5 shows as 1.
            currentSpeed = (int)Time.timeScale;
            displaySpeed();
        }

        public void UpdateSpeed()
        {
            // At 4, doubling would give 8, so the cycle returns to 1.
            if (currentSpeed < 4)
            {
                currentSpeed *= 2;
                Time.timeScale = currentSpeed;
            }
            else
            {
                currentSpeed = 1;
                Time.timeScale = currentSpeed;
            }
            displaySpeed();
        }

        void displaySpeed()
        {
            ButtonText.text = "x" + currentSpeed;
        }
    }
}
