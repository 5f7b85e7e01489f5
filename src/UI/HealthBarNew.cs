/*
 * Drives a slider health bar for castles, a unit or an attackable object, checked in that order.
 * Start tints the listed graphics once with the owner's color. Each Update then destroys the bar
 * when nothing it tracks is alive, and otherwise sets the slider to a health ratio. When
 * inWorldPosition is set, Update also moves and rescales the bar beside a castle as the camera
 * pans or zooms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Brimerel.BaseScripts;
using Brimerel.UnitScripts;

namespace Brimerel.UI
{
    [RequireComponent(typeof(Slider))]
    public class HealthBarNew : MonoBehaviour
    {
        public List<Base> castles;
        public Unit unit;
        public Attackable attackable;
        public Graphic[] colorize;
        public bool inWorldPosition;
        Canvas canvas;
        RectTransform rectTransform;
        Slider slider;

        /// <summary>
        /// Last camera-based offset used for positioning; the bar is repositioned only when a new
        /// offset differs from it by more than 0.001.
        /// </summary>
        float positionDeltaOffset;
        
        // Use this for initialization
        void Start()
        {
            canvas = transform.GetComponentInParent<Canvas>();
            rectTransform = GetComponent<RectTransform>();
            slider = GetComponent<Slider>();
            
            // White stays when there are no castles, no unit and no attackable; otherwise the
            // first castle's player and team win over the unit, and the unit wins over the
            // attackable.
            Color color = Color.white;
            if (castles.Count > 0)
            {
                color = Settings.main.GetColor(castles[0].Player, castles[0].Team);
            }
            else if (unit != null)
            {
                color = Settings.main.GetColor(unit.Player, unit.Team);
            }
            else if (attackable != null)
            {
                color = attackable.Color;
            }
            foreach (var item in colorize)
            {
                item.color = color;
            }
        }

        void Update()
        {
            // The bar removes itself only when every tracked source is missing or at zero health
            // or below; the return after DestroyImmediate stops the rest of Update from touching
            // the destroyed object.
            if (castles.Count(b => b.Health > 0) == 0)
            {
                if (unit == null || unit.Health <= 0)
                {
                    if (attackable == null || attackable.Health <= 0)
                    {
                        DestroyImmediate(gameObject);
                        return;
                    }
                }
            }

            if (castles.Count(b => b != null) > 0)
            {
                // Dead castles add nothing to the numerator but keep their max in the denominator:
                // two castles of max 100 at 60 and -5 health give 60 / 200 = 0.3.
                slider.value = (float) castles.Where(b => b.Health > 0).Sum(b => b.Health) /
                               castles.Sum(b => b.MaxHealth);
            }
            else if (unit != null)
            {
                slider.value = (float) unit.Health / unit.MaxHealth;
            }
            else if (attackable != null)
            {
                slider.value = (float) attackable.Health / attackable.MaxHealth;
            }
            
            if (castles.Count(b => b.Health > 0) > 0)
            {
                // Distance from the camera to the first living castle plus orthographic size times
                // 100 serves as a change signal, so panning or zooming triggers a reposition.
                float offset = Vector3.Distance(Camera.main.transform.position, castles.First(b => b.Health > 0).transform.position) + Camera.main.orthographicSize * 100;

                if (inWorldPosition && Mathf.Abs(offset - positionDeltaOffset) > 0.001)
                {
                    positionDeltaOffset = offset;
                    
                    // The castle's forward direction in camera space, negated; the sign of its x
                    // picks which side of the castle the bar sits on.
                    Vector3 facingDir = -(Quaternion.Inverse(Camera.main.transform.rotation) * castles[0].transform.forward);

                    float dir = Mathf.Sign(facingDir.x);

                    Transform oldParent = rectTransform.parent;
                    // Detaching makes localScale a world scale, and reattaching with
                    // worldPositionStays keeps it, so the world size follows zoom: orthographic
                    // size 10 gives scale 3 and size 15 gives 2.
                    rectTransform.SetParent(null);
                    rectTransform.localScale = Vector3.one * 30 / Camera.main.orthographicSize;
                    rectTransform.SetParent(oldParent, true);
                    
                    // Five units to the chosen side along the camera's right axis and five units
                    // up from the castle.
                    Vector3 targetPosition = castles[0].transform.position + Camera.main.transform.right * dir * 5 + Vector3.up * 5;

                    Vector2 localpoint;
                    // The world point goes to screen space through the main camera, then into the
                    // canvas's local space through the canvas's own worldCamera.
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(
                        canvas.GetComponent<RectTransform>(), Camera.main.WorldToScreenPoint(targetPosition), canvas.worldCamera, out localpoint);
                    
                    rectTransform.localPosition = new Vector3(localpoint.x, localpoint.y);
                }
            }
        }
    }
}
