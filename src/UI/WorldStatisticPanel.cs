/*
 * Holds the references for a world's statistics display; WorldController tints it through
 * colorGroup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    public class WorldStatisticPanel : MonoBehaviour
    {
        public ColorGroup colorGroup;
        public Text levelsText;

        public Text crystalsText;
    }
}
