/*
 * Holds one leaderboard row: in Start it copies the icon, name and time from its assigned element
 * and uses the icon as the row's background sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Brimerel.Leaderboards;

namespace Brimerel.UI
{
    public class LeaderboardListItem : MonoBehaviour
    {

        public Texture2D icon;
        public string name;
        public float time;

        public LeaderBoardElement leaderboardElement;
        
        //references
        public Image bgImage;

        // Use this for initialization
        void Start()
        {
            // Rows spawned without an element keep their inspector values.
            if (leaderboardElement == null) return;
            
            icon = leaderboardElement.Image;
            name = leaderboardElement.Name;
            // The long cast drops any fraction before the value is stored as the float time that
            // the controller sorts by.
            time = (long)leaderboardElement.Value;
            // The sprite covers the whole texture with its pivot at the center.
            bgImage.sprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), Vector2.one * 0.5f);
        }
        
        
    }
}
