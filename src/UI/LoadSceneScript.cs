using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brimerel.UI
{
    public class LoadSceneScript : MonoBehaviour
    {
        public void loadScene(string i)
        {
            SceneManager.LoadScene(i);
        }

        public void exitGame()
        {
            Application.Quit();
        }
    }
}
