/*
 * Names the three sources of damage: melee, thunder and ability, numbered from zero.
 */
namespace Brimerel.Enumerations
{
	public enum DamageType
	{
		Melee,
		Thunder,
		Ability
	}
}
