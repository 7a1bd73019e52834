// scratch (H27), removed before the report
using System.Linq;
using Xunit;

namespace AirlineManager.Tests
{
    public class H27Scratch
    {
        [Fact]
        public void Explore()
        {
            string data = System.IO.File.ReadAllText("/tmp/h27/s/data.txt").Trim();
            using var game = NetworkTests.LoggedIn(data);
            var log = new System.Text.StringBuilder();
            string Filter(string s) => string.Join("\n", s.Split('\n').Where(l => !System.Text.RegularExpressions.Regex.IsMatch(l, "^(HomePage|Header|Footer|EnableGame|LeftOverlay|RightOverlay|Options|GazetteManager|Profile|GuidedTourManager|WordOfTheDay|MenuHeaderHandler|GameNotificationHandler|FlightsInit|StartLoader|AMPopupManager/Transition Popup|RewardPopupManager|SophiaHelp|[A-Za-z]*Badge|ClockUpdater|MessageCount|[A-Za-z]*Button  button)")));
            void Dump(string what) { log.AppendLine("==== " + what); log.AppendLine(Filter(game.Show())); System.IO.File.WriteAllText("/tmp/h27/s/screen.txt", log.ToString()); }
            try {
                foreach (var step in System.IO.File.ReadAllLines("/tmp/h27/s/steps.txt"))
                {
                    if (step.Trim() == "") continue;
                    var p = step.Split('|');
                    if (p[0] == "send") game.Send(p[1], p[2], p.Length > 3 ? p[3] : null);
                    else if (p[0] == "click") game.Click(p[1]);
                    else if (p[0] == "wait") game.Wait(float.Parse(p[1]));
                    game.Wait(1f);
                    log.AppendLine("==== " + step);
                }
                Dump("end");
            } catch (System.Exception e) { log.AppendLine("EXC " + e); Dump("exc"); }
            System.IO.File.Copy(UnityEngine.Debug.logFile, "/tmp/h27/s/log.txt", true);
            System.IO.File.WriteAllText("/tmp/h27/s/requests.txt", string.Join("\n", game.Requests.Select(r => r.Method + " " + r.Path + " " + string.Join("&", r.Form.Select(kv => kv.Key + "=" + kv.Value)))));
        }
    }
}
