using UnityEngine;

namespace Brimerel.UI
{
    /// <summary>
    /// On/off switch of the options screen. A click (Toggle, wired to its button) slides the knob
    /// over switchTime; SetStateImmediate puts it in place at once. Unscaled time, so it also moves
    /// while the game is paused.
    /// </summary>
    public class CustomToggle : MonoBehaviour
    {
        public Transform knob;
        public Vector3 offPosition;
        public Vector3 onPosition;
        public float switchTime = 0.15f;

        public bool IsActive { get; private set; }

        private float knobPosition;

        public void Toggle()
        {
            IsActive = !IsActive;
        }

        public void SetStateImmediate(bool active)
        {
            IsActive = active;
            knobPosition = active ? 1 : 0;
            knob.localPosition = active ? onPosition : offPosition;
        }

        void Update()
        {
            float step = Time.unscaledDeltaTime / switchTime;
            knobPosition = Mathf.Clamp01(knobPosition + (IsActive ? step : -step));
            knob.localPosition = Vector3.Lerp(offPosition, onPosition, knobPosition);
        }
    }
}
