/*
 * Drives the level-select overworld map. Start turns saved progress into each level button's meta
 * flags and queues the levels whose spawn, transition or unlock animation still has to play. Each
 * frame Update first plays that queue as an intro, moving the camera to each queued level;
 * QueueNextTransition releases the next step. After the intro it handles drag and scroll panning
 * with momentum and edge limits, click selection and level loading. The camera position is kept in
 * a static field, so it carries over when the scene is loaded again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Brimerel.LevelScripts;
using Brimerel.Leaderboards;
using Brimerel.AudioScripts;
using Brimerel.Singleplayer;
using Brimerel.UI;
using Brimerel;

public class OverworldController : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it refers to the most recently started controller.
    /// </summary>
    public static OverworldController main;
    public WorldAsset WorldAsset;
    public OverworldAudioController audioController;
    public GameObject SfxAudioControllerPrefab;

    public ShowPath showPath;
    public LevelPanel levelPanel;
    public OverworldLevelButton[] levels = new OverworldLevelButton[0];
    public int levelIndexOffset = 0;

    public float scrollSpeed = 0.02f;
    public float mouseScrollSpeed = 2f;
    public float damping = 0.02f;
    /// <summary>
    /// Distance past the pan limits over which a drag's movement is damped down to zero.
    /// </summary>
    public float cameraEdgeBounciness = 20f;
    /// <summary>
    /// minX and world1Border limit the camera centre to the range from minX plus half the view
    /// width to world1Border minus half the view width.
    /// </summary>
    public float minX = -30;
    public float world1Border = 400;
    public bool enableMove = true;

    private bool introFinished = false;
    public float cameraSpringSpeed = 10f;
    private float introTime = -1;
    public Animator sidePanel;
    /// <summary>
    /// Queue of levels whose intro animation is still pending; only the head is worked on, and
    /// QueueNextTransition removes it.
    /// </summary>
    private List<OverworldLevelButton> transitionLevels = new List<OverworldLevelButton>();
    private List<OverworldLevelButton> unlockLevels = new List<OverworldLevelButton>();
    private bool animationInProgress = false;
    List<string> unlockedLevels;
    private bool loading;
    public float overviewOffsetFactor = 1f;
    /// <summary>
    /// Static, so it keeps its value across scene loads; Vector3.zero means no position has been
    /// stored.
    /// </summary>
    static Vector3 cameraPosition = Vector3.zero;

    public CanvasScaler uiCanvasScaler;

    private GameObject[] starsList;
    private OverworldLevelButton introCurrentLevel;
    private OverworldLevelButton selectedLevel;
    public Material vertexColor;
    public Material vertexColorHighlighting;
    private OverworldLevelButton selectedLevelOld;
    public AudioSource castleBuildSound;

    /// <summary>
    /// Both mouse positions are set to infinity while no press is tracked; the magnitude check in
    /// Update tests for this.
    /// </summary>
    private Vector2 mouseStartPosition;
    private Vector2 mousePosition;
    private int currentTouchCount = 0;
    /// <summary>
    /// velocity is the current drag step in world units; velocitySmooth is the momentum that keeps
    /// the camera gliding after release.
    /// </summary>
    private float velocity = 0;
    private float velocitySmooth = 0;
    private bool moveMode = false;

    public GameObject LevelNamePrefab;

    // Use this for initialization
    void Start()
    {
        main = this;

        if(cameraPosition != Vector3.zero)
        {
            transform.position = cameraPosition;
        }

        int stars = PlayerPrefSave.GetCurrentStars();

        Dictionary<string, LevelSave> finishedLevels = PlayerPrefSave.GetFinishedLevels();

        // First pass: every level found in the finished-levels save is marked beaten, spawned and
        // unlocked.
        foreach (OverworldLevelButton level in levels)
        {
            if (finishedLevels.ContainsKey(level.levelFile.Name))
            {
                LevelMetaSave element = PlayerPrefSave.GetLevelMeta(level.levelFile.Name);
                element.levelBeaten = true;
                element.levelSpawned = true;
                element.levelUnlocked = true;
            }
        }


        foreach (OverworldLevelButton level in levels)
        {
            // A beaten level that unlocks a world not yet unlocked flags the world and leaves for
            // the main menu at once, skipping the remaining levels and the SFX prefab.
            if (level.unlocksWorld && level.Meta.levelBeaten && !level.world.GetMeta().worldAlreadyUnlocked)
            {
                level.Meta.levelSpawned = true;
                level.Meta.levelUnlocked = true;
                level.Meta.levelTransitioned = true;
                level.animator.SetTrigger("Default");

                level.world.GetMeta().worldJustUnlocked = true;
                transitionLevels.Clear();

                BackToMainMenu();
                return;
            }

            // A spawned or beaten successor means this level's transition has already played; a
            // beaten successor also makes this level spawned and unlocked.
            foreach (OverworldLevelButton succLevel in level.nextLevels)
            {
                if (succLevel.Meta.levelSpawned || succLevel.Meta.levelBeaten)
                {
                    if (succLevel.Meta.levelBeaten)
                    {
                        level.Meta.levelSpawned = true;
                        level.Meta.levelUnlocked = true;
                    }

                    level.Meta.levelTransitioned = true;
                    break;
                }
            }

            if (level.Meta.levelBeaten)
            {
                level.Meta.levelSpawned = true;
                level.Meta.levelUnlocked = true;
            }


            // A beaten level that has not transitioned is queued, together with crystal-gated
            // successors the player can now afford; for example 12 stars and a cost of 10 queues a
            // still-locked successor.
            if (level.Meta.levelBeaten && !level.Meta.levelTransitioned && level.nextLevels.Length > 0)
            {
                transitionLevels.Add(level);

                foreach (var l in level.nextLevels)
                {
                    if (l.crystalCount > 0 && stars >= l.crystalCount && !l.Meta.levelUnlocked)
                    {
                        transitionLevels.Add(l);
                    }
                }
            }
            else if(level.Meta.levelSpawned && level.crystalCount > 0 && stars >= level.crystalCount && !level.Meta.levelUnlocked) {
                // A spawned level whose crystal cost is now met but which is still locked is
                // queued for its unlock animation alone.
                transitionLevels.Add(level);
            }
            
            if(level.Meta.levelSpawned)
            {
                if (level.crystalCount > 0 && !level.Meta.levelUnlocked)
                {
                    level.animator.SetTrigger("DefaultLocked");
                }
                else
                {
                    level.animator.SetTrigger("Default");
                }
            }

        }

        Instantiate(SfxAudioControllerPrefab);
    }

    void CenterCameraToLevel(OverworldLevelButton level)
    {
        // Removes the component along the (1,0,1) direction from the level's position.
        transform.position = Vector3.ProjectOnPlane(level.transform.position, new Vector3(1, 0, 1));
    }

    public float CameraHalfWidth {
        get
        {
            // Half the visible width in world units of the orthographic main camera.
            return Camera.main.orthographicSize * Camera.main.aspect;
        }
    }

    public void ResetSelectedLevel()
    {
        selectedLevel = null;
    }

    // Update is called once per frame
    void Update()
    {
        updateKey();

        if(selectedLevel != null)
        {
            // Eases toward a point to the right of the selected level, overviewOffsetFactor camera
            // half-widths away; it uses unscaled time, so it still moves when the time scale is
            // zero.
            transform.position = Vector3.Lerp(transform.position, Vector3.ProjectOnPlane(selectedLevel.transform.position + transform.right * Camera.main.orthographicSize * Camera.main.aspect * overviewOffsetFactor, new Vector3(1, 0, 1)), Time.unscaledDeltaTime*cameraSpringSpeed);
        }

        sidePanel.SetBool("Show", selectedLevel != null);

        if(moveMode)
        {
            ResetSelectedLevel();
        }

        // Map input is ignored while the pointer is over UI or the intro is still playing.
        if (!EventSystem.current.IsPointerOverGameObject() && introFinished)
        {
            // A new press or a change in touch count resets the drag origin. Move mode ends only
            // if momentum is below 2, so a press during a fast glide does not count as a click.
            if (Input.GetMouseButtonDown(0) || Input.touchCount != currentTouchCount)
            {
                mouseStartPosition = Input.mousePosition;
                mousePosition = mouseStartPosition;
                currentTouchCount = Input.touchCount;

                if (moveMode && Mathf.Abs(velocitySmooth) < 2f)
                {
                    moveMode = false;
                }
            }

            if(Input.mouseScrollDelta.y != 0)
            {
                // A scroll step of 1 with mouseScrollSpeed 2 adds -2 to the momentum and clears
                // the selection.
                velocitySmooth += -Input.mouseScrollDelta.y * mouseScrollSpeed;
                selectedLevel = null;
                moveMode = true;
            }

            if(mousePosition.magnitude < Mathf.Infinity)
            {
                // Move mode starts when a drag travels more than 1% of the screen width (19.2 px
                // on a 1920 px screen) or when any movement is left over.
                if ((Input.GetMouseButton(0) && Vector3.Distance(mousePosition, Input.mousePosition) > Screen.width * 0.01f) || Mathf.Abs(velocity) > 0.05f || Mathf.Abs(velocitySmooth) > 0.05f)
                {
                    moveMode = true;
                }

                if (Input.GetMouseButtonUp(0))
                {

                    // A release counts as a click when the map was not moving or when it lands
                    // within 1% of the screen width of the press point.
                    if (!moveMode || Vector3.Distance(mouseStartPosition, Input.mousePosition) < Screen.width * 0.01f)
                    {

                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;

                        if (Physics.Raycast(ray, out hit))
                        {
                            OverworldLevelButton clickedLevel = hit.collider.GetComponent<OverworldLevelButton>();

                            if (clickedLevel != null && clickedLevel.Meta.levelSpawned)
                            {
                                // Clicking an already selected, unlocked level loads it; any other
                                // click on a spawned level selects it and fills the panel, using
                                // an empty LevelSave if the level was never finished.
                                if (selectedLevel == clickedLevel && clickedLevel.Meta.levelUnlocked)
                                {
                                    LoadSelectedLevel();
                                }
                                else
                                {
                                    selectedLevel = clickedLevel;
                                    LevelSave level = new LevelSave();

                                    if (PlayerPrefSave.GetFinishedLevels().ContainsKey(clickedLevel.levelFile.Name))
                                    {
                                        level = PlayerPrefSave.GetFinishedLevels()[clickedLevel.levelFile.Name];
                                    }

                                    levelPanel.SetLevel(clickedLevel, level);
                                }
                            }
                        }
                    }
                    // Back to the no-press sentinel, so the checks above are skipped until the
                    // next press.
                    mouseStartPosition = Vector3.one * Mathf.Infinity;
                    mousePosition = Vector3.one * Mathf.Infinity;
                    moveMode = false;
                }
            }

            // Free panning runs only while no level is selected; otherwise the selection spring
            // above moves the camera.
            if (selectedLevel == null)
            {
                UpdateCamera();
            }
        }

        if (!introFinished)
        {
            if (transitionLevels.Count == 0)
            {
                introFinished = true;
            }
            else
            {
                
                
                // The camera goal lies between the queued level and its first successor at the
                // level's transition fraction; at 0.5 it is halfway. A level with no successors
                // uses its own position.
                introCurrentLevel = transitionLevels[0];
                Vector3 startPositionProjected = Vector3.ProjectOnPlane(introCurrentLevel.transform.position, new Vector3(1, 0, 1));
                Vector3 endPositionProjected = startPositionProjected;
                
                if (introCurrentLevel.nextLevels.Length > 0)
                {
                    endPositionProjected = Vector3.ProjectOnPlane(introCurrentLevel.nextLevels[0].transform.position, new Vector3(1, 0, 1));
                }

                Vector3 goal = Vector3.Lerp(startPositionProjected, endPositionProjected, introCurrentLevel.transition);
                transform.position = Vector3.Lerp(transform.position, goal, Time.deltaTime * 5f);

                // Once the camera is within 1 unit of the goal, one animation is started for the
                // head of the queue.
                if (!animationInProgress && Vector3.Distance(transform.position, goal) < 1f)
                {
                    if (introCurrentLevel.Meta.levelBeaten)
                    {
                        introCurrentLevel.animator.SetTrigger("Transition");

                        foreach (OverworldLevelButton nextLevel in introCurrentLevel.nextLevels)
                        {

                            // Successors with a crystal cost appear spawned but locked; the others
                            // are spawned and unlocked.
                            if (nextLevel.crystalCount > 0)
                            {
                                nextLevel.animator.SetTrigger("SpawnLocked");
                                nextLevel.Meta.levelSpawned = true;
                            }
                            else
                            {
                                nextLevel.animator.SetTrigger("Spawn");
                                nextLevel.Meta.levelSpawned = true;
                                nextLevel.Meta.levelUnlocked = true;
                            }
                        }
                    }
                    else if (introCurrentLevel.Meta.levelSpawned && !introCurrentLevel.Meta.levelUnlocked)
                    {
                        // Only a crystal-gated level queued with enough stars reaches this unlock
                        // branch.
                        introCurrentLevel.animator.SetTrigger("Unlock");
                        introCurrentLevel.Meta.levelUnlocked = true;
                    }

                    // Stops the trigger from firing every frame until QueueNextTransition clears
                    // the flag.
                    animationInProgress = true;
                }
            }
        }


        // Materials are swapped only when the selection changes, and only on unlocked levels.
        if (selectedLevel != selectedLevelOld)
        {

            if (selectedLevelOld != null && selectedLevelOld.Unlocked)
            {
                selectedLevelOld.SetMaterial(vertexColor);
            }
            if (selectedLevel != null && selectedLevel.Unlocked)
            {
                selectedLevel.SetMaterial(vertexColorHighlighting);
            }

            selectedLevelOld = selectedLevel;
        }

        // Maps camera x to three audio variants. With minX -30, world1Border 400 and half width 20
        // the divisor is 420, so x = 180 gives 1.5 and variant 1; the clamp keeps the value
        // between 0 and 2.
        float newVariant = (transform.position.x - minX) / (world1Border - CameraHalfWidth/2 - minX)* 3f;
        audioController.currentVariant = Mathf.Clamp((int)newVariant, 0, 2);
    }

    public void QueueNextTransition()
    {
        animationInProgress = false;
        if(transitionLevels.Count > 0)
            transitionLevels.RemoveAt(0);
    }

    public void LoadSelectedLevel()
    {
        // Shared with BackToMainMenu, so only one scene change can start.
        if (loading)
            return; //loading is already in progress

        List<Level> levelsToLoad = new List<Level>();
        OverworldLevelButton nextLvl = selectedLevel;


        levelsToLoad.Add(nextLvl.levelFile);


        // Adds levels that follow in a single chain and stops at a level with several successors,
        // at a locked crystal-gated level, or at 100 entries; for A→B→C where C branches, it loads
        // A, B and C.
        while(nextLvl.nextLevels != null && nextLvl.nextLevels.Length == 1 && levelsToLoad.Count < 100) //Safety Exit from Infinite loop
        {
            nextLvl = nextLvl.nextLevels[0];
            if(nextLvl.crystalCount > 0 && !nextLvl.Meta.levelUnlocked)
            {
                break;
            }

            levelsToLoad.Add(nextLvl.levelFile);
        }

        loading = true;
        LevelManager.main.startLevelList(levelsToLoad.ToArray());
    }

    public void OpenLeaderboardOfSelectedLevel()
    {
        Leaderboards.OpenLeaderBoardByLevelName(selectedLevel.levelFile);
    }

    public void SetMoveEnable(bool enabled)
    {
        this.enableMove = enabled;
    }

    private void UpdateCamera()
    {
        if (Input.GetMouseButton(0) && moveMode && enableMove)
        {
            float screenWidth = Camera.main.orthographicSize * 2 * Camera.main.aspect;
            // Turns pixel drag into world units: 192 px on a 1920 px screen with a view 40 units
            // wide gives 4 units.
            velocity = (mousePosition.x - Input.mousePosition.x) / Screen.width * screenWidth;

            // A faster drag replaces the momentum at once; a slower one eases it toward the drag
            // speed.
            if (Mathf.Abs(velocity) > Mathf.Abs(velocitySmooth))
            {
                velocitySmooth = velocity;
            }
            else
            {
                velocitySmooth = Mathf.Lerp(velocitySmooth, velocity, 50 * Time.deltaTime);
            }
            mousePosition = Input.mousePosition;

            // offset is the part of the step the limits allow. Movement shrinks as the overshoot
            // grows; with a bounciness of 20, an overshoot of 5 keeps 75% of the step.
            float offset = (Mathf.Clamp(transform.position.x + transform.right.x * velocity, minX + CameraHalfWidth, world1Border - CameraHalfWidth) - transform.position.x) / transform.right.x;
            transform.position += transform.right * velocity * Mathf.Clamp01((1f - Mathf.Abs(offset - velocity) / cameraEdgeBounciness));
        }
        else
        {
            // After release the momentum is eased toward the clamped step, so a camera past a
            // limit springs back inside.
            float nextX = Mathf.Lerp(velocitySmooth, (Mathf.Clamp(transform.position.x + transform.right.x * velocitySmooth, minX + CameraHalfWidth, world1Border- CameraHalfWidth) - transform.position.x) / transform.right.x, Time.unscaledDeltaTime * cameraSpringSpeed);
            transform.position += transform.right * nextX;

            velocity = 0;
            // Momentum decays by damping times frame time; the factor is capped at 1 so it cannot
            // grow.
            velocitySmooth *= Mathf.Min(1f, 1f - damping * Time.unscaledDeltaTime);

        }

        cameraPosition = transform.position;
    }

    void updateKey()
    {
        // Escape returns to the main menu; T opens the save conflict window without an argument.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackToMainMenu();
        }
        
        if (Input.GetKeyDown(KeyCode.T))
        {
            PlayerPrefSave.ShowConflictWindow(null);
        }
    }

    public void BackToMainMenu()
    {
        if (loading)
            return;

        loading = true;
        LevelManager.main.LoadSceneImmediate("MainMenu");
    }
}
