/*
 * Coordinates a two-phase networked loading screen. Clients report finished field building and
 * then finished setup through custom messages 1002 and 1003. The server sums the reported counts
 * and refreshes every client's progress bar through ClientRpcs. It starts base spawning on all
 * clients once the first count reaches the player total, and starts the game once the second does.
 * setLoadingScreenActiv must set the player total first; SingelPlayerStartGame instead hides the
 * panel and places a start object at player 0's base.
 */
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;

namespace Brimerel.UI
{
    public class LoadingScreen : NetworkBehaviour
    {
        const short LoadingScreenBuildMessage = 1002;
        const short LoadingScreenFinishMessage = 1003;

        public GameObject LoadingScreenPanel;
        public RectTransform LoadingBar;
        public RectTransform LoadingBarContent;
        /// <summary>
        /// Bar width and per-player step are plain fields computed locally in
        /// setLoadingScreenActiv, not synchronized.
        /// </summary>
        private float maxWidth;
        private float step;
        /// <summary>
        /// Starting at int.MaxValue keeps both completion checks false until setLoadingScreenActiv
        /// stores the real player count; as SyncVars, these counts are written on the server and
        /// copied to clients.
        /// </summary>
        [SyncVar]
        private int all_players = int.MaxValue; //max Int
        [SyncVar]
        private int finishedFieldPlayers = 0;
        [SyncVar]
        private int finishedAllPlayers = 0;
        public GameObject StartGameObject;

        NetworkClient Client;

        // Use this for initialization
        public void Start()
        {
            // Sends go through the first registered client, so one must exist when Start runs.
            Client = NetworkClient.allClients[0];

            // Handlers are registered with NetworkServer, so the counting and completion checks
            // run where the server is active.
            NetworkServer.RegisterHandler(LoadingScreenBuildMessage, OnFinishBuildingMessage);
            NetworkServer.RegisterHandler(LoadingScreenFinishMessage, OnMessageFinishAll);
        }

        public void setLoadingScreenActiv(int allPlayersInLobby, int LocalPlayers)
        {
            all_players = allPlayersInLobby;

            // An x size delta of minus the bar width matches what LoadingBarProcess produces with
            // no finished players, so the fill starts empty.
            LoadingBarContent.sizeDelta = new Vector2(-LoadingBar.rect.width, LoadingBar.sizeDelta.y);
            
            maxWidth = LoadingBar.rect.width;
            // With a 400-wide bar and 4 players, each finished player adds 100 to the fill.
            step = maxWidth / all_players;
            LoadingScreenPanel.SetActive(true);
        }

        public void SendFinishBuilding(int count)
        {
            Client.Send(LoadingScreenBuildMessage, new IntegerMessage(count));
        }

        public void OnFinishBuildingMessage(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<IntegerMessage>();
            UnityEngine.Debug.Log("Loading Screen Command");
            // Counts are added rather than incremented, so one message can report several players.
            finishedFieldPlayers = finishedFieldPlayers + msg.value;
            RpcSendLoadingBarProcess();
            UnityEngine.Debug.Log("Finished: " + finishedFieldPlayers);
            if (finishedFieldPlayers >= all_players)
            {
                UnityEngine.Debug.Log("Finished");
                RpcSendStartBaseBuilding();
            }
        }

        [ClientRpc]
        private void RpcSendLoadingBarProcess()
        {

            LoadingBarProcess();
        }

        private void LoadingBarProcess()
        {
            // Progress follows finishedAllPlayers: with maxWidth 400, step 100 and two players
            // done, the width is -200 and the anchored x is -100.
            float aktxWidth = -maxWidth + finishedAllPlayers * step;

            LoadingBarContent.sizeDelta = new Vector2(aktxWidth, 0);
            LoadingBarContent.anchoredPosition = new Vector2(aktxWidth / 2, 0);
        }

        [ClientRpc]
        private void RpcSendStartBaseBuilding()
        {
            StartBaseBuilding();
        }

        private void StartBaseBuilding()
        {
            PlayerController.main.GetComponent<FieldGeneration>().StartBaseSpawning();
        }

        public void SendFinishAll(int count)
        {
            Client.Send(LoadingScreenFinishMessage, new IntegerMessage(count));
        }

        public void OnMessageFinishAll(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<IntegerMessage>();
            UnityEngine.Debug.Log("Loading Screen finish Command");
            finishedAllPlayers = finishedAllPlayers + msg.value;
            RpcSendLoadingBarProcess();
            if (finishedAllPlayers >= all_players)
            {
                RpcSendStartTheGame();
                LoadingScreenPanel.SetActive(false);
                PlayerController.main.GetComponent<FieldGeneration>().running = true; //start Game

                // ToList iterates over a copy of the base list, and the SpawnScript at every
                // base's spawn point is enabled once all players have finished.
                foreach (var _base in Base.BaseList.ToList())
                {
                    _base.SpawnPoint.GetComponent<SpawnScript>().enabled = true;
                }
            }
        }

        [ClientRpc]
        private void RpcSendStartTheGame()
        {
            StartTheGame();
        }

        private void StartTheGame()
        {
            LoadingScreenPanel.SetActive(false);
            PlayerController.main.GetComponent<FieldGeneration>().running = true; //start Game
        }

        public void SingelPlayerStartGame()
        {
            LoadingScreenPanel.SetActive(false);
            var pbase = Base.BaseList.FirstOrDefault(x => x.Player == 0);
            // Expects a base owned by player 0; the spawned start object is placed at that base's
            // position and rotation and initialized with it.
            Instantiate(StartGameObject, pbase.transform.position, pbase.transform.rotation).GetComponent<StartGameScript>().Init(pbase);
        }
    }
}
