/*
 * Start-screen components. MyScreenLog persists across scene loads, records each Unity log message
 * with its time and draws those from the last 20 seconds in a text area at the top of the screen.
 * SplashScreenController shows the splash or the main menu; once Next clears Lock and BetaLock is
 * off, a full left click either starts the first-run level list on first launch or switches to the
 * main menu.
 */
using UnityEngine;
using System.Collections.Generic;
using Brimerel.Singleplayer;
using Brimerel.LevelScripts;
using Brimerel.AudioScripts;

namespace Brimerel.SplashScreen
{
    public class MyScreenLog : MonoBehaviour {
        private struct Log
        {
            public float Time;
            public string Message;
            public LogType Type;
        }

        /// <summary>
        /// Seconds of real time a message stays listed.
        /// </summary>
        private const float LogRemoveTime = 20;

        private List<Log> logList = new List<Log>();

        void Start()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void OnEnable()
        {
            Application.logMessageReceived += HandleLog;
        }

        private void OnDisable()
        {
            Application.logMessageReceived -= HandleLog;
        }

        void FixedUpdate()
        {
            for (int x = 0; x < logList.Count; x++) {
                // Compared with realtimeSinceStartup, so a zero timeScale does not keep entries
                // listed longer.
                if (Time.realtimeSinceStartup - logList[x].Time > LogRemoveTime) {
                    logList.Remove(logList[x]);
                }
            }
        }

        void HandleLog(string logString, string stackTrace, LogType type)
        {
            Log log;
            log = new Log();
            log.Message = logString;
            log.Type = type;
            log.Time = Time.realtimeSinceStartup;
            logList.Add(log);
        }

        void OnGUI()
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();

            foreach (Log log in logList) {
                str.AppendFormat ("{0} : {1}", log.Type, log.Message);
                str.Append ("\n");
            }

            // Width is the screen minus a 10-pixel margin on each side, height a tenth of the
            // screen; 1920×1080 gives 1900×108 at (10, 10).
            GUI.TextArea (new Rect(10, 10, Screen.width - 20, Screen.height / 10), str.ToString());
        }
    }

    public class SplashScreenController : MonoBehaviour {

        /// <summary>
        /// Blocks input until Next is called; set again after a click so the click is handled once.
        /// </summary>
        public bool Lock = true;

        /// <summary>
        /// Set on first launch to hold input while the beta notice shows; SetLock clears it.
        /// </summary>
        public bool BetaLock = false;

        public string NextScene = "Overworld";

        public GameObject splashScreen;
        public GameObject mainMenu;

        public GameObject title;
        public GameObject beta;

        /// <summary>
        /// PlayerPrefs int: 0 or absent means first launch, 1 once the first click has been
        /// handled.
        /// </summary>
        public const string FirstStartKey = "FirstStart";

        public WorldAsset World1;

        public GameObject LevelManagerObject;
        public List<Level> StartLevelList;

        /// <summary>
        /// Static, so within a session only the first load shows the splash; later loads go
        /// straight to the main menu.
        /// </summary>
        public static bool alreadyStarted;

        private bool mouseDown = false;

        // Use this for initialization
        void Start () {
			if (alreadyStarted) {
				splashScreen.SetActive (false);
				mainMenu.SetActive (true);
			} else {
				splashScreen.SetActive (true);
                mainMenu.SetActive (false);
                alreadyStarted = true;
			}

            // On first launch the beta object replaces the title and input stays locked until
            // SetLock(false).
            if(PlayerPrefs.GetInt(FirstStartKey, 0) == 0)
            {
                title.SetActive(false);
                beta.SetActive(true);
                BetaLock = true;
            }
        }

        // Update is called once per frame
        void Update () {
            if (!Lock&&!BetaLock)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    mouseDown = true;
                }
                // mouseDown is only set by a press while unlocked, so a release from a press made
                // earlier is ignored.
                if(Input.GetMouseButtonUp(0) && mouseDown)
                {
                    Lock = true;
                    ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.Button);

                    if (PlayerPrefs.GetInt(FirstStartKey, 0) == 0)
                    {
                        PlayerPrefs.SetInt(FirstStartKey, 1);
                        // A LevelManager is created from the prefab when none exists before the
                        // start levels are queued.
                        if(LevelManager.main == null)
                        {
                            Instantiate(LevelManagerObject);
                        }
                        LevelManager.main.startLevelList(StartLevelList.ToArray());
                    } else
                    {
                        splashScreen.SetActive(false);
                        mainMenu.SetActive(true);
                    }
                }
                // Escape only quits while unlocked.
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    Application.Quit();
                }
            }
		}

        public void SetLock(bool l)
        {
            BetaLock = l;
        }

        public void Next()
        {
            Lock = false;
        }
    }

}
