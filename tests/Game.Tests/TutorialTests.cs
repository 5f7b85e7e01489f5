/*
 * Plays the data-driven tutorial of the start levels and the scripted dialogs of world 1 from the
 * start program on a fresh save. The asserts compare the shown text with LanguageSystem strings
 * and also check time-scale pauses, path arrows read through getNextField(0), the levels' step
 * counters and stored tutorial variables. Start clears the save that PlayerPrefSave caches in
 * private statics by reflection, then starts the program in this test's temporary folder. Some
 * tests build TutorialStep and trigger objects by hand and run them against the level's
 * TutorialController. Dispose sets the time scale back to 1 because tests leave it at 0 or 0.5,
 * which would carry into later tests on the same engine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimerel;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.Singleplayer;
using Brimerel.Singleplayer.NewTutorial;
using Brimerel.Singleplayer.OldTutorial;
using Brimerel.UnitScripts;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using Program = Player.Program;
using PlayerController = Brimerel.PlayerController;

namespace Game.Tests
{
    // The tutorials (job 11): the data-driven one of the start levels and the dialogs of level 1-1
    // on, each played from the start program on a new save.
    [Collection("Engine")]
    public class TutorialTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "tutorial-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The reset must happen even when an assert failed, and Dispose still runs then.
            Time.timeScale = 1;
            if (Directory.Exists(data))
                Directory.Delete(data, true);
        }

        // Starts the program on a new save (PlayerPrefSave keeps the loaded save in statics).
        void Start()
        {
            // Sets each of the three private static fields to null. If one is renamed, GetField
            // returns null and SetValue fails with a NullReferenceException.
            foreach (string f in new[] { "LocalSave", "currentSaveGame", "allSaveGames" })
                typeof(PlayerPrefSave).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Program.Start(data);
        }

        /// <summary>
        /// Runs the lines one after another, each as its own program command, so the time steps
        /// between them apply in order.
        /// </summary>
        static void Run(params string[] lines)
        {
            foreach (string line in lines)
                Program.Run(line);
        }

        static string PanelText()
        {
            var ui = UnityEngine.Object.FindObjectOfType<TutorialUI>();
            // Null means no TutorialUI exists, which the tests read as the panel having gone.
            return ui == null ? null : ui.Texts[0].text;
        }

        static string DialogText()
        {
            var panel = Tutorial.main.currentTutorialTextPanel;
            // Null unless the current panel exists and is active, so a null assert means the
            // dialog is hidden.
            return panel != null && panel.activeSelf ? panel.transform.Find("DialogText").GetComponent<Text>().text : null;
        }

        // The field the player's knights take from field (n, m), or null without an arrow there.
        static Field Next(int n, int m)
        {
            return FieldGeneration.main.GetFields()[n, m].getNextField(0);
        }

        static Field At(int n, int m)
        {
            return FieldGeneration.main.GetFields()[n, m];
        }

        [Fact]
        public void StartLevelStepsAdvanceOnTheirTriggersAndEscapeSkips()
        {
            Start();
            Run("level Levels/Start/Start-1", "seconds 5");
            Assert.Equal(LanguageSystem.GetString("Tut_S1_Welcome"), PanelText());
            Run("seconds 5");
            Assert.Equal(LanguageSystem.GetString("Tut_Castle"), PanelText());
            // While the castle text shows, the player's controller is disabled and only the
            // tutorial takes input.
            Assert.False(PlayerController.main.enabled);

            Run("tap field 1 4", "seconds 1");
            Assert.Equal(LanguageSystem.GetString("Tut_S1_Path"), PanelText());
            // A swipe that does not start at the castle must neither advance the step nor leave an
            // arrow on (0, 3).
            Run("press field 0 3", "drag field 0 2", "release field 0 2", "frames 2");
            Assert.Equal(LanguageSystem.GetString("Tut_S1_Path"), PanelText());
            Assert.Null(Next(0, 3));
            Run("press field 1 4", "drag field 1 3", "drag field 1 2", "release field 1 2", "frames 2");
            Assert.Equal(LanguageSystem.GetString("Tut_S1_Walk"), PanelText());
            // The swipe from the castle at (1, 4) leaves the knights' arrow pointing to (1, 3) and
            // advances the text to the walk step.
            Assert.Same(At(1, 3), Next(1, 4));

            Run("key Escape", "frames 1");
            Assert.Null(PanelText());
            Assert.False(UnityEngine.Object.FindObjectOfType<TutorialController>().enabled);
            Assert.True(PlayerController.main.enabled);
            // Escape ends the tutorial, hands input back and stores the start level's variable as
            // "1".
            Assert.Equal("1", PlayerPrefSave.GetValueForCustomTutorialVariable("Tutorial_Start-1"));
        }

        // Data steps on a running level: a lookup by component type gives the objects, a time
        // scale is read with a decimal point on any device, and an empty condition is skipped.
        [Fact]
        public void DataStepsFindObjectsByTypeReadPointNumbersAndSkipEmptyConditions()
        {
            Start();
            Run("level Levels/Start/Start-1", "seconds 5");
            var castle = UnityEngine.Object.FindObjectOfType<StartGameScript>().gameObject;
            // The target is named by its full type name. FindAllByType returns every match, here
            // only the castle, and FindFirstByType puts the same object first.
            Assert.Equal(new[] { castle }, TutorialStep.GetTarget(TutorialActionTargetType.FindAllByType, "Brimerel.StartGameScript", null));
            Assert.Same(castle, TutorialStep.GetTarget(TutorialActionTargetType.FindFirstByType, "Brimerel.StartGameScript", null)[0]);

            var controller = UnityEngine.Object.FindObjectOfType<TutorialController>();
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // German formatting uses a comma as the decimal separator, so "0.5" still coming
                // out as 0.5 shows that the value is read independently of the culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                new TutorialStep { Actions = { new TutorialAction { Type = TutorialActionType.SetTimeScale, Value = "0.5" } } }.Initialize(controller);
            }
            finally
            {
                // The previous culture is restored even if Initialize throws, so later tests keep
                // their formatting.
                CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(0.5f, Time.timeScale);

            var next = new TutorialStep();
            // The null entry among the conditions must be skipped, so the time trigger alone
            // decides and its NextStep is returned after one frame.
            var condition = new ConditionTrigger { Conditions = new List<Trigger> { null, new TimeTrigger { NextStep = next } } };
            condition.Initialize(controller);
            Run("frames 1");
            Assert.True(condition.checkTrigger());
            Assert.Same(next, condition.GetNextStep());
        }

        // The exit trigger of a tutorial already done ends it at once: no panel, no errors, the
        // player's controller keeps the input.
        [Fact]
        public void StoredTutorialVariableEndsTheStartTutorial()
        {
            Start();
            PlayerPrefSave.SetValueForCustomTutorialVariable("Tutorial_Start-2", "1");
            string errors = null;
            // Collects the text of every error-level log message; errors stays null if there are
            // none.
            Application.LogCallback log = (text, trace, type) => { if (type == LogType.Error) errors += text; };
            Application.logMessageReceived += log;
            try
            {
                Run("level Levels/Start/Start-2", "seconds 10");
            }
            finally
            {
                // The handler is removed in finally so that it does not keep collecting messages
                // from later tests.
                Application.logMessageReceived -= log;
            }
            Assert.Null(PanelText());
            Assert.False(UnityEngine.Object.FindObjectOfType<TutorialController>().enabled);
            Assert.True(PlayerController.main.enabled);
            Assert.Null(errors);
        }

        [Fact]
        public void Level1DialogStopsTimeAdvancesOnClicksAndStoresTheFlag()
        {
            Start();
            Run("level Levels/World1/1-1", "seconds 6");
            Assert.False(PlayerPrefSave.GetTutorialFinished());
            Assert.Equal(LanguageSystem.GetString("Tut_L1_Welcome"), DialogText());
            // The welcome dialog stops game time entirely.
            Assert.Equal(0f, Time.timeScale);

            Run("click Canvas/Tutorial/StartTutorialPanel/PlayTutorialButton");
            Assert.Null(DialogText());
            Assert.False(PlayerPrefSave.GetTutorialFinished());
            // Choosing to play stores the variable as "0", and the tutorial does not count as
            // finished yet.
            Assert.Equal("0", PlayerPrefSave.GetValueForCustomTutorialVariable("TutorialFinished"));
            Run("seconds 7");
            Assert.Equal(LanguageSystem.GetString("Tut_Castle"), DialogText());
            Run("tap field 1 5", "seconds 4");
            Assert.Equal(LanguageSystem.GetString("Tut_L1_Path"), DialogText());
            Assert.Equal(0f, Time.timeScale);

            Run("press field 0 4", "drag field 0 3", "release field 0 3", "frames 2");
            // A swipe starting at (0, 4) leaves no arrow and keeps the path text, so time stays
            // stopped.
            Assert.Null(Next(0, 4));
            Assert.Equal(LanguageSystem.GetString("Tut_L1_Path"), DialogText());
            Run("press field 1 4", "drag field 1 3", "drag field 1 2", "drag field 1 1", "release field 1 1", "frames 2");
            Assert.Same(At(1, 3), Next(1, 4));
            Assert.Equal(LanguageSystem.GetString("Tut_L1_PathDone"), DialogText());
            // The path done from (1, 4) to (1, 3) gives the game its time back.
            Assert.Equal(1f, Time.timeScale);

            Run("seconds 6");
            Assert.Equal(LanguageSystem.GetString("Tut_L1_Fight"), DialogText());
            Run("tap 10 10");
            Assert.Equal(LanguageSystem.GetString("Tut_L1_Tap"), DialogText());
            Run("tap 10 10");
            Assert.Null(DialogText());
            Assert.Equal(1f, Time.timeScale);

            // Two knights at the enemy castle in one frame: one step on, the pan, then the hand-back.
            var level = UnityEngine.Object.FindObjectOfType<Level1Tutorial>();
            // After the two dialog taps the level tutorial waits at step 12.
            Assert.Equal(12, level.Step);
            foreach (Unit u in Unit.UnitList.Take(2))
                u.attack = u.attack_Base = true;
            Run("frames 2");
            Assert.Equal(13, level.Step);
            Assert.Equal(LanguageSystem.GetString("Tut_L1_Attack"), DialogText());
            Run("seconds 2.5");
            // 2.5 s after the attack text the tutorial no longer waits for an external next.
            Assert.False(Tutorial.main.ExternalNext);
        }

        // Level 1-5 after its camera and zoom lessons: three units attacking in one frame end the
        // wait by one step, and the tutorial is stored as finished.
        [Fact]
        public void Level5AttackWaitEndsOnceForUnitsAttackingTogether()
        {
            Start();
            // The press, second-finger, release and scroll commands work through the camera and
            // zoom lessons before the attack wait at step 7.
            Run("level Levels/World1/1-5", "seconds 8", "tap field 3 6", "seconds 3", "press 900 500", "finger 1000 500",
                "frames 45", "finger", "release", "seconds 3", "scroll -1 45", "seconds 6");
            var level = UnityEngine.Object.FindObjectOfType<Level5Tutorial>();
            Assert.Equal(7, level.Step);
            foreach (Unit u in Unit.UnitList.Take(3))
                u.attack = true;
            Run("frames 1");
            // Three knights attacking together move the level from step 7 to 8, not further.
            Assert.Equal(8, level.Step);
            Run("seconds 1.5");
            Assert.True(PlayerPrefSave.GetTutorialFinished());
        }

        // Skip stores the tutorial as finished, frees the castle and gives the game its time back.
        [Fact]
        public void SkipStoresTheTutorialAsFinished()
        {
            Start();
            Run("level Levels/World1/1-1", "seconds 6", "click Canvas/Tutorial/StartTutorialPanel/SkipTutorialButton", "frames 1");
            Assert.True(PlayerPrefSave.GetTutorialFinished());
            Assert.Null(DialogText());
            Assert.Equal(1f, Time.timeScale);
            // Skipping also unlocks the castle and destroys the level's tutorial object.
            Assert.False(UnityEngine.Object.FindObjectOfType<StartGameScript>().isLocked);
            Assert.Null(UnityEngine.Object.FindObjectOfType<Level1Tutorial>());
        }

        [Fact]
        public void FinishedTutorialDoesNotRunInLevel2()
        {
            Start();
            PlayerPrefSave.SetValueForCustomTutorialVariable("TutorialFinished", "1");
            Run("level Levels/World1/1-2", "seconds 8");
            // The level name confirms that 1-2 really loaded, so the missing Level2Tutorial comes
            // from the stored flag and not from a failed load.
            Assert.Equal("1-2", FieldGeneration.main.Level.Name);
            Assert.Null(UnityEngine.Object.FindObjectOfType<Level2Tutorial>());
            Assert.Null(DialogText());
        }
    }
}
