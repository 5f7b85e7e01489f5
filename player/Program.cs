/*
 * Drives the game from typed commands. Main picks the data folder, version folder and script, and
 * Start resets the engine, prepares the folders and version server and loads the first scene. Each
 * input line then goes to Run, which turns a command into simulated input or UI events and steps
 * engine frames. Point and Find turn arguments into screen points and scene objects, and Dump
 * prints the active object tree. Start must run before any command, because commands rely on the
 * registered scenes and the loaded first scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    // The start program: plays the Unity player's part. It sets the data and resources folders and
    // the screen, registers the scene builders, loads the first scene, runs frames and reads typed
    // commands from a script file or standard input (see README.md).
    public static class Program
    {
        public const string FirstScene = "MainMenu";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static int Main(string[] args)
        {
            string script = null;
            // Environment variables give the defaults, and the command-line options below override
            // them; without either, data goes to a folder named data under the working directory.
            string data = Environment.GetEnvironmentVariable("BRIMEREL_DATA") ?? "data";
            string versions = Environment.GetEnvironmentVariable("BRIMEREL_VERSIONS");
            // Any argument that is not a recognised option becomes the script path, so the last
            // one wins. An option given last without a value is itself taken as the script path.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--versions" && i + 1 < args.Length) versions = args[++i];
                else script = args[i];
            }
            Start(data, versions);
            TextReader input = script == null ? Console.In : new StreamReader(script);
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                // Each command is echoed before it runs, so its output or error follows it in the
                // log.
                Console.WriteLine("> " + line);
                try
                {
                    // A failing command, such as a path Find cannot resolve, is reported, and the
                    // script carries on with the next line.
                    Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("command failed: " + e);
                }
            }
            // When input ends without a quit command, quit is requested here and followed by one
            // more frame, as the quit command does.
            if (!Engine.QuitRequested)
                Application.Quit();
            Engine.Step();
            return 0;
        }

        // Sets the folders and the screen, starts the version server on the folder that holds
        // download/Version.txt (by default one with the shipped Version), registers the scenes and
        // loads the first one.
        public static void Start(string dataFolder, string versionFolder = null)
        {
            Engine.Reset();
            Directory.CreateDirectory(dataFolder);
            Application.persistentDataPath = Path.GetFullPath(dataFolder);
            Engine.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (versionFolder == null)
            {
                // Without a version folder, a temporary one named after the process id gets a copy
                // of the shipped Version.txt. Overwrite replaces a file left there by an earlier
                // process with the same id.
                versionFolder = Path.Combine(Path.GetTempPath(), "brimerel-version-" + Environment.ProcessId);
                Directory.CreateDirectory(Path.Combine(versionFolder, "download"));
                File.Copy(Path.Combine(Engine.ResourcesFolder, "Version.txt"), Path.Combine(versionFolder, "download", "Version.txt"), true);
            }
            // The returned base address is used as a plain prefix for the version file path, so it
            // has to end with a separator.
            string server = VersionServer.Start(versionFolder);
            Brimerel.SplashScreen.VersionCheck.versionUrl = server + "download/Version.txt";
            Brimerel.SplashScreen.VersionCheck.openUrl = server;
            Screen.SetResolution(1920, 1080, true);
            Scenes.Register();
            SceneManager.LoadScene(FirstScene);
            Engine.Step();
        }

        /// <summary>
        /// The first word names the command, rest is everything after it, and p is rest split into
        /// words. For "slider Canvas/Volume 0.5", p is [Canvas/Volume, 0.5]. Commands that take a
        /// path from p or from the first word of rest cannot use paths with spaces.
        /// </summary>
        public static void Run(string line)
        {
            string[] a = line.Split(new[] { ' ' }, 2);
            string rest = a.Length > 1 ? a[1].Trim() : "";
            string[] p = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (a[0])
            {
                case "frames": Frames(int.Parse(p[0])); break;
                // Rounds up to whole frames: with a frame time of 0.02, "seconds 0.05" gives 2.5,
                // so 3 frames.
                case "seconds": Frames((int)Math.Ceiling(float.Parse(p[0], Inv) / Engine.FrameTime)); break;
                case "realtime": RealTime(float.Parse(p[0], Inv)); break;
                case "tap": Press(Point(p)); Frames(1); Release(); Frames(1); break;
                case "press": Press(Point(p)); Frames(1); break;
                case "drag": Input.SetMousePosition(Point(p)); Frames(1); break;
                case "release": if (p.Length > 0) Input.SetMousePosition(Point(p)); Release(); Frames(1); break;
                case "finger": Input.SetSecondTouch(p.Length > 0 ? Point(p) : (Vector2?)null); Frames(1); break;
                // The optional second word is a repeat count, default 1: "scroll -1 3" sends -1
                // three times, one frame each.
                case "scroll": for (int i = 0; i < (p.Length > 1 ? int.Parse(p[1]) : 1); i++) { Input.SetScroll(float.Parse(p[0], Inv)); Frames(1); } break;
                case "click": Click(Find(rest)); break;
                case "type":
                    {
                        // The path runs up to the first space and the text is everything after it.
                        // With no space, IndexOf gives -1 and Substring throws, which Main
                        // reports.
                        int cut = rest.IndexOf(' ');
                        var field = Find(rest.Substring(0, cut)).GetComponent<InputField>();
                        field.text = rest.Substring(cut + 1);
                        // Setting text does not raise the end-of-edit event, so it is raised here
                        // with the new text, as if the user had confirmed the entry.
                        field.onEndEdit.Invoke(field.text);
                        Frames(1);
                        break;
                    }
                case "slider": Find(p[0]).GetComponent<Slider>().value = float.Parse(p[1], Inv); Frames(1); break;
                case "toggle": Find(p[0]).GetComponent<Toggle>().isOn = p[1] == "on" || p[1] == "true"; Frames(1); break;
                case "dropdown": Find(p[0]).GetComponent<Dropdown>().value = int.Parse(p[1]); Frames(1); break;
                case "key":
                    {
                        // Key names match KeyCode members ignoring case, so "key escape" gives
                        // Escape. The key is held for one frame and released in the next.
                        var key = (KeyCode)Enum.Parse(typeof(KeyCode), p[0], true);
                        Input.SetKey(key, true); Frames(1); Input.SetKey(key, false); Frames(1);
                        break;
                    }
                case "axis": Input.SetAxis(p[0], float.Parse(p[1], Inv)); Frames(1); break;
                case "scene": SceneManager.LoadScene(rest); Frames(2); break;
                case "level": Scenes.StartLevels(p); Frames(1); break;
                case "remote": new GameObject("RemotePlayer", typeof(RemoteMachine)); Frames(1); break;
                case "dump": Console.Write(Dump()); break;
                case "quit": Application.Quit(); Engine.Step(); break;
                default: Console.WriteLine("unknown command: " + a[0]); break;
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Engine.QuitRequested; i++)
                Engine.Step();
        }

        // Runs frames paced to the wall clock, for work that takes real time (a web request).
        static void RealTime(float seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // i counts stepped frames, and ahead is how far the clock lags the time frame i is due
            // to end. With a frame time of 0.02, after frame 3 at 40 ms the loop sleeps 20 ms.
            // When behind, it steps on without sleeping until the wall clock passes seconds.
            for (int i = 1; clock.Elapsed.TotalSeconds < seconds && !Engine.QuitRequested; i++)
            {
                Engine.Step();
                int ahead = (int)(i * Engine.FrameTime * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0) System.Threading.Thread.Sleep(ahead);
            }
        }

        // A screen point "x y", "field n m": the screen point of that field of the running level, or
        // "object PATH": the screen point of that object.
        static Vector3 Point(string[] p)
        {
            if (p[0] == "object")
            {
                Vector3 at = Camera.main.WorldToScreenPoint(Find(p[1]).transform.position);
                return new Vector3(at.x, at.y, 0);
            }
            if (p[0] == "field")
            {
                var field = Brimerel.GenerationScripts.FieldGeneration.main.GetFields()[int.Parse(p[1]), int.Parse(p[2])];
                return Camera.main.WorldToScreenPoint(field.transform.position);
            }
            return new Vector3(float.Parse(p[0], Inv), float.Parse(p[1], Inv), 0);
        }

        static void Press(Vector3 at)
        {
            Input.SetMousePosition(at);
            Input.SetMouseButton(0, true);
        }

        static void Release()
        {
            Input.SetMouseButton(0, false);
        }

        // What the event system does for a tap on a UI element: the click goes to its handler.
        static void Click(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current);
            // The flag is set only for the frame the click is handled in, so game code checking it
            // then sees the pointer over UI rather than a tap on the world.
            EventSystem.PointerOverUI = true;
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
            Frames(1);
            EventSystem.PointerOverUI = false;
        }

        static IEnumerable<GameObject> Roots()
        {
            // FindObjectsOfTypeAll also returns inactive objects and assets. Keeping parentless
            // objects whose scene has a name leaves the roots of loaded scenes, active or not.
            return Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.transform.parent == null && g.scene.name != null);
        }

        // Finds an object by its path of names from a root, e.g. "Canvas/PauseMenu/Resume".
        public static GameObject Find(string path)
        {
            string[] names = path.Trim('/').Split('/');
            // Several roots may share a name; each is tried, and the first whose whole path
            // resolves is returned.
            foreach (var root in Roots().Where(g => g.name == names[0]))
            {
                Transform t = root.transform;
                for (int i = 1; t != null && i < names.Length; i++)
                {
                    Transform next = null;
                    // Among same-named children, the first match is taken and then replaced by any
                    // later active one. With an inactive A followed by an active A, the active one
                    // is chosen; with two active, the last wins.
                    foreach (Transform child in t)
                        if (child.name == names[i] && (next == null || child.gameObject.activeInHierarchy))
                            next = child;
                    t = next;
                }
                if (t != null)
                    return t.gameObject;
            }
            throw new ArgumentException("no object at " + path);
        }

        // The screen: the active objects, with the texts and values of their components.
        public static string Dump()
        {
            var sb = new StringBuilder();
            sb.AppendLine("scene " + SceneManager.GetActiveScene().name + " t=" + Time.time.ToString("0.00", Inv) + " timeScale=" + Time.timeScale.ToString(Inv));
            sb.Append(Scenes.DumpMixer());
            sb.AppendLine("quality " + QualitySettings.names[QualitySettings.GetQualityLevel()]);
            foreach (var root in Roots().Where(g => g.activeSelf))
                Dump(root.transform, 0, sb);
            return sb.ToString();
        }

        static void Dump(Transform t, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(t.name);
            foreach (var c in t.GetComponents<Component>())
            {
                string value = Value(c);
                // A disabled Behaviour gets an off mark unless its value already says off. A
                // disabled Text "Hi" shows as "Hi" off, and a disabled interactable Button as off.
                // Components with a null value are not listed.
                if (value != null && c is Behaviour b && !b.enabled && value != "off")
                    value += value.Length > 0 ? " off" : "off";
                if (value != null)
                    sb.Append(" [").Append(c.GetType().Name).Append(value.Length > 0 ? ": " + value : "").Append(']');
            }
            sb.AppendLine();
            foreach (Transform child in t)
                if (child.gameObject.activeSelf)
                    Dump(child, depth + 1, sb);
        }

        static string Value(Component c)
        {
            // Cases are tried in order, so the specific types must come before the Behaviour case.
            // Transform returns null and is never listed.
            switch (c)
            {
                case Text x: return "\"" + x.text + "\"";
                case InputField x: return "\"" + x.text + "\"";
                case Slider x: return x.value.ToString(Inv);
                case Toggle x: return x.isOn ? "on" : "off";
                case Dropdown x: return x.value.ToString(Inv);
                case Button x: return x.interactable ? "" : "off";
                case Image x: return x.fillAmount < 1 ? "fill " + x.fillAmount.ToString("0.00", Inv) : null;
                case TextMesh x: return "\"" + x.text + "\"";
                case Brimerel.BaseScripts.Base x: return "player " + x.Player + " team " + x.Team + " health " + x.Health + " colour " + Brimerel.Settings.main.GetColor(x.Player, x.Team);
                // Gives the field's coordinates, then each non-null list in nextFields with its
                // index and targets, then the player of each unit not destroyed. A field 2,3 whose
                // list 0 holds field 2,4 and a unit of player 1 gives "2,3 p0>2,4 u1".
                case Brimerel.GenerationScripts.Field x: return x.n + "," + x.m + string.Concat(x.nextFields.Select((to, p) => to == null ? "" : string.Concat(to.Cast<Brimerel.GenerationScripts.Field>().Select(f => " p" + p + ">" + f.n + "," + f.m)))) + string.Concat(x.UnitsOnField.Where(u => u).Select(u => " u" + u.Player));
                case Camera x: return "at " + x.transform.position + " size " + x.orthographicSize.ToString("0.00", Inv);
                case AudioSource x: return (x.clip != null ? x.clip.name : "-") + (x.isPlaying ? " playing " : " stopped ") + x.volume.ToString("0.00", Inv);
                case Transform _: return null;
                // Other Behaviours are listed only from the game's namespaces: empty when enabled,
                // off when not.
                case Behaviour b: return c.GetType().Namespace != null && c.GetType().Namespace.StartsWith("Brimerel") ? (b.enabled ? "" : "off") : null;
                default: return null;
            }
        }
    }
}
