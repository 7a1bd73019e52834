using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace AirlineManager.Tests
{
    public class H28Scratch
    {
        readonly ITestOutputHelper _out;
        public H28Scratch(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void H28_Fleet()
        {
            using var game = NetworkTests.LoggedIn("fleet-owned");
            game.Send("AMPopupManagerLink", "OpenTransitionPopup", "Avions");
            game.Wait(1f);
            game.Click(NetworkTests.PathOf(game, "AvionsCat/MesAvionsButton"));
            game.Wait(2f);
            System.IO.File.WriteAllText("/tmp/h28_show.txt", game.Show() + "\n----\n" + string.Join("\n", game.Requests)); System.IO.File.Copy(UnityEngine.Debug.logFile, "/tmp/h28_log.txt", true);
            var sb = new System.Text.StringBuilder();
            foreach (var r in UnityEngine.EngineHost.RootObjects) Dump(r.transform, "", sb);
            System.IO.File.WriteAllText("/tmp/h28_tree.txt", sb.ToString());
        }
        static void Dump(UnityEngine.Transform t, string path, System.Text.StringBuilder sb)
        {
            path = path + "/" + t.name;
            if (!path.Contains("Aircrafts List")) { foreach (UnityEngine.Transform c in t) Dump(c, path, sb); return; }
            var comps = string.Join(",", t.GetComponents<UnityEngine.Component>().Select(c => c.GetType().Name + (c is UILabel l ? "=" + l.text : "")));
            sb.AppendLine(path + (t.gameObject.activeSelf ? "" : " [off]") + "  " + comps);
            foreach (UnityEngine.Transform c in t) Dump(c, path, sb);
        }
    }
}
