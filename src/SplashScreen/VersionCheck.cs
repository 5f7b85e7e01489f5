/*
 * At start, compares the bundled Version text resource with a version file downloaded from a
 * server and enables the update button and its text when the remote one is newer; the button's
 * handler opens the download page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Brimerel.SplashScreen
{
    public class VersionCheck : MonoBehaviour
    {
        public Button VersionButton;
        public Text VersionCheckText;

        public static string versionUrl = "http://203.0.113.10/download/Version.txt";
        public static string openUrl = "http://203.0.113.10/"; 
        // Use this for initialization
        void Start()
        {
            StartCoroutine(versionCheckFunction());
        }

        private IEnumerator versionCheckFunction()
        {
            TextAsset file = Resources.Load<TextAsset>("Version");
            // Both texts are split on dots, empty parts dropped, and the first three parsed as
            // major.minor.patch; a local "1.2.3" against a remote "1.3.0" gives 1.2.3 < 1.3.0, so
            // the button shows.
            string[] splitedVersion = file.text.Split(new string[] { "."},System.StringSplitOptions.RemoveEmptyEntries);
            WWW versionRequest = new WWW(versionUrl);

            // Wait for download to complete
            yield return versionRequest;

            Debug.Log(versionRequest.text);
            string[] splitedWWW = versionRequest.text.Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
            // The update button shows when the remote version is newer: major, then minor, then
            // patch.
            if(new System.Version(int.Parse(splitedVersion[0]), int.Parse(splitedVersion[1]), int.Parse(splitedVersion[2])) < new System.Version(int.Parse(splitedWWW[0]), int.Parse(splitedWWW[1]), int.Parse(splitedWWW[2])) )
            {
                // Nothing disables them here, so an equal or older remote version leaves them as
                // they were.
                VersionButton.enabled = true;
                VersionCheckText.enabled = true;
            }
        }

        public void openDownloadUrl()
        {
            Debug.Log("Open");
            Application.OpenURL(openUrl);

        }
    }
}
