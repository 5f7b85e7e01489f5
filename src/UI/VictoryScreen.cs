/*
 * Shows the level time as mm:ss, with levelSeconds scaled by timeCounter in the range 0 to 1. A
 * click after the first second sets Skip on the Animator. ExecuteInEditMode makes Update run in
 * the editor too.
 */
using System;
using Brimerel.GenerationScripts;
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    [ExecuteInEditMode]
    public class VictoryScreen : MonoBehaviour
    {
        public static VictoryScreen main;

        public Text timeText;

        [Range(0f, 1f)]
        public float timeCounter;

        [HideInInspector] 
        public float levelSeconds;
        [HideInInspector] 
        public int starCounter; 
        
        private float timer = 0;
        
        // Use this for initialization
        void Start()
        {
            main = this;
        }

        private void Update()
        {
            // Unscaled time keeps counting even when the time scale is zero.
            timer += Time.unscaledDeltaTime;
            if (timer >= 1 && Input.GetMouseButtonDown(0))
               SpeedUp();
            
            // With levelSeconds 125 and timeCounter 0.5, this gives 62.5 seconds and shows
            // "01:02"; Minutes leaves out whole hours.
            var time = TimeSpan.FromSeconds(levelSeconds * VictoryScreen.main.timeCounter);
            timeText.text = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
        }

        public void SpeedUp()
        {
            GetComponent<Animator>().SetBool("Skip", true);
            
        }

        /// <summary>
        /// Stores the given id as the current star count.
        /// </summary>
        public void TriggerStar(int id)
        {
            starCounter = id;
        }





    }
}
