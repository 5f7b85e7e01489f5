/*
 * Carries a player's index, team and the total player count from server to clients through three
 * SyncVars serialised by hand. Each value has its own dirty bit, 1, 2 and 4, raised by the
 * Network* setters through SetSyncVar; OnSerialize writes either all three values or the dirty
 * mask followed by only the changed ones, and OnDeserialize reads them back in the same order.
 * Assign through the Network* properties, since writing a field directly sets no bit and the
 * change is not sent.
 */
using Brimerel.BaseScripts;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Brimerel.NetworkScripts
{
    public class PlayerObject : NetworkBehaviour
    {
        /// <summary>
        /// Not a SyncVar and not serialised, so it stays local to each instance.
        /// </summary>
        public bool isKI;

        [SyncVar] public int PlayerCount;
        [SyncVar] public int Player;
        [SyncVar] public int Team;

        public int NetworkPlayerCount
        {
            get { return PlayerCount; }
            set { SetSyncVar(value, ref PlayerCount, 1U); }
        }

        public int NetworkPlayer
        {
            get { return Player; }
            set { SetSyncVar(value, ref Player, 2U); }
        }

        public int NetworkTeam
        {
            get { return Team; }
            set { SetSyncVar(value, ref Team, 4U); }
        }

        private void UNetVersion()
        {
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            if (forceAll)
            {
                writer.WritePackedUInt32((uint) PlayerCount);
                writer.WritePackedUInt32((uint) Player);
                writer.WritePackedUInt32((uint) Team);
                return true;
            }
            // flag records whether the mask has been written, so it goes out once, before the
            // first changed value. Example: only Team changed, so the stream is 4 then Team.
            bool flag = false;
            if ((syncVarDirtyBits & 1U) != 0U)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(syncVarDirtyBits);
                    flag = true;
                }
                writer.WritePackedUInt32((uint) PlayerCount);
            }
            if ((syncVarDirtyBits & 2U) != 0U)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(syncVarDirtyBits);
                    flag = true;
                }
                writer.WritePackedUInt32((uint) Player);
            }
            if ((syncVarDirtyBits & 4U) != 0U)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(syncVarDirtyBits);
                    flag = true;
                }
                writer.WritePackedUInt32((uint) Team);
            }
            // With nothing dirty the zero mask is still written, and false reports that no value
            // changed.
            if (!flag)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
            }
            return flag;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (initialState)
            {
                PlayerCount = (int) reader.ReadPackedUInt32();
                Player = (int) reader.ReadPackedUInt32();
                Team = (int) reader.ReadPackedUInt32();
                return;
            }
            // Bits are tested in the writer's order, 1, 2, 4, because the values follow the mask
            // in that sequence.
            int num = (int) reader.ReadPackedUInt32();
            if ((num & 1) != 0)
            {
                PlayerCount = (int) reader.ReadPackedUInt32();
            }
            if ((num & 2) != 0)
            {
                Player = (int) reader.ReadPackedUInt32();
            }
            if ((num & 4) != 0)
            {
                Team = (int) reader.ReadPackedUInt32();
            }
        }
    }
}
