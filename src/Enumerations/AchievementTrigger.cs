/*
 * Lists the events that can trigger achievements. Values are numbered from zero in the order
 * declared.
 */
namespace Brimerel.Enumerations
{
	public enum AchievementTrigger
	{
		FinishLevel,
		CollectAllCrystalsFromWorld,
		CompleteTutorial,
		KillUnitsWithAbility,
		InfluenceUnitsWithAbility,
		MaxOwnUnitsOnField,
		FinishAllOthers,
	}
}
