using Brimerel.Singleplayer.NewTutorial;
using Brimerel.Singleplayer.OldTutorial;
using UnityEngine;
using UnityEngine.UI;
using Dialog = Brimerel.Singleplayer.OldTutorial.Tutorial.DialogElement;
using Point = Brimerel.Singleplayer.OldTutorial.Tutorial.TutorialPoint;
using TutorialLevel = Brimerel.Singleplayer.OldTutorial.Tutorial.TutorialLevel;

namespace Player
{
    // The play scene's tutorials. The data-driven one: a TutorialController that runs the level's
    // TutorialObject (Resources/Tutorials) and the "TutorialPanel" its steps fill (TutorialUI, found
    // by its tag). The dialog one of levels 1-1..1-5: the Tutorial component with its text panels
    // and, per level, its dialog steps and the LevelNTutorial prefab; texts are language keys.
    public static partial class Scenes
    {
        static void Tutorials(GameObject tutorial)
        {
            Make("TutorialController", null, typeof(AudioSource), typeof(TutorialController));
            var panel = Make("TutorialPanel", tutorial.transform, typeof(Image), typeof(TutorialUI));
            panel.tag = "TutorialPanel";
            panel.GetComponent<TutorialUI>().Texts.Add(Text("Text", panel.transform));
            panel.SetActive(false);

            var dialog = DialogPanel("TutorialTextPanel", tutorial.transform);
            var start = DialogPanel("StartTutorialPanel", tutorial.transform);
            Button("SkipTutorialButton", start.transform, null, "Skip");
            Button("PlayTutorialButton", start.transform, null, "Play tutorial");
            tutorial.SetActive(true);
            var old = tutorial.AddComponent<Tutorial>();
            Set(old, "DefaultTutorialTextPanel", dialog);
            old.Tutorials = new[]
            {
                Level("1-1", LevelPrefab<Level1Tutorial>(t =>
                    {
                        t.PathStartFieldNAndM = new Vector2(1, 4);
                        t.PathEndFieldsNAndM = new[] { new Vector2(1, 1) };
                    }),
                    Steps(new Dialog { SpecialTutorialDialogPanel = start, TalkerName = "Tut_Talker", DialogText = "Tut_L1_Welcome" }),
                    Steps("Tut_Castle"), Steps("Tut_L1_Knights"), Steps("Tut_L1_Path", "Tut_L1_PathDone"),
                    Steps("Tut_L1_Fight", "Tut_L1_Tap"), Steps("Tut_L1_Attack")),
                Level("1-2", LevelPrefab<Level2Tutorial>(t =>
                    {
                        t.PathStartFieldNAndM = new Vector2(2, 4);
                        t.PathEndFieldNAndM.Add(new Vector2(2, 1));
                        t.SecondPathEndFieldNAndM.Add(new Vector2(0, 3));
                    }),
                    Steps("Tut_L2_TwoPaths", "Tut_L2_PathsDone"),
                    Steps("Tut_L2_Star", "Tut_L2_Change", "Tut_L2_Remove", "Tut_L2_RemoveDone")),
                Level("1-3", LevelPrefab<Level3Tutorial>(t =>
                    {
                        t.PathStartFieldNAndM = new Vector2(2, 5);
                        t.PathPreviousEndFieldNAndM = new Vector2(1, 2);
                        t.PathEndFieldNAndM = new Vector2(1, 1);
                        t.BaseFrontFieldNAndM = new Vector2(1, 1);
                        t.BaseBackFieldNAndM = new Vector2(0, 0);
                    }),
                    Steps("Tut_L3_Front", "Tut_L3_Back", "Tut_L3_Done")),
                Level("1-4", LevelPrefab<Level4Tutorial>(t => t.WaterFieldNAndM = new Vector2(2, 4)),
                    Steps("Tut_L4_Element"), Steps("Tut_L4_Water"), Steps("Tut_L4_Elements")),
                Level("1-5", LevelPrefab<Level5Tutorial>(t => { }),
                    Steps("Tut_L5_Move", "Tut_L5_MoveDone", "Tut_L5_Zoom", "Tut_L5_ZoomDone"), Steps("Tut_L5_Attack")),
            };
        }

        // A dialog panel as Tutorial reads it: the text, both portraits and both talker names
        // (their Text at child 0).
        static GameObject DialogPanel(string name, Transform parent)
        {
            var panel = Make(name, parent, typeof(Image));
            Text("DialogText", panel.transform);
            Add<Image>("LeftImage", panel.transform);
            Add<Image>("RightImage", panel.transform);
            Text("Text", Make("LeftTalkerName", panel.transform).transform);
            Text("Text", Make("RightTalkerName", panel.transform).transform);
            panel.SetActive(false);
            return panel;
        }

        static TutorialLevel Level(string name, GameObject prefab, params Point[] steps)
        {
            return new TutorialLevel { LevelName = name, SpecialTutorialPrefab = prefab, TutorialSteps = steps };
        }

        // One step opened by the level script (Tutorial.Trigger), its dialogs told by the left talker.
        static Point Steps(params string[] texts)
        {
            return Steps(System.Array.ConvertAll(texts, t => new Dialog { TalkerName = "Tut_Talker", DialogText = t }));
        }

        static Point Steps(params Dialog[] dialogs)
        {
            return new Point { Trigger = Tutorial.TutorialTrigger.FunctionCall, Dialog = dialogs };
        }

        static GameObject LevelPrefab<T>(System.Action<T> set) where T : Component
        {
            var go = Engine.Prefab(Make(typeof(T).Name, null, typeof(T)));
            set(go.GetComponent<T>());
            return go;
        }
    }
}
