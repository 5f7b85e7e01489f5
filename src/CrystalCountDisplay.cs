/*
 * Shows the saved star count once at Start as "x " followed by the number; it does not refresh
 * afterwards.
 */
using Brimerel.Singleplayer;
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel
{
    public class CrystalCountDisplay : MonoBehaviour
    {
	    OverworldController oc;

        public Text text;

        void Start()
        {
            text.text = "x " + PlayerPrefSave.GetCurrentStars();
        }
    }
}
