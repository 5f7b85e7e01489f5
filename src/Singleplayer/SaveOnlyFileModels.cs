/*
 * Holds two plain save records keyed by Name. One has per-level flags for spawned, unlocked,
 * beaten and transitioned plus a try count, and the other has per-world unlock flags; all start
 * false or zero.
 */
using Brimerel.Enumerations;

namespace Brimerel.Singleplayer
{
    public class LevelMetaSave
    {
        public string Name = "Default";
        public bool levelSpawned = false;
        public bool levelUnlocked = false;
        public bool levelBeaten = false;
        public bool levelTransitioned = false;
        public int Tries = 0;

    }

    public class WorldMetaSave
    {
        public string Name = "Default";
        public bool worldJustUnlocked = false;
        public bool worldAlreadyUnlocked = false;
    }
}
