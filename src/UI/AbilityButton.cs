/*
 * Ability button whose cooldown counts down while FieldGeneration.main.running, shown through the
 * fill of four images. Crossing zero plays a sound and an Animator trigger, and only then can the
 * button be clicked. A press releases sibling ability buttons and sends functionName to
 * functionObject, and a second press sends deaktivateSkill instead. ReduceCooldown lets other code
 * shorten the wait and spawns a small activation animation, at most once per smallActivationTime.
 * Because of ExecuteInEditMode, outside play mode the editor previews the cooldown from
 * initCooldownFactor.
 */
using UnityEngine;
using UnityEngine.UI;
using Brimerel.GenerationScripts;
using Brimerel.AudioScripts;

namespace Brimerel.UI {
    [RequireComponent(typeof(Button))]
    [ExecuteInEditMode]
    public class AbilityButton : MonoBehaviour {
        public GameObject functionObject;
        public string functionName;
        public string abilityName;
        public float cooldown = 30;
        [Range(0, 1)]
        public float initCooldownFactor;
        public bool CooldownSystem = true;
        public float currentCooldown;
        public DiamondImage bg;
        public Image bgIcon;
        public DiamondImage clock;
        public Image icon;
        public Color color;
        public Graphic[] colorObjects;
        public Graphic smallActivationAnimation;
        public float smallActivationTime = 0.2f;

        private bool cooldownActivation;
        private Button button;
        private float timer;
        private bool lockStartCooldown;
        /// <summary>
        /// Fraction of the cooldown done: cooldown 30 with 12 left gives 1 - 12/30 = 0.6.
        /// </summary>
        private float value = 1f;
        private bool isPressed = false;


        void Start() {
            button = GetComponent<Button>();
            // ResetCooldownToZero sets the lock, so a zero cooldown set before Start is not
            // overwritten by the initial factor.
            if(!lockStartCooldown) currentCooldown = cooldown * initCooldownFactor;
            value = 1 - Mathf.Clamp01(currentCooldown / cooldown);
            SetImages();

        }

        void Update() {
            if (FieldGeneration.main.running) {
                value = 1 - Mathf.Clamp01(currentCooldown / cooldown);

                // Signals once, on the frame the countdown crosses zero, for example with 0.01 s
                // left and a deltaTime of 0.016. Once below zero it stays silent.
                if (currentCooldown > 0 && (currentCooldown - Time.deltaTime) <= 0) {
                    SignalActivate();
                }

                // With CooldownSystem off the countdown freezes, but images and interactivity
                // still refresh.
                if (CooldownSystem) currentCooldown -= Time.deltaTime;

                SetImages();


                button.enabled = (currentCooldown <= 0);



            }
            // A pending activation animation is dropped once the cooldown is full.
            if (value >= 1) cooldownActivation = false;

            timer -= Time.deltaTime;
            if (cooldownActivation && timer <= 0) {

                // The clone gets its insets while parented to this button, then moves to the
                // parent as first sibling, so UI draws it before the buttons.
                Graphic activationAnimation = Instantiate(smallActivationAnimation);
                activationAnimation.transform.SetParent(transform);
                activationAnimation.GetComponent<RectTransform>().offsetMin = Vector2.one * 0.1f;
                activationAnimation.GetComponent<RectTransform>().offsetMax = Vector2.one * 0.9f;
                activationAnimation.transform.SetParent(transform.parent);
                activationAnimation.transform.SetAsFirstSibling();
                activationAnimation.color = this.color;
                timer = smallActivationTime;
                cooldownActivation = false;
                print("Animation");
            }

            #region "editor"
            if (Application.isEditor && !Application.isPlaying) {

                currentCooldown = cooldown * initCooldownFactor;
            }
            #endregion

        }

        public bool SignalActivate() {
            // SetParent appends the transform as the last child, so this moves the button to the
            // end of its parent's child list.
            Transform parent = transform.parent;
            transform.SetParent(null,false);
            transform.SetParent(parent,false);


            if (ownSfxAudioController.main != null)
                ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.CooldownFinished);
            Animator ani = GetComponent<Animator>();
            if (ani != null) {
                GetComponent<Animator>().SetTrigger("Active");
            }
            // Tells the caller whether an Animator was found to trigger.
            return ani != null;
        }

        public void Pressed() {
            if (button.enabled) {
                // Every other AbilityButton under the same parent is released, so at most one
                // stays pressed.
                foreach (AbilityButton ability in transform.parent.GetComponentsInChildren<AbilityButton>()) {
                    if (ability != this) ability.Released();
                }
                // A second press turns the skill off through deaktivateSkill instead of calling
                // functionName again.
                if (isPressed) {
                    isPressed = false;
                    functionObject.SendMessage("deaktivateSkill", this);
                    return;
                }
                GetComponent<Animator>().SetTrigger("Pressed");
               

                isPressed = true;
                ActivateAbility();
            }


        }

        public void Released() {
            GetComponent<Animator>().SetTrigger("Released");
            isPressed = false;
        }

        public void ActivateAbility() {
            // Calls the method named functionName on the components of functionObject, passing
            // this button.
            functionObject.SendMessage(functionName, this);
        }

        public void ReduceCooldown(float amount) {
            // A cut past zero is the crossing that Update would otherwise signal.
            if (currentCooldown > 0 && currentCooldown - amount <= 0) SignalActivate();
            currentCooldown -= amount;
            // The timer throttles the activation animation, so calls within smallActivationTime of
            // the last spawn add none.
            if (timer <= 0) {
                cooldownActivation = true;
            }
        }

        public void ResetCooldownToZero() {
            lockStartCooldown = true;
            currentCooldown = 0;

            SignalActivate();
        }

        public void ResetCooldown() {

            // Restarts a full cooldown but does not set lockStartCooldown.
            currentCooldown = cooldown;
        }

        private void SetImages() {
            foreach (Graphic colorObject in colorObjects) {
                // Only the RGB values are replaced; each graphic keeps its own alpha.
                colorObject.color = new Color(color.r, color.g, color.b, colorObject.color.a);
            }
            // Clockwise images fill with value and the others with 1 - value, so 0.6 gives 0.6 or
            // 0.4.
            bg.fillAmount = bg.fillClockwise ? value : 1 - value;
            bgIcon.fillAmount = bgIcon.fillClockwise ? value : 1 - value;
            clock.fillAmount = clock.fillClockwise ? value : 1 - value;
            icon.fillAmount = icon.fillClockwise ? value : 1 - value;
        }


    }
}
