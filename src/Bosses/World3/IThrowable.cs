/*
 * A contract for objects that can be thrown at a Field with an ElementType, then detonated or
 * despawned.
 */
using Brimerel.GenerationScripts;
using UnityEngine;

namespace Brimerel.Bosses.World3
{
    public interface IThrowable
    {
        void ThrowTo(Field f, ElementType t);
        void Detonate();
        void Despawn();
    }
}
