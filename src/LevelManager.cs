/*
 * Drives scene flow between the single-player map, a loading scene and level play, as one instance
 * that persists across loads. Start, restart, next and back-to-map requests only set flags and
 * NextLevelFile, fade out and leave the current scene. When a scene other than the play scene
 * loads, Initialize reads those flags and either returns to the stored map scene or hands the next
 * level to the single-player network manager. Level lists play in order through a queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Brimerel.UnitScripts;
using Brimerel.Enumerations;
using System.Linq;
using Brimerel.Singleplayer;
using Brimerel.LevelScripts;
using Brimerel.GooglePlay;
using Brimerel.UI;
using Brimerel.GenerationScripts;

namespace Brimerel
{
    public class LevelManager : MonoBehaviour
    {
        public bool loadNextLevel;
        public Level NextLevelFile;
        public Level currentLevelFile;
        public bool BackToMap;

        public static LevelManager main;

        public string LoadingSceneName;
        public string SinglePlayerSceneName;
        public GameObject NetworkManagerPrefab;
        public GameObject UICloudPrefab;
        public WorldAsset[] Worlds;
        /// <summary>
        /// Levels still to play after the current one when a list was started; NextLevel dequeues
        /// from it.
        /// </summary>
        Queue<Level> levelQueue = new Queue<Level>();
        /// <summary>
        /// Holds the target for LoadSceneImmediate, because the coroutine form takes no argument.
        /// </summary>
        string newSceneName;

        /// <summary>
        /// While true, Initialize polls every 0.1 s and does not leave the loading scene.
        /// </summary>
        public bool blockLoading;

        public float ToLoadingScreenTime = 1.0f;
        public float LoadingScreenWaitTime = 2.0f;

        /// <summary>
        /// Clearing NextLevelFile keeps a later Initialize pass from starting the level again. The
        /// network manager is created from its prefab only when none exists.
        /// </summary>
        public void LoadNewLevel(Level level) 
        {
            NextLevelFile = null;
            if (SinglePlayerNetworkManager.main == null)
            {
                GameObject newNetworkManager = Instantiate(NetworkManagerPrefab);
                SinglePlayerNetworkManager.main = newNetworkManager.GetComponent<SinglePlayerNetworkManager>();
            }
            SinglePlayerNetworkManager.main.StartLevel(level);
        }

        /// <summary>
        /// Marks every world unlocked and every level beaten with its MaxStars, replacing the saved
        /// world meta and level records. Level names must be unique across worlds, since
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        void unlockLevels() 
        {
            Dictionary<string, LevelSave> dict = new Dictionary<string, LevelSave>();
            Dictionary<string, LevelMetaSave> dictMeta = new Dictionary<string, LevelMetaSave>();
            PlayerPrefSave.ResetWorldMeta();
            for (int i = 0; i < this.Worlds.Length; i++)
            {
                // unlock all worlds
                WorldMetaSave wms = new WorldMetaSave();
                wms.Name = Worlds[i].Name;
                wms.worldJustUnlocked = false;
                wms.worldAlreadyUnlocked = true;
                PlayerPrefSave.AddWorldMeta(wms);
                foreach (var level in Worlds[i].Levels)
                {
                    dict.Add(level.Name, new LevelSave() { Name = level.Name, Stars = level.MaxStars });
                    dictMeta.Add(level.Name, new LevelMetaSave() { Name = level.Name, levelBeaten = true, levelSpawned = true, levelUnlocked = true, levelTransitioned = true });
                }
            }
            PlayerPrefSave.SetFinishedLevels(dict);
            PlayerPrefSave.SetLevelMetas(dictMeta);
        }

        void Awake() 
        {
            // The first instance becomes main and survives loads; a copy found in a newly loaded
            // scene destroys itself.
            if (LevelManager.main == null)
            {
                InitMe();
            }
            else if (LevelManager.main != this)
            {
                Destroy(gameObject);
            }
        }

        public void InitMe()
        {
            LevelManager.main = this;
            DontDestroyOnLoad(gameObject);
        }

        public void startLevel(Level level)
        {
            // The scene active at the request is remembered as the one to return to on BackToMap.
            this.SinglePlayerSceneName = SceneManager.GetActiveScene().name;
            this.loadNextLevel = true;
            this.NextLevelFile = level;
            this.currentLevelFile = level;
            // Levels left queued by an abandoned list must not follow this single level.
            levelQueue.Clear();
            StartCoroutine(ToLoadingScreenAnimation());
        }

        public void startLevelList(Level[] levelList)
        {
            // A null or empty list is ignored, and any earlier state is left as it is.
            if (levelList == null || levelList.Length == 0) return;

            ClearLevelCache();

            SinglePlayerSceneName = SceneManager.GetActiveScene().name;
            loadNextLevel = true;
            NextLevelFile = levelList[0];
            currentLevelFile = levelList[0];
            // The first level starts now and levels from index 1 on are queued in order; e.g. a
            // list of three queues the second and third.
            for (int i = 1; i < levelList.Length; i++)
            {
                levelQueue.Enqueue(levelList[i]);
            }

            Debug.LogWarningFormat("Start Level: {0}", NextLevelFile.Name);
            StartCoroutine(ToLoadingScreenAnimation());
        }

        IEnumerator ToLoadingScreenAnimation()
        {
            if (LoadingScreenAnimator.main != null)
                LoadingScreenAnimator.main.FadeOut(false, true);
            // WaitForSeconds counts scaled time, so this delay stretches while Time.timeScale is
            // below 1.
            yield return new WaitForSeconds(ToLoadingScreenTime);
            SceneManager.LoadSceneAsync(LoadingSceneName);
        }

        public void ClearLevelCache()
        {
            currentLevelFile = null;
            NextLevelFile = null;
            levelQueue.Clear();
        }

        public void LoadSceneImmediate(string sceneName)
        {
            newSceneName = sceneName;
            StartCoroutine(LoadSceneImmediate());
        }

        public IEnumerator LoadSceneImmediate()
        {
            //loading screen fadeout
            LoadingScreenAnimator.main.FadeOut(false, true);
            yield return new WaitForSeconds(ToLoadingScreenTime);
            
            SceneManager.LoadSceneAsync(newSceneName);
        }

        IEnumerator Initialize()
        {
            // Reading TrophySystem.Main makes sure the achievement system exists before any level
            // runs.
            TrophySystem tmp = TrophySystem.Main;

            // Loadingscreen with brimerel logo should run a bit longer initially
            yield return new WaitForSeconds(LoadingScreenWaitTime);
            while(blockLoading)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // BackToMap wins over a pending level: the map scene loads and the pending flags are
            // cleared. If neither flag applies, this pass does nothing.
            if (BackToMap)
            {
                BackToMap = false;
                loadNextLevel = false;
                NextLevelFile = null;
                SceneManager.LoadSceneAsync(this.SinglePlayerSceneName);
            }
            else if (loadNextLevel && this.NextLevelFile != null)
            {
                loadNextLevel = false;
                // currentLevelFile follows the level actually started, so a special level becomes
                // the one RestartLevel repeats.
                this.currentLevelFile = this.NextLevelFile;
                LoadNewLevel(this.NextLevelFile);
            }
        }

        void OnLevelWasLoaded(int level)
        {
            // Every loaded scene except the play scene runs Initialize, so both the loading scene
            // and the map pass through the flag check.
            if (SceneManager.GetActiveScene().name != "Singelplayer_PlayScene")
            {
                StartCoroutine(Initialize());
            }
        }

        public void RestartLevel(bool videoPlayed)
        {
            this.loadNextLevel = true;
            // Restarting reuses currentLevelFile, so a level must have been started before.
            this.NextLevelFile = currentLevelFile;

            Debug.LogWarningFormat("Restart Level: {0}", NextLevelFile.Name);

            StartCoroutine(BackToLoadingScene(videoPlayed));
        }

        public void LoadSpecialLevel(Level level)
        {
            // Unlike RestartLevel, only NextLevelFile is set here; currentLevelFile changes when
            // Initialize starts the level.
            this.loadNextLevel = true;
            this.NextLevelFile = level;

            Debug.LogWarningFormat("Restart Level: {0}", NextLevelFile.Name);

            StartCoroutine(BackToLoadingScene(false));
        }

        public void BackToSinglePlayerMap(bool videoPlayed)
        {
            this.BackToMap = true;

            Debug.LogWarningFormat("Back To MainMenu from: {0}", currentLevelFile.Name);

            StartCoroutine(BackToLoadingScene(videoPlayed));
        }

        public void NextLevel(bool videoPlayed)
        {
            // With an empty queue, finishing a level leads back to the map. Otherwise the finished
            // level's meta is marked spawned and the next queued level becomes NextLevelFile.
            if (levelQueue.Count == 0)
            {
                this.BackToMap = true;
            }
            else
            {
                this.loadNextLevel = true;
                PlayerPrefSave.GetLevelMeta(currentLevelFile.Name).levelSpawned = true;
                this.NextLevelFile = levelQueue.Dequeue();

                Debug.LogWarningFormat("To Next Level: {0}", NextLevelFile.Name);
            }
            StartCoroutine(BackToLoadingScene(videoPlayed));
        }

        /// <summary>
        /// Waits on Time.realtimeSinceStartup, so the delay holds even when Time.timeScale is
        /// slowed or zero.
        /// </summary>
        public static IEnumerator WaitForRealSeconds(float time)
        {
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + time)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Tears down the running level: fades out, clears units, resets audio targets, halts field
        /// generation, waits in real time, restores the time scale and leaves the network session.
        /// No scene is loaded here directly; the flags the caller set are read by Initialize on the
        /// next non-play scene load.
        /// </summary>
        public IEnumerator BackToLoadingScene(bool videoPlayed)
        {
            LoadingScreenAnimator.main.FadeOut(videoPlayed, true);
            
            // clear unitlist, otherwise the old units would still be there
            Unit.UnitList.Clear();
            
            Audio.cutsceneVolumeTarget = false;
            Audio.cutsceneVolumeTime = 0;

            Audio.musicVolumeTarget = true;
            Audio.musicVolumeTime = 0;

            FieldGeneration.main.running = false;

            // waiting for the fadeout animation to end before loading loadingscene, otherwise will get cut off in the middle
            yield return StartCoroutine(WaitForRealSeconds(LoadingScreenWaitTime));

            // reset timescale to 1, to ensure that the loading scene isn't also effect by slow mo
            Time.timeScale = 1.0f;

            // StopHost does a clean shutdown
            if (NetworkServer.active)
            {
                NetworkManager.singleton.StopHost();
            }
            else if (NetworkClient.allClients[0] != null)
            {
                NetworkClient.allClients[0].Disconnect();
            }
        }
    }
}
