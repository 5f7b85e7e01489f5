/*
 * Drives the three skills, mana orbs and the speed button of level 1-4 through the start program's
 * text commands (level, tap, click, press, drag, release, seconds, frames) and checks the live
 * engine objects afterwards. Each test calls StartLevel first, which restarts a save in this
 * instance's temporary folder, loads the level, waits for the controls and taps the castle. The
 * tests then wait out set amounts of game time before casting, so that cooldowns and knight
 * positions match what the asserts expect. Dispose removes the folder, and the shared "Engine"
 * collection keeps xUnit from running these tests in parallel with the other engine tests.
 */
using System;
using System.IO;
using System.Linq;
using Brimerel;
using Brimerel.GenerationScripts;
using Brimerel.Skills;
using Brimerel.UI;
using Brimerel.UnitScripts;
using UnityEngine;
using Xunit;
using static Brimerel.UnitScripts.BuffManager;
using Path = System.IO.Path;
using PlayerController = Brimerel.PlayerController;
using Run = Player.Program;

namespace Game.Tests
{
    // Abilities, mana and game speed in level 1-4 (which offers all three skills), played through
    // the start program: knights of both sides meet and fight on field (2, 3).
    [Collection("Engine")]
    public class SkillTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder; the "N"
        /// format gives the Guid as 32 hex digits without hyphens.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), "skill-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The check covers a test that failed before anything was written; the true argument
            // deletes the folder with its contents.
            if (Directory.Exists(data))
                Directory.Delete(data, true);
        }

        // Starts level 1-4 as a new process would and taps the castle once the intro is over.
        void StartLevel()
        {
            // The restart has to come before the level command so that the level loads against
            // this test's save folder.
            SaveTests.Restart(data);
            Run.Run("level Levels/World1/1-4");
            // Waits until a PlayerController exists and the collection UI is shown. While gives up
            // after 15 s without failing, so a level that never loads shows up as a failure in the
            // next assert.
            While(() => !PlayerController.main || !CollectionUI.main.gameObject.activeInHierarchy);
            Run.Run("tap field 2 6");
        }

        /// <summary>
        /// Polls the condition up to 60 times, advancing 0.25 s of game time each time, which is 15
        /// s at most; it returns quietly even if the condition still holds.
        /// </summary>
        static void While(Func<bool> condition)
        {
            for (int i = 0; i < 60 && condition(); i++)
                Run.Run("seconds 0.25");
        }

        /// <summary>
        /// Resolves the skill button under Canvas/Controls by its object name and returns its
        /// AbilityButton, which holds the cooldown that the tests read.
        /// </summary>
        static AbilityButton Button(string name)
        {
            return Run.Find("Canvas/Controls/" + name).GetComponent<AbilityButton>();
        }

        static Field Field(int n, int m)
        {
            // The grid is indexed [n, m] in the same order as the "tap field n m" commands.
            return FieldGeneration.main.GetFields()[n, m];
        }

        static bool Has(Unit u, BuffTypes buff)
        {
            // A buff counts as present when GetBuff returns anything other than null.
            return u.GetComponent<BuffManager>().GetBuff(buff) != null;
        }

        /// <summary>
        /// Casts a meteor on (2, 3) after 6 s of play, then checks that nothing burns before
        /// impact, that the knights on the field burn once it lands and that they lose health
        /// afterwards.
        /// </summary>
        [Fact]
        public void MeteorBurnsTheKnightsOnItsFieldAfterItsDelay()
        {
            StartLevel();
            Run.Run("seconds 6");
            var button = Button("MeteorButton");
            Run.Run("click Canvas/Controls/MeteorButton");
            Run.Run("tap field 2 3");
            Run.Run("frames 1");
            // One frame after the cast the cooldown has only just started, so it must still be
            // above 29.
            Assert.True(button.currentCooldown > 29);
            Run.Run("click Canvas/Controls/MeteorButton");
            // A second click while the button is cooling down must not arm the skill again.
            Assert.Null(PlayerController.main.ActiveSkill);

            Run.Run("seconds 4.5");
            Assert.DoesNotContain(Unit.UnitList, u => Has(u, BuffTypes.Burning));
            // Nine tenths down its fall from 40 above the field.
            Assert.InRange(GameObject.Find("MeteorRock(Clone)").transform.position.y - Field(2, 3).transform.position.y, 2f, 6f);
            // The knights on the field in the frame of the impact (within 0.6 s); one that steps on
            // later burns from the next tick on.
            for (int i = 0; i < 36 && !Unit.UnitList.Any(u => Has(u, BuffTypes.Burning)); i++)
                Run.Run("frames 1");
            // The field's occupants are taken after the first burn is seen, so they are the
            // knights that stood there at impact.
            var hit = Unit.UnitList.Where(u => u.currentField == Field(2, 3)).ToList();
            Assert.NotEmpty(hit);
            Assert.All(hit, u => Assert.True(Has(u, BuffTypes.Burning)));
            var health = hit.ToDictionary(u => u, u => u.Health);
            Run.Run("seconds 1.5");
            // The Unity bool operator makes !u true for a destroyed knight, so a knight the burn
            // has killed also passes.
            Assert.All(hit, u => Assert.True(!u || u.Health < health[u]));
        }

        [Fact]
        public void ThornsRootTheKnightsOnTheirFieldAndReflectHits()
        {
            StartLevel();
            Run.Run("seconds 7");
            Run.Run("click Canvas/Controls/ThornButton");
            Run.Run("tap field 2 3");
            // The thorns object has to exist directly after the tap, because no time is advanced
            // in between.
            var thorns = UnityEngine.Object.FindObjectOfType<ThornScript>();
            var rooted = Unit.UnitList.Where(u => u.currentField == Field(2, 3)).ToList();
            Assert.NotEmpty(rooted);
            Assert.All(rooted, u => Assert.True(u.isRooted));

            // Takes the first knight of player 1, the enemy side, whose type is UnitType.None.
            var enemy = Unit.UnitList.First(u => u.Player == 1 && u.Type == Unit.UnitType.None);
            int before = enemy.Health;
            thorns.GiveDamage(4, enemy);
            // The assert requires a hit of 4 through the thorns to cost the enemy 5 health.
            Assert.Equal(before - 5, enemy.Health);
        }

        [Fact]
        public void BlizzardTravelsSlowsKnightsAndFreezesItsFields()
        {
            StartLevel();
            Run.Run("seconds 7");
            Run.Run("click Canvas/Controls/BlizzardButton");
            // The swipe from (2, 3) to (2, 4) sets the blizzard's direction. The asserts below
            // need it to freeze (2, 5) beyond the release field but not (2, 2) behind the start.
            Run.Run("press field 2 3");
            Run.Run("drag field 2 4");
            Run.Run("release field 2 4");
            var blizzard = UnityEngine.Object.FindObjectOfType<Blizzard>();
            Vector3 start = blizzard.transform.position;
            Run.Run("seconds 0.5");
            // Only x and z are compared, so movement across the ground counts and a change in
            // height does not.
            Assert.True(blizzard.transform.position.x != start.x || blizzard.transform.position.z != start.z);
            Assert.Contains(Unit.UnitList, u => Has(u, BuffTypes.Slowed));
            Assert.True(Field(2, 3).IsFrozen && Field(2, 4).IsFrozen && Field(2, 5).IsFrozen);
            Assert.False(Field(2, 2).IsFrozen);
            // At its end it hands the carried knights back: every live knight is in Unit.UnitList.
            Assert.NotEmpty(blizzard.GetComponentsInChildren<Unit>());
            Run.Run("seconds 12");
            // The Unity bool operator turns false once the blizzard has been destroyed, which is
            // expected within 12 s.
            Assert.False(blizzard);
            // Every Unit still in the scene with health above zero must be listed in Unit.UnitList
            // again.
            Assert.All(UnityEngine.Object.FindObjectsOfType(typeof(Unit)).Cast<Unit>().Where(u => u.Health > 0), u => Assert.Contains(u, Unit.UnitList));
        }

        // A tap, or a swipe from the mountain on (0, 2), casts no blizzard; a swipe from (1, 0)
        // toward the enemy castle on (2, 0) stops at the castle instead of crossing it to (3, 0).
        [Fact]
        public void BlizzardNeedsASwipeFromAFreeFieldAndStopsAtACastle()
        {
            StartLevel();
            Run.Run("seconds 7");
            Run.Run("click Canvas/Controls/BlizzardButton");
            // A tap on (1, 3), then a swipe that starts on the mountain at (0, 2), both have to be
            // rejected.
            foreach (string step in new[] { "press field 1 3", "release field 1 3", "press field 0 2", "drag field 0 3", "release field 0 3" })
                Run.Run(step);
            Assert.Null(UnityEngine.Object.FindObjectOfType<Blizzard>());

            foreach (string step in new[] { "press field 1 0", "drag field 2 0", "release field 2 0" })
                Run.Run(step);
            var blizzard = UnityEngine.Object.FindObjectOfType<Blizzard>();
            Assert.NotNull(blizzard);
            Run.Run("seconds 0.5");
            // Within 0.5 s the blizzard launched toward the castle has already been destroyed.
            Assert.False(blizzard);
        }

        [Fact]
        public void AManaOrbTapShortensTheCooldowns()
        {
            StartLevel();
            // The 30 s wait comes before the cast; the click further down expects a ManaElement
            // clone under Canvas/ManaVisuals by then.
            Run.Run("seconds 30");
            Run.Run("click Canvas/Controls/MeteorButton");
            Run.Run("tap field 1 1");
            Run.Run("frames 1");
            var button = Button("MeteorButton");
            float cooldown = button.currentCooldown;
            Run.Run("click Canvas/ManaVisuals/ManaElement(Clone)");
            // A tap on the orb must cut the running cooldown by at least 5 s and by no more than
            // 5.1 s.
            Assert.InRange(button.currentCooldown, cooldown - 5.1f, cooldown - 5f);
        }

        [Fact]
        public void TheSpeedButtonDoublesTheGameSpeedAndBack()
        {
            StartLevel();
            Run.Run("click Canvas/Controls/SpeedButton");
            Assert.Equal(2f, Time.timeScale);
            // The speed must also show in the program's dump text, not only in Time.timeScale.
            Assert.Contains("timeScale=2", Run.Dump());
            Run.Run("click Canvas/Controls/SpeedButton");
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
