/*
 * Builds, serializes and applies one lobby message that carries the game settings, with the single
 * OwnLobbyManager.main as its source on one side and its target on the other.
 * GenGameSettingsUpdateMsg copies the manager's fields into the message, and SendToReady or
 * SendToConnection hands it to the engine's networking. On arrival, OnMessageGameSettingsUpdate
 * reads it through Deserialize and writes each field back into the manager. Serialize and
 * Deserialize must keep the same field order, or every field after the first mismatch is read
 * wrongly.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.NetworkScripts
{
    /// <summary>
    /// The lobby's own message ids, above those of the engine and of the game's other messages.
    /// </summary>
    public enum MsgType : short
    {
        GameSettingsUpdate = 53
    }

    /// <summary>
    /// Carries the host's game settings (field size, teams, colours, seed) to the lobby's clients,
    /// which copy them into OwnLobbyManager.main.
    /// </summary>
    public class LobbyMessages : MonoBehaviour
    {
        public class GameSettingsUpdateMessage : MessageBase
        {
            public int FieldSize;
            public bool Teams;
            public int[] PlayerInTeam;
            public Color[] PlayerColor;
            public int Seed;

            public override void Serialize(NetworkWriter writer)
            {
                // The int goes out as a packed uint and comes back through the opposite cast, so
                // even a negative value keeps its bits over the round trip.
                writer.WritePackedUInt32((uint)FieldSize);
                writer.Write(Teams);
                global::Unity.GeneratedNetworkCode._WriteArrayInt32_None(writer, PlayerInTeam);
                global::Unity.GeneratedNetworkCode._WriteArrayColor_None(writer, PlayerColor);
                writer.WritePackedUInt32((uint)Seed);
            }

            public override void Deserialize(NetworkReader reader)
            {
                FieldSize = (int)reader.ReadPackedUInt32();
                Teams = reader.ReadBoolean();
                PlayerInTeam = global::Unity.GeneratedNetworkCode._ReadArrayInt32_None(reader);
                PlayerColor = global::Unity.GeneratedNetworkCode._ReadArrayColor_None(reader);
                // The read order mirrors Serialize exactly: FieldSize, Teams, the two arrays, then
                // Seed.
                Seed = (int)reader.ReadPackedUInt32();
            }
        }

        public MessageBase GenGameSettingsUpdateMsg()
        {
            OwnLobbyManager manager = OwnLobbyManager.main;
            GameSettingsUpdateMessage msg = new GameSettingsUpdateMessage();
            msg.FieldSize = manager.FieldSize;
            msg.Teams = manager.Teams;
            // The arrays are passed by reference, not copied, so until it is serialized the
            // message shares them with the manager.
            msg.PlayerInTeam = manager.PlayerInTeam;
            msg.PlayerColor = manager.PlayerColor;
            msg.Seed = manager.Seed;
            return msg;
        }

        public void OnMessageGameSettingsUpdate(NetworkMessage netMsg)
        {
            GameSettingsUpdateMessage msg = netMsg.ReadMessage<GameSettingsUpdateMessage>();
            OwnLobbyManager manager = OwnLobbyManager.main;
            manager.FieldSize = msg.FieldSize;
            manager.Teams = msg.Teams;
            // The manager takes the arrays the message just read, replacing its own arrays rather
            // than filling them.
            manager.PlayerInTeam = msg.PlayerInTeam;
            manager.PlayerColor = msg.PlayerColor;
            manager.Seed = msg.Seed;
        }

        public void SendToReady(MsgType msgType, MessageBase msg)
        {
            // A null context object sends the message to every ready connection instead of only to
            // one object's observers.
            NetworkServer.SendToReady(null, (short)msgType, msg);
        }

        /// <summary>
        /// Unlike SendToReady, this takes a raw short id, so the caller casts the enum itself.
        /// </summary>
        public void SendToConnection(NetworkConnection conn, short msgType, MessageBase msg)
        {
            conn.Send(msgType, msg);
        }
    }
}
