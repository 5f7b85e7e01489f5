/*
 * Invoke fires one of two Inspector-set events, depending on whether Timer.main.MyTime() is still
 * below the time threshold.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Brimerel.Utility;

namespace Brimerel.UI
{
    public class TimerConditions : MonoBehaviour
    {
        public float time = 10;
        [SerializeField]
        private UnityEvent m_BeforeTimer = new UnityEvent();
        [SerializeField]
        private UnityEvent m_AfterTimer = new UnityEvent();

        public void Invoke()
        {
            print(Timer.main.MyTime());
            // A value exactly equal to time counts as after the timer.
            if (Timer.main.MyTime() < time)
            {
                m_BeforeTimer.Invoke();
            }
            else
            {
                m_AfterTimer.Invoke();
            }
        }
    }
}
