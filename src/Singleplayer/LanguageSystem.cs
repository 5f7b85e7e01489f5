/*
 * Loads translations from text assets in a Resources folder and looks strings up by key. The first
 * GetString call chooses the language and builds the dictionary for it. It uses the saved choice,
 * or else the system language if a file with that name exists, with English as the fallback. Each
 * line in a file holds a key and its text separated by a tilde. GetAllKeys collects the union of
 * keys across every language file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Brimerel.Singleplayer
{
    public class LanguageSystem
    {
        private const string LanguageFolder = "Language";
        /// <summary>
        /// -1 means nothing has been loaded yet. Afterwards it holds a SystemLanguage value cast to
        /// int.
        /// </summary>
        public static int Language = -1;

        public delegate void Notification();
        public static Notification OnLanguageChange;

        private static Dictionary<string, string> translations;

        public static string GetString(string key)
        {
            if (Language == -1)
            {
                TextAsset[] languageFiles = Resources.LoadAll<TextAsset>(LanguageFolder);
                Language = PlayerPrefSave.GetLanguage();

                // The code treats int.MinValue as having no stored choice, so it resolves one and
                // saves it.
                if (Language == int.MinValue)
                {
                    Language = (int)Application.systemLanguage;

                    bool found = false;

                    foreach (TextAsset item in languageFiles)
                    {
                        // Files are matched by asset name against the enum name. For example, a
                        // system language of German needs an asset named German.
                        if (item.name == Application.systemLanguage.ToString("F"))
                        {
                            found = true;
                        }
                    }

                    if(!found){
						Language = (int)SystemLanguage.English;
                    }

                    PlayerPrefSave.SetLanguage(Language);
                }

                // Only runs on the first call, so later language changes need GenerateDictinary
                // again.
                GenerateDictinary(languageFiles);
            }
            if (translations.ContainsKey(key))
            {
                // Files store line breaks as backslash-n, which are turned into real newlines
                // here.
                return translations[key].Replace("\\n", "\n");
            }
            // An unknown key returns an empty string instead of throwing.
            return string.Empty;
        }

        public static List<string> GetAllKeys()
        {
            List<string> keys = new List<string>();

            TextAsset[] languageFiles = Resources.LoadAll<TextAsset>(LanguageFolder);

            foreach (TextAsset item in languageFiles)
            {
                // Each file name must parse as a SystemLanguage name, case-insensitively, or
                // Enum.Parse throws.
                Dictionary<string, string> tr = GetTranslationDictionary(languageFiles, (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), item.name, true));

                foreach (string s in tr.Keys.ToArray<string>())
                {
                    if (!keys.Contains(s))
                    {
                        keys.Add(s);
                    }
                }
            }
            return keys;
        }

        public static void GenerateDictinary(TextAsset[] languageFiles)
        {
            translations = GetTranslationDictionary(languageFiles, (SystemLanguage)Language);
        }

        private static Dictionary<string, string> GetTranslationDictionary(TextAsset[] languageFiles, SystemLanguage language)
        {
            Dictionary<string, string> tr = new Dictionary<string, string>();

            TextAsset languageFile = null;

            foreach (TextAsset item in languageFiles)
            {
                if (item.name == language.ToString("F"))
                {
                    languageFile = item;
                    break;
                }
            }

            // Blank lines are dropped by RemoveEmptyEntries.
            string[] lines = languageFile.text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            

            foreach (string line in lines)
            {
                // Only the text up to a second tilde is kept, so a~b~c maps a to b.
                string[] split = line.Split('~');
                
                // Lines without a tilde are skipped, and the first line for a key wins over later
                // duplicates.
                if (split.Length > 1 && !tr.ContainsKey(split[0]))
                {
                    tr.Add(split[0], split[1]);
                }
            }

            return tr;
        }
    }
}
