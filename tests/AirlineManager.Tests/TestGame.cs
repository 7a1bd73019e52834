// Test harness: starts the game exactly like examples/Player, with the test's own server data and a fresh device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AirlineManager.Tests
{
    /// <summary>
    /// One game run: the server stand-in answers from tests/data/&lt;dataName&gt;, then from tests/data/start; the device data (PlayerPrefs, database,
    /// log: AM_DATA) starts empty in a temporary folder, removed at the end.
    /// <code>using var game = TestGame.Start("start"); game.Click("..."); Assert.Contains("...", game.Show());</code>
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        public GameHost Host { get; }
        public GameServer.Server Server => Host.Server;
        public IReadOnlyList<GameServer.Request> Requests => Server.Requests;
        readonly string _device;

        TestGame(string dataName, float startSeconds)
        {
            _device = Path.Combine(Path.GetTempPath(), "am-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_device);
            Environment.SetEnvironmentVariable("AM_DATA", _device);
            ResetGameStatics();
            Host = new GameHost(dataName == "start" ? DataFolder("start") : DataFolder(dataName) + Path.PathSeparator + DataFolder("start"));
            Host.Start(startSeconds);
        }

        public static TestGame Start(string dataName, float startSeconds = 1f) => new TestGame(dataName, startSeconds);

        /// <summary>tests/data/&lt;name&gt;, found upwards from the test binaries.</summary>
        public static string DataFolder(string name)
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "tests", "data", name);
                if (Directory.Exists(candidate)) return candidate;
            }
            throw new DirectoryNotFoundException("tests/data/" + name + " not found");
        }

        public string Show() => Host.Show();
        public void Click(string path) => Host.Click(path);
        public void Type(string path, string text) => Host.Type(path, text);
        public void Drag(string path, string toPath) => Host.Drag(path, toPath);
        public void Drag(string path, float dx, float dy) => Host.Drag(path, null, new UnityEngine.Vector2(dx, dy));
        public void Send(string path, string method, string? arg = null) => Host.Send(path, method, arg);
        public void Key(string name) => Host.Key(name);
        public void Wait(float seconds) => Host.Wait(seconds);

        /// <summary>Runs frames until the screen shows the text; fails the test with the screen otherwise.</summary>
        public string WaitFor(string text, float timeoutSeconds = 10f)
        {
            if (!Host.Until(() => Host.Show().Contains(text), timeoutSeconds))
                Assert.Fail($"\"{text}\" not on the screen after {timeoutSeconds} s:\n{Show()}\nrequests:\n{string.Join("\n", Requests)}");
            return Show();
        }

        /// <summary>
        /// Each test is a new start of the game, as a new process would be: the game's static events lose the handlers
        /// of the previous game's destroyed objects.
        /// </summary>
        static void ResetGameStatics()
        {
            Type[] types;
            try { types = typeof(AMTools).Assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray()!; }
            const System.Reflection.BindingFlags Statics = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
            foreach (var type in types.Where(t => !t.ContainsGenericParameters))
            {
                foreach (var field in type.GetFields(Statics).Where(f => !f.IsLiteral && !f.IsInitOnly && typeof(Delegate).IsAssignableFrom(f.FieldType)))
                    field.SetValue(null, null);
            }
            // the word of the day's first opening after sign-in (its content ready, its buttons set, the half-second delay)
            typeof(WordOfTheDayReconnectionPopup).GetField("_firstTimeOpening", Statics)!.SetValue(null, true);
            typeof(WordOfTheDayReconnectionPopup).GetField("_wordOfTheDayInitialized", Statics)!.SetValue(null, false);
            typeof(WordOfTheDayReconnectionPopup).GetField("_reconnectionInitialized", Statics)!.SetValue(null, false);
            SceneLoader.LoadingParameters = new System.Collections.Hashtable();   // the scene hop's parameters (a mini-game's "from")
        }

        /// <summary>The path of the shown button, input or label whose path ends with the given name.</summary>
        public string PathOf(string name)
        {
            string? line = Show().Split('\n').FirstOrDefault(l => l.Split("  ")[0].EndsWith("/" + name) || l.Split("  ")[0] == name);
            Assert.True(line != null, name + " not on the screen:\n" + Show());
            return line!.Split("  ")[0];
        }

        /// <summary>Fills the launch screen's login popup and confirms it.</summary>
        public void LogIn(string email = "ada@example.com", string password = "secret1")
        {
            WaitFor("_loginButton");
            Click(PathOf("_loginButton"));
            Type(PathOf("mailInput"), email);
            Type(PathOf("passwordInput"), password);
            Click(PathOf("loginButton"));
        }

        /// <summary>The requests received for a path (e.g. "/oauth/v2").</summary>
        // Starts the game on that data, logs in with the start data's account and waits for the home page (its cash).
        public static TestGame AtHome(string dataName)
        {
            var game = Start(dataName);
            game.LogIn();
            game.WaitFor("420,000 :dollars:");
            game.WaitFor(HomePage + "AvionsButton");   // the home page shown: its buttons start on the next frame
            game.CloseWordOfTheDay();
            game.Wait(0.1f);
            return game;
        }

        /// <summary>
        /// The word of the day (or the reconnection summary) opens over the home page half a second after it shows, closing
        /// any screen opened meanwhile (WordOfTheDayReconnectionPopup.DisplayCoroutine): the player waits for it and closes it.
        /// </summary>
        public void CloseWordOfTheDay()
        {
            if (!Host.Until(() => WordOfTheDayReconnectionPopup.Instance.IsOpen(), 3f)) return;
            Click("WordOfTheDayReconnectionPopup/RootObject/CloseWidget");
            Assert.True(Host.Until(() => !WordOfTheDayReconnectionPopup.Instance.IsOpen(), 3f), "the word of the day is still open");
        }

        /// <summary>Clicks the home page's button of that area (Avions, Reseau, Planning, Administration, Jeux): the Transition Popup opens on it.</summary>
        public void ClickArea(string area) => Click(HomePage + area + "Button");

        /// <summary>Clicks the home page's button of that area, then that button of the area's menu (the Transition Popup's category).</summary>
        public void ClickMenu(string area, string button)
        {
            ClickArea(area);
            Wait(1f);
            Click("AMPopupManager/Transition Popup/" + area + "Cat/" + button);
        }

        /// <summary>The home page's objects sit below the menu root, which the game shows when the home page opens.</summary>
        public const string HomePage = "LoadingHandler/MenuRoot/";

        public GameServer.Request[] RequestsTo(string path) => Requests.Where(r => r.Path == path).ToArray();

        public void Dispose()
        {
            Host.Dispose();
            Environment.SetEnvironmentVariable("AM_DATA", null);
            try { Directory.Delete(_device, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
