/*
 * Builds the MainMenu scene out of code, in an order the references require. The three world skins
 * are made once and shared by the world buttons and the splash skin. The worldButtons array is
 * filled first, then handed to WorldController and later linked to each world's statistics panel.
 * The UI canvas holds the MySql component, the splash screen controller and the main menu; the
 * options, quit, buy, profile, trophy and debug panels each swap places with the main screen. The
 * whole menu is then hidden and kept in controller.mainMenu. WorldUnlockClip runs when the locked
 * animator enters its unlock state and feeds the linker the world-fade values.
 */
using System;
using Brimerel;
using Brimerel.AudioScripts;
using Brimerel.Database;
using Brimerel.Enumerations;
using Brimerel.LevelScripts;
using Brimerel.Singleplayer;
using Brimerel.SocialScripts;
using Brimerel.SplashScreen;
using Brimerel.UI;
using Brimerel.UI.WorldSelection;
using Brimerel.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // The first scene "MainMenu": splash screen with the beta notice and the version check, the
    // persistent services, and the main menu with the world selection, the buy panel, the profile,
    // friend-list and search panels on the "UI" canvas (with the MySql component).
    public static partial class Scenes
    {
        // A world's look: sky colours and a background prefab with a "clouds" child.
        public static LevelSkin MenuSkin(int world)
        {
            var skin = new LevelSkin { name = "World" + world + "Skin" };
            // The hue steps by 0.3 per world: 0.3, 0.6 and 0.9 for worlds 1 to 3. The second
            // colour keeps each hue but is less saturated and darker.
            skin.BackgroundColor = Color.HSVToRGB(0.3f * world, 0.5f, 0.9f);
            skin.BackgroundColorTwo = Color.HSVToRGB(0.3f * world, 0.3f, 0.6f);
            var background = Make("Background" + world);
            Make("Hills", background.transform);
            // Only the "clouds" child is moved, to (0, -40, 20). "Hills" keeps wherever Make puts
            // it.
            Make("clouds", background.transform).transform.position = new Vector3(0, -40, 20);
            // The skin refers to the prefab made from this background, not to the object built
            // above.
            skin.Background = Engine.Prefab(background);
            return skin;
        }

        public static WorldAsset MenuWorld(int world)
        {
            // Resources.Load returns null when no WorldAsset exists at "Worlds/World" plus the
            // number.
            return Resources.Load<WorldAsset>("Worlds/World" + world);
        }

        static void MainMenu()
        {
            var mixer = Mixer();
            RenderSettings.skybox = new Material(Shader.Find("Skybox/Gradient"));
            var cam = MainCamera();
            // An orthographic size of 30 is half the visible height, so the menu shows 60 units
            // vertically, seen from z = -100.
            cam.orthographic = true;
            cam.orthographicSize = 30;
            cam.transform.position = new Vector3(0, 0, -100);
            cam.gameObject.AddComponent<AudioListener>();
            EventSystem();

            // The worlds of the selection come first: WorldButton.Start sets the Meta WorldController.Start reads.
            var skins = new[] { MenuSkin(1), MenuSkin(2), MenuSkin(3) };
            var worldsRoot = Make("Worlds");
            var worldButtons = new WorldButton[3];
            for (int i = 0; i < 3; i++)
            {
                // The 30-unit box collider matches the cube size set on the next line for each
                // world object.
                var go = Make("World" + (i + 1), worldsRoot.transform, typeof(BoxCollider), typeof(MeshRenderer));
                go.GetComponent<BoxCollider>().size = new Vector3(30, 30, 30);
                var button = go.AddComponent<WorldButton>();
                button.worldAsset = MenuWorld(i + 1);
                button.WorldSkin = skins[i];
                // The index 0, 1 or 2 is cast to the Worlds enumeration. The same cast is used for
                // the splash skins below, so both lists line up by index.
                button.World = (Worlds)i;
                button.worldName = "World" + (i + 1);
                // Only the first world starts unlocked.
                button.unlocked = i == 0;
                // Each world gets its own new Standard material. It is set as the shared material
                // and also listed in button.materials, so changing one world's material leaves the
                // other two untouched.
                var material = new Material(Shader.Find("Standard")) { name = "World" + (i + 1) };
                go.GetComponent<MeshRenderer>().sharedMaterial = material;
                button.materials.Add(material);
                worldButtons[i] = button;
            }

            var tod = Add<TimeOfDay>("TimeOfDay");
            // The sun light is created as a child of the TimeOfDay object and given to it.
            tod.sun = Add<Light>("Sun", tod.transform);

            // Utility: the app start (mixer, persistent objects made once per run); the menu music.
            var utility = Make("Utility");
            var startUp = utility.AddComponent<StartUp>();
            // StartUp receives the mixer made at the start of MainMenu.
            startUp.mixer = mixer;
            startUp.splashScreenGeneratedGameObjects = new[] { SfxAudioPrefab(), MenuAds(), MenuNotifications() };
            MenuAudio();

            // The splash background: the skin of the last unlocked world, put beside the skin object.
            var splash3d = Make("Splash");
            var skinObject = Add<SplashScreenSkin>("Skin", splash3d.transform);
            // The splash background is a sibling of the skin object under "Splash", not one of its
            // children.
            skinObject.BackgroundObject = Make("Background", splash3d.transform);
            var splashSkins = new SplashScreenSkin.WorldSplashSkin[3];
            for (int i = 0; i < 3; i++)
                splashSkins[i] = new SplashScreenSkin.WorldSplashSkin { World = (Worlds)i, Skin = skins[i], Object = Make("Castle" + (i + 1), skinObject.transform) };
            skinObject.Skins = splashSkins;

            // The "UI" canvas with the database component.
            var ui = Canvas("UI");
            CloudFade(ui.transform);
            var db = ui.gameObject.AddComponent<MySql>();
            // Database settings from the environment are applied right after the component is
            // added, before any panel gets a reference to db.
            MenuDatabaseSettings(db);

            var splash = Make("SplashScreen", ui.transform, typeof(RectTransform));
            var controller = splash.AddComponent<SplashScreenController>();
            controller.splashScreen = splash;
            controller.title = Text("Title", splash.transform, "Brimerel").gameObject;
            Text("TapToStart", splash.transform, "Tap to start");
            controller.beta = Make("Beta", splash.transform, typeof(RectTransform));
            Text("Text", controller.beta.transform, "Beta version: the game is not finished yet.");
            // A click runs both listeners: the one given to Button unlocks the controller, and the
            // added one hides the beta notice and shows the title.
            Button("OK", controller.beta.transform, () => controller.SetLock(false), "OK").onClick.AddPersistentListener(() =>
            {
                controller.beta.SetActive(false);
                controller.title.SetActive(true);
            });
            // The beta notice starts hidden. Only the OK button hides it again.
            controller.beta.SetActive(false);
            controller.World1 = MenuWorld(1);
            controller.LevelManagerObject = LevelManagerPrefab();
            foreach (string n in new[] { "Start-1", "Start-2", "Start-3" })
                controller.StartLevelList.Add(Resources.Load<Level>("Levels/Start/" + n));
            // The splash animation's end unlocks the tap.
            var splashAnimator = splash.AddComponent<Animator>();
            // This Animator is the program's own type, driven by name. The event at time 1 of the
            // "Splash" state calls Next, and the state starts playing right away.
            splashAnimator.AddEvent("Splash", 1f, "Next");
            splashAnimator.Play("Splash");

            var version = Make("VersionCheck", splash.transform, typeof(RectTransform));
            var check = version.AddComponent<VersionCheck>();
            check.VersionButton = Button("UpdateButton", version.transform, check.openDownloadUrl, "Download");
            // The download button and the update text both start disabled. VersionCheck holds
            // references to both.
            check.VersionButton.enabled = false;
            check.VersionCheckText = Text("UpdateText", version.transform, "A new version is available!");
            check.VersionCheckText.enabled = false;
            var versionText = Text("Version", splash.transform);
            // Set hands the text to the Version component's "_Text" member by name.
            Set(versionText.gameObject.AddComponent<Brimerel.UI.Version>(), "_Text", versionText);

            // The main menu.
            var menu = Make("MainMenu", ui.transform, typeof(RectTransform));
            // The splash controller keeps the menu, which is built here and then hidden at the end
            // of MainMenu.
            controller.mainMenu = menu;
            var selection = Make("WorldSelection", menu.transform, typeof(RectTransform));
            var worlds = selection.AddComponent<WorldController>();
            worlds.worlds = worldButtons;
            worlds.worldNameText = Text("WorldName", selection.transform);
            var locked = Make("Locked", selection.transform, typeof(RectTransform));
            worlds.lockedAnimator = locked.AddComponent<Animator>();
            // The locked animator starts in "default". The "Unlock" trigger moves it to "unlock"
            // and "Reset" moves it back. Entering "unlock" fires PlayUnlock at time 0, and
            // WorldUnlockClip, added to this same object two lines down, answers it.
            worlds.lockedAnimator.currentState = "default";
            worlds.lockedAnimator.AddTransition("Unlock", "unlock");
            worlds.lockedAnimator.AddTransition("Reset", "default");
            worlds.lockedAnimator.AddEvent("unlock", 0f, "PlayUnlock");
            // The linker must sit on the same object as WorldUnlockClip, because Unlock finds it
            // with GetComponent.
            worlds.UiLockLink = locked.AddComponent<UiLockPropertyLinker>();
            locked.AddComponent<WorldUnlockClip>();

            var main = Make("MainScreen", menu.transform, typeof(RectTransform));
            worlds.MainScreen = main;
            for (int i = 0; i < 3; i++)
            {
                var panel = Make("World" + (i + 1) + "Statistics", main.transform, typeof(RectTransform));
                var statistics = panel.AddComponent<WorldStatisticPanel>();
                statistics.colorGroup = panel.AddComponent<ColorGroup>();
                statistics.levelsText = Text("Levels", panel.transform);
                statistics.crystalsText = Text("Crystals", panel.transform);
                // Statistics panels are matched to world buttons by index, so panel i belongs to
                // world i + 1.
                worldButtons[i].statisticsPanel = statistics;
            }
            var buttons = Make("Buttons", main.transform, typeof(RectTransform));
            worlds.ButtonsPanel = buttons;
            var options = OptionsMenu(menu.transform, null);
            // Back on the options menu and the Options button below are mirror images, swapping
            // the options menu with the main screen.
            options.OnBack.AddPersistentListener(() => { options.gameObject.SetActive(false); main.SetActive(true); });
            Button("Options", buttons.transform, () => { options.gameObject.SetActive(true); main.SetActive(false); }, "Options");
            var twitter = buttons.AddComponent<TwitterShare>();
            Button("Tweet", buttons.transform, () => twitter.ShareToTwitter("I am playing Brimerel! #brimerel"), "Tweet");

            var quit = Make("QuitPanel", menu.transform, typeof(RectTransform));
            worlds.QuitPanel = quit;
            Text("Text", quit.transform, "Quit the game?");
            Button("Yes", quit.transform, worlds.QuitGame, "Yes");
            Button("No", quit.transform, () => { quit.SetActive(false); main.SetActive(true); }, "No");
            // The quit panel starts hidden. No stays in the menu by hiding the panel and showing
            // the main screen again.
            quit.SetActive(false);

            var buy = Make("BuyPanel", menu.transform, typeof(RectTransform));
            worlds.BuyPanel = buy;
            var buyMenu = buy.AddComponent<BuyGameMenu>();
            // Back on the buy menu returns to the main screen.
            buyMenu.backMenu = main;
            buyMenu.StatusText = Text("Status", buy.transform, "Unlock all worlds with the full game.");
            buyMenu.UnlockButton = Button("Buy", buy.transform, buyMenu.BuyGame, "Buy").gameObject;
            Button("Back", buy.transform, buyMenu.Back, "Back");
            buy.SetActive(false);

            // These calls come after the main screen and its Buttons panel exist, because each
            // adds its own button there.
            MenuProfile(menu.transform, buttons.transform, db);
            SavesTrophyMenu(menu.transform, main, buttons.transform);
            DebugMenu(menu.transform, main, buttons.transform);
            SavesConflictPanel(ui.transform);
            // The whole menu starts hidden, so only the splash screen shows at first.
            menu.SetActive(false);
        }

        static void MenuDatabaseSettings(MySql db)
        {
            db.Host = Environment.GetEnvironmentVariable("BRIMEREL_DB_HOST") ?? db.Host;
            string port = Environment.GetEnvironmentVariable("BRIMEREL_DB_PORT");
            // A set but non-numeric BRIMEREL_DB_PORT makes int.Parse throw, which stops MainMenu
            // at this point. Each unset variable keeps the component's own value through ??.
            if (port != null)
                db.Port = int.Parse(port);
            db.User = Environment.GetEnvironmentVariable("BRIMEREL_DB_USER") ?? db.User;
            db.Password = Environment.GetEnvironmentVariable("BRIMEREL_DB_PASSWORD") ?? db.Password;
            db.Database = Environment.GetEnvironmentVariable("BRIMEREL_DB_NAME") ?? db.Database;
        }

        // Persistent services made once per run by StartUp.
        static GameObject MenuAds()
        {
            return Engine.Prefab(Make("AdvertisementManager", null, typeof(AdvertisementManager)));
        }

        static GameObject MenuNotifications()
        {
            var handler = Add<NotificationHandler>("NotificationHandler");
            handler.Debug = true;
            var panel = Canvas("DebugPanel", handler.transform);
            handler.TextField = Text("Text", panel.transform);
            panel.gameObject.SetActive(false);
            return Engine.Prefab(handler.gameObject);
        }

        // The profile, friend-list and search panels, opened from the main screen's buttons.
        static void MenuProfile(Transform menu, Transform buttons, MySql db)
        {
            var profile = Make("Profile", menu, typeof(RectTransform));
            var save = profile.AddComponent<SaveScript>();
            save.mysql = db;
            for (int i = 0; i < 3; i++)
            {
                // Copies the loop counter so that each button's lambda keeps its own index.
                // Capturing i itself would give every button the value 3 once the loop ends.
                int avatar = i;
                // Each avatar sprite covers a 64 by 64 rectangle with its pivot at the lower-left
                // corner.
                save.Avatars[i] = Sprite.Create(null, new Rect(0, 0, 64, 64), Vector2.zero);
                save.Avatars[i].name = "Avatar" + i;
                save.changeAvatarButtons[i] = Button("AvatarButton" + i, profile.transform, () => save.changeAvatar(avatar)).gameObject;
            }
            save.AvatarImageObject = Add<Image>("AvatarImage", profile.transform);
            save.NameInput = Make("NameInput", profile.transform, typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
            // The edited text argument is ignored. changeName receives the InputField itself and
            // reads it there.
            save.NameInput.onEndEdit.AddPersistentListener(text => save.changeName(save.NameInput));
            save.ErrorPanel = Make("ErrorPanel", profile.transform, typeof(RectTransform));
            Text("Text", save.ErrorPanel.transform);
            save.ErrorPanel.SetActive(false);
            save.registrierPanel = Make("RegisterPanel", profile.transform, typeof(RectTransform));
            save.registrierPanel.SetActive(false);
            Button("Close", profile.transform, () => profile.SetActive(false), "Close");
            profile.SetActive(false);
            // updateUserID runs each time the profile is opened, not only the first time.
            Button("Profile", buttons, () => { profile.SetActive(true); save.updateUserID(); }, "Profile");

            var friends = Make("FriendList", menu, typeof(RectTransform));
            var list = friends.AddComponent<FriendList>();
            list.mysqlscript = db;
            list.avatarscript = save;
            // Row prefabs come from MenuRow. For example, "RemoveButton" becomes a button labelled
            // "Remove", "AvatarImage" becomes an Image, and "Username" and "Status" become texts.
            list.PlayerUIPanel_Prefab = MenuRow("PlayerUIPanel", "Username", "Status", "AvatarImage", "RemoveButton");
            list.requestUIPanel_Prefab = MenuRow("RequestUIPanel", "Text", "AcceptButton", "DenyButton");
            list.friendlistPanel = Make("FriendListPanel", friends.transform, typeof(RectTransform));
            var viewport = Make("Viewport", list.friendlistPanel.transform, typeof(RectTransform));
            // Only the viewport is sized, to 400 by 600. The content under it and the scrollbar
            // keep Make's defaults.
            viewport.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 600);
            list.friendlistContent = Make("Content", viewport.transform, typeof(RectTransform));
            list.friendlistScrollBar = Make("Scrollbar", list.friendlistPanel.transform, typeof(RectTransform), typeof(Scrollbar)).GetComponent<Scrollbar>();
            Button("Close", list.friendlistPanel.transform, list.closeFriendList, "Close");
            list.friendlistPanel.SetActive(false);
            Button("Friends", buttons, list.toogleFriendList, "Friends");

            // The search panel is a child of the friend-list panel, so it is only visible while
            // the friend list is open.
            var search = Make("Search", list.friendlistPanel.transform, typeof(RectTransform));
            var searchFriend = search.AddComponent<SearchFriend>();
            searchFriend.mysqlscript = db;
            searchFriend.avatarscript = save;
            searchFriend.friendlist_script = list;
            searchFriend.input_email = Make("EMail", search.transform, typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
            searchFriend.errorAusgabe = Text("Error", search.transform);
            Button("Search", search.transform, searchFriend.startsearch, "Search");
            var hit = Make("FriendSearchPanel", search.transform, typeof(RectTransform));
            searchFriend.friendSearchPanel = hit;
            Text("Username", hit.transform);
            Text("Status", hit.transform);
            Add<Image>("AvatarImage", hit.transform);
            // The request button is built with no action here.
            Button("RequestButton", hit.transform, null, "Send request");
            hit.SetActive(false);
        }

        // A list row prefab: children named as the friend list looks them up.
        static GameObject MenuRow(string name, params string[] children)
        {
            var row = Make(name, null, typeof(RectTransform));
            // Every row prefab is 400 by 60, the same width as the friend-list viewport.
            row.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 60);
            foreach (string c in children)
            {
                // Names ending in "Button" become buttons labelled with every "Button" removed.
                // Otherwise, exactly "AvatarImage" becomes an Image and anything else becomes a
                // text.
                if (c.EndsWith("Button")) Button(c, row.transform, null, c.Replace("Button", ""));
                else if (c == "AvatarImage") Add<Image>(c, row.transform);
                else Text(c, row.transform);
            }
            return Engine.Prefab(row);
        }
    }

    // Stand-in for the world unlock clip, whose curves drive the values UiLockPropertyLinker shows
    // the world selection: the world fades in over two seconds, then the clip has finished.
    public class WorldUnlockClip : MonoBehaviour
    {
        /// <summary>
        /// Runs from the locked animator's "PlayUnlock" event when it enters the unlock state.
        /// </summary>
        void PlayUnlock()
        {
            StartCoroutine(Unlock());
        }

        System.Collections.IEnumerator Unlock()
        {
            var link = GetComponent<UiLockPropertyLinker>();
            // The finished flags are cleared first, so a replayed unlock reads as unfinished until
            // the fade ends.
            link.finished = link.finishedWithWait = false;
            link.AnimCameraSpeed = 2f;
            // Time is counted with unscaled delta time, so the fade also runs while the time scale
            // is zero. The fade-in is t / 2, which gives 0.5 after one second.
            for (float t = 0; t < 2f; t += Time.unscaledDeltaTime)
            {
                link.AnimWorldFadeIn = t / 2f;
                yield return null;
            }
            // The loop ends once t reaches 2, before t / 2 reaches 1, so the final value is set to
            // exactly 1 here.
            link.AnimWorldFadeIn = 1f;
            link.finished = link.finishedWithWait = true;
        }
    }
}
