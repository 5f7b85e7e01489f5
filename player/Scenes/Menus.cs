using Brimerel;
using Brimerel.Skills;
using Brimerel.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    // The pause menu and the options screen, with their language texts. Hooks called from the
    // scene builders.
    public static partial class Scenes
    {
        // A Text whose string comes from the language files (LanguageText with its key).
        public static Text LanguageText(string name, Transform parent, string key)
        {
            var go = Make(name, parent, typeof(Text), typeof(LanguageText));
            go.GetComponent<LanguageText>().LanguageKey = key;
            return go.GetComponent<Text>();
        }

        // A button with a language text label and the click sound (unless its action plays it).
        static Button LanguageButton(string name, Transform parent, string key, UnityAction onClick, bool sound = true)
        {
            var b = Make(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            LanguageText("Text", b.transform, key);
            if (onClick != null)
                b.onClick.AddPersistentListener(onClick);
            if (sound)
                ButtonSound(b);
            return b;
        }

        // The level's pause menu and options screen under the HUD canvas (beside CollectionUI, as the
        // tutorials look it up), set on CanvasCollection; the HUD's menu button opens it. Call after the
        // HUD is made.
        public static PauseMenu PauseMenu(CanvasCollection collection, Transform canvas)
        {
            var pause = Add<PauseMenu>("PauseMenu", canvas);
            var t = pause.transform;
            LanguageText("Title", t, "Pause");
            LanguageButton("Resume", t, "Resume", pause.ClosePauseMenu, false);
            var options = OptionsMenu(canvas, null);
            LanguageButton("Options", t, "Options", () => options.gameObject.SetActive(true));
            LanguageButton("Restart", t, "Restart", () => WinScreen.main.LevelRestart());
            LanguageButton("Map", t, "BackToMap", () => WinScreen.main.LevelMenu());
            options.OnBack.AddPersistentListener(() => options.gameObject.SetActive(false));
            Set(pause, "skillscripts", (AbilityScript[])UnityEngine.Object.FindObjectsOfType(typeof(AbilityScript)));
            collection.pauseMenu = pause;
            collection.optionsScreen = options.gameObject;
            if (collection.collectionUI != null && collection.collectionUI.MenuButton != null)
                collection.collectionUI.MenuButton.GetComponent<Button>().onClick.AddPersistentListener(pause.OpenPauseMenu);
            pause.gameObject.SetActive(false);
            return pause;
        }

        // The options screen (closed): music and sound sliders with live preview, the quality and
        // cloud switches, Apply, Revert and Back (Escape too); onBack is wired to OnBack if given.
        public static OptionsMenu OptionsMenu(Transform parent, UnityAction onBack)
        {
            var menu = Add<OptionsMenu>("OptionsMenu", parent);
            var t = menu.transform;
            menu.mixer = Mixer();
            LanguageText("Title", t, "Options");
            menu.sliderMusic = OptionSlider("Music", t, menu.UpdateMusicVolume);
            menu.sliderSound = OptionSlider("Sound", t, menu.UpdateSoundVolume);
            menu.Graphics = Switch("Graphics", t, "Graphics");
            menu.CloudSync = Switch("CloudSync", t, "CloudSave");
            LanguageButton("Apply", t, "Apply", menu.ApplySettings);
            LanguageButton("Revert", t, "Revert", menu.RevertSettings);
            LanguageButton("Back", t, "Back", menu.OnBack.Invoke);
            if (onBack != null)
                menu.OnBack.AddPersistentListener(onBack);
            menu.gameObject.SetActive(false);
            return menu;
        }

        static Slider OptionSlider(string name, Transform parent, UnityAction preview)
        {
            var s = Add<Slider>(name, parent);
            LanguageText("Label", s.transform, name);
            s.onValueChanged.AddPersistentListener(v => preview());
            ButtonSound(s);
            return s;
        }

        // A CustomToggle: its button flips it, its knob slides between off and on.
        static CustomToggle Switch(string name, Transform parent, string key)
        {
            var b = LanguageButton(name, parent, key, null);
            var toggle = b.gameObject.AddComponent<CustomToggle>();
            toggle.knob = Make("Knob", b.transform).transform;
            toggle.offPosition = new Vector3(-20, 0, 0);
            toggle.onPosition = new Vector3(20, 0, 0);
            b.onClick.AddPersistentListener(toggle.Toggle);
            return toggle;
        }
    }
}
