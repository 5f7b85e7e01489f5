/*
 * A flags enum of world two boss phases whose powers of two combine, so Health | Time equals 5.
 */
using System;

namespace Brimerel.Enumerations
{
    [Flags]
    public enum World2BossPhases
    {
        Health = 1,
        Units = 2,
        Time = 4
    }
}
