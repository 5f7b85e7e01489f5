/*
 * Covers the trophy system from three sides: unlocks written through PlayerPrefSave and
 * TrophySystem notifications, with their records in the PlayGames achievements file; the unlock
 * pop-up and trophy menu in a scene built in code; and leaderboard scores as shown by the
 * LeaderboardTest scene and the victory screen. Each test starts from a new save folder through
 * SaveTests. Trigger tests feed TrophySystem synthetic units and notifications directly instead of
 * playing a level. Dispose hands cleanup to SaveTests.Forget.
 */
using System;
using System.IO;
using System.Linq;
using Brimerel;
using Brimerel.Enumerations;
using Brimerel.GooglePlay;
using Brimerel.Singleplayer;
using Brimerel.UI;
using Brimerel.UnitScripts;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Path = System.IO.Path;

namespace Game.Tests
{
    // Achievements, the trophy pop-up and menu, and the leaderboards (issue 18).
    [Collection("Engine")]
    public class TrophyTests : IDisposable
    {
        public void Dispose() { SaveTests.Forget(); }

        /// <summary>
        /// Registers the builder under the scene name, loads the scene and advances two frames
        /// before the caller inspects the built objects.
        /// </summary>
        static void Load(string name, Action build)
        {
            Engine.RegisterScene(name, build);
            SceneManager.LoadScene(name);
            Program.Frames(2);
        }

        // The loading screen's pop-up and the menu's trophies.
        static void Screens()
        {
            // The event system is needed so that the tap and click commands below reach the pop-up
            // and the menu buttons.
            Scenes.MainCamera();
            Scenes.EventSystem();
            Scenes.Add<LevelManager>("LevelManager");
            var ui = Scenes.Canvas("UI");
            var main = Scenes.Make("Main", ui.transform, typeof(RectTransform));
            // The same "Main" object is passed both as a GameObject and as its transform.
            Scenes.SavesTrophyMenu(ui.transform, main, main.transform);
            Scenes.SavesTrophyUnlock(ui.transform, Scenes.Make("Tips", ui.transform), Scenes.Make("Elements", ui.transform));
        }

        static TrophyButton Trophy(string name)
        {
            return Program.Find("UI/TrophyMenu/Trophies/" + name).GetComponent<TrophyButton>();
        }

        static LevelSave Won(string level)
        {
            // A won level with one star, the victory star and a time of one minute, as both fields
            // store it.
            return new LevelSave { Name = level, Stars = 1, VictoryStar = true, TotalTimeSeconds = 60, Time = "00:01:00" };
        }

        [Fact]
        public void AchievementsUnlockOncePopUpOnceAndLightUpInTheMenu()
        {
            string data = SaveTests.NewFolder();
            SaveTests.Restart(data);
            PlayerPrefSave.SetTutorialFinished(true);
            PlayerPrefSave.AddFinishedLevels("1-1", Won("1-1"));
            // The second identical win must not unlock anything more: the assert below expects
            // exactly two keys.
            PlayerPrefSave.AddFinishedLevels("1-1", Won("1-1"));
            TrophySystem.Main.NotifyTutorialFinished();
            Assert.Equal(new[] { "trophy_firstvictory", "trophy_tutorial" }, PlayerPrefSave.GetAllAchievements().Keys.OrderBy(k => k));
            // Both lists are sorted before comparing, so only the set of records matters; each
            // file line is a game-services id, a tab and 100.
            Assert.Equal(new[] { "achievement_firstvictory\t100", "achievement_tutorial\t100" },
                File.ReadAllLines(Path.Combine(data, "PlayGames", "achievements.txt")).OrderBy(l => l));

            Load("TrophyScreens", Screens);
            var popUp = Program.Find("UI/TrophyUnlock/Panel");
            Assert.True(popUp.activeSelf);
            // While the pop-up shows, the LevelManager blocks loading.
            Assert.True(LevelManager.main.blockLoading);
            // One wait, tap and wait round per unlocked trophy dismisses the two pop-ups one after
            // the other; only after both is loading allowed again.
            for (int i = 0; i < 2; i++)
            {
                Program.Run("seconds 0.6");
                Program.Run("tap 10 10");
                Program.Run("seconds 0.6");
            }
            Assert.False(LevelManager.main.blockLoading);

            Program.Find("UI/TrophyMenu").SetActive(true);
            Program.Frames(2);
            // An unlocked trophy is drawn white with a notification badge, and a locked one black
            // without it.
            Assert.Equal(Color.white, Trophy("Tutorial").image.color);
            Assert.True(Trophy("Tutorial").notification.activeSelf);
            Assert.Equal(Color.black, Trophy("Army").image.color);
            Assert.False(Trophy("Army").notification.activeSelf);
            Program.Run("click UI/TrophyMenu/Trophies/Tutorial");
            Assert.False(Trophy("Tutorial").notification.activeSelf);

            // Focus is dropped before the restart; after restarting on the same folder, the pop-up
            // must not show again and the trophy must still be stored.
            Engine.SetFocus(false);
            SaveTests.Restart(data);
            Load("TrophyScreens", Screens);
            Assert.False(Program.Find("UI/TrophyUnlock").activeSelf);
            Assert.True(PlayerPrefSave.GetTrophy("trophy_tutorial"));
        }

