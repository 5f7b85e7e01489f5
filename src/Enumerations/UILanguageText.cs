/*
 * A serializable wrapper that holds one string, marked with LanguageKey, so Unity can store it in
 * inspector fields and lists.
 */
using UnityEngine;

namespace Brimerel.Enumerations
{
    [System.Serializable]
    public struct UILanguageText
    {
        [LanguageKey]
        public string Text;
    }
}
