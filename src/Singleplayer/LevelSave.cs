/*
 * Stores one level's saved result: its name, the run time as text and in seconds, and up to three
 * stars. It can be built empty, from a Level as a fresh record with no stars, or from a finished
 * run's Statistics, in which case GenerateStars awards the stars.
 */
using System.Linq;
using Brimerel.BaseScripts;
using Brimerel.Utility;

namespace Brimerel.Singleplayer
{
    public class LevelSave
    {
        public string Name = "Default";
        public int Stars;
        public string Time = "00:00:00";
        public double TotalTimeSeconds;

        public bool VictoryStar;
        public bool InvincibleStar;
        public bool HiddenStar;

        public LevelSave()
        {
        }

        public LevelSave(LevelScripts.Level level)
        {
            Name = level.Name;
            Stars = 0;
            TotalTimeSeconds = 0;
            Time = "00:00:00";
        }


        public LevelSave(Statistics stats, int player, string levelName, bool win)
        {
            Name = levelName;
            Time = stats.GetRunTime();
            TotalTimeSeconds = stats.GetSeconds();
            GenerateStars(stats, win);
        }

        // Generate stars mostly out of a statistics file.
        private void GenerateStars(Statistics stats, bool win)
        {
            Stars = 0;
            VictoryStar = false;
            InvincibleStar = false;
            HiddenStar = false;

            // One star for finishing a level
            if (!win)
            {
                return;
            }

            VictoryStar = true;
            Stars++;

            // One for invincible base
            if (BaseScripts.Base.BaseList.Where(b => b.Player == 0)
                .All(b => b.Health == b.MaxHealth))
            {
                InvincibleStar = true;
                Stars++;
            }

            // One for secret star
            if (stats.hiddenStar)
            {
                HiddenStar = true;
                Stars++;
            }
        }
    }
}
