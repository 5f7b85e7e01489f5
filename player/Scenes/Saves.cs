using Brimerel;
using Brimerel.GooglePlay;
using Brimerel.LevelScripts;
using Brimerel.SplashScreen;
using Brimerel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // Saves, trophies and leaderboards: the hooks the menu, world, play and loading scenes call to
    // hold the conflict panel, the trophy menu, the trophy pop-up and the crystal count, and the
    // "LeaderboardTest" scene.
    public static partial class Scenes
    {
        // The save conflict window: an active ConflictPanel whose child 0 is the window, with the
        // current and the cloud save side by side and a button to keep each.
        public static ConflictPanel SavesConflictPanel(Transform canvas)
        {
            var panel = Add<ConflictPanel>("ConflictPanel", canvas);
            var window = Make("Window", panel.transform, typeof(RectTransform));
            Text("Title", window.transform, "Which save do you want to keep?");
            panel.CurrentSavePanel = SavesPart("CurrentSave", window.transform, "This device");
            panel.CloudSavePanel = SavesPart("CloudSave", window.transform, "Cloud");
            Button("Keep", panel.CurrentSavePanel.transform, () => panel.Decided(false), "Keep");
            Button("Keep", panel.CloudSavePanel.transform, () => panel.Decided(true), "Keep");
            window.SetActive(false);
            return panel;
        }

        static ConflictPanelPart SavesPart(string name, Transform parent, string title)
        {
            var part = Add<ConflictPanelPart>(name, parent);
            Text("Title", part.transform, title);
            part.starsText = Text("Stars", part.transform);
            part.levelsText = Text("Levels", part.transform);
            part.playTimeText = Text("PlayTime", part.transform);
            part.saveTimeText = Text("SaveTime", part.transform);
            return part;
        }

        // The trophy menu (one TrophyButton per achievement of the collection, a "New" mark each),
        // opened by a "Trophies" button in `buttons` in place of `backMenu`.
        public static TrophyMenu SavesTrophyMenu(Transform menu, GameObject backMenu, Transform buttons)
        {
            var trophies = Add<TrophyMenu>("TrophyMenu", menu);
            trophies.backMenu = backMenu;
            trophies.panelTrophy = Make("TrophyView", trophies.transform, typeof(RectTransform));
            var grid = Make("Trophies", trophies.transform, typeof(RectTransform), typeof(CanvasGroup), typeof(GridLayoutGroup));
            grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(128, 128);
            trophies.panelMenu = grid.GetComponent<CanvasGroup>();
            trophies.panelView = Make("View", trophies.transform, typeof(RectTransform));
            trophies.panelViewTitle = Text("Title", trophies.panelView.transform, "Trophies");
            trophies.panelViewText = Text("Text", trophies.panelView.transform);
            foreach (var a in Resources.Load<AchievementCollection>("Achievement Collection").Achievements)
            {
                // Blank art: the trophy model every unlocked trophy shows.
                if (a.Trophy.TrophyPrefab == null)
                    a.Trophy.TrophyPrefab = Engine.Prefab(Make("Trophy" + a.Name, null, typeof(MeshFilter), typeof(MeshRenderer)));
                var button = Make(a.Name, grid.transform, typeof(Image), typeof(Button)).AddComponent<TrophyButton>();
                button.trophy = a.Trophy;
                button.notification = Make("New", button.transform, typeof(RectTransform));
                button.GetComponent<Button>().onClick.AddPersistentListener(() => trophies.ViewTrophy(button));
            }
            Button("Back", trophies.transform, trophies.Back, "Back");
            trophies.gameObject.SetActive(false);
            Button("Trophies", buttons, () => { trophies.gameObject.SetActive(true); backMenu.SetActive(false); }, "Trophies");
            return trophies;
        }

        // The pop-up of newly unlocked trophies on the loading screen; its panel animation enables
        // the tap after "Restart" and asks for the next trophy after "Fade".
        public static TrophyUnlockController SavesTrophyUnlock(Transform canvas, GameObject tips, GameObject elementPanel)
        {
            var unlock = Add<TrophyUnlockController>("TrophyUnlock", canvas);
            unlock.tips = tips;
            unlock.ElementPanel = elementPanel;
            var panel = Make("Panel", unlock.transform, typeof(RectTransform));
            unlock.trophyPanel = panel.AddComponent<Animator>();
            unlock.trophyPanel.AddEvent("Restart", 0.5f, "EnableInput");
            unlock.trophyPanel.AddEvent("Fade", 0.5f, "NextTrophy");
            panel.AddComponent<SavesAnimationEvents>().target = unlock;
            Text("Title", panel.transform, "Trophy unlocked!");
            unlock.trophyImage = Add<Image>("Trophy", panel.transform);
            panel.SetActive(false);
            return unlock;
        }

        // "x N": the crystals (stars) of the save.
        public static CrystalCountDisplay SavesCrystalCount(Transform parent)
        {
            var display = Add<CrystalCountDisplay>("CrystalCount", parent);
            display.text = Text("Text", display.transform);
            return display;
        }

        // The level's leaderboard list: one row per score, sorted best first.
        public static LeaderboardController SavesLeaderboardList(Transform parent)
        {
            var list = Add<LeaderboardController>("LeaderboardList", parent);
            list.container = Make("Rows", list.transform, typeof(RectTransform));
            var row = Make("Row", null, typeof(RectTransform), typeof(Image)).AddComponent<LeaderboardListItem>();
            row.bgImage = row.GetComponent<Image>();
            list.listItemPrefab = Engine.Prefab(row.gameObject).GetComponent<LeaderboardListItem>();
            return list;
        }

        // The leaderboard test scene: sign-in, then the first level's scores in a text.
        static void SavesLeaderboardTest()
        {
            MainCamera();
            EventSystem();
            var canvas = Canvas("Canvas");
            var test = Add<LeaderboardTest>("LeaderboardTest", canvas.transform);
            Set(test, "Text", Text("Scores", canvas.transform));
            Set(test, "Level", Resources.Load<Level>("Levels/World1/1-1"));
            Set(test, "ScreenLog", Engine.Prefab(Make("ScreenLog", null, typeof(MyScreenLog))));
        }
    }

    // The pop-up panel's animation events, which its clips send to the controller.
    public class SavesAnimationEvents : MonoBehaviour
    {
        public TrophyUnlockController target;
        void EnableInput() { target.EnableInput(); }
        void NextTrophy() { target.NextTrophy(); }
    }
}
