/*
 * Shows a trophy's thumbnail, tinted black when PlayerPrefSave says the achievement is locked and
 * white when it is unlocked. For unlocked trophies the notification is shown while GetTrophy
 * returns false. Unlocked is read once in Start, and Refresh can be called later to update only
 * the notification.
 */
using UnityEngine;
using UnityEngine.UI;
using Brimerel.Singleplayer;

namespace Brimerel.UI
{
    [ExecuteInEditMode]
    public class TrophyButton : MonoBehaviour
    {
        public TrophyAsset trophy;
        public bool Unlocked { get; private set; }
        public GameObject notification;
        public Image image { get; private set; }
        // Use this for initialization
        void Start()
        {
            image = GetComponent<Image>();
            image.sprite = trophy.thumbnail;
            Unlocked = PlayerPrefSave.AchievmentAlreadyUnlocked(trophy.achievmentID);

            if (!Unlocked)
            {
                image.color = Color.black;
                // Locked trophies never show the notification.
                notification.SetActive(false);
            }
            else
            {
                image.color = Color.white;
                Refresh();
            }
        }

        public void Refresh()
        {
            notification.SetActive(!PlayerPrefSave.GetTrophy(trophy.achievmentID));
        }
    }
}
