/*
 * World identifiers where None is -1, so World1 starts at zero.
 */
using UnityEngine;

namespace Brimerel.Enumerations
{
    public enum Worlds
    {
        None=-1,World1,World2,World3,
    }
}
