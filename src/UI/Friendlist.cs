/*
 * Shows the signed-in user's pending friend requests and friends in a scrolling panel, fetched as
 * text through the MySql component. loadFriendList runs both queries in turn, clears the content,
 * builds one panel per request, then one per friend stacked below them, sizes the content to fit
 * and rebuilds the Friends list. The accept, deny and remove buttons each start a server request
 * and then reload the whole list. The user ID comes from PlayerPrefs and is reread on start and
 * whenever the panel opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Brimerel;
using Brimerel.Database;

namespace Brimerel.UI
{
    /// <summary>
    /// Plain record of one friend as parsed from the server text; status and avatar keep the raw
    /// integers.
    /// </summary>
    public class Friend{
        public string Username;
        public int UserID;
        public string email;
        public int status;
        public int avatar;
        public Friend(string u, int id, string e, int s, int a){
            Username = u;
            UserID = id;
            email = e;
            status = s;
            avatar = a;
        }
    }
    public class FriendList : MonoBehaviour
    {
        public MySql mysqlscript;
        public SaveScript avatarscript;
        public GameObject PlayerUIPanel_Prefab;
        public GameObject requestUIPanel_Prefab;
        
        public GameObject friendlistPanel;
        public GameObject friendlistContent;
        public Scrollbar friendlistScrollBar;
        
        /// <summary>
        /// Copied from PlayerPrefs by updateUserID and used for the queries and by
        /// hasFriendwithUserID.
        /// </summary>
        public int UserID;
        /// <summary>
        /// Replaced with a new list at the start of every load, so it stays empty until the queries
        /// return.
        /// </summary>
        public ArrayList Friends = new ArrayList();
        // Use this for initialization
        void Start()
        {
            // Nothing loads until a UserID has been stored; opening the panel through
            // toogleFriendList can load it later.
            if (PlayerPrefs.HasKey("UserID"))
            {
                updateUserID();
                startLoadFriendList();
            }
        }
        
        // Update is called once per frame
        void Update()
        {
            
        }
        
        public void toogleFriendList(){
            if (friendlistPanel.activeSelf){
                friendlistPanel.SetActive(false);
            } else {
                // The ID is reread before each opening, so a different stored user since Start is
                // picked up.
                updateUserID();
                friendlistPanel.SetActive(true);
                startLoadFriendList();
            }
        }
        public void closeFriendList(){
            friendlistPanel.SetActive(false);
        }
        
        public void updateUserID()
        {
            UserID = PlayerPrefs.GetInt("UserID");
        }
        
        public void startLoadFriendList(){
            StartCoroutine(loadFriendList());
        }
        IEnumerator loadFriendList()
        {
            Friends = new ArrayList();
            string allfrienddata = string.Empty;
            string allrequestdata = string.Empty;
            // The two queries run one after the other, and both finish before anything is drawn;
            // each callback stores its text.
            yield return StartCoroutine(mysqlscript.getFriendlist(UserID, (string value) => {
                allfrienddata = value;
            }));
            yield return StartCoroutine(mysqlscript.getRequestlist(UserID, (string value) => {
                allrequestdata = value;
            }));
            // Destroy takes effect at the end of the frame, so childCount stays the same while
            // this loop runs.
            for (int i = 0; i < friendlistContent.transform.childCount; i++){
                Destroy(friendlistContent.transform.GetChild(i).gameObject);
            }
            float height = 0;
            // Records are split on '%' with empty ones dropped, and fields on '|'; field 0 of a
            // request is the request ID, and field 2 the name shown.
            string[] requests = allrequestdata.Split(new char[] { char.Parse("%") }, StringSplitOptions.RemoveEmptyEntries);
            float prefabheight = requestUIPanel_Prefab.GetComponent<RectTransform>().sizeDelta.y;
            
            for (int i = 0; i < requests.Length;i++){
                Debug.Log(requests[i]);
                string[] r_data = requests[i].Split(char.Parse("|"));
                // Panels stack downwards from the top: with request panels 40 high, the first two
                // centres sit at y = -20 and -60, and height becomes 80 afterwards.
                GameObject newFriendPanel = Instantiate(requestUIPanel_Prefab, new Vector2(0, (-height+-(prefabheight/2))+(i*-prefabheight)), Quaternion.identity);
                newFriendPanel.transform.SetParent(friendlistContent.transform, false);
                newFriendPanel.transform.FindChild("Text").GetComponent<Text>().text = r_data[2] + " wants to become your friend.";
                // r_data is declared inside the loop, so each button's lambda keeps its own
                // record's ID.
                newFriendPanel.transform.FindChild("AcceptButton").GetComponent<Button>().onClick.AddListener(() => {
                    acceptFriendRequest(int.Parse(r_data[0]));
                });
                newFriendPanel.transform.FindChild("DenyButton").GetComponent<Button>().onClick.AddListener(() => {
                    denyFriendRequest(int.Parse(r_data[0]));
                });
            }
            height += prefabheight * requests.Length;
            
            
            
            string[] friends = allfrienddata.Split(new char[] { char.Parse("%") }, StringSplitOptions.RemoveEmptyEntries);
            // Friend fields are name, avatar index, status, user ID and email, in that order.
            prefabheight = PlayerUIPanel_Prefab.GetComponent<RectTransform>().sizeDelta.y;
            
            for (int i = 0; i < friends.Length;i++){
                string[] f_data = friends[i].Split(char.Parse("|"));
                // Friends continue below the requests: with 80 already used and friend panels 50
                // high, the first friend's centre is at y = -105.
                GameObject newFriendPanel = Instantiate(PlayerUIPanel_Prefab, new Vector2(0, (-height+-(prefabheight/2))+(i*-prefabheight)), Quaternion.identity);
                newFriendPanel.transform.SetParent(friendlistContent.transform, false);
                newFriendPanel.transform.FindChild("Username").GetComponent<Text>().text = f_data[0];
                mysqlscript.StatusToText(f_data[2], newFriendPanel.transform.FindChild("Status").GetComponent<Text>());
                // The avatar number indexes avatarscript.Avatars directly.
                newFriendPanel.transform.FindChild("AvatarImage").GetComponent<Image>().sprite = avatarscript.Avatars[int.Parse(f_data[1])];
                AddListenerToRemoveButton(newFriendPanel.transform.FindChild("RemoveButton").GetComponent<Button>(), int.Parse(f_data[3]));
                Friends.Add(new Friend(f_data[0], int.Parse(f_data[3]), f_data[4], int.Parse(f_data[2]), int.Parse(f_data[1])));
            }
            height += prefabheight * friends.Length;
            // The content grows past its parent only by the overflow: a total of 300 in a 200-high
            // parent gives a sizeDelta height of 100; otherwise it stays 0.
            if (friendlistContent.transform.parent.gameObject.GetComponent<RectTransform>().rect.height < height){
                friendlistContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, -(friendlistContent.transform.parent.gameObject.GetComponent<RectTransform>().rect.height - height));
            } else{
                friendlistContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
            }
            // Moves the scrollbar to the value 1 after every rebuild.
            friendlistScrollBar.value = 1;
        }
        void AddListenerToRemoveButton(Button removeButton, int friend_UserID){
            removeButton.onClick.AddListener(() => {
                startremoveFriend(friend_UserID);
            });
        }
        /// <summary>
        /// Passes the request ID from field 0 of the request record, not a user ID.
        /// </summary>
        public void acceptFriendRequest(int request_id){
            StartCoroutine(reloadAfter(mysqlscript.sendacceptFriendRequest(request_id)));
        }
        public void denyFriendRequest(int request_id){
            StartCoroutine(reloadAfter(mysqlscript.senddenyFriendRequest(request_id)));
        }
        // The list is reloaded once the request has finished, so it shows its result.
        IEnumerator reloadAfter(IEnumerator request){
            yield return StartCoroutine(request);
            startLoadFriendList();
        }
        
        public void startremoveFriend(int friend_UserID){
            StartCoroutine(removeFriend(friend_UserID));
        }
        /// <summary>
        /// Reads the ID straight from PlayerPrefs rather than the UserID field, and reloads only
        /// after the removal request has finished.
        /// </summary>
        public IEnumerator removeFriend(int friend_UserID){
            yield return StartCoroutine(mysqlscript.sendremoveFriend(PlayerPrefs.GetInt("UserID"), friend_UserID));
            startLoadFriendList();
        }
        /// <summary>
        /// Counts the user's own ID as a friend, and checks only the Friends list from the last
        /// completed load.
        /// </summary>
        public bool hasFriendwithUserID(int id){
            if (id == UserID) return true;
            foreach(Friend friend in Friends){
                if (friend.UserID == id){
                    return true;
                }
            }
            return false;
        }
    }
}
