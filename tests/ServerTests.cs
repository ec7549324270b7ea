using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameServer;
using LauncherCommon.Core;
using LauncherCommon.JSON;
using LauncherCommon.Launch;
using Xunit;

namespace Tests
{
    public class ServerTests
    {
        /// <summary>
        /// Server lists mod ids 1 and 99 but only mod 1 is defined, so the test expects the unknown
        /// id 99 to be dropped from GetMods.
        /// </summary>
        private const string DataJson = "{\"mods\":[{\"id\":1,\"name\":\"Test Mod\",\"folder\":\"TestMod\"}],\"servers\":[" +
            "{\"name\":\"Test Server\",\"ip\":\"127.0.0.1\",\"port\":2302,\"queryport\":2303,\"game\":3,\"password\":true," +
            "\"sponsor\":true,\"dlcs\":[\"vn\"],\"mods\":[1,99]}]}";

        [Fact]
        public void DataEntryGivesTheServerAndItsKnownMods()
        {
            TestLauncher.Start(DataJson);

            var server = Data.Servers.Single();

            Assert.Equal("127.0.0.1:2302", server.Address);
            Assert.Equal(2303, server.QueryPort);
            Assert.True(server.Password && server.Sponsor);
            Assert.Equal(new[] { "vn" }, server.DLCs);
            Assert.Equal(new[] { "Test Mod" }, server.GetMods().Select(mod => mod.Name));
        }

        [Fact]
        public void RefreshServerFillsTheLiveStateOrMarksItOffline()
        {
            TestLauncher.Start(DataJson);
            var server = Data.Servers.Single();
            var values = new ServerValues { Map = "Tanoa", MaxPlayers = 50 };
            values.Players.Add(new PlayerValues { Name = "Alice", Score = 4, Seconds = 30 });

            // The query port is not fixed; it is read back from the responder so the test does not
            // depend on a free well-known port.
            using (var gameServer = new Responder(values, 0))
            {
                server.QueryPort = gameServer.Port;
                server.RefreshServer(true);
            }

            // The live state is checked after the responder is disposed, so the refresh must have
            // copied the values onto the server.
            Assert.True(server.Online);
            Assert.Equal("Tanoa", server.Map);
            Assert.Equal(1, server.Players);
            Assert.Equal(50, server.MaxPlayers);
            Assert.Equal("Alice", server.PlayerList.Single().Name);
            // Binding to port 0 makes the OS pick a free port; this socket never answers, so the
            // refresh gets no reply and must mark the server offline.
            using (var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                server.QueryPort = ((IPEndPoint)silent.Client.LocalEndPoint).Port;
                server.RefreshServer(false);
            }
            Assert.False(server.Online);
        }

        [Fact]
        public void LinkFindsTheServerByProtocolAddressAndPort()
        {
            TestLauncher.Start(DataJson);

            // The protocol match ignores case and uses the game port 2302, not the query port; a
            // wrong protocol, wrong port or missing protocol all give null.
            Assert.Same(Data.Servers.Single(), Server.Find("LAUNCHER://127.0.0.1:2302/"));
            Assert.Null(Server.Find("other://127.0.0.1:2302/"));
            Assert.Null(Server.Find("launcher://127.0.0.1:2402/"));
            Assert.Null(Server.Find("127.0.0.1:2302"));
        }

        [Fact]
        public void Arma3ArgumentsPutDlcsBeforeModsAndLeaveOutAnEmptyModList()
        {
            // This first call only provides a fresh folder; the second call names it as both mod
            // path and game path.
            var arma3 = TestLauncher.Start();
            var launcher = new TestLauncherSettings { UseBe = true };
            TestLauncher.Start(launcher: launcher, ini: "[General]\nModPath=" + arma3 + "\n[ARMA]\nARMA3Path=" + arma3 + "\nARMA3Profile=Jo Doe\n");

            var joining = new Arma3Parameters { Connect = "127.0.0.1", Port = 2302, Password = "pw", DLCs = new[] { "vn" }, Mods = new[] { "@a" } };
            var playing = new Arma3Parameters();

            // The DLC is resolved under the game folder and comes before the mods; arguments with
            // spaces are quoted, and the name comes from ARMA3Profile.
            Assert.StartsWith("2 1 1 -exe arma3.exe -connect=127.0.0.1 -port=2302 \"-name=Jo Doe\" \"-mod=" + Path.Combine(arma3, "vn") + ";@a\" \"-password=pw\"",
                joining.Arguments);
            // An empty mod list must leave out the -mod argument entirely.
            Assert.DoesNotContain("-mod=", playing.Arguments);
            Assert.Equal(Path.Combine(arma3, "arma3battleye.exe"), playing.Arma3);
        }

        [Fact]
        public void Arma2ArgumentsLeadTheModsWithTheGameAndPassOnlyTheLinkInDayZMode()
        {
            var arma2 = TestLauncher.Start();
            TestLauncher.Start(launcher: new TestLauncherSettings { Arma2 = true, Arma3 = false }, ini: "[General]\nModPath=" + arma2 + "\n[ARMA]\nARMA2Path=" + arma2 + "\nARMA2Profile=Jo Doe\n");

            var joining = new Arma2Parameters { Connect = "127.0.0.1", Port = 2302, Password = "pw", Mods = new[] { "@a" } };
            var dayZ = new Arma2Parameters { Connect = "127.0.0.1", Port = 2302, Password = "pw", Mods = new[] { "@DayZ" }, DayZMod = true };

            // The Arma 2 mod list starts with the game folder and then Expansion, ahead of the
            // listed mods.
            Assert.StartsWith("0 0 -connect=127.0.0.1 -port=2302 \"-name=Jo Doe\" \"-mod=" + arma2 + ";Expansion;@a\" \"-password=pw\"", joining.Arguments);
            Assert.Equal(33930, joining.SteamAppId);
            // In DayZ mode ArgumentsNoBe carries only the connect, port and name, with no mods or
            // password, and the Steam app id changes.
            Assert.Equal("-connect=127.0.0.1 -port=2302 \"-name=Jo Doe\"", dayZ.ArgumentsNoBe);
            Assert.Equal(224580, dayZ.SteamAppId);
        }
    }
}
