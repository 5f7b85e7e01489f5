/*
 * Looks up another player by email and lets the user send them a friend request. startsearch first
 * checks the local friend list and only queries the database when the email is not already there.
 * searchFriend waits for the database search and then splits the result text on "|". The fields
 * are the name, the avatar index, the user id and the status, and they fill friendSearchPanel
 * unless the id is the player's own. The panel's request button is rebound to that id on each
 * successful search, and the panel closes once the request coroutine finishes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Brimerel.Database;

namespace Brimerel.UI
{
    public class SearchFriend : MonoBehaviour
    {

        void Start()
        {
        }

        void Update()
        {
        }

        public MySql mysqlscript;
        public InputField input_email;
        public SaveScript avatarscript;
        public FriendList friendlist_script;
        public GameObject friendSearchPanel;
        public Text errorAusgabe;

        public void startsearch()
        {
            // The check compares emails against the cached friend list only, so a friend missing
            // from that list still goes to the database search.
            if (!isalreadyYourFriend(input_email.text)) StartCoroutine(searchFriend());
            else
            {
                errorAusgabe.text = "This player is already in your friend list.";
                friendSearchPanel.SetActive(false);
            }
        }

        IEnumerator searchFriend()
        {
            bool error = false;
            string result = string.Empty;

            // Waits for the search so that result is filled before it is parsed below.
            yield return StartCoroutine(mysqlscript.searchEMail(PlayerPrefs.GetInt("UserID"), input_email.text, value =>
            {
                result = value;
            }, searchError =>
            {
                error = searchError;
            }));

            // Success or failure is decided from the text itself: a result starting with "A " or
            // "Hash" is treated as an error message, which replaces the flag from the callback.
            error = (result.StartsWith("A ") || result.StartsWith("Hash"));

            if (!error)
            {
                //gefundene Daten anzeigen
                errorAusgabe.text = string.Empty;

                // For a result such as "Ann|2|17|x", daten[0] is the name, daten[1] the avatar
                // index, daten[2] the user id and daten[3] the status text.
                string[] daten = result.Split("|".ToCharArray()[0]);

                //Check if yourself
                if (System.Int32.Parse(daten[2]) != PlayerPrefs.GetInt("UserID"))
                {
                    friendSearchPanel.SetActive(true);
                    friendSearchPanel.transform.FindChild("Username").GetComponent<Text>().text = daten[0];
                    mysqlscript.StatusToText(daten[3], friendSearchPanel.transform.FindChild("Status").GetComponent<Text>());
                    // The avatar index from the result indexes SaveScript.Avatars directly, so it
                    // must be within that array's range.
                    friendSearchPanel.transform.FindChild("AvatarImage").GetComponent<Image>().sprite = avatarscript.Avatars[System.Int32.Parse(daten[1])];

                    // Clearing old listeners first keeps earlier searches from also sending
                    // requests when the button is clicked.
                    friendSearchPanel.transform.FindChild("RequestButton").GetComponent<Button>().onClick.RemoveAllListeners();
                    // The delegate captures this search's daten, so a click sends the request to
                    // the player found by this search.
                    friendSearchPanel.transform.FindChild("RequestButton").GetComponent<Button>().onClick.AddListener(delegate
                    {
                        sendFriendRequest(System.Int32.Parse(daten[2]));
                    });
                    friendSearchPanel.transform.FindChild("RequestButton").GetComponent<Button>().interactable = true;
                }
                else
                {
                    errorAusgabe.text = "You can't add yourself!";
                }
            }
            else
            {
                // On error the message from the database is shown to the user as is.
                errorAusgabe.text = result;
                friendSearchPanel.SetActive(false);
            }
        }

        public bool isalreadyYourFriend(string email)
        {
            foreach(Friend f in friendlist_script.Friends)
            {
                // Exact, case-sensitive comparison; "Ann@x" and "ann@x" count as different
                // players.
                if (f.email == email)
                    return true;
            }
            return false;
        }

        public void sendFriendRequest(int Friends_UserID)
        {
            StartCoroutine(processsendFriendRequest(Friends_UserID));
            // The button is disabled straight away so repeated clicks cannot start more requests
            // before the panel closes.
            friendSearchPanel.transform.FindChild("RequestButton").GetComponent<Button>().interactable = false;
        }

        public IEnumerator processsendFriendRequest(int Friends_UserID)
        {
            // The sender's id and name come from PlayerPrefs, as stored by SaveScript.
            yield return StartCoroutine(mysqlscript.sendFriendRequest(PlayerPrefs.GetInt("UserID"), PlayerPrefs.GetString("Player_Name"), Friends_UserID));
            friendSearchPanel.SetActive(false);
        }

    }
}
