using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
#if !UNITY_EDITOR
using Firebase.Messaging;
#endif

namespace Brimerel.NetworkScripts
{
    public class OwnLobbyManager : NetworkLobbyManager
    {        
		//own variables
        public int FieldSize;
        public bool Teams;
        public int[] PlayerInTeam;
        public Color[] PlayerColor;
        public int Seed;
		
		public NetworkClient Client;
		[SerializeField] private LobbyMessages messageSystem;
		
		public static GameObject LobbyUI;
		public GameObject UIPrefab;
		public Transform PlayerLobbyObjectParent;
		
		public static OwnLobbyManager main=null;
		
		GameObject getLobbyUI() {
			if (LobbyUI == null) {
				LobbyUI = Instantiate(UIPrefab);
				NetworkServer.Spawn(LobbyUI);
			}
			return LobbyUI;
		}
		
		public void Start() {
			if (Singleplayer.SinglePlayerNetworkManager.main != null) {
				Destroy(Singleplayer.SinglePlayerNetworkManager.main.gameObject);
				Singleplayer.SinglePlayerNetworkManager.main = null;
			}
			if (main == null)
				main = this;
		}

        public void SetDefaultGameSettings()
        {
            FieldSize = 7;
            Teams = false;
            PlayerInTeam = new[] { 0, 1, 2, 3 };
            Seed = UnityEngine.Random.seed;
        }

        public override void OnLobbyStartClient(NetworkClient client)
        {
            base.OnLobbyStartClient(client);

            //register Messages
            client.RegisterHandler((short)MsgType.GameSettingsUpdate, messageSystem.OnMessageGameSettingsUpdate);
			
			Client = client;
        }
		
		
		
        public override void OnServerReady(NetworkConnection conn)
        {
            bool allReady = true;
            for (int i = 0; allReady && i < lobbySlots.Length; i++)
                if (lobbySlots[i] != null)
                    allReady = lobbySlots[i].readyToBegin;

            if (allReady)
                messageSystem.SendToReady(MsgType.GameSettingsUpdate, messageSystem.GenGameSettingsUpdateMsg());

            base.OnServerReady(conn);
        }

        public override void OnServerConnect(NetworkConnection conn)
        {
            base.OnServerConnect(conn);
            messageSystem.SendToConnection(conn, (short)MsgType.GameSettingsUpdate, messageSystem.GenGameSettingsUpdateMsg());
        }



        public override void OnStartClient(NetworkClient client)
        {
            base.OnStartClient(client);
        }

        public override void OnStartHost()
        {
            base.OnStartHost();

            SetDefaultGameSettings();
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            Debug.Log("DC");
            //Clean Up Bases
            foreach (var thisBase in Brimerel.BaseScripts.Base.BaseList)
            {
                if (thisBase.Player == conn.playerControllers[0].gameObject.GetComponent<PlayerObject>().Player)
                    NetworkServer.Destroy(thisBase.gameObject);
            }
            base.OnServerDisconnect(conn);
        }


        //This is then mainly the same as in the original LobbyManager
        public override GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId)
        {
			var player = Instantiate(gamePlayerPrefab);
            var pPlayer = player.GetComponent<PlayerObject>();
            int playerCount = 0;
            for (int i = 0; i < lobbySlots.Length; i++)
            {
                if (lobbySlots[i] != null && lobbySlots[i].connectionToClient.connectionId == conn.connectionId)
                {
                    pPlayer.NetworkTeam = PlayerInTeam[i];
                    pPlayer.NetworkPlayer = i;
                }
                if (lobbySlots[i] != null)
                    playerCount++;
            }
            pPlayer.NetworkPlayerCount = playerCount;
            return player;
        }
    }
}
