// The host's part of the game (what Unity's player would do): server stand-in, scenes, frames, screen as text, input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
    public sealed class GameHost : IDisposable
    {
        /// <summary>Root components of scene 0, the loading scene (type names in the game's assembly).</summary>
        public static readonly string[] LoadingScene = { "LoadingScreen", "API_AM_Instance", "AudioManager", "AtlasesManager" };

        /// <summary>Root components of scene 1, the main scene: the start object and the menu root (gaps/startup.md §2.2).</summary>
        public static readonly string[] MainScene =
        {
            "LoadingHandler", "LaunchScreenCreator", "StartLoader", "AMPopupManager", "HomePopupManager",
            "HomePageLayoutManager", "Header.MenuHeaderHandler", "Footer", "LeftOverlayPanelManager",
            "RightOverlayPanelManager", "FlightsInit", "FullScreenLoader.InfiniteLoader", "WordOfTheDayReconnectionPopup",
            "AirlineInfo", "GameNotificationHandler", "ExternalAppDeepLinkingManager", "PopupBackgroundHandler",
            "GuidedTourManager", "BobGameCreator", "EnableGameMaintenance", "AMPopupManagerLink",
            "TutoManager", "SophiaHelp", "RewardPopupManager", "ObjectiveManager", "AgendaButton", "AndroidExit", "BugHandler", "WaitingListButton", "SettingsButton",
            "Options", "RatingPopupManager", "AircraftsDisplay", "RoutesDisplay",
            "ProfileButton", "MailboxButton", "GazetteButton", "AllianceButton", "Profile", "GazetteManager",
            "AllianceNotificationBadge", "MailNotificationBadge", "GazetteNotificationBadge", "HomePageProfilePicture", "ClockUpdater", "MessageCountUpdater", "CacheHandler", "IAPHandlerV2", "ResourcesUpdater", "ShopPopupButton",
            "InGameNotifHandler", "MessagerieNotificationHandler", "HubBuyMicroPopup", "StartupNotif", "CameraFade", "PromoCodeHandlerFromScheme", "InfoDisplayHandler",
            "Zoom", "PlaneDisplay",   // the home map's zoom and its planes' switch (FlightsInit finds them)
            "CashFlowButton",   // the home page's cash-flow button (the left drawer's cash-flow page)
            "ComplexLoader", "PlanisphereButtonManager", "TutoClassic",   // the older purchase screens find them
            "NoAdsHandler",   // the no-ads offer FlightsInit shows on coming back from the luggage game
        };

        /// <summary>Scene 2, the hop between scenes (SceneLoader.LoadScene("UnloadingScene", parameters with "nextScene")).</summary>
        public static readonly string[] UnloadScene = { "UnloadingScene" };

        /// <summary>Scene 3, "Valises": the luggage mini-game (GameCreator.LaunchMiniGame); QuitMiniGameHandler leads back.</summary>
        public static readonly string[] LuggageScene = { "CameraFade", "LuggagesGenerator", "QuitMiniGameHandler" };

        /// <summary>Seconds of game time run after each command.</summary>
        public float SecondsPerCommand { get; set; } = 0.5f;
        public GameServer.Server Server { get; }
        /// <summary>Root component names not found in the game's assembly (not in the build yet).</summary>
        public IReadOnlyList<string> Missing => _missing;
        readonly List<string> _missing = new List<string>();

        /// <summary>Starts the server stand-in on a free loopback port and points AM_SERVER at it.</summary>
        public GameHost(string? dataFolder = null)
        {
            string data = dataFolder ?? GameServer.Server.FindDefaultData()
                ?? throw new DirectoryNotFoundException("stubs/GameServer/data not found; give a data folder");
            Server = new GameServer.Server(data);
            Environment.SetEnvironmentVariable("AM_SERVER", Server.BaseAddress);
        }

        /// <summary>Registers the scenes, loads scene 0 and runs the first frames.</summary>
        public void Start(float seconds = 0f)
        {
            EngineHost.RegisterScene(0, "Loading", Resolve(LoadingScene));
            EngineHost.RegisterScene(1, "Main", Resolve(MainScene));
            EngineHost.RegisterScene(2, "UnloadingScene", Resolve(UnloadScene));
            EngineHost.RegisterScene(3, "Valises", Resolve(LuggageScene));
            RegisterPopups();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            EngineHost.Step();
            if (seconds > 0) EngineHost.RunFor(seconds);
        }

        /// <summary>Popups.txt: each popup's prefab holds its class; AMPopupManager's popup list names them (scene data).</summary>
        void RegisterPopups()
        {
            var types = GameTypes();
            var popups = new List<(string name, Type type)>();
            var tutoPopups = new HashSet<string>();   // "tuto Name": a popup that may open during the tutorial (AMPopupData.canOpenInTuto)
            using (var reader = new StreamReader(typeof(GameHost).Assembly.GetManifestResourceStream("Popups.txt")!))
                for (string? line; (line = reader.ReadLine()) != null;)
                {
                    int eq = line.IndexOf('=');
                    if (line.StartsWith("none ")) { Resources.RegisterEmpty(line.Substring(5).Trim()); continue; }   // "none Class.field": left empty by the scenes
                    if (line.StartsWith("tuto ")) { tutoPopups.Add(line.Substring(5).Trim()); continue; }
                    if (line.StartsWith("inactive ")) { Resources.RegisterInactive(line.Substring(9).Trim()); continue; }   // "inactive Class.field": saved hidden, shown by the game
                    if (line.StartsWith("wire ")) { Resources.RegisterWired(line.Substring(5).Trim()); continue; }   // "wire Class.field": a library field the scenes wire
                    if (line.StartsWith("#") || eq < 0) continue;
                    if (line.StartsWith("depth ")) { Resources.RegisterDepth(line.Substring(6, eq - 6), int.Parse(line.Substring(eq + 1))); continue; }   // "depth Class=N": filled at least N levels deep
                    if (line.StartsWith("ref ")) { Resources.RegisterReference(line.Substring(4, eq - 4), line.Substring(eq + 1).Trim()); continue; }   // "ref Class.field=name": an existing object of that name
                    if (line.StartsWith("position ")) { var xy = line.Substring(eq + 1).Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray(); Resources.RegisterPosition(line.Substring(9, eq - 9), new Vector3(xy[0], xy[1], 0f)); continue; }   // "position name=x,y": where the scene places it
                    if (line.StartsWith("click ") || line.StartsWith("change ") || line.StartsWith("submit ") || line.StartsWith("press ") || line.StartsWith("release ") || line.StartsWith("event "))   // "click Class.path=Method(arg)": what the prefab wires
                    {
                        int space = line.IndexOf(' '), paren = line.IndexOf('(', eq), dot = line.LastIndexOf('.', eq);
                        string kind = line.Substring(0, space), method = paren < 0 ? line.Substring(eq + 1).Trim() : line.Substring(eq + 1, paren - eq - 1);
                        if (kind == "event") { Resources.RegisterWiring(line.Substring(space + 1, dot - space - 1), line.Substring(dot + 1, eq - dot - 1), method, null); continue; }   // "event Class.path.Event=Method"
                        Resources.RegisterWiring(line.Substring(space + 1, eq - space - 1), "on" + char.ToUpper(kind[0]) + kind.Substring(1), method, paren < 0 ? null : line.Substring(paren + 1).TrimEnd().TrimEnd(')'));
                        continue;
                    }
                    if (line.StartsWith("value ")) { Resources.RegisterValue(line.Substring(6, eq - 6), line.Substring(eq + 1)); continue; }   // "value Class.field=text"
                    if (line.StartsWith("group "))   // "group Class.field=Component:Group": the field's object sits in a group of its own
                    {
                        var group = line.Substring(eq + 1).Trim().Split(':');
                        Type? component = types.FirstOrDefault(t => t.Name == group[0]) ?? typeof(GameObject).Assembly.GetType(group[0]);
                        if (component == null) { _missing.Add(line); continue; }
                        Resources.RegisterGroup(line.Substring(6, eq - 6), component, group[1]);
                        continue;
                    }
                    if (line.StartsWith("path ")) { Resources.RegisterPath(line.Substring(5, eq - 5), line.Substring(eq + 1).Trim()); continue; }   // "path Class.field=a/b": where the field's object sits
                    if (line.StartsWith("array ") || line.StartsWith("children ") || line.StartsWith("component ") || line.StartsWith("parent "))   // "array Class.field=A,B": the elements a scene object holds in that array
                    {
                        var parts = line.Substring(eq + 1).Split(',').Select(e => e.Trim().Split(':')).ToArray();   // "Class:child name" names the child
                        var elements = parts.Select(p => p[0]).Select(n => types.FirstOrDefault(t => t.FullName == n) ?? types.FirstOrDefault(t => t.Name == n)
                            ?? Assembly.Load("AirlineManager").GetType(n) ?? typeof(GameObject).Assembly.GetType(n)).ToArray();   // a component (the game's or a library's: UILabel), or a [Serializable] class (ListData)
                        if (line.StartsWith("array ") && parts.Any(p => p.Length > 1)) Resources.RegisterArrayNames(line.Substring(6, eq - 6), parts.Select(p => p.Length > 1 ? p[1] : p[0]).ToArray());
                        if (elements.Contains(null)) { _missing.Add(line); continue; }
                        if (line.StartsWith("children ") && parts.Any(p => p.Length > 1)) Resources.RegisterChildNames(line.Substring(9, eq - 9), parts.Select(p => p.Length > 1 ? p[1] : null).ToArray()!);   // "Class:name" names the child
                        if (line.StartsWith("children ")) Resources.RegisterChildren(line.Substring(9, eq - 9), elements!);   // "children Class.field=A,B": ready-made children
                        else if (line.StartsWith("component ")) Resources.RegisterComponents(line.Substring(10, eq - 10), elements!);   // "component Class=A,B": on the same scene object
                        else if (line.StartsWith("parent ")) Resources.RegisterParent(line.Substring(7, eq - 7), elements!);   // "parent Class=A": under an object holding A
                        else Resources.RegisterArray(line.Substring(6, eq - 6), elements!);
                        continue;
                    }
                    Type? type = types.FirstOrDefault(t => t.FullName == line.Substring(eq + 1)) ?? types.FirstOrDefault(t => t.Name == line.Substring(eq + 1));
                    if (type == null) { _missing.Add(line.Substring(eq + 1)); continue; }
                    Resources.RegisterPrefab(line.Substring(0, eq), type);
                    popups.Add((line.Substring(0, eq), type));
                }
            Type? manager = types.FirstOrDefault(t => t.Name == "AMPopupManager"), data = manager?.Assembly.GetType("AMPopupData");
            if (manager == null || data == null) return;
            object? filled = null;
            void Fill()   // each main scene's popup manager (the scene is loaded again after a mini-game)
            {
                var instance = manager.GetField("instance")?.GetValue(null);
                if (instance == null || (instance is UnityEngine.Object o && o == null) || instance == filled) return;
                filled = instance;
                var list = (System.Collections.IList)manager.GetField("popupList")!.GetValue(instance)!;
                foreach (var (name, _) in popups)
                {
                    var entry = Activator.CreateInstance(data)!;
                    data.GetField("name")!.SetValue(entry, name);
                    data.GetField("canOpenInTuto")!.SetValue(entry, name.StartsWith("Tuto") || tutoPopups.Contains(name));
                    data.GetField("assetBundleName")!.SetValue(entry, "popups");
                    data.GetField("assetsData")!.SetValue(entry, new AssetBundles.AssetData(name, "GameObject"));
                    list.Add(entry);
                }
            }
            EngineHost.FrameUpdate += _fill = Fill;
        }
        Action? _fill;

        Type[] Resolve(string[] names)
        {
            var types = GameTypes();
            var found = new List<Type>();
            foreach (string name in names)
            {
                Type? type = types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name);
                if (type != null) found.Add(type); else _missing.Add(name);
            }
            return found.ToArray();
        }

        static Type[] GameTypes()
        {
            var assembly = Assembly.Load("AirlineManager");
            try { return assembly.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t)).ToArray(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null && typeof(Component).IsAssignableFrom(t)).ToArray()!; }
        }

        public void Wait(float seconds) => EngineHost.RunFor(seconds);
        public bool Until(Func<bool> done, float timeoutSeconds) => EngineHost.RunUntil(done, timeoutSeconds);

        /// <summary>The GameObject at "Root/child/child"; "#n" after a name picks the n-th sibling of that name (from 1).</summary>
        public GameObject? Find(string path)
        {
            var parts = path.Split('/');
            GameObject? current = null;
            IEnumerable<GameObject> candidates = EngineHost.RootObjects;
            foreach (string part in parts)
            {
                current = Named(candidates, part).FirstOrDefault();
                if (current == null) return null;
                candidates = Children(current);
            }
            return current;
        }

        GameObject Require(string path) => Find(path) ?? throw new ArgumentException("no object at " + path);

        static IEnumerable<GameObject> Children(GameObject go)
        {
            var t = go.transform;
            for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i).gameObject;
        }

        static IEnumerable<GameObject> Named(IEnumerable<GameObject> objects, string part)
        {
            int hash = part.LastIndexOf('#');
            if (hash > 0 && int.TryParse(part.Substring(hash + 1), out int n))
                return objects.Where(o => o.name == part.Substring(0, hash)).Skip(n).Take(1);
            return objects.Where(o => o.name == part);
        }

        /// <summary>Every active label, button, input, toggle and slider, one a line: "path  kind  value".</summary>
        public string Show()
        {
            var text = new StringBuilder();
            foreach (var (root, path) in WithPaths(EngineHost.RootObjects.ToList(), ""))
                Describe(root, path, text);
            return text.ToString();
        }

        static IEnumerable<(GameObject, string)> WithPaths(List<GameObject> objects, string prefix)
        {
            var seen = new Dictionary<string, int>();
            foreach (var go in objects)
            {
                if (go == null) continue;
                seen.TryGetValue(go.name, out int count);
                seen[go.name] = count + 1;
                yield return (go, prefix + go.name + (count > 0 ? "#" + count : ""));
            }
        }

        static void Describe(GameObject go, string path, StringBuilder text)
        {
            if (!go.activeInHierarchy) return;
            foreach (var label in go.GetComponents<UILabel>()) text.Append(path).Append("  label  ").AppendLine(Quote(label.text));
            foreach (var input in go.GetComponents<UIInput>()) text.Append(path).Append("  input  ").AppendLine(Quote(input.value));
            foreach (var toggle in go.GetComponents<UIToggle>()) text.Append(path).Append("  toggle  ").AppendLine(toggle.value ? "on" : "off");
            foreach (var button in go.GetComponents<UIButton>()) text.Append(path).Append("  button").AppendLine(button.isEnabled ? "" : "  (disabled)");
            foreach (var slider in go.GetComponents<UISlider>()) text.Append(path).Append("  slider  ").AppendLine(slider.value.ToString("0.##", CultureInfo.InvariantCulture));
            if (go.GetComponents<UIButton>().Length == 0 && go.GetComponents<UIEventTrigger>().Any(t => t.enabled && (t.onClick.Count > 0 || t.onPress.Count > 0)))   // a control with only a click or press trigger
                text.Append(path).Append("  button").AppendLine(Clickable(go) ? "" : "  (disabled)");
            foreach (var (child, childPath) in WithPaths(Children(go).ToList(), path + "/"))
                Describe(child, childPath, text);
        }

        static string Quote(string? s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"") + "\"";

        /// <summary>A tap as NGUI delivers it: OnPress(true), OnPress(false), then OnClick (UIButton, UIEventTrigger, UIEventListener
        /// react); an inactive object, or one whose collider is disabled, is not hit and gets nothing.</summary>
        public void Click(string path)
        {
            var go = Require(path);
            EngineHost.Step();   // the tap reaches the game in a frame's input, after the Start of what has just been shown
            if (Clickable(go))
            {
                Input.mousePosition = ScreenPosition(go);
                UICamera.Notify(go, "OnPress", true);
                UICamera.Notify(go, "OnPress", false);
                UICamera.Notify(go, "OnClick", null);
            }
            RunCommandFrames();
        }

        static bool Clickable(GameObject go) => go.activeInHierarchy && go.GetComponents<Collider>().All(c => c.enabled);

        /// <summary>Where the object is on the screen, through the camera of its layer.</summary>
        static Vector3 ScreenPosition(GameObject go)
        {
            Camera? camera = NGUITools.FindCameraForLayer(go.layer);
            return camera != null ? camera.WorldToScreenPoint(go.transform.position) : go.transform.position;
        }

        /// <summary>A drag as NGUI delivers it: press on the object, the pointer moves (Input.mousePosition follows it, OnDrag gets
        /// each move) to the target's place or by (dx, dy) pixels, then OnDragEnd and the release, both to the pressed object.</summary>
        public void Drag(string path, string? targetPath, Vector2 offset = default)
        {
            var go = Require(path);
            if (!Clickable(go)) { RunCommandFrames(); return; }
            Vector3 from = ScreenPosition(go), to = targetPath != null ? ScreenPosition(Require(targetPath)) : from + (Vector3)offset;
            Input.mousePosition = from;
            UICamera.Notify(go, "OnPress", true);
            EngineHost.Step();
            UICamera.Notify(go, "OnDragStart", null);
            const int moves = 10;
            for (int i = 1; i <= moves; i++)
            {
                Vector3 at = Vector3.Lerp(from, to, i / (float)moves);
                UICamera.Notify(go, "OnDrag", (Vector2)(at - Input.mousePosition));
                Input.mousePosition = at;
                EngineHost.Step();
            }
            UICamera.Notify(go, "OnDragEnd", null);
            UICamera.Notify(go, "OnPress", false);
            RunCommandFrames();
        }

        /// <summary>Selects the input and sets its value; the game reads it when it wants (key Return submits it).</summary>
        public void Type(string path, string text)
        {
            var input = Require(path).GetComponents<UIInput>().FirstOrDefault() ?? throw new ArgumentException("no UIInput at " + path);
            input.isSelected = true;   // the player taps the field first
            input.value = text;
            RunCommandFrames();
        }

        /// <summary>SendMessage(method, arg), the argument converted to the type of the receiving method's parameter.</summary>
        public void Send(string path, string method, string? arg = null)
        {
            var go = Require(path);
            if (arg == null) go.SendMessage(method);
            else go.SendMessage(method, ConvertArgument(go, method, arg));
            RunCommandFrames();
        }

        static object ConvertArgument(GameObject go, string method, string arg)
        {
            foreach (var component in go.GetComponents<MonoBehaviour>())
            {
                var parameter = component.GetType()
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == method && m.GetParameters().Length == 1)
                    .Select(m => m.GetParameters()[0].ParameterType).FirstOrDefault();
                if (parameter == null || parameter == typeof(string) || parameter == typeof(object)) continue;
                if (parameter.IsEnum) return Enum.Parse(parameter, arg, true);
                return Convert.ChangeType(arg, parameter, CultureInfo.InvariantCulture);
            }
            return arg;
        }

        /// <summary>Presses a key (a KeyCode name such as Escape) for the next frame.</summary>
        public void Key(string name) { Input.PressKey(Enum.Parse<KeyCode>(name, true)); RunCommandFrames(); }

        void RunCommandFrames() => EngineHost.RunFor(SecondsPerCommand);

        /// <summary>Runs one command line of the Player; false for quit.</summary>
        public bool Execute(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) { RunCommandFrames(); return true; }
            string Arg(int i) => words.Length > i ? words[i] : throw new ArgumentException("usage: " + Usage);
            string PathAndRest(out string after)   // a PATH with spaces is written in quotes
            {
                string args = line.Trim().Substring(words[0].Length).TrimStart();
                int end = args.StartsWith("\"") ? args.IndexOf('"', 1) : args.IndexOf(' ');
                if (end < 0) end = args.Length;
                after = end < args.Length ? args.Substring(end + 1).TrimStart() : "";
                return args.StartsWith("\"") ? args.Substring(1, end - 1) : args.Substring(0, end);
            }
            switch (words[0])
            {
                case "show": RunCommandFrames(); break;
                case "click": Click(line.Trim().Substring(6).Trim().Trim('"')); break;
                case "type": Type(PathAndRest(out string text), text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text); break;   // a TEXT with spaces may be in quotes too
                case "send":
                    string path = PathAndRest(out string after);
                    var rest = after.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                    Send(path, rest.Length > 0 ? rest[0] : Arg(2), rest.Length > 1 ? rest[1] : null); break;
                case "drag":   // drag PATH TOPATH, or drag PATH DX DY (pixels)
                    string from = PathAndRest(out string to);
                    var xy = to.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
                        Drag(from, null, new Vector2(dx, dy));
                    else Drag(from, to.Length > 0 ? to.Trim('"') : Arg(2));
                    break;
                case "key": Key(Arg(1)); break;
                case "wait": Wait(float.Parse(Arg(1), CultureInfo.InvariantCulture)); break;
                case "quit": return false;
                default: throw new ArgumentException("unknown command; " + Usage);
            }
            return true;
        }

        public const string Usage = "show | click PATH | type PATH TEXT | drag PATH TOPATH | drag PATH DX DY | send PATH METHOD [ARG] | key NAME | wait SECONDS | quit (a PATH with spaces in quotes)";

        /// <summary>Ends the game (every object destroyed, scenes forgotten) and stops the server.</summary>
        public void Dispose()
        {
            EngineHost.FrameUpdate -= _fill;
            EngineHost.Reset();
            Server.Dispose();
        }
    }
}
