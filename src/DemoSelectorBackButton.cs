/*
 * Draws a "BACK" button in the bottom-left corner on each GUI pass and loads the scene named demos
 * when it is clicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brimerel
{
	public class DemoSelectorBackButton : MonoBehaviour
    {
		void OnGUI()
        {
			Rect rect = new Rect(0, (Screen.height - 20), 100, 20);
			if (GUI.Button(rect, "BACK"))
            {
				SceneManager.LoadScene("demos");
			}
		}
	}
}
