using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace AirlineManager.Tests
{
    public class H29Scratch
    {
        readonly ITestOutputHelper _out;
        public H29Scratch(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Dump()
        {
            using var game = NetworkTests.LoggedIn("shop");
            string which = System.Environment.GetEnvironmentVariable("H29") ?? "Workshop";
            NetworkTests.OpenPopupAsItsButtonDoes(game, () => PopupOpener.HashOpenShopPopup(new System.Collections.Hashtable { { "catName", which } }));
            game.Wait(2f);
            var click = System.Environment.GetEnvironmentVariable("H29C"); if (click != null) { game.Click(click); game.Wait(1f); }
            var click2 = System.Environment.GetEnvironmentVariable("H29C2"); if (click2 != null) { game.Click(click2); game.Wait(1f); }
            System.IO.File.WriteAllText("/tmp/h29.txt", game.Show() + "\n---\n" + string.Join("\n", game.Requests));
            System.IO.File.Copy(System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("AM_DATA")!, "Player.log"), "/tmp/h29.log", true);
        }
    }
}
