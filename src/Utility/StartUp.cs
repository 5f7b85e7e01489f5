/*
 * Performs one-time app setup on the first Start of any StartUp instance: initializes Fabric,
 * optionally spawns a screen log, configures and activates Google Play Games with saved games, and
 * starts sign-in. It then applies stored music, sound and quality settings, spawns the
 * splash-screen objects, caps the screen height at 1080 and disables sleep. The sign-in callback
 * logs the result and reapplies the stored volumes.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.Audio;
using Brimerel.Singleplayer;
using Fabric.Answers;
using Brimerel.Database;

namespace Brimerel.Utility
{
    public class StartUp : MonoBehaviour
    {
        private const int FrameRate = 35;
        public GameObject[] splashScreenGeneratedGameObjects;
        public bool ActivateLog;
        public GameObject ScreenLog;

        public AudioMixer mixer;




        /// <summary>
        /// Static, so it is shared by every StartUp instance; any later Start, such as after a
        /// scene reload, skips the whole setup.
        /// </summary>
        static bool firstRun = true;
        void Start()
        {
            if (firstRun)
            {
                
                Fabric.Runtime.Fabric.Initialize();
                // The log prefab is spawned only when it is both assigned and enabled.
                if (ScreenLog != null && ActivateLog)
                    Instantiate(ScreenLog);

                //Google Play Game
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                    .EnableSavedGames()
                    .Build();

                PlayGamesPlatform.InitializeInstance(config);
                // recommended for debugging:
                PlayGamesPlatform.DebugLogEnabled = true;
                // Activate the Google Play Games platform
                PlayGamesPlatform.Activate();
                // Sign-in is asynchronous; the result arrives later in onProcessAuthentication.
                Social.localUser.Authenticate((bool success) => { onProcessAuthentication(success); });

                //SpielEinstellungen Laden

                mixer.SetFloat("Music", Audio.PowToDb(PlayerPrefSave.GetMusic()));
                mixer.SetFloat("Sound", Audio.PowToDb(PlayerPrefSave.GetSfx()));
                QualitySettings.SetQualityLevel(PlayerPrefSave.GetQuality());
                foreach (var item in splashScreenGeneratedGameObjects)
                {
                    Instantiate(item);
                }

                //Resize:
                 
                if (Screen.height > 1080)
                {
                    Debug.LogFormat("Resize Screen form {0} {1}", Screen.width, Screen.height);
                    // Scales the width by the same factor to keep the aspect ratio, e.g. 2560x1440
                    // becomes (1080/1440)*2560 = 1920 by 1080.
                    Screen.SetResolution((int)((1080f / Screen.height) * Screen.width), 1080, Screen.fullScreen);
                    Debug.LogFormat("to {0} {1}", Screen.width, Screen.height);
                }
                Screen.sleepTimeout = SleepTimeout.NeverSleep;

                firstRun = false;
            }
        }

        void onProcessAuthentication(bool success)
        {
            Fabric.Answers.Answers.LogLogin("GooglePlay", success);
            mixer.SetFloat("Music", Audio.PowToDb(PlayerPrefSave.GetMusic()));
            mixer.SetFloat("Sound", Audio.PowToDb(PlayerPrefSave.GetSfx()));
            if (success)
                return;
        }
    }
}
