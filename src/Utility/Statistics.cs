using UnityEngine;
using System;


using Brimerel.Singleplayer;
using Brimerel.Database;

namespace Brimerel.Utility { 
/// <summary>
    /// Statistik von allen relevanten Zahlen des Spiels
    /// </summary>
    public class Statistics
    {
        private const string VersionFileName = "Version";
        /// <summary>
        /// Always points to the most recently constructed instance.
        /// </summary>
        public static Statistics main;
        private static string _VersionString = "0.0.0";

        public bool hiddenStar = false;
        public int Players = 2;
        int[] _OwnDeaths, _OwnKills;
        int UsedAbilities = 0;
        Timer _GameTimer;
        DateTime _RealTimeStart;

        /// <summary>
        /// players sets the size of the kill and death arrays, so valid player indexes are 0 to
        /// players-1; any other index throws.
        /// </summary>
        public Statistics(int players)
        {
            main = this;
            Players = players;
            // Every new Statistics creates its own Timer GameObject.
            _GameTimer = Timer.newTimer();
            _RealTimeStart = System.DateTime.Now;
            _OwnDeaths = new int[players];
            _OwnKills = new int[players];
            for (int i = 0; i < players; i++)
            {
                _OwnDeaths[i] = 0;
                _OwnKills[i] = 0;
            }
            // "0.0.0" means not loaded yet; the static version string is read only once per
            // process. A missing Version TextAsset in Resources makes targetFile null and throws
            // here.
            if (_VersionString.Equals("0.0.0")) {
                TextAsset targetFile = Resources.Load<TextAsset>(VersionFileName);

                _VersionString = targetFile.text;
            }
        }

        /// <summary>
        /// Zählt Tod des übergebenen Spielers
        /// </summary>
        /// <param name="player">Spieler</param>
        public void AddDeath(int player)
        {
            _OwnDeaths[player]++;
        }

        /// <summary>
        /// Zählt Kills des übergebenen Spielers
        /// </summary>
        /// <param name="player">Spieler</param>
        public void AddKill(int player)
        {
            _OwnKills[player]++;
        }

        /// <summary>
        /// Zählt Anzahl der benutzen Ultimate
        /// </summary>
        public void IncreaseUsedAbilities()
        {
            UsedAbilities++;
        }

        /// <summary>
        /// Gibt Anzahl der benutzen Ultimate zurück
        /// </summary>
        public int GetUsedAbilities()
        {
            return UsedAbilities;
        }

        /// <summary>
        /// Gibt TimeStamp der Spieldauer zurück (1 entspricht einer Sekunde)
        /// </summary>
        public string GetRunTime()
        {
            string time = "";
            // Truncated to whole seconds. 3725.8 s gives "01:02:05"; 90000 s gives "01:00:00",
            // because the full day goes into Days, which is not shown.
            TimeSpan runTime = new TimeSpan(0, 0, (int)_GameTimer.MyTime());
            time = string.Format("{0:00}:{1:00}:{2:00}", runTime.Hours, runTime.Minutes, runTime.Seconds);

            return time;
        }

        /// <summary>
        /// Gibt die Zeit in Sekunden zurück.
        /// </summary>
        public double GetSeconds() {
            // Also truncated: 12.9 s of game time returns 12.
            TimeSpan runTime = new TimeSpan(0, 0, (int)_GameTimer.MyTime());

            return runTime.TotalSeconds;
        }

        /// <summary>
        /// Gibt die Anzahl an Toden des Spielers zurück
        /// </summary>
        /// <param name="player">Spieler</param>
        public int GetDeaths(int player)
        {
            return _OwnDeaths[player];
        }

        /// <summary>
        /// Gibt die Anzhahl and Kills des Spielers zurück
        /// </summary>
        /// <param name="player">Spieler</param>
        public int GetKills(int player)
        {
            return _OwnKills[player];
        }

        // Nimmt ein Level und sendet die Statistiken

        public void SendSinglePlayerLog(LevelSave level, bool win, MySql mysql) {
            // Wall-clock time since construction, including pauses, unlike the game timer.
            TimeSpan realTime = System.DateTime.Now - _RealTimeStart;

            // Only player 0's kills and deaths are sent; win is sent as 1 or 0.
            mysql.StartSendingSinlePlayerLog(level, _VersionString, GetRunTime(), GetSeconds(), (float)realTime.TotalSeconds, _OwnKills[0], _OwnDeaths[0], (win ? 1 : 0));
        }
    }
}
