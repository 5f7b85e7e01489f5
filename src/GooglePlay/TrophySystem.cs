/*
 * Tracks gameplay events and grants achievements from a collection loaded at startup, saving each
 * unlock through PlayerPrefSave and reporting it to the Social API at 100 percent. Game code calls
 * the Notify methods. Simple triggers unlock on a single event. Ability achievements are counted
 * per ability use in a SkillCheck keyed by a caller-supplied hash, which lives from
 * NotifyAbilityUsed until NotifyUsedAbilityFinished or until all its achievements unlock. Unit
 * deaths reach those counts through a DieNotification handler attached when a unit is first
 * influenced, and counts a use did not complete can carry into a per-session total.
 */
using Brimerel.Enumerations;
using Brimerel.Singleplayer;
using Brimerel.UnitScripts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using static Brimerel.GooglePlay.AchievementCollection;

namespace Brimerel.GooglePlay
{
    public class TrophySystem : MonoBehaviour
    {
        public AchievementCollection Collection;

        /// <summary>
        /// Counting state for one ability use: the units it reached and, for each achievement still
        /// open for that use, how many influences or kills it has scored so far.
        /// </summary>
        public class SkillCheck
        {
            public List<Unit> InfluencedUnits;
            public List<Achievement> Achievements;
            public Dictionary<Achievement, int> Values = new Dictionary<Achievement, int>();

            /// <summary>
            /// Seeds Values with a zero for each achievement, so the counting methods can index
            /// Values for any achievement still in the list.
            /// </summary>
            public SkillCheck(List<Achievement> achievements)
            {
                InfluencedUnits = new List<Unit>();
                this.Achievements = achievements;
                foreach (var data in Achievements)
                {
                    Values.Add(data, 0);
                }
            }
        }

        private static TrophySystem main = null;
        /// <summary>
        /// The first access creates a GameObject, attaches this component and runs Initialize;
        /// later accesses return that same instance, which DontDestroyOnLoad keeps across scenes.
        /// </summary>
        public static TrophySystem Main
        {
            get
            {
                if (main == null)
                {
                    GameObject controller = new GameObject("TrophySystem");
                    main = controller.AddComponent<TrophySystem>();
                    main.Initialize();
                }
                return main;
            }
        }

        private void Initialize()
        {
            DontDestroyOnLoad(gameObject);
            Collection = Resources.Load<AchievementCollection>("Achievement Collection");
            foreach (var data in Collection.Achievements)
            {
                // Only achievements not yet saved as unlocked become candidates, so the Notify
                // methods ignore trophies earned in earlier sessions.
                if (!PlayerPrefSave.AchievmentAlreadyUnlocked(data.Trophy.achievmentID))
                    unlockableAchievements.Add(data);
            }
        }

        /// <summary>
        /// Candidates still to be earned; UnlockAchievement removes entries from this list, which
        /// is why the loops below walk a ToArray snapshot instead of the list itself.
        /// </summary>
        private List<Brimerel.GooglePlay.AchievementCollection.Achievement> unlockableAchievements = new List<Achievement>();
        private Dictionary<int, SkillCheck> CurrentUsedAbilities = new Dictionary<int, SkillCheck>();

        private Dictionary<Achievement, int> SessionAchievements = new Dictionary<Achievement, int>();
        
        public void NotifyUnlockLevel(string levelName)
        {
            foreach (var item in unlockableAchievements.ToArray())
            {
                if (item.Trigger == AchievementTrigger.FinishLevel && item.Value == levelName)
                {
                    UnlockAchievement(item);
                }
            }
        }

        public void NotifyUnitSpawn(int units)
        {
            foreach (var item in unlockableAchievements.ToArray())
            {
                // Value holds the threshold as text; e.g. Value "20" unlocks once 20 or more own
                // units are reported on the field.
                if (item.Trigger == AchievementTrigger.MaxOwnUnitsOnField && int.Parse(item.Value) <= units)
                {
                    UnlockAchievement(item);
                }
            }
        }

        /// <summary>
        /// A SkillCheck is opened only when some candidate kill or influence achievement matches
        /// the skill type; otherwise the hash is not tracked and later calls for it do nothing.
        /// Opening a hash that is already tracked makes Dictionary.Add throw.
        /// </summary>
        public void NotifyAbilityUsed(int hashCode, Enumerations.SkillType type)
        {
            List<Achievement> list = new List<Achievement>();

            foreach (var item in unlockableAchievements.ToArray())
            {
                if (item.Trigger == AchievementTrigger.KillUnitsWithAbility || item.Trigger == AchievementTrigger.InfluenceUnitsWithAbility)
                {
                    if (item.SkillType == type)
                        list.Add(item);
                }
            }

            if (list.Count > 0)
            {
                CurrentUsedAbilities.Add(hashCode, new SkillCheck(list));
            }
        }

