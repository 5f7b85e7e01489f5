/*
 * Builds and orders a leaderboard list for the current level. Start requests the level's
 * leaderboard with Fill as the callback. Fill clears the container and spawns one list item per
 * non-null entry. Update then re-sorts every item under the container each frame by ascending time
 * and alternates their backgrounds.
 */
using System.Collections.Generic;
using UnityEngine;
using Brimerel.Leaderboards;
using Brimerel.Singleplayer;
using UnityEngine.UI;

namespace Brimerel.UI
{
    public class LeaderboardController : MonoBehaviour
    {
        public GameObject container;
        public LeaderboardListItem listItemPrefab;
        /// <summary>
        /// Both row tints keep their RGB and take alpha 0.2: white becomes (1, 1, 1, 0.2) and gray
        /// becomes (0.5, 0.5, 0.5, 0.2).
        /// </summary>
        public Color bgColor1 = Color.white * new Color(1, 1, 1, 0.2f);
        public Color bgColor2 = Color.gray * new Color(1, 1, 1, 0.2f);

        // Use this for initialization
        void Start()
        {
            Leaderboards.Leaderboards.GetLeaderboardByLevel(GenerationScripts.FieldGeneration.main.Level, Fill);
        }

        void Fill(Leaderboard leaderboard)
        {
            if (leaderboard != null)
            {
                print("lb not null");
                
                // Existing rows are cleared first, so each call to Fill replaces the list rather
                // than appending to it.
                foreach (Transform child in container.transform)
                {
                    Destroy(child.gameObject);
                }

                if (leaderboard.List != null)
                {
                    print("list not null");
                    
                    
                    for (var i = 0; i < leaderboard.List.Count; i++)
                    {
                        if (leaderboard.List[i] != null)
                        {
                            print("Item " + i + ": " + leaderboard.List[i].Name);
                            var item = Instantiate(listItemPrefab);
                            // Passing false keeps the prefab's local layout values relative to the
                            // container instead of preserving its world position.
                            item.transform.SetParent(container.transform, false);
                            item.leaderboardElement = leaderboard.List[i];
                        }
                    }
                }
                else
                {
                    print("list is null");
                }
            }
            else
            {
                print("lb is null");
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (container == null) return;

            var leaderboards = new List<LeaderboardListItem>(container.GetComponentsInChildren<LeaderboardListItem>());
            // Rows copy their time in their own Start, so sorting every frame picks up rows whose
            // values arrive after they were spawned; List.Sort is unstable, so tied times have no
            // guaranteed order.
            leaderboards.Sort((l1, l2) => l1.time.CompareTo(l2.time));

            for (int i = 0; i < leaderboards.Count; i++)
            {
                leaderboards[i].transform.SetSiblingIndex(i);
                // After sorting, even positions get bgColor1 and odd positions get bgColor2,
                // giving striped rows.
                leaderboards[i].bgImage.color = i % 2 == 0 ? bgColor1 : bgColor2;
            }
        }
    }
}
