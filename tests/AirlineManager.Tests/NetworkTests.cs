// J10-J15: the network screens (hub list, hub sale, hub purchase, line creation, line details) from the logged-in game.
using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace AirlineManager.Tests
{
    public class NetworkTests
    {
        readonly ITestOutputHelper _out;
        public NetworkTests(ITestOutputHelper output) { _out = output; }

        internal static string PathOf(TestGame game, string name)
        {
            string? line = game.Show().Split('\n').FirstOrDefault(l => l.Split("  ")[0].EndsWith("/" + name) || l.Split("  ")[0] == name);
            Assert.True(line != null, name + " not on the screen:\n" + game.Show());
            return line!.Split("  ")[0];
        }

        // Signs in with the start data's account and waits for the home page.
        internal static TestGame LoggedIn(string data)
        {
            var game = TestGame.Start(data);
            game.WaitFor("_loginButton");
            game.Click(PathOf(game, "_loginButton"));
            game.Type(PathOf(game, "mailInput"), "Ada@Example.com");
            game.Type(PathOf(game, "passwordInput"), "secret1");
            game.Click(PathOf(game, "loginButton"));
            game.WaitFor("420,000 :dollars:");
            return game;
        }

        // The game's own call behind the menu button that opens the screen (the Transition Popup's categories are prefab
        // data the host does not give yet). The popup layer's UICamera carries its Camera, as in Unity's scene.
        internal static void OpenPopupAsItsButtonDoes(TestGame game, System.Action open)
        {
            var cam = AMPopupManager.instance.GetComponentInChildren<UICamera>().gameObject;
            if (cam.GetComponent<UnityEngine.Camera>() == null) cam.AddComponent<UnityEngine.Camera>();
            open();
            game.Wait(1f);
        }

        [Fact]
        public void Explore()
        {
            using var game = LoggedIn(System.Environment.GetEnvironmentVariable("H11_DATA") ?? "network");
            var cam = AMPopupManager.instance.GetComponentInChildren<UICamera>().gameObject;
            if (cam.GetComponent<UnityEngine.Camera>() == null) cam.AddComponent<UnityEngine.Camera>();
            string open = System.Environment.GetEnvironmentVariable("H11_OPEN") ?? "Network Hub List";
            AMPopupManager.instance.OpenPopup(open, false, true);
            game.Wait(3f);
            _out.WriteLine(string.Join("\n", game.Show().Split('\n').Where(l => !l.StartsWith("GuidedTourManager") && !l.StartsWith("EnableGameMaintenance"))));
            _out.WriteLine(string.Join("\n", game.Requests));
            _out.WriteLine(string.Join("\n", System.IO.File.ReadAllLines(UnityEngine.Debug.logFile).Where(l => (l.Contains("xception") || l.Contains("   at ")) && !l.Contains("MethodBaseInvoker") && !l.Contains("Engine.Advance")).SkipWhile(l => !l.Contains("AMPopupManager") && !l.Contains("Popup")).Take(40)));
        }
    }
}
