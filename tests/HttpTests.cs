using System;
using System.Collections.Generic;
using LauncherCommon.Util;
using Xunit;

namespace Tests
{
    public class HttpTests
    {
        [Fact]
        public void PostSendsTheFormAndAnswersTheBody()
        {
            using (var server = new LocalHttpServer((request, body) => LocalHttpServer.Text("got " + body)))
            {
                var answer = Http.Post(server.Address + "data", new Dictionary<string, string> { { "uid", "a b" }, { "steamid", "7" } });

                Assert.Equal("got uid=a+b&steamid=7", answer);
            }
        }

        [Fact]
        public void Unauthorized401ThrowsHttp401StatusException()
        {
            using (var server = new LocalHttpServer((request, body) => LocalHttpServer.Text("no", 401)))
            {
                Assert.Throws<Http401StatusException>(() => Http.Post(new Uri(server.Address), new Dictionary<string, string>()));
            }
        }
    }
}