        /// <summary>
        /// Sets the static player id and name that PlayGamesPlatform reports, then authenticates
        /// the local user with no callback.
        /// </summary>
        static void SignIn(string id, string name)
        {
            GooglePlayGames.PlayGamesPlatform.PlayerId = id;
            GooglePlayGames.PlayGamesPlatform.PlayerName = name;
            Social.localUser.Authenticate(null);
        }

        [Fact]
        public void LevelTimesGoToTheBoardAndTheTestSceneListsThemBestFirst()
        {
            SaveTests.Restart(SaveTests.NewFolder());
            var level = Resources.Load<Brimerel.LevelScripts.Level>("Levels/World1/1-1");
            // Remembers the current player so that the finally block can sign back in as them for
            // later tests.
            string id = GooglePlayGames.PlayGamesPlatform.PlayerId, name = GooglePlayGames.PlayGamesPlatform.PlayerName;
            try
            {
                SignIn("alice", "Alice");
                Brimerel.Leaderboards.Leaderboards.SendLevelScore(level, 70000.7);
                SignIn("bob", "Bob");
                Brimerel.Leaderboards.Leaderboards.SendLevelScore(level, 50000);
                // Bob's second, slower time must not replace his 50000.
                Brimerel.Leaderboards.Leaderboards.SendLevelScore(level, 90000);
                SceneManager.LoadScene("LeaderboardTest");
                Program.Frames(2);
                string[] lines = Program.Find("Canvas/Scores").GetComponent<Text>().text.Split('\n');
                // The first two text lines are skipped. The rest lists the lowest time first with
                // one entry per player, and Alice's 70000.7 appears as 70000.
                Assert.Equal(new[] { " Bob    50000", " Alice    70000" }, lines.Skip(2));

                Program.Run("level Levels/World1/1-1");
                Program.Run("seconds 6");
                Program.Find("Canvas/WinScreen/VictoryScreen").SetActive(true);
                Program.Frames(2);
                var rows = Program.Find("Canvas/WinScreen/VictoryScreen/LeaderboardList/Rows").GetComponentsInChildren<LeaderboardListItem>();
                Assert.Equal(new[] { "Bob", "Alice" }, rows.Select(r => r.name));
                // The victory screen rows follow the same order and show the same times as floats.
                Assert.Equal(new[] { 50000f, 70000f }, rows.Select(r => r.time));
            }
            finally
            {
                SignIn(id, name);
            }
        }

