/*
 * Keeps the player's name and avatar in PlayerPrefs in step with the database through the MySql
 * component, and drives the profile UI. updateUserID reads the stored UserID and starts
 * loadFromMysql. That coroutine waits for the database load, whose three callbacks store the name,
 * the avatar index and the list of unlocked avatar ids, then copies these into the UI. changeName
 * and changeAvatar write to PlayerPrefs first and then start a database update keyed by UserID, so
 * they rely on updateUserID having set it beforehand.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Brimerel.Database;

namespace Brimerel.UI
{
    public class SaveScript : MonoBehaviour
    {
        public MySql mysql;
        public Sprite[] Avatars = new Sprite[3];
        public GameObject[] changeAvatarButtons = new GameObject[3];
        public GameObject registrierPanel;
        public GameObject ErrorPanel;

        public Image AvatarImageObject;
        public InputField NameInput;
        /// <summary>
        /// Stays 0 until updateUserID finds a "UserID" key in PlayerPrefs.
        /// </summary>
        int UserID;

        /// <summary>
        /// Holds the unlocked avatar ids from the last database load; the ids are 1-based, unlike
        /// indices into Avatars.
        /// </summary>
        ArrayList unlockedAvatars = new ArrayList();

        // Use this for initialization
        public void Start()
        {

        }

        public void updateUserID()
        {
            // Without a stored id nothing loads, and the UI keeps whatever it showed before.
            if (PlayerPrefs.HasKey("UserID"))
            {
                UserID = PlayerPrefs.GetInt("UserID");
                StartCoroutine(loadFromMysql());
            }
        }

        public IEnumerator loadFromMysql()
        {
            // Every avatar button is locked before the load, so only ids reported as unlocked end
            // up clickable.
            foreach (GameObject g in changeAvatarButtons)
            {
                g.GetComponent<Button>().interactable = false;
            }

            // The coroutine is yielded so the UI below is filled only after all three callbacks
            // have written their values.
            yield return StartCoroutine(mysql.loadAvatarAndName(UserID, value =>
            {
                PlayerPrefs.SetString("Player_Name", value);
            }, avatar =>
            {
                PlayerPrefs.SetInt("Player_Avatar", avatar);
            }, unlockedAvatarIds =>
            {
                unlockedAvatars = unlockedAvatarIds;
            }));

            if (NameInput && PlayerPrefs.HasKey("Player_Name")) NameInput.text = PlayerPrefs.GetString("Player_Name");
            // The stored avatar value is used directly as a 0-based index, so a value of 2 shows
            // Avatars[2].
            if (AvatarImageObject && PlayerPrefs.HasKey("Player_Avatar")) AvatarImageObject.sprite = Avatars[PlayerPrefs.GetInt("Player_Avatar")];

            if (changeAvatarButtons.Length > 0)
            {
                foreach (int i in unlockedAvatars)
                {
                    // Ids are shifted down by one: unlocked id 1 enables changeAvatarButtons[0].
                    changeAvatarButtons[i - 1].GetComponent<Button>().interactable = true;
                }
            }
        }

        public void changeName(InputField t)
        {
            // Names with "|" or "%" are refused; "|" is the field separator that SearchFriend
            // splits search results on.
            if (t.text.Contains("|") || t.text.Contains("%"))
            {
                ErrorPanel.SetActive(true);
                ErrorPanel.transform.FindChild("Text").GetComponent<Text>().text = "Username invalid!";
            }
            else
            {
                ErrorPanel.SetActive(false);
                PlayerPrefs.SetString("Player_Name", t.text);
                StartCoroutine(mysql.changeUserName(t.text, UserID));
            }
        }

        public void changeAvatar(int i)
        {
            PlayerPrefs.SetInt("Player_Avatar", i);
            AvatarImageObject.sprite = Avatars[i];
            StartCoroutine(mysql.changeAvatar(i, UserID));
        }
    }
}
