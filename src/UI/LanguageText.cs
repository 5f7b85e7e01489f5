/*
 * Shows the localized string for LanguageKey in the attached Text, setting it in Start and again
 * whenever LanguageSystem raises its language change event.
 */
using Brimerel.Enumerations;
using Brimerel.Singleplayer;
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    [RequireComponent(typeof(Text))]
    public class LanguageText : MonoBehaviour
    {
        [LanguageKey]
        public string LanguageKey;

        private void Start()
        {
            LanguageSystem.OnLanguageChange += OnLanguageChange;
            GetComponent<Text>().text = LanguageSystem.GetString(LanguageKey);
        }

        /// <summary>
        /// Unsubscribing from the static event stops it from calling into this component after it
        /// is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            LanguageSystem.OnLanguageChange -= OnLanguageChange;
        }

        private void OnLanguageChange()
        {
            GetComponent<Text>().text = LanguageSystem.GetString(LanguageKey);
        }
    }
}