        // Spawn counts, units reached once per ability use, deaths by an ability only, and the
        // uses of a session added up; the last trophy left comes with the others.
        [Fact]
        public void TriggersUnlockWhenTheirValuesAreReached()
        {
            SaveTests.Restart(SaveTests.NewFolder());
            var trophies = TrophySystem.Main;
            // Three bare Unit objects with no level around them stand in as the units that the
            // notifications refer to.
            var units = Enumerable.Range(0, 3).Select(i => new GameObject("Unit" + i).AddComponent<Unit>()).ToArray();
            Func<string, bool> unlocked = PlayerPrefSave.AchievmentAlreadyUnlocked;

            // A spawn count of 9 leaves trophy_army locked, and 10 unlocks it.
            trophies.NotifyUnitSpawn(9);
            Assert.False(unlocked("trophy_army"));
            trophies.NotifyUnitSpawn(10);
            Assert.True(unlocked("trophy_army"));

            trophies.NotifyAbilityUsed(1, SkillType.Meteor);
            // Each unit is reported twice for the same use; the duplicate must not count twice.
            foreach (var u in units.Concat(units))
                trophies.NotifyAbilityInfluencedUnit(1, u);
            units[0].DieNotification(units[0], DamageType.Ability);
            // A melee death is not counted, so after units 0 and 2 there are two ability kills and
            // the trophy stays locked.
            units[1].DieNotification(units[1], DamageType.Melee);
            units[2].DieNotification(units[2], DamageType.Ability);
            Assert.False(unlocked("trophy_meteorstrike"));
            // Unit 1 dying again, this time by an ability, is the third ability kill and unlocks
            // trophy_meteorstrike.
            units[1].DieNotification(units[1], DamageType.Ability);
            Assert.True(unlocked("trophy_meteorstrike"));

            for (int use = 2; use <= 3; use++)
            {
                trophies.NotifyAbilityUsed(use, SkillType.Blizzard);
                foreach (var u in units.Concat(units))
                    trophies.NotifyAbilityInfluencedUnit(use, u);
                // Reaching three units in one open use is not enough. Only once the second use has
                // finished does the total over the finished uses unlock trophy_deepfreeze.
                Assert.False(unlocked("trophy_deepfreeze"));
                trophies.NotifyUsedAbilityFinished(use);
            }
            Assert.True(unlocked("trophy_deepfreeze"));

            PlayerPrefSave.SetTutorialFinished(true);
            PlayerPrefSave.AddFinishedLevels("1-1", Won("1-1"));
            // The tutorial and one won level alone do not earn trophy_master.
            Assert.False(unlocked("trophy_master"));
            var world = Resources.Load<WorldAsset>("Worlds/World1");
            foreach (var level in world.Levels)
                PlayerPrefSave.AddFinishedLevels(level.Name, new LevelSave { Name = level.Name, Stars = 3, TotalTimeSeconds = 60, Time = "00:01:00" });
            // These saves carry three stars but no victory star; checking crystals over the whole
            // world unlocks trophy_crystalcollector and, as the last trophy, trophy_master.
            trophies.checkCrystals(world);
            Assert.True(unlocked("trophy_crystalcollector"));
            Assert.True(unlocked("trophy_master"));
        }

        // A unit reached by an earlier use, then by a second use that is still open, counts one
        // kill when it dies: the third kill of the second use unlocks, not the second.
        [Fact]
        public void AKillCountsOncePerUseThatReachedTheUnit()
        {
            SaveTests.Restart(SaveTests.NewFolder());
            var trophies = TrophySystem.Main;
            var units = Enumerable.Range(0, 3).Select(i => new GameObject("Unit" + i).AddComponent<Unit>()).ToArray();
            trophies.NotifyAbilityUsed(1, SkillType.Meteor);
            trophies.NotifyAbilityInfluencedUnit(1, units[0]);
            // The first use is closed after reaching unit 0, so later kills only count through the
            // second use.
            trophies.NotifyUsedAbilityFinished(1);
            trophies.NotifyAbilityUsed(2, SkillType.Meteor);
            foreach (var u in units)
                trophies.NotifyAbilityInfluencedUnit(2, u);
            units[0].DieNotification(units[0], DamageType.Ability);
            units[1].DieNotification(units[1], DamageType.Ability);
            Assert.False(PlayerPrefSave.AchievmentAlreadyUnlocked("trophy_meteorstrike"));
            // With unit 0 counted once despite being reached by both uses, unit 2 is the third
            // kill of use 2 and unlocks the trophy.
            units[2].DieNotification(units[2], DamageType.Ability);
            Assert.True(PlayerPrefSave.AchievmentAlreadyUnlocked("trophy_meteorstrike"));
        }
    }
}
