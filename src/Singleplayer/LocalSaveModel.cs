/*
 * Holds local settings with these defaults: both volumes at 1.0, language and quality at
 * int.MinValue, and the last unlocked world at Worlds.None.
 */
using Brimerel.Enumerations;
using UnityEngine;

namespace Brimerel.Singleplayer
{
    public class LocalSaveModel
    {
        public float VolumeMusic;
        public float VolumeSfx;
        public int NewLanguage;
        public int Quality;
        public Worlds LastUnlockedWorld;

        public LocalSaveModel()
        {
            VolumeMusic = 1.0f;
            VolumeSfx = 1.0f;
            NewLanguage = int.MinValue;
            Quality = int.MinValue;
            LastUnlockedWorld = Worlds.None;
        }
    }
}
