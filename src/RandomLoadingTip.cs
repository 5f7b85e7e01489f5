/*
 * Shows one randomly picked, translated tip in a UI text when the object starts.
 */
using UnityEngine;
using UnityEngine.UI;
using Brimerel.Singleplayer;
using Brimerel.Enumerations;
using System.Collections.Generic;

namespace Brimerel
{
    public class RandomLoadingTip : MonoBehaviour
    {
        public Text TipText;

        [LanguageKey]
        public List<string> Tips;

        // Use this for initialization
        void Start()
        {
            // Truncating Random.value times the tip count gives the index. With four tips, 0.6
            // gives index 2, and that key is looked up.
            TipText.text = LanguageSystem.GetString(Tips[(int)(Random.value * Tips.Count)]);
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
