/*
 * Records the game as numbered PNG frames. Start fixes the capture frame rate, switches to 640x480
 * full screen and creates the output folder, and then every Update saves one screenshot named by
 * the frame count.
 */
using UnityEngine;
using System.IO;

namespace Brimerel.CameraScripts
{
    public class RenderCamera : MonoBehaviour
    {
        public string folder = @"Assets\ScreenshotFolder";
        public int frameRate = 30;
        public int superSize = 1;

        private void Start()
        {
            Time.captureFramerate = frameRate;
            Screen.SetResolution(640, 480, true);
            Directory.CreateDirectory(folder);
        }
        void Update()
        {
            // D04 pads to four digits, so frame 42 is saved as screenshot_0042.png.
            string name = string.Format("{0}/screenshot_{1:D04}.png", folder, Time.frameCount);
            Application.CaptureScreenshot(name, superSize);
        }
    }
}
