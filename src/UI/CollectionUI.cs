using UnityEngine;

namespace Brimerel.UI
{
    /// <summary>
    /// Root of the in-game controls (speed button, menu button, ability buttons). main is set in
    /// Awake, because PlayerController and the tutorials hide or show it from their Start.
    /// </summary>
    public class CollectionUI : MonoBehaviour
    {
        public static CollectionUI main;

        public SpeedButton speedButton;
        public GameObject MenuButton;
        public AbilityButton[] AbilityButtons;

        void Awake()
        {
            main = this;
        }
    }
}
