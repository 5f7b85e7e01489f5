/*
 * Shows a floating label over Target that reads You, Team or Enemy. The text comes from comparing
 * the target's Base team and player with the local player's FieldGeneration. The label moves
 * itself under the canvas named UI, tracks the target's screen position each frame, and destroys
 * itself after DespawnTime seconds.
 */
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    public class UIWhoIsWho : MonoBehaviour
    {
        private RectTransform canvasRectT;
        private Text label;
        private FieldGeneration fieldscript;
        public GameObject Target;
        public float DespawnTime = 5;
        private float timer = 0f;

        // Use this for initialization
        void Start()
        {
            fieldscript = PlayerController.main.GetComponent<FieldGeneration>();
            canvasRectT = GameObject.Find("UI").GetComponent<RectTransform>();
            label = gameObject.transform.FindChild("Label").GetComponent<Text>();

            // Passing false keeps the label's local values; its position is then set below.
            transform.SetParent(canvasRectT, false);

            Base baseComponent = Target.GetComponent<Base>();

            // Same team and same player gives You, same team only gives Team, and anything else
            // gives Enemy.
            if (baseComponent.Team == fieldscript.team)
            {
                if (baseComponent.Player == fieldscript.player)
                {
                    label.text = "You";
                }
                else
                    label.text = "Team";
            }
            else
                label.text = "Enemy";

            Vector2 ViewportPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, Target.transform.position);
            // Raises the label by 0.875 of its own height above the target's screen point.
            ViewportPosition.y += GetComponent<RectTransform>().rect.height / 2f * 1.75f;
            // Turns screen pixels, counted from the bottom left, into an offset from the canvas
            // centre; on a 1920x1080 canvas the point (960, 540) becomes (0, 0).
            GetComponent<RectTransform>().anchoredPosition = ViewportPosition - canvasRectT.sizeDelta / 2f;
        }

        // Update is called once per frame
        void Update()
        {
            // A label whose unit is gone goes with it.
            if (Target == null)
            {
                Destroy(gameObject);
                return;
            }
            Vector2 ViewportPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, Target.transform.position);
            ViewportPosition.y += GetComponent<RectTransform>().rect.height / 2f * 1.75f;
            GetComponent<RectTransform>().anchoredPosition = ViewportPosition - canvasRectT.sizeDelta / 2f;
            // The lifetime counts from Start, whether or not the target moves.
            timer += Time.deltaTime;
            if(timer >= DespawnTime)
            {
                Destroy(gameObject);
            }
        }
    }
}
