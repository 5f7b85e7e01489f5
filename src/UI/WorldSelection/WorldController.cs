/*
 * Runs the world selection screen as a horizontal carousel of world buttons whose position is the
 * static float slide, counted in world indices. Each Update turns drags, taps, scrolling and
 * Escape into changes of slide and worldTarget, eases slide toward the target, then lays out,
 * scales, tints and turns every button by its distance from slide. It also blends the sky colours
 * of the two nearest worlds into TimeOfDay and loads a tapped unlocked world. Start queues worlds
 * unlocked since the last visit, and LateUpdate then reveals them one at a time. During that
 * reveal, kinematic and disableInput hold off Update's own targeting and input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Brimerel.Singleplayer;


namespace Brimerel.UI.WorldSelection
{
    public class WorldController : MonoBehaviour {

        /// <summary>
        /// Sets how an unlocked world near the centre turns: Wobble swings it back and forth on a
        /// sine wave, and Rotate spins it steadily with time.
        /// </summary>
        public enum WorldUpdateMode
        {
            Wobble,
            Rotate
        }
        /// <summary>
        /// If the player comes from the story mode and just unlocked world 2, this is true.
        /// </summary>
        public bool justUnlockedWorld2;

        /// <summary>
        /// If the player comes from the story mode and just unlocked world 3, this is true.
        /// </summary>
        public bool justUnlockedWorld3;

        public GameObject UICloudPrefab;

        /// <summary>
        /// The array order is the carousel order, since world i sits at worldSpacing * (i - slide)
        /// on x. Many lookups clamp to Length - 1 and index straight in, so the array must not be
        /// empty.
        /// </summary>
        public WorldButton[] worlds;
        public Text worldNameText;

        /// <summary>
        /// Its "Blend" float shows the locked overlay, and its "Unlock" and "Reset" triggers drive
        /// the reveal in LateUpdate.
        /// </summary>
        public Animator lockedAnimator;

        public GameObject MainScreen;
        public GameObject ButtonsPanel;
        public GameObject QuitPanel;
        public GameObject BuyPanel;

        /// <summary>
        /// The carousel position in world indices: 0 centres the first world, and 1.5 sits halfway
        /// between the second and third. Dragging can push it a little past 0 or Length - 1 before
        /// the rubber band stops it. It is static, and Start does not reset it.
        /// </summary>
        public static float slide;

        /// <summary>
        /// Seconds between starting the loading screen fade and starting the scene load.
        /// </summary>
        public float ToLoadingScreenTime = 1f;
        public float LoadingScreenWaitTime = 1f;

        /// <summary>
        /// Becomes true once a press moves more than 2% of the screen width, or after a tap on a
        /// side world. While it is true, slide follows the finger instead of easing, and the
        /// release is not taken as a tap.
        /// </summary>
        bool moveMode;
        /// <summary>
        /// Recorded on press down, so a release that started on UI never loads a world.
        /// </summary>
        bool pressOverUI;
        int worldTarget;
        /// <summary>
        /// True while LateUpdate's unlock reveal drives slide. It stops auto-targeting, drag input
        /// and easing.
        /// </summary>
        bool kinematic;

        #region Look & Feel
        [Header("Look & Feel")]
        public float worldSpacing = 50f;
        /// <summary>
        /// The scale of a world far from the centre. scaleFalloff is the distance, in slide units,
        /// at which that scale is fully reached, and scalePower shapes the curve.
        /// </summary>
        public float offScale = 0.75f;
        public float scaleFalloff = 2f;
        public float scalePower = 2f;
        /// <summary>
        /// The fraction of the remaining distance to worldTarget that slide covers per second while
        /// easing.
        /// </summary>
        public float swipeSpeed = 10f;
        [Range(0, 1)]
        public float tabletTiltAmount = 0.2f;
        /// <summary>
        /// These two set the rubber band resistance when dragging past either end; see the drag
        /// code in Update.
        /// </summary>
        public float endBouncePower = 2f;
        public float endBounceAmount = 2f;
        public float pressScaleFactor = 0.9f;
        /// <summary>
        /// The centre scale of a world that is not unlocked, and the starting scale of the grow
        /// animation in the unlock reveal.
        /// </summary>
        public float unlockedScaleFactor = 0.85f;
        public WorldUpdateMode worldUpdateMode = WorldUpdateMode.Wobble;
        /// <summary>
        /// In Wobble mode these are the sine frequency and the peak angle in degrees. In Rotate
        /// mode, speed is degrees per second and amount is not used.
        /// </summary>
        public float worldUpdateSpeed = 5f;
        public float worldUpdateAmount = 5f;

        /// <summary>
        /// An unlocked world is tinted selectedColor at the centre, fading to deselectedColor at
        /// one slot away or more.
        /// </summary>
        public Color selectedColor = Color.white;
        public Color deselectedColor = Color.gray;
        public Color lockedColor = Color.black;
        #endregion


        #region OverrideActiveWorldScale

        /// <summary>
        /// While true, Update stops deriving worldTarget from slide, so a target set by a tap, a
        /// scroll or the unlock reveal holds until slide rounds to it.
        /// </summary>
        bool ignoreAutoTarget;

        /// <summary>
        /// Set while the centred, unlocked world is pressed without dragging, shrinking it to
        /// pressScaleFactor as press feedback.
        /// </summary>
        bool overrideCurentButtonScale;

        #endregion

        /// <summary>
        /// The pointer position at press down, then at each dragged frame. It feeds both the drag
        /// delta and the 2% drag threshold.
        /// </summary>
        Vector3 oldMousePos;

        /// <summary>
        /// The smoothed drag delta in slide units per frame. Its sign picks which neighbour becomes
        /// the target when the drag ends.
        /// </summary>
        float smoothVelocity;

        /// <summary>
        /// Worlds unlocked since the last visit. Start fills it, and LateUpdate reveals them in
        /// order.
        /// </summary>
        Queue<WorldButton> worldsToUnlock = new Queue<WorldButton>();
        bool disableInput = false;

        Animator animator;
        TimeOfDay timeOfDay;

        /// <summary>
        /// Points to the most recent instance to run Start.
        /// </summary>
        public static WorldController main = null;

        /// <summary>
        /// Merges the unlock state. A world unlocked on either side becomes unlocked on both. A
        /// just-unlocked world is marked as already unlocked for later visits, its flag is cleared,
        /// and it is queued. Its unlocked flag stays false until the reveal ends, so it still shows
        /// as locked.
        /// </summary>
        void Start()
        {
            main = this;

            animator = GetComponent<Animator>();

            // Works on a copy of the skybox material, so changes made to it in this scene leave
            // the shared asset untouched.
            RenderSettings.skybox = Instantiate(RenderSettings.skybox);

            // Update writes this object's colours every frame, so the scene must contain a
            // TimeOfDay.
            timeOfDay = FindObjectOfType<TimeOfDay>();

            foreach (var world in worlds)
            {
                if (world.unlocked || world.Meta.worldAlreadyUnlocked)
                {
                    world.unlocked = true;
                    world.Meta.worldAlreadyUnlocked = true;
                }
                else if (world.Meta.worldJustUnlocked)
                {
                    world.Meta.worldAlreadyUnlocked = true;
                    world.Meta.worldJustUnlocked = false;

                    worldsToUnlock.Enqueue(world);
                }
            }

            Audio.FadeIn(true);
           
        }

        [Header("Animation")]
        [Range(0, 1)]
        public float progress;
        float oldSlideValue;

        [Range(0, 1)]
        public float progressColor;

        public UiLockPropertyLinker UiLockLink;
       
        /// <summary>
        /// Each frame runs in order: pick the target, handle input, ease slide, lay out the
        /// buttons, set the name, blend the sky, set the locked overlay, handle a tap, then Escape.
        /// </summary>
        void Update()
        {
            // Counts unscaled time since the scene began; LateUpdate waits 1.5 s on it before the
            // reveal.
            menuTimer += Time.unscaledDeltaTime;

            if (!kinematic)
            {
                // The drag direction picks the neighbour. At slide 1.3, a positive velocity
                // targets 2, a negative one targets 1, and zero rounds to 1.
                if (ignoreAutoTarget == false)
                {
                    if (smoothVelocity == 0)
                    {
                        worldTarget = Mathf.RoundToInt(slide);
                    }
                    else if (smoothVelocity < 0)
                    {
                        worldTarget = Mathf.FloorToInt(slide);
                    }
                    else if (smoothVelocity > 0)
                    {
                        worldTarget = Mathf.CeilToInt(slide);

                    }
                    worldTarget = Mathf.Clamp(worldTarget, 0, worlds.Length - 1);
                }
                else if (Mathf.RoundToInt(slide) == worldTarget)
                {
                    ignoreAutoTarget = false;

                    smoothVelocity = 0;
                }
            }
         
            // A press on a UI element is no tap on the world behind it.
            if (Input.GetMouseButtonDown(0))
                pressOverUI = !PlayerController.IsPointerNotOverGameObject();

            // Only when not over UI and the level select screen input is enabled
            if (PlayerController.IsPointerNotOverGameObject() && disableInput == false && kinematic == false)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    oldMousePos = Input.mousePosition;
                }

                if (Input.GetMouseButton(0))
                {
                    if (moveMode)
                    {
                        // Turns the pixel delta into slide units: camera width in world units over
                        // screen width, divided by worldSpacing. With ortho size 5, aspect 2, a
                        // 1000 px screen and spacing 50, a 100 px drag left gives 100 / 1000 * 20
                        // / 50 = 0.04, and slide increases.
                        var currentCamSize = (Camera.main.orthographicSize * 2) * Camera.main.aspect;
                        var mouseDiff = (oldMousePos - Input.mousePosition).x / Screen.width * currentCamSize / worldSpacing;
                        
                        // Rubber band below 0: the delta is scaled by clamp01((1 + slide) *
                        // amount) ^ power. With amount 2 and power 2, slide -0.25 gives factor 1,
                        // -0.6 gives 0.8² = 0.64, and -1 gives 0, where slide stops.
                        if (slide < 0 && mouseDiff < 0)
                        {
                            mouseDiff *= Mathf.Pow(Mathf.Clamp01((1 + slide) * endBounceAmount), endBouncePower);
                        }

                        // Mirrors the rubber band past the last index.
                        if (slide > worlds.Length - 1 && mouseDiff > 0)
                        {
                            mouseDiff *= Mathf.Pow(Mathf.Clamp01((1 -(slide - (worlds.Length-1))) * endBounceAmount), endBouncePower);
                        }

                        slide += mouseDiff;
                        
                        // Velocity jumps to any larger delta, then decays toward the current delta
                        // at 20 per second. A quick flick therefore still decides the direction
                        // after the finger slows, and values under 0.001 snap to zero so a still
                        // finger rounds.
                        if (Mathf.Abs(mouseDiff) > Mathf.Abs(smoothVelocity))
                        {
                            smoothVelocity = mouseDiff;
                        }
                        smoothVelocity = Mathf.Lerp(smoothVelocity, mouseDiff, Time.deltaTime*20);

                        if (Mathf.Abs(smoothVelocity) < 0.001f)
                        {
                            smoothVelocity = 0;
                        }
                        
                        // Reset each frame so the next delta measures only new movement.
                        oldMousePos = Input.mousePosition;

                        overrideCurentButtonScale = false;
                    }
                    else
                    {
                        // Before the press becomes a drag, pressing on the centred world only
                        // gives press feedback.
                        var worldButton = GetMouseOverWorldButton();
                        if (worldButton != null)
                        {
                            if (worldButton == worlds[worldTarget])
                            {
                                overrideCurentButtonScale = true;
                            }
                        }
                    }
                }
                else
                {
                    overrideCurentButtonScale = false;
                }
                
                // A tap on a side world targets it. Setting moveMode here keeps this same release
                // from reaching the load raycast below, which needs !moveMode and then clears
                // moveMode.
                if (Input.GetMouseButtonUp(0) &&
                    moveMode == false && disableInput == false)
                {
                    var worldButton = GetMouseOverWorldButton();
                    if (worldButton != null)
                    {
                        if (worldButton != worlds[worldTarget])
                        {
                            for (int i = 0; i < worlds.Length; i++)
                            {
                                if (worlds[i] == worldButton)
                                {
                                    worldTarget = i;

                                    ignoreAutoTarget = true;
                                    moveMode = true;

                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Each scroll event moves the target by one world, whatever its size. Scrolling up
            // (positive y) moves to a lower index.
            if (Input.mouseScrollDelta.y != 0)
            {
                worldTarget = (int)Mathf.Clamp(worldTarget + Mathf.Sign(-Input.mouseScrollDelta.y),0, worlds.Length -1);
          
                ignoreAutoTarget = true;

                moveMode = false;
            }

            // A press that moves more than 2% of the screen width from oldMousePos becomes a drag;
            // on a 1000 px screen that is 20 px.
            if (Input.GetMouseButton(0))
                if (Vector3.Distance(Input.mousePosition, oldMousePos) > Screen.width * 0.02f)
                    if (disableInput == false)
                        moveMode = true;
                 

            // Exponential easing: with swipeSpeed 10 at 60 fps, slide covers about 1/6 of the
            // remaining gap each frame.
            if (!moveMode && !kinematic)
            {
                slide += (worldTarget - slide) * Time.deltaTime * swipeSpeed;
            }

            #region Setting Position of Worlds

            // Keeps y and z and replaces x. At slide 1.5, world 2 sits at 0.5 * worldSpacing.
            for (int i = 0; i < worlds.Length; i++)
            {
                worlds[i].transform.localPosition = Vector3.Scale(worlds[i].transform.localPosition, 
                    new Vector3(0,1,1))
                    + (Vector3.right * worldSpacing) * (i - slide);


                if ((overrideCurentButtonScale && i == worldTarget &&
                    worlds[i].unlocked))
                {
                    worlds[i].transform.localScale = Vector3.Lerp(worlds[i].transform.localScale, Vector3.one * pressScaleFactor, 20 * Time.unscaledDeltaTime);
                }
                else
                {
                    // Scale eases at 20 per unscaled second. With falloff 2 and power 2, an
                    // unlocked world one slot away aims for lerp(1, 0.75, 0.25) = 0.9375.
                    worlds[i].transform.localScale = Vector3.Lerp(worlds[i].transform.localScale, Vector3.one * Mathf.Lerp(worlds[i].unlocked ? 1 : unlockedScaleFactor, offScale, Mathf.Pow(Mathf.Clamp01(Mathf.Abs(i - slide) / scaleFalloff), scalePower)), 20 * Time.unscaledDeltaTime);
                }

                if (worlds[i].unlocked)
                {
                    var colorToSet = Color.Lerp(selectedColor, deselectedColor, Mathf.Clamp01(Mathf.Abs(i - slide)));
                    worlds[i].SetMaterialColors(colorToSet);
                    worlds[i].statisticsPanel.colorGroup.color = colorToSet;
                }
                else
                {
                    // A locked world gets a fixed colour with large negative channels instead of
                    // the distance blend, and its statistics panel is made fully transparent.
                    var colorToSet = new Color(-1000, -1000, -1000, 1);
                    worlds[i].SetMaterialColors(colorToSet);
                    worlds[i].statisticsPanel.colorGroup.color = Color.white * 0;
                }

                // Quaternion.Lerp clamps t, so the turn plays in full at the centre and is gone at
                // one slot away. Locked worlds keep their rotation.
                if (worlds[i].unlocked)
                {
                    if (worldUpdateMode == WorldUpdateMode.Wobble)
                    {
                        worlds[i].transform.localRotation = Quaternion.Lerp(Quaternion.Euler(0, Mathf.Sin(Time.time * worldUpdateSpeed) * worldUpdateAmount, 0), Quaternion.identity, Mathf.Abs(i - slide));
                    }
                    else
                    {
                        worlds[i].transform.localRotation = Quaternion.Lerp(Quaternion.Euler(0, Time.time * worldUpdateSpeed, 0), Quaternion.identity, Mathf.Abs(i - slide));
                    }
                }
            }

            #endregion

            // worldName is both the localisation key here and the scene name loaded on tap.
            worldNameText.text = LanguageSystem.GetString(worlds[Mathf.Clamp(worldTarget, 0, worlds.Length - 1)].worldName);

            #region World Colors
            // Blends the two worlds around slide with t = slide % 1. At a whole-number slide,
            // floor equals ceil and one world's colours are used as they are.
            var colorTopWLow = HSVLerp(worlds[Mathf.Clamp(Mathf.FloorToInt(slide), 0, worlds.Length - 1)].WorldSkin.BackgroundColor,
                    worlds[Mathf.Clamp(Mathf.CeilToInt(slide), 0, worlds.Length - 1)].WorldSkin.BackgroundColor, slide % 1);

            var colorBottomWLow = HSVLerp(worlds[Mathf.Clamp(Mathf.FloorToInt(slide), 0, worlds.Length - 1)].WorldSkin.BackgroundColorTwo,
                   worlds[Mathf.Clamp(Mathf.CeilToInt(slide), 0, worlds.Length - 1)].WorldSkin.BackgroundColorTwo, slide % 1);

      
            var colorTopW = Color.Lerp(worlds[Mathf.Clamp(Mathf.FloorToInt(slide), 0, worlds.Length - 1)].WorldSkin.BackgroundColor,
                worlds[Mathf.Clamp(Mathf.CeilToInt(slide), 0, worlds.Length - 1)].WorldSkin.BackgroundColor, slide % 1);

            var colorBottomW = Color.Lerp(worlds[Mathf.Clamp(Mathf.FloorToInt(slide), 0, worlds.Length - 1)].WorldSkin.BackgroundColorTwo,
                   worlds[Mathf.Clamp(Mathf.CeilToInt(slide), 0, worlds.Length - 1)].WorldSkin.BackgroundColorTwo, slide % 1);

            // The sky gets the midpoint of the hue-space blend and the plain RGB blend.
            timeOfDay.colorTop = Color.Lerp(colorTopWLow, colorTopW, 0.5f);
            timeOfDay.colorBottom = Color.Lerp(colorBottomWLow, colorBottomW, 0.5f);

            #endregion

            // Each neighbour counts 0 if unlocked and 1 if locked; squaring delays the overlay. At
            // slide 0.5, between an unlocked world 0 and a locked world 1, Blend is 0.25.
            var lockedValue = Mathf.Lerp(worlds[Mathf.Max(0, Mathf.FloorToInt(slide))].unlocked ? 0 : 1,
                                         worlds[Mathf.Min(worlds.Length - 1, Mathf.CeilToInt(slide))].unlocked ? 0 : 1, slide % 1);
            lockedAnimator.SetFloat("Blend", Mathf.Pow(lockedValue, 2));

            // A tap is a release that started neither as a drag nor on UI. An unlocked world is
            // saved as last visited and starts loading, with input disabled so it cannot load
            // twice; a locked world opens BuyPanel. Every release clears moveMode.
            if (Input.GetMouseButtonUp(0) && disableInput == false)
            {
                if (!moveMode && !pressOverUI)
                {
                    var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        print(hit.collider.name);
                        var button = hit.collider.GetComponent<WorldButton>();
                        if (button)
                        {
                            if (button.unlocked)
                            {
                                print("Loading: " + button.worldName);
                                PlayerPrefSave.SetLastVisitedWorld(button.World);
                                PlayerPrefSave.SetLastUnlockedWorld(button.World);
                                LoadScene(button.worldName);

                                disableInput = true;
                            }
                            else
                            {
                                BuyPanel.SetActive(true);
                                MainScreen.SetActive(false);
                            }
                        }
                    }
                }
                moveMode = false;
            }

            // Escape on the main screen opens the quit panel, and Escape with the quit panel open
            // quits. Other screens ignore it.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (!QuitPanel.activeSelf)
                {
                    if (MainScreen.activeSelf)
                    {
                        MainScreen.gameObject.SetActive(false);
                        QuitPanel.gameObject.SetActive(true);
                    }

                }
                else
                    QuitGame();
            }
        }

        float menuTimer;
        /// <summary>
        /// Runs after Update, so its writes to slide and to the revealed world's scale, colour and
        /// rotation override Update's layout for that frame.
        /// </summary>
        private void LateUpdate()
        {
            // While the queue has worlds, input and auto-targeting stay locked, and Blend is
            // forced to 0 over Update's value.
            if (worldsToUnlock.Count > 0)
            {
                kinematic = true;
                disableInput = true;
                ignoreAutoTarget = true;
                ButtonsPanel.SetActive(false);

                smoothVelocity = 0;

                lockedAnimator.SetFloat("Blend", 0);
            
                // The reveal waits until 1.5 unscaled seconds have passed since the scene started.
                if (menuTimer > 1.5f)
                {
                    var nextWorld = worldsToUnlock.Peek();
                    // Queued worlds come from worlds in Start, so the index is found.
                    var index = new List<WorldButton>(worlds).IndexOf(nextWorld);

                    print(index);

                    // SmoothStep clamps its t, so each frame moves slide a small share toward the
                    // index, set by AnimCameraSpeed. worldTarget follows so the name text shows
                    // the world being reached.
                    slide = Mathf.SmoothStep(slide, index, UiLockLink.AnimCameraSpeed * Time.unscaledDeltaTime);
                    worldTarget = Mathf.RoundToInt(slide);

                    // As AnimWorldFadeIn rises from 0 to 1, the world goes from black at
                    // unlockedScaleFactor to white at full size, and its turn blends in.
                    if (UiLockLink.AnimWorldFadeIn > 0)
                    {
                        nextWorld.SetMaterialColors(Color.Lerp(Color.black, Color.white, UiLockLink.AnimWorldFadeIn));
                        nextWorld.transform.localScale = Vector3.one * Mathf.SmoothStep(unlockedScaleFactor, 1, UiLockLink.AnimWorldFadeIn);


                        if (worldUpdateMode == WorldUpdateMode.Wobble)
                        {
                            nextWorld.transform.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(0, Mathf.Sin(Time.time * worldUpdateSpeed) * worldUpdateAmount, 0), UiLockLink.AnimWorldFadeIn);
                        }
                        else
                        {
                            nextWorld.transform.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(0, Time.time * worldUpdateSpeed, 0), UiLockLink.AnimWorldFadeIn);
                        }
                    }

                    nextWorld.statisticsPanel.colorGroup.color = new Color(1, 1, 1, UiLockLink.AnimWorldFadeIn);

                    // The last queued world ends the reveal on finished and gives input back. An
                    // earlier world is unlocked on finishedWithWait while input stays locked for
                    // the next one. Otherwise "Unlock" fires once the animator is back in its
                    // "default" state.
                    if (worldsToUnlock.Count == 1 && UiLockLink.finished)
                    {
                        lockedAnimator.SetTrigger("Reset");
                        nextWorld.unlocked = true;

                        worldsToUnlock.Dequeue();

                        kinematic = false;
                        disableInput = false;
                        ignoreAutoTarget = false;

                        ButtonsPanel.SetActive(true);
                    }
                    else if (UiLockLink.finishedWithWait == true)
                    {
                        lockedAnimator.SetTrigger("Reset");

                        nextWorld.unlocked = true;
                        worldsToUnlock.Dequeue();

                    }
                    else
                    {
                        if (lockedAnimator.GetCurrentAnimatorStateInfo(0).IsName("default"))
                        {
                            lockedAnimator.SetTrigger("Unlock");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plays the loading screen animation and loads the given scene.
        /// </summary>
        /// <param name="levelName">Name of the scene to load</param>
        public void LoadScene(string levelName)
        {
            // The string-based StartCoroutine passes levelName as an object, which
            // LoadingSceneAnimation casts back.
            StartCoroutine("LoadingSceneAnimation", levelName);
        }

        /// <summary>
        /// Fades in the loading screen if there is one, waits ToLoadingScreenTime in scaled
        /// seconds, then starts the async load without waiting for it to finish.
        /// </summary>
        private IEnumerator LoadingSceneAnimation(object value)
        {
            if(LoadingScreenAnimator.main != null)
            {
                LoadingScreenAnimator.main.FadeOut(false, true);
            }
            yield return new WaitForSeconds(ToLoadingScreenTime);
            SceneManager.LoadSceneAsync((string)value);
        }

        public void QuitGame()
        {
            // Has no effect when running in the Unity editor.
            Application.Quit();
        }

        /// <summary>
        /// Returns the WorldButton on the first collider under the pointer, or null. A button
        /// behind another collider is not found.
        /// </summary>
        WorldButton GetMouseOverWorldButton()
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                var button = hit.collider.GetComponent<WorldButton>();
                if (button != null)
                {
                    return button;
                }
            }

            return null;
        }

        /// <summary>
        /// Hue is lerped linearly in degrees with no wraparound, so 350° to 10° passes through
        /// 180°. Alpha is lerped directly.
        /// </summary>
        Color HSVLerp(Color A, Color B, float t)
        {
            var hsvA = RGBtoHSV(new Vector3(A.r, A.g, A.b));
            var hsvB = RGBtoHSV(new Vector3(B.r, B.g, B.b));
            var hsvMix = Vector3.Lerp(hsvA, hsvB, t);
            var rgb = HSVtoRGB(hsvMix);
            
            return new Color(rgb.x, rgb.y, rgb.z, Mathf.Lerp(A.a, B.a, t));
        }

        /// <summary>
        /// Converts RGB to hue in degrees, with saturation and value from 0 to 1. A grey keeps hue
        /// 0. When channels tie for the maximum, the later check wins. Example: (1, 0.5, 0) gives
        /// 0.5 * 60 = 30°, s = 1, v = 1.
        /// </summary>
        Vector3 RGBtoHSV(Vector3 color)
        {
            Vector3 hsv;
            hsv = new Vector3();
            float max = Mathf.Max(color.x, color.y, color.z);
            float min = Mathf.Min(color.x, color.y, color.z);
            if (max != min)
            {
                if (max == color.x)
                {
                    hsv.x = (color.y - color.z) / (max - min);
                }
                if (max == color.y)
                {
                    hsv.x = 2 + (color.z - color.x) / (max - min);
                }
                if (max == color.z)
                {
                    hsv.x = 4 + (color.x - color.y) / (max - min);
                }
            }
            hsv.x *= 60;
            // A red maximum with blue above green gives a negative hue; for (1, 0, 0.5), -30°
            // becomes 330°.
            while (hsv.x < 0)
            {
                hsv.x += 360;
            }

            hsv.y = max == 0 ? 0 : 1 - 1 * min / max;
            hsv.z = max;

            return hsv;
        }

        /// <summary>
        /// Splits the hue into a 60° sector h_i and a fraction h_f. For 30°, s = 1, v = 1: h_i = 0,
        /// h_f = 0.5, t = 0.5 and p = 0, which gives (1, 0.5, 0) back. A hue of 360 wraps to sector
        /// 0.
        /// </summary>
        Vector3 HSVtoRGB(Vector3 color)
        {
            int h_i = Mathf.FloorToInt(color.x / 60) % 6;
            float h_f = color.x / 60 - Mathf.Floor(color.x / 60);

            float p = color.z * (1 - color.y);
            float q = color.z * (1 - h_f * color.y);
            float t = color.z * (1 - (1 - h_f) * color.y);

            var rgb = new Vector3();
            if (h_i == 0)
            {
                rgb = new Vector3(color.z, t, p);
            }
            else if (h_i == 1)
            {
                rgb = new Vector3(q, color.z, p);
            }
            else if (h_i == 2)
            {
                rgb = new Vector3(p, color.z, t);
            }
            else if (h_i == 3)
            {
                rgb = new Vector3(p, q, color.z);
            }
            else if (h_i == 4)
            {
                rgb = new Vector3(t, p, color.z);
            }
            else
            {
                rgb = new Vector3(color.z, p, q);
            }
           
            return rgb;
        }
    }
}
