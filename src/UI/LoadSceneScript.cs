/*
 * Wraps loading a scene by name and quitting the application in two public methods that keep no
 * state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brimerel.UI
{
    public class LoadSceneScript : MonoBehaviour
    {
        public void loadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }

        public void exitGame()
        {
            Application.Quit();
        }
    }
}
