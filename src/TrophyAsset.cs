/*
 * Asset holding one trophy's achievement id, localized text keys, prefab, offset and thumbnail.
 */
using UnityEngine;
using Brimerel.Enumerations;


public class TrophyAsset : ScriptableObject
{
    public string achievmentID;
    [LanguageKey]
    public string title;
    [LanguageKey]
    public string text;
    [LanguageKey]
    public string conditionText;
    public GameObject TrophyPrefab;
    public float trophyOffset;
    public Sprite thumbnail;

}
