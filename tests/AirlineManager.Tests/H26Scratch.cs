// scratch (H26), removed before the report
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class H26Scratch
    {
        [Fact]
        public void Explore()
        {
            using var game = NetworkTests.LoggedIn("fleet");
            var log = new System.Text.StringBuilder();
            void Dump(string what) { log.AppendLine("==== " + what); log.AppendLine(game.Show()); System.IO.File.WriteAllText("/tmp/h26/screen.txt", log.ToString()); }
            Dump("home");
            try {
                foreach (var step in System.IO.File.ReadAllLines("/tmp/h26/steps.txt"))
                {
                    var p = step.Split(' ', 3);
                    if (p[0] == "send") game.Send(p[1], p[2].Split(' ')[0], p[2].Contains(' ') ? p[2].Substring(p[2].IndexOf(' ') + 1) : null);
                    else if (p[0] == "click") game.Click(step.Substring(6));
                    else if (p[0] == "wait") game.Wait(float.Parse(p[1]));
                    game.Wait(1f);
                    Dump(step);
                }
            } catch (System.Exception e) { log.AppendLine("EXC " + e); System.IO.File.WriteAllText("/tmp/h26/screen.txt", log.ToString()); }
            System.IO.File.Copy(UnityEngine.Debug.logFile, "/tmp/h26/log.txt", true);
            System.IO.File.WriteAllText("/tmp/h26/requests.txt", string.Join("\n", game.Requests.Select(r => r.Method + " " + r.Path + " " + string.Join("&", r.Form.Select(kv => kv.Key + "=" + kv.Value)))));
        }
    }
}
