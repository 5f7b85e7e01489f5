using System;
using Brimerel.AiScripts;

namespace Player
{
    public static partial class Scenes
    {
        // The castle prefab's AI inspector values: the difficulty comes from the setting
        // BRIMEREL_AI_DIFFICULTY (Easy, Medium or Hard; Easy when unset).
        public static void AiPrefab(AI ai)
        {
            ai.Difficulty = (AIDifficulty)Enum.Parse(typeof(AIDifficulty), Environment.GetEnvironmentVariable("BRIMEREL_AI_DIFFICULTY") ?? "Easy", true);
        }
    }
}
