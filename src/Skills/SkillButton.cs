/*
 * Shows a skill's name on a UI button. While the Button component is disabled, the label counts
 * down the cooldown, and the button is enabled again when the cooldown ends. A click sends
 * _FunctionName to _ObjectWithFunction through SendMessage, with this button as the argument, and
 * skillIsActivated restarts the countdown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.Skills
{
    public class SkillButton : MonoBehaviour
    {
        [SerializeField]
        private Text _ButtonText;
        [SerializeField]
        private float _Cooldown = 5f;
        [SerializeField]
        private GameObject _ObjectWithFunction;
        [SerializeField]
        private string _FunctionName;
        [SerializeField]
        private string _SkillName;
        private float Timer;

        private void Start()
        {
            _ButtonText.text = _SkillName;
        }

        private void Update()
        {
            // A cooldown of -1 leaves the button disabled. The label shows the truncated remaining
            // time plus one; for example, 5 - 0.3 gives (int)4.7 + 1 = 5.
            if (!GetComponent<Button>().enabled && _Cooldown != -1)
            {
                Timer += Time.deltaTime;
                _ButtonText.text = ((int)(_Cooldown - Timer) + 1).ToString();
                if (Timer >= _Cooldown)
                {
                    GetComponent<Button>().enabled = true;
                    _ButtonText.text = _SkillName;
                }
            }
        }

        public void SkillButtonClick()
        {
            _ObjectWithFunction.SendMessage(_FunctionName, this);
        }

        public void skillIsActivated()
        {
            Timer = 0f;
            GetComponent<Button>().enabled = false;
        }

        public void SetCooldown(float cooldown)
        {
            _Cooldown = cooldown;
        }
    }
}
