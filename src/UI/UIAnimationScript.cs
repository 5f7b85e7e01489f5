/*
 * Slides a RectTransform up from a hidden position, one rect height below its anchor, to
 * anchoredPosition zero and back down again. openAnimation activates the object and snaps it to
 * the hidden position. closeAnimation sends it back down. Update steps toward the target at
 * constant speed until the target is passed, then either snaps to zero or deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    public class UIAnimationScript : MonoBehaviour
    {
        public RectTransform UIObject;
        /// <summary>
        /// Hidden position, computed once in Start from the rect height.
        /// </summary>
        private Vector2 orignalPosition;
        /// <summary>
        /// Units per second; at 60 frames per second a speed of 20 moves about 0.33 units per
        /// frame.
        /// </summary>
        public float speed = 20;
        private bool open = false;
        private bool perform = false;
        // Use this for initialization
        private void Start()
        {
            orignalPosition = new Vector2(0,-UIObject.rect.height);
        }
        // Update is called once per frame
        private void Update()
        {
            if (perform)
            {
                if (open)
                {
                    // Keeps stepping up while at or below zero; the first frame above zero snaps
                    // the object into place.
                    if (UIObject.anchoredPosition.y <=
                        Vector2.zero.y)
                    {
                        UIObject.anchoredPosition = UIObject.anchoredPosition + ((Vector2.zero -
                                           UIObject.anchoredPosition).normalized * speed * Time.deltaTime);
                    }
                    else
                    {
                        UIObject.anchoredPosition = Vector2.zero;
                        perform = false;
                    }
                }

                else
                {
                    // Keeps stepping down until below the hidden position, then deactivates the
                    // object.
                    if (UIObject.anchoredPosition.y >=
                       orignalPosition.y)
                    {
                        UIObject.anchoredPosition = UIObject.anchoredPosition + ((orignalPosition -
                                           UIObject.anchoredPosition).normalized * speed * Time.deltaTime);
                    }
                    else
                    {
                        UIObject.gameObject.SetActive(false);
                        perform = false;
                    }
                }

            }
        }

        public void openAnimation()
        {
            UIObject.gameObject.SetActive(true);
            UIObject.anchoredPosition = new Vector2(0, -UIObject.rect.height);
            open = true;
            perform = true;
        }

        public void closeAnimation()
        {
            open = false;
            perform = true;
        }
        /// <summary>
        /// Decides by the last requested direction, not by where the object currently is.
        /// </summary>
        public void toogleAnimation()
        {
            if (!open)
            {
                openAnimation();
            }
            else
            {
                closeAnimation();
            }
        }
    }
}
