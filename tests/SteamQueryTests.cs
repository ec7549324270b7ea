/*
 * Tests the Steam query client and the ServerInfo reply parser. Most tests run a Responder that
 * serves the ServerValues from Values on a local UDP port, and point a Query at loopback and that
 * port. Two tests parse hand-built byte replies directly, and one queries a socket that never
 * answers. The fields set in Values are what the Query results are compared against.
 */
using System.Linq;
using System.Net;
using System.Text;
using GameServer;
using SteamQuery;
using Xunit;

namespace Tests
{
    public class SteamQueryTests
    {
        /// <summary>
        /// Keywords ends with a comma, and GetInfoReadsEveryField expects only the three non-empty
        /// tags; the two players give the player count of 2.
        /// </summary>
        private static ServerValues Values(bool noChallenge)
        {
            var values = new ServerValues
            {
                Name = "Test Server", Map = "Stratis", Game = "Arma 3", Version = "2.18.1", Keywords = "bt,r218,lt,",
                MaxPlayers = 40, Password = true, NoChallenge = noChallenge
            };
            values.Players.Add(new PlayerValues { Name = "Alice", Score = 261, Seconds = 95.5f });
            values.Players.Add(new PlayerValues { Name = "Bob", Score = 3, Seconds = 600f });
            return values;
        }

        /// <summary>
        /// Runs once with each NoChallenge value, so GetInfo is checked against both responder
        /// setups.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GetInfoReadsEveryField(bool noChallenge)
        {
            using (var server = new Responder(Values(noChallenge), 0))
            using (var query = new Query(new IPEndPoint(IPAddress.Loopback, server.Port)))
            {
                var info = query.GetInfo();

                Assert.Equal("Test Server", info.Name);
                Assert.Equal("Stratis", info.Map);
                Assert.Equal("Arma 3 (arma3)", info.Game);
                Assert.Equal("2.18.1", info.Version);
                Assert.Equal("2", info.PlayerCount);
                Assert.Equal("40", info.MaxPlayers);
                Assert.Equal(ServerInfo.DedicatedType.Dedicated, info.ServerType);
                Assert.Equal(ServerInfo.OsType.Windows, info.Os);
                Assert.True(info.Password);
                Assert.Equal(new[] { "bt", "r218", "lt" }, info.Tags);
                Assert.True(info.Locked);
            }
        }

        [Fact]
        public void GetPlayersReadsNameKillsAndTime()
        {
            using (var server = new Responder(Values(false), 0))
            using (var query = new Query(new IPEndPoint(IPAddress.Loopback, server.Port)))
            {
                var players = query.GetPlayers().Players;

                Assert.Equal(new[] { "Alice", "Bob" }, players.Select(p => p.Name));
                // Score comes back as Kills and Seconds as Time, in the order the players were
                // added.
                Assert.Equal(new[] { 261, 3 }, players.Select(p => p.Kills));
                Assert.Equal(new[] { 95.5f, 600f }, players.Select(p => p.Time));
            }
        }

        /// <summary>
        /// The reply is parsed straight from bytes with no network. The keywords bt,lt sit right
        /// after the SourceTV name, so they come out right only if the parser reads just the fields
        /// the flags byte selects.
        /// </summary>
        [Fact]
        public void KeywordsFollowOnlyTheExtraFieldsTheFlagsName()
        {
            // Port, SourceTV port and name, then the keywords; no Steam id.
            var reply = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, (byte)'I', 0x11 }
                .Concat(Encoding.ASCII.GetBytes("S\0M\0arma3\0Arma 3\0"))
                .Concat(new byte[] { 0x12, 0xA3, 1, 40, 0, (byte)'d', (byte)'w', 0, 0 })
                .Concat(Encoding.ASCII.GetBytes("2.18\0"))
                .Concat(new byte[] { 0x80 | 0x40 | 0x20, 0x0F, 0x09, 0x10, 0x09 })
                .Concat(Encoding.ASCII.GetBytes("TV\0bt,lt\0\0\0\0"));

            var info = new ServerInfo(reply.ToArray());

            Assert.Equal(new[] { "bt", "lt" }, info.Tags);
            Assert.True(info.Locked);
        }

        [Fact]
        public void ReplyThatIsNotInfoThrowsServerInfoException()
        {
            // The header is the same as an info reply's, but the type byte is 'D' rather than the
            // 'I' the other reply carries, so the constructor must reject it.
            var reply = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, (byte)'D', 0, 0, 0, 0 };

            Assert.Throws<ServerInfoException>(() => new ServerInfo(reply));
        }

        [Fact]
        public void SilentPortThrowsQueryException()
        {
            // The client is bound to a loopback port the system picks but never reads or replies,
            // so GetInfo gets no answer and must throw QueryException.
            using (var silent = new System.Net.Sockets.UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var query = new Query((IPEndPoint)silent.Client.LocalEndPoint))
            {
                Assert.Throws<QueryException>(() => query.GetInfo());
            }
        }
    }
}
