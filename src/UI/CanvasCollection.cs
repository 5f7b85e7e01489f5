/*
 * Scene holder for the main UI screens and menus. The static main is assigned in Start, so it is
 * not set before that runs.
 */
using UnityEngine;

using UnityEngine.UI;

namespace Brimerel.UI {
    public class CanvasCollection : MonoBehaviour {

        public static CanvasCollection main;

        public CollectionGUI collectionGUI;
        public CollectionUI collectionUI;
        public PauseMenu pauseMenu;
        public GameObject victoryScreen, defeatScreen, optionsScreen;
        public GameObject tutorial;

        // Use this for initialization
        void Start() {
            main = this;
        }
    }

}
