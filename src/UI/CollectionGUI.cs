/*
 * Scene holder for HUD pieces such as life bars, path display, damage indicator and level name.
 * The static main is assigned in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI {
    public class CollectionGUI : MonoBehaviour {
        public static CollectionGUI main;

        public GameObject lifebarPlayer, lifebarEnemy, lifebarBoss;
        public ShowPath showPath;
        public DamageIndicator onDamage;
        public Animator LevelName;
        public Text LevelNameText;

        // Use this for initialization
        void Start() {
            main = this;
        }
    }
}
