/*
 * Skill kinds, with None as the zero default, followed by three named skills.
 */
namespace Brimerel.Enumerations{
    public enum SkillType
    {
        None,Meteor,Thorns,Blizzard
    }
}
