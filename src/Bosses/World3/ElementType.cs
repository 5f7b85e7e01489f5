/*
 * An element enum whose first member, None, is zero and therefore the default value.
 */
using Brimerel.GenerationScripts;
using UnityEngine;

namespace Brimerel.Bosses.World3
{
    public enum ElementType { None, Fire, Nature, Water }
}