        public void NotifyAbilityInfluencedUnit(int hashCode, Unit unit)
        {
            if (CurrentUsedAbilities.ContainsKey(hashCode))
            {
                // Each unit counts once per ability use, and the death handler is subscribed only
                // once per unit: one call counts the death for every use that reached it.
                if (CurrentUsedAbilities[hashCode].InfluencedUnits.Contains(unit)) return;

                CurrentUsedAbilities[hashCode].InfluencedUnits.Add(unit);
                // Removing before adding leaves exactly one NotifyUnitDeath subscription on a
                // unit, even when several ability uses reach it.
                unit.DieNotification -= NotifyUnitDeath;
                unit.DieNotification += NotifyUnitDeath;

                foreach (var item in CurrentUsedAbilities[hashCode].Achievements.ToArray())
                {
                    if (item.Trigger == AchievementTrigger.InfluenceUnitsWithAbility)
                    {
                        if (CurrentUsedAbilities[hashCode].Values.ContainsKey(item))
                            CurrentUsedAbilities[hashCode].Values[item]++;

                        // Unlocks as soon as this use alone reaches the threshold; e.g. Value "3"
                        // unlocks on the third distinct unit influenced. The achievement leaves
                        // the check, and the check is dropped once it holds nothing.
                        if (int.Parse(item.Value) <= CurrentUsedAbilities[hashCode].Values[item])
                        {
                            CurrentUsedAbilities[hashCode].Achievements.Remove(item);
                            UnlockAchievement(item);

                            if (CurrentUsedAbilities[hashCode].Achievements.Count <= 0)
                            {
                                CurrentUsedAbilities.Remove(hashCode);
                            }
                        }
                    }
                }
            }
        }

        void NotifyUnitDeath(Unit u, Enumerations.DamageType type)
        {
            // Only ability damage counts. Every open check that influenced this unit scores a kill
            // for each of its kill achievements, so one death can advance several uses. Iterating
            // a key snapshot allows checks to be removed inside the loop.
            if (type == DamageType.Ability)
            {
                foreach (var abilityKey in CurrentUsedAbilities.Keys.ToArray())
                {
                    if (CurrentUsedAbilities[abilityKey].InfluencedUnits.Contains(u))
                    {
                        foreach (var item in CurrentUsedAbilities[abilityKey].Achievements.ToArray())
                        {
                            if (item.Trigger == AchievementTrigger.KillUnitsWithAbility)
                            {
                                CurrentUsedAbilities[abilityKey].Values[item]++;

                                if (int.Parse(item.Value) <= CurrentUsedAbilities[abilityKey].Values[item])
                                {
                                    CurrentUsedAbilities[abilityKey].Achievements.Remove(item);
                                    UnlockAchievement(item);

                                    if (CurrentUsedAbilities[abilityKey].Achievements.Count <= 0)
                                    {
                                        CurrentUsedAbilities.Remove(abilityKey);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Achievements still open here were not reached by this use alone. Those marked Single are
        /// dropped with the check; the others add this use's count to the session total.
        /// </summary>
        public void NotifyUsedAbilityFinished(int hashCode)
        {
            if (CurrentUsedAbilities.ContainsKey(hashCode))
            {
                foreach (var achievement in CurrentUsedAbilities[hashCode].Achievements)
                {
                    if (!achievement.Single)
                    {
                        // The first finished use only records its count, and the threshold is
                        // compared when a later use adds to it. E.g. with Value "10", a use
                        // scoring 4 stores 4, and a next use scoring 7 raises it to 11 and
                        // unlocks.
                        if (SessionAchievements.ContainsKey(achievement))
                        {
                            SessionAchievements[achievement] += CurrentUsedAbilities[hashCode].Values[achievement];

                            if (int.Parse(achievement.Value) <= SessionAchievements[achievement])
                            {
                                SessionAchievements.Remove(achievement);
                                UnlockAchievement(achievement);
                            }
                        }
                        else
                            SessionAchievements.Add(achievement, CurrentUsedAbilities[hashCode].Values[achievement]);
                    }
                }
                CurrentUsedAbilities.Remove(hashCode);
            }
        }

        public void checkCrystals(Singleplayer.WorldAsset world)
        {
            int stars = PlayerPrefSave.calculateCurrentStarsOfWorld(world);
            foreach (var item in unlockableAchievements.ToArray())
            {
                // Unlocks a world's crystal achievement when Value names that world and its star
                // total from PlayerPrefSave is at least MaxStars.
                if(item.Trigger == AchievementTrigger.CollectAllCrystalsFromWorld && world.Name == item.Value && world.MaxStars <= stars)
                {
                    UnlockAchievement(item);
                }
            }
        }

        private void UnlockAchievement(Achievement a)
        {
            // The saved-state check makes repeated calls for the same achievement do nothing.
            if (!PlayerPrefSave.AchievmentAlreadyUnlocked(a.Trophy.achievmentID))
            {
                Debug.LogWarningFormat("Unlock Achievement \"{0}\"", a.Name);
                PlayerPrefSave.AddAchievment(a.Trophy.achievmentID);
                unlockableAchievements.Remove(a);

                // When one candidate remains after this unlock, it is granted at once. E.g. with
                // three left, the second unlock leaves one and unlocks it too, and its report is
                // sent before this one's.
                if (unlockableAchievements.Count == 1)
                {
                    UnlockAchievement(unlockableAchievements[0]);
                }

                // Progress 100 marks the achievement complete on the platform; the callback's
                // success flag is not used.
                Social.ReportProgress(a.GooglePlayID, 100, success => { });
            }
        }

        public void NotifyTutorialFinished()
        {
            foreach (var item in unlockableAchievements.ToArray())
            {
                if (item.Trigger == AchievementTrigger.CompleteTutorial)
                {
                    UnlockAchievement(item);
                }
            }
        }
    }
}
