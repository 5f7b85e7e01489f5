/*
 * An abstract strategy base that only passes ownBase to AIStrategy and adds no members.
 */
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using Brimerel.Skills;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Brimerel.AiScripts
{
    public abstract class HardcoreStrategy : AIStrategy
    {
        public HardcoreStrategy(Base ownBase) : base(ownBase)
        {
        }
    }
}
