/*
 * Chooses which loading-screen figure to show: always the knight when returning to the map,
 * otherwise the circle about three times in four and the knight the rest of the time.
 */
using UnityEngine;

namespace Brimerel.UI
{
    public class LoadingScreenObjectSwitcher : MonoBehaviour
    {
        public GameObject knight, circle;

        // Use this for initialization
        void Start()
        {
            if (LevelManager.main.BackToMap)
            {
                knight.SetActive(true);
                return;
            }
            
            // Random.value lies between 0 and 1, so values above 0.25 pick the circle.
            if (Random.value > 0.25f)
            {
                circle.SetActive(true);
            }
            else
            {
                knight.SetActive(true);
            }
        }
    }
}
