using System.Linq;
using Brimerel.BaseScripts;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.LevelScripts;
using Brimerel.NetworkScripts;
using Brimerel.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.UI;

namespace Player
{
    // The multiplayer lobby scene: the lobby manager (OwnLobbyManager with its LobbyMessages), a
    // Host button, the list of four PlayerSlots each holding a Player entry, and a line with the
    // game settings the host's client received.
    public static partial class Scenes
    {
        public const string LobbySceneName = "Lobby";
        public const string MultiplayerPlaySceneName = "Multiplayer_PlayScene";

        static void Lobby()
        {
            MainCamera();
            EventSystem();

            var managerObject = Make("LobbyManager", null, typeof(LobbyMessages));
            var manager = managerObject.AddComponent<OwnLobbyManager>();
            Set(manager, "messageSystem", managerObject.GetComponent<LobbyMessages>());
            manager.lobbyScene = LobbySceneName;
            manager.playScene = MultiplayerPlaySceneName;
            manager.maxPlayers = 4;
            manager.PlayerColor = new[] { Color.blue, Color.red, Color.green, Color.yellow };

            var lobbyPlayer = Make("LobbyPlayer", null, typeof(NetworkIdentity), typeof(NetworkLobbyPlayer));
            manager.lobbyPlayerPrefab = Engine.Prefab(lobbyPlayer).GetComponent<NetworkLobbyPlayer>();
            var gamePlayer = Make("GamePlayer", null, typeof(NetworkIdentity), typeof(PlayerObject));
            gamePlayer.tag = "NetworkPlayer";
            manager.gamePlayerPrefab = Engine.Prefab(gamePlayer);

            var canvas = Canvas("Lobby").transform;
            Button("Host", canvas, () => manager.StartHost(), "Host");
            Text("Settings", canvas);
            var slots = Make("Slots", canvas).transform;
            for (int i = 0; i < manager.maxPlayers; i++)
            {
                var slot = Make("Slot" + i, slots, typeof(Image), typeof(PlayerSlot));
                slot.GetComponent<Image>().color = manager.PlayerColor[i];
                var entry = Make("PlayerListItem", slot.transform, typeof(Brimerel.NetworkScripts.Player));
                Text("PlayerName", entry.transform, "open");
                Make("PlayerAvatar", entry.transform, typeof(Image));
                var ready = Make("PlayerReady", entry.transform, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
                ready.onValueChanged.AddPersistentListener(on => { if (on) LocalLobbyPlayer()?.SendReadyToBeginMessage(); });
                Button("MoveUp", entry.transform, null, "Up");
                Button("MoveDown", entry.transform, null, "Down");
                Button("Kick", entry.transform, slot.GetComponent<PlayerSlot>().kick, "Kick");
                entry.GetComponent<Brimerel.NetworkScripts.Player>().clear();
            }
            Add<LobbyView>("LobbyView", canvas);
        }

        // The multiplayer play scene: the play scene's parts (Play.cs) around a game controller that
        // holds the multiplayer FieldGeneration, which builds the map once the game player exists.
        static void MultiplayerPlayScene()
        {
            RenderSettings.skybox = Material("Skybox", "BrimeRel/Skybox");
            Make("Directional Light", null, typeof(Light));
            SettingsObject();
            EventSystem();
            PlayCanvas(out var win, out var loading);
            loading.LoadingBar.sizeDelta = new Vector2(400, 20);

            var go = Make("GameController", null, typeof(Brimerel.PlayerController), typeof(FieldGeneration), typeof(Brimerel.UI.Path));
            var generation = go.GetComponent<FieldGeneration>();
            generation.Level = new Level { Name = "Multiplayer" };
            generation.Gamefield = new FieldGeneration.GameField
            {
                Prefab_Field = FieldPrefab(),
                Prefab_Base = CastlePrefab(),
                Prefab_Spawn = SpawnPrefab(),
                Prefab_ARROW = ArrowPrefab(),
            };
            generation.Gamefield.Prefab_Spawn.GetComponent<SpawnScript>().max_enemy = 30;
            generation.Knight = KnightPrefab();
            generation.FieldParent = Make("Fields");
            generation.UnitParent = Make("Units");
            generation.WinScreenObject = win.gameObject;
            generation.LoadingScreen = loading;
            win.pause = PathAndCamera(go, generation).GetComponent<CustomBlur>();
            win.FeldScript = generation;
        }

        static NetworkLobbyPlayer LocalLobbyPlayer()
        {
            return OwnLobbyManager.main.lobbySlots.FirstOrDefault(p => p != null && p.isLocalPlayer);
        }
    }

    // The lobby list as UNet's lobby GUI would show it: each lobby slot's entry is filled when a
    // lobby player takes the slot and cleared when it leaves; the settings line shows what the
    // host's client holds.
    public class LobbyView : MonoBehaviour
    {
        void Update()
        {
            var manager = OwnLobbyManager.main;
            if (manager == null)
                return;
            var slots = transform.parent.Find("Slots");
            for (int i = 0; i < slots.childCount; i++)
            {
                var entry = slots.GetChild(i).GetComponent<PlayerSlot>().getPlayer();
                var lobbyPlayer = i < manager.lobbySlots.Length ? manager.lobbySlots[i] : null;
                string name = "Player " + (i + 1);
                if (lobbyPlayer != null && entry.getName() != name)
                    entry.init(name, null, lobbyPlayer.isLocalPlayer);
                else if (lobbyPlayer == null && !entry.isOpen())
                    entry.clear();
            }
            transform.parent.Find("Settings").GetComponent<Text>().text = manager.PlayerInTeam == null ? "" :
                "FieldSize " + manager.FieldSize + " Teams " + manager.Teams + " PlayerInTeam " + string.Join(",", manager.PlayerInTeam)
                + " Colours " + (manager.PlayerColor == null ? 0 : manager.PlayerColor.Length) + " Seed " + manager.Seed;
        }
    }

    // Another player's machine for the `remote` command: its connection (RemoteClient) joins the
    // lobby once this process hosts it, and when the match starts it sends the host what the game's
    // client code sends: its map is built (LoadingScreen.SendFinishBuilding, message 1002), its base
    // (FieldGeneration.spawnBases: a SpawnBaseMessage, 48, at the base field that spawnBases finds
    // for its player on the same map from the same seed) and its base has come (SendFinishAll, 1003).
    public class RemoteMachine : MonoBehaviour
    {
        RemoteClient remote;
        bool started;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            if (remote == null)
            {
                if (NetworkServer.active && OwnLobbyManager.main != null && NetworkManager.singleton == OwnLobbyManager.main)
                    remote = RemoteClient.Join();
                return;
            }
            if (!NetworkServer.active)
            {
                Destroy(gameObject);
                return;
            }
            var own = remote.player == null ? null : remote.player.GetComponent<PlayerObject>();
            var generation = FieldGeneration.main;
            if (started || own == null || generation == null || generation.GetFields() == null)
                return;
            started = true;
            remote.Send(1002, new IntegerMessage(1));
            int i = 0;
            foreach (Field f in generation.GetFields())
            {
                if (f.GetFieldType() == FieldType.BASE && i++ == own.Player)
                    remote.Send(48, new FieldGeneration.SpawnBaseMessage { Player = own.Player, Team = OwnLobbyManager.main.PlayerInTeam[own.Player], n = f.n, m = f.m });
            }
            remote.Send(1003, new IntegerMessage(1));
        }
    }
}
