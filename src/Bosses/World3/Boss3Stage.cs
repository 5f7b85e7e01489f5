/*
 * A single enum whose four world three boss stages are declared in order, starting at zero with
 * OnCastle.
 */
using UnityEngine;

namespace Brimerel.Bosses.World3
{
    public enum Boss3Stage { OnCastle, OnGround, Giant, Dead }
}
