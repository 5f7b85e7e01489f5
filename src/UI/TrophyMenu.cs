/*
 * Runs a trophy gallery with two states: a grid of trophy buttons, and a close-up view of one
 * trophy. ViewTrophy builds a temporary pivot object. The pivot holds either the trophy's prefab
 * or a stripped copy of a locked button. ViewTrophy records a start pose at the grid icon and a
 * target pose in front of panelTrophy, then switches to View. Each frame, Update blends the pivot
 * between the two poses with a smoothstepped viewTransition and turns the model by drag or by
 * auto-spin. Once the transition is back at zero in Menu, Update destroys the pivot. The grid
 * panel fades and slides in step with its own alpha.
 */
using Brimerel.Singleplayer;
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Brimerel.UI
{
    public class TrophyMenu : MonoBehaviour
    {
        /// <summary>
        /// Set to this instance in Start.
        /// </summary>
        public static TrophyMenu main;
        
        public GameObject backMenu;
        public GameObject panelTrophy;
        public CanvasGroup panelMenu;
        public GameObject panelView;
        public Text panelViewTitle;
        public Text panelViewText;
        /// <summary>
        /// Feeds iconScale as cellSize.x / 128 * factor; a 256-wide cell gives 2 * 0.26 = 0.52.
        /// </summary>
        public float trophyThumbnailScalingFactor = 0.26f;
        /// <summary>
        /// Seconds for viewTransition to run from 0 to 1, because Update adds deltaTime divided by
        /// this value; larger is slower.
        /// </summary>
        public float transitionSpeed = 20f;
        /// <summary>
        /// Multiplier applied to a drag measured as a fraction of the screen's width or height.
        /// </summary>
        public float trophySpeed = 0.25f;
        /// <summary>
        /// Seconds without dragging before auto-spin starts.
        /// </summary>
        public float trophyRotationDelay = 2f;
        /// <summary>
        /// Auto-spin yaw in degrees per second; the sign sets the direction.
        /// </summary>
        public float trophyRotationSpeed = -5f;
        /// <summary>
        /// Seconds over which auto-spin ramps from zero to full speed once the delay has passed.
        /// </summary>
        public float trophyRotationTransition = 1f;
        /// <summary>
        /// Pitch is clamped to [-trophyMaxPitch, -trophyMinPitch], so these defaults give [-45,
        /// 45].
        /// </summary>
        public float trophyMinPitch = -45f;
        public float trophyMaxPitch = 45f;

        public enum TrophyMenuState
        {
            Menu,
            View
        }

        private TrophyMenuState state = TrophyMenuState.Menu;

        /// <summary>
        /// Non-null exactly while a pivot exists, whether it is opening, shown or closing.
        /// </summary>
        private TrophyButton currentTrophyButton;

        private GameObject trophyPivot;
        private Image trophyImage;
        /// <summary>
        /// When set, particle systems under a newly spawned prefab are paused.
        /// </summary>
        public bool trophyFreezeParticles = false;
        

        /// <summary>
        /// Captured in Start as the base that the slide offset is added to.
        /// </summary>
        private Vector3 panelMenuStartPos;
        /// <summary>
        /// 0 means the pivot sits in its icon pose and 1 means its view pose; clamped to that
        /// range.
        /// </summary>
        private float viewTransition = 0f;
        public float transitionFactor = 0.5f;

        /// <summary>
        /// Pointer position that the next drag delta is measured against.
        /// </summary>
        private Vector2 mouseOldPos = Vector2.zero;
        /// <summary>
        /// x is yaw and y is pitch, both in degrees.
        /// </summary>
        private Vector2 mouseRotation = Vector2.zero;
        /// <summary>
        /// Seconds since the view opened or the last accepted drag step.
        /// </summary>
        private float touchTimer = 0f;

        

        /// <summary>
        /// Once a drag passes the 5-pixel threshold, this stays true until the button is released,
        /// so later small moves still rotate.
        /// </summary>
        private bool moveMode = false;

        /// <summary>
        /// Pose at the grid icon, used when viewTransition is 0.
        /// </summary>
        private Vector3 iconPos;
        private Quaternion iconRot;
        private Vector3 iconScale;

        /// <summary>
        /// Pose in front of the panel, used when viewTransition is 1.
        /// </summary>
        private Vector3 trophyPos;
        private Quaternion trophyRot;
        private Vector3 trophyScale;

        public float boundsScaler = 1f;

        /// <summary>
        /// Start stores the panel's resting position, which the slide offset in Update is added to.
        /// </summary>
        private void Start()
        {
            main = this;
            panelMenuStartPos = panelMenu.transform.position;
        }

        /// <summary>
        /// Seconds for the grid panel's alpha to change by 1.
        /// </summary>
        private static float transitionTime = 0.15f;
        
        private void Update()
        {
            
            // Moves toward 1 in View and toward 0 in Menu; with transitionSpeed 20 and deltaTime
            // 0.02, each frame changes it by 0.001.
            viewTransition = Mathf.Clamp01(viewTransition + (Time.deltaTime / transitionSpeed) * (state == TrophyMenuState.View ? 1 : -1));

            // Eases both ends so the movement starts and stops gently.
            var smoothStepViewTransition = Mathf.SmoothStep(0f, 1f, viewTransition);
            
            // Records the press point, so the first drag delta is measured from where the press
            // began.
            if(Input.GetMouseButtonDown(0))
                mouseOldPos = Input.mousePosition;

            if (currentTrophyButton != null)
            {
                trophyPivot.transform.position = Vector3.Lerp(iconPos, trophyPos, smoothStepViewTransition);
                // Only unlocked trophies have a prefab as child 0 to raise, and only their
                // rotation is blended; a locked copy keeps iconRot.
                if (currentTrophyButton.Unlocked)
                {
                    // Lifts the prefab by trophyOffset inside the pivot as the view opens.
                    trophyPivot.transform.GetChild(0).transform.localPosition = Vector3.Lerp(Vector3.zero, Vector3.up * currentTrophyButton.trophy.trophyOffset, smoothStepViewTransition);
                    trophyPivot.transform.rotation = Quaternion.Lerp(iconRot, trophyRot, smoothStepViewTransition);
                }
                trophyPivot.transform.localScale = Vector3.Lerp(iconScale, trophyScale, smoothStepViewTransition);

                if (state == TrophyMenuState.View)
                {
                    touchTimer += Time.deltaTime;
                    if (touchTimer >= trophyRotationDelay)
                    {
                        // The ramp factor is clamp01((touchTimer - delay) / transition); with
                        // delay 2 and transition 1, at touchTimer 2.5 the spin runs at half speed,
                        // -2.5 degrees per second.
                        mouseRotation += Vector2.right * trophyRotationSpeed *
                                         Mathf.Clamp01((touchTimer - trophyRotationDelay) / trophyRotationTransition) * Time.deltaTime ;
                    }
                    if (Input.GetMouseButton(0))
                    {
                        var delta = (Vector2) Input.mousePosition - mouseOldPos;
                        // A 5-pixel dead zone keeps a plain tap from rotating the trophy.
                        if (delta.magnitude >= 5f || moveMode)
                        {
                            // Resets the reference each step, so delta is the movement since the
                            // last applied step.
                            mouseOldPos = Input.mousePosition;

                            // Horizontal drag turns yaw and vertical drag turns pitch with its
                            // sign flipped; resetting touchTimer pauses auto-spin.
                            mouseRotation -= new Vector2(delta.x / Screen.width , -delta.y / Screen.height) * trophySpeed;
                            touchTimer = 0f;
                            moveMode = true;
                        }
                    }
                    mouseRotation = new Vector2(mouseRotation.x, Mathf.Clamp(mouseRotation.y, -trophyMaxPitch, -trophyMinPitch));

                    // Yaw about up is applied first, then pitch about right, so the tilt stays
                    // relative to the viewer.
                    trophyRot = Quaternion.AngleAxis(mouseRotation.y, Vector3.right) *
                                Quaternion.AngleAxis(mouseRotation.x, Vector3.up);
                }

                if (state == TrophyMenuState.Menu)
                {
                    // Clamp01 makes viewTransition land exactly on 0. At that point the button's
                    // image is restored and the pivot is destroyed, which ends the close
                    // animation.
                    if (viewTransition == 0)
                    {
                        currentTrophyButton.image.enabled = true;
                        currentTrophyButton = null;
                        DestroyImmediate(trophyPivot);
                    }
                }
            }
            // Fades the grid in while in Menu and out while in View, over transitionTime seconds.
            panelMenu.alpha += (Time.deltaTime / transitionTime) * (state == TrophyMenuState.Menu ? 1 : -1);
            
            

            // Slides the grid down as it fades; at alpha 0 on a 1920-wide screen the offset is
            // 0.05 * 1920 = 96 units, and at alpha 1 it is 0.
            panelMenu.transform.position = panelMenuStartPos + Vector3.down * Screen.width * 0.05f * Mathf.SmoothStep(1f, 0f, panelMenu.alpha);

            // The view text fades in the opposite direction to the grid.
            panelViewText.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white , 1f - panelMenu.alpha);

            // A right click returns to the grid.
            if(Input.GetMouseButtonDown(1))
                ViewMenu();
            
            if(Input.GetMouseButtonUp(0))
                moveMode = false;


            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Back();
            }
        }
        

        /// <summary>
        /// From View, returns to the grid. From Menu, shows backMenu and deactivates this menu.
        /// </summary>
        public void Back()
        {
            if (state == TrophyMenuState.View)
            {
                ViewMenu();
            }
            else if (state == TrophyMenuState.Menu)
            {
                backMenu.SetActive(true);
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only switches the state, restores the localized title and re-enables grid clicks; Update
        /// carries out the pivot's return and cleanup.
        /// </summary>
        public void ViewMenu()
        {
            panelViewTitle.text = LanguageSystem.GetString("Trophies");
            panelMenu.blocksRaycasts = true;
            state = TrophyMenuState.Menu;
        }

        /// <summary>
        /// Ignored while a trophy is shown, or while the grid has faded in by less than 0.9, so a
        /// trophy cannot open mid-transition.
        /// </summary>
        public void ViewTrophy(TrophyButton button)
        {
            if (state == TrophyMenuState.View || (state == TrophyMenuState.Menu && panelMenu.alpha < 0.9))
                return;
            

            // A previous pivot may still be animating back; its button is restored and the pivot
            // removed at once before the new one is built.
            if (currentTrophyButton != null)
            {
                currentTrophyButton.image.enabled = true;
                DestroyImmediate(trophyPivot);
            }
            
            
            currentTrophyButton = button;
            
            if (currentTrophyButton.Unlocked)
            {
                // Viewing an unlocked trophy records it through AddTrophy, and Refresh then
                // updates its button.
                PlayerPrefSave.AddTrophy(currentTrophyButton.trophy.achievmentID);
                currentTrophyButton.Refresh();
                panelViewTitle.text = LanguageSystem.GetString(button.trophy.title);
                panelViewText.text = LanguageSystem.GetString(button.trophy.text);
            }
            else
            {
                // A locked trophy shows its condition text; the title keeps whatever it was last
                // set to.
                panelViewText.text = LanguageSystem.GetString(button.trophy.conditionText);
            }
            
            iconPos = currentTrophyButton.transform.position;
            iconRot = Quaternion.AngleAxis(-10f, Vector3.right);
            iconScale = Vector3.one * (panelMenu.GetComponent<GridLayoutGroup>().cellSize.x / 128f * trophyThumbnailScalingFactor);
            
            // Update moves, rotates and scales this pivot; its content moves with it.
            trophyPivot = new GameObject("TrophyPivot");
            trophyPivot.transform.SetParent(panelTrophy.transform);

            if (currentTrophyButton.Unlocked)
            {
                // The prefab instance becomes child 0 of the pivot, which Update offsets upward.
                var trophy = Instantiate(currentTrophyButton.trophy.TrophyPrefab);
                trophy.transform.SetParent(trophyPivot.transform);

                if (trophyFreezeParticles)
                {
                    foreach (var part in trophyPivot.GetComponentsInChildren<ParticleSystem>())
                    {
                        part.Pause();
                    }   
                }

                trophyPivot.transform.position = iconPos;
                trophyPivot.transform.rotation = iconRot;
                trophyPivot.transform.localScale = iconScale;
            }
            else
            {
                trophyPivot.transform.position = iconPos;
                trophyPivot.transform.rotation = iconRot;
                trophyPivot.transform.localScale = iconScale;

                // A locked trophy is shown as a copy of its button object, stripped down below to
                // its Image.
                var trophyImage = Instantiate(currentTrophyButton).gameObject;
                trophyImage.name = "trophyImage";
                
                var trophyImageTransform = trophyImage.GetComponent<RectTransform>();
                trophyImageTransform.position = currentTrophyButton.GetComponent<RectTransform>().position;
                trophyImageTransform.sizeDelta = currentTrophyButton.GetComponent<RectTransform>().sizeDelta;
                
                trophyImageTransform.SetParent(trophyPivot.transform, true);
                // Multiplies the copy's scale by the scale of the Canvas found above its new
                // parent.
                trophyImageTransform.localScale = trophyImageTransform.localScale * trophyImageTransform.GetComponentInParent<Canvas>().transform.localScale.x;
                
                foreach(MonoBehaviour script in trophyImage.GetComponents<MonoBehaviour>())
                {
                    // Exact type match: only components whose type is Image itself are kept.
                    if (script.GetType() != typeof(Image))
                    {
                        Destroy(script);
                    }
                }
                

                // Iterates backwards because DestroyImmediate removes each child at once and
                // shifts the indices of the rest.
                for (int i = trophyImage.transform.childCount - 1; i >= 0; i--)
                {
                    DestroyImmediate(trophyImage.transform.GetChild(i).gameObject);
                }
            }
             

            // Starting angles of -22.5 degrees yaw and -22.5 degrees pitch, inside the default
            // pitch range.
            mouseRotation = new Vector2(-22.5f, -22.5f);

            // The target sits 200 units along negative Z from panelTrophy.
            trophyPos = panelTrophy.transform.position - Vector3.forward * 200f;
            trophyRot = Quaternion.AngleAxis(mouseRotation.y, Vector3.right) *
                                Quaternion.AngleAxis(mouseRotation.x, Vector3.up);
            trophyScale = Vector3.one;
            

            // Hides the grid button, so the moving pivot stands in for it.
            currentTrophyButton.image.enabled = false;
            
            // Blocks clicks on the grid while a trophy is shown.
            panelMenu.blocksRaycasts = false;
            touchTimer = 0;
            
            state = TrophyMenuState.View;
        }

        /// <summary>
        /// Returns the union of the bounds of go and all of its renderers. If go has no Renderer of
        /// its own, the union starts from a zero-size box at the world origin, and that point is
        /// included.
        /// </summary>
        public Bounds CalculateBounds(GameObject go)
        {
            Bounds b = new Bounds();
            Renderer ren = go.GetComponent<Renderer>();
            if (ren != null) b = ren.bounds;

            foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
                b.Encapsulate(r.bounds);

            return b;
        }

    }
}
