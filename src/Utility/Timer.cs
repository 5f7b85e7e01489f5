using UnityEngine;

namespace Brimerel.Utility { 
/// <summary>
    /// Ein Timer um die dauer des Spieles zubestimmen
    /// </summary>
    public class Timer : MonoBehaviour
    {
        private const string GameObjectName = "Timer";

        public static Timer main = null;
        public static int staticID;

        float TimerTime;

        // Use this for initialization
        void Start()
        {
            // main is set in Start, so it is not set until the timer's first frame, not straight
            // after newTimer.
            main = this;
            TimerTime = 0;
        }

        // Update is called once per frame
        void Update()
        {
            // Time.deltaTime follows Time.timeScale, so time with a timeScale of 0 is not counted.
            TimerTime += Time.deltaTime;
        }

        /// <summary>
        /// Gibt die Gespielte Zeit als Float wieder
        /// </summary>
        public float MyTime()
        {
            return TimerTime;
        }
        /// <summary>
        /// Erstellt einen neuen Timer
        /// </summary>
        public static Timer newTimer()
        {
            // The counter gives each GameObject its own name: Timer1, Timer2 and so on.
            staticID++;
            GameObject g = new GameObject(GameObjectName + staticID.ToString());
            Timer t = g.AddComponent<Timer>();
            return t;
        }
    }
}
