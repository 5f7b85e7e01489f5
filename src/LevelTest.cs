/*
 * Test starter that persists across loads and switches to the World1 scene if needed. More than 2
 * seconds after a scene load, and once LevelManager exists, it starts LevelFile and destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Brimerel.LevelScripts;

namespace Brimerel
{
    public class LevelTest : MonoBehaviour
    {
        public Level LevelFile;

        void Start()
        {
            DontDestroyOnLoad(gameObject);

            if (SceneManager.GetActiveScene().name != "World1")
            {
                SceneManager.LoadScene("World1");
            }
        }

        void Update()
        {
            if (Time.timeSinceLevelLoad <= 2)
            {
                return;
            }

            if (LevelManager.main != null)
            {
                LevelManager.main.startLevel(LevelFile);
                Destroy(gameObject);
            }
        }
    }
}
