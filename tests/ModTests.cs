using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LauncherCommon.Core;
using LauncherCommon.Downloader;
using LauncherCommon.JSON;
using LauncherCommon.Steam;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class ModTests
    {
        private static readonly Dictionary<string, string> Contents = new Dictionary<string, string>
        {
            { "addons/alpha.pbo", "alpha" }, { "addons/beta two.pbo", "beta" }, { "mod.cpp", "gamma" }
        };

        private static string Sha1(string text)
        {
            using (var sha1 = SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }

        private static Mod HttpMod(string address)
        {
            var files = Contents.Select(file => new ModFile
            {
                Path = file.Key, Download = file.Key.Replace(" ", "%20"), Size = file.Value.Length, Hash = Sha1(file.Value)
            });
            return new Mod { Id = 1, Name = "Test Mod", Folder = "TestMod", Hash = "modhash", DownloadUrl = new Uri(address + "mods/"), Files = files.ToList() };
        }

        private static LocalHttpServer FileServer(List<string> fetched)
        {
            return new LocalHttpServer((request, body) =>
            {
                var path = Uri.UnescapeDataString(request.Url.AbsolutePath).Substring("/mods/".Length);
                lock (fetched)
                    fetched.Add(path);
                return LocalHttpServer.Text(Contents[path]);
            });
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        [Fact]
        public void DownloadCommandFetchesTheModAndMarksItInstalled()
        {
            var stats = new List<string>();
            using (var statsServer = new LocalHttpServer((request, body) => { lock (stats) stats.Add(body); return LocalHttpServer.Text(""); }))
            using (var server = FileServer(new List<string>()))
            {
                var modPath = TestLauncher.Start(launcher: new TestLauncherSettings { StatsUri = new Uri(statsServer.Address + "stats") });
                var mod = HttpMod(server.Address);

                mod.DownloadCommand.Execute(null);

                WaitFor(() => mod.ModStatus == ModStatus.Installed && stats.Count == 1);
                Assert.Equal(new[] { "uid=" + Settings.Instance.ClientGuid, "type=moddownload", "value=1" }, stats[0].Split('&'));
                Assert.Equal("alpha", File.ReadAllText(Path.Combine(modPath, "@TestMod", "addons", "alpha.pbo")));
                Assert.True(File.Exists(Path.Combine(modPath, "@TestMod", "modhash")));
            }
        }

        [Fact]
        public void StartFetchesOnlyMissingAndWrongFilesAndCountsThem()
        {
            var folder = Path.Combine(TestLauncher.Start(), "@TestMod");
            Directory.CreateDirectory(Path.Combine(folder, "addons"));
            File.WriteAllText(Path.Combine(folder, "addons", "alpha.pbo"), "alpha");
            File.WriteAllText(Path.Combine(folder, "addons", "beta two.pbo"), "bet4");
            var fetched = new List<string>();
            var downloaded = new List<FileDownloadedEventArgs>();
            var completed = false;
            using (var server = FileServer(fetched))
            {
                var download = new Download(HttpMod(server.Address), folder);
                download.FileDownloadedEvent += downloaded.Add;
                download.CompleteEvent += () => completed = true;

                download.Start();
            }

            Assert.Equal(new[] { "addons/beta two.pbo", "mod.cpp" }, fetched);
            Assert.Equal("beta", File.ReadAllText(Path.Combine(folder, "addons", "beta two.pbo")));
            Assert.Equal(new[] { 2, 1, 0 }, downloaded.Select(e => e.FilesLeft));
            Assert.Equal(new long[] { 5, 9, 14 }, downloaded.Select(e => e.BytesDone));
            Assert.All(downloaded, e => Assert.Equal(3, e.FilesTotal));
            Assert.True(completed);
            Assert.True(File.Exists(Path.Combine(folder, "modhash")));
        }

        [Fact]
        public void StopEndsTheDownloadWithoutVerifying()
        {
            var folder = Path.Combine(TestLauncher.Start(), "@Big");
            var big = new string('x', 4 * 1024 * 1024);
            using (var server = new LocalHttpServer((request, body) => LocalHttpServer.Text(big)))
            {
                var mod = new Mod
                {
                    Name = "Big", Hash = "bighash", DownloadUrl = new Uri(server.Address),
                    Files = { new ModFile { Path = "big.pbo", Download = "big.pbo", Size = big.Length, Hash = Sha1(big) } }
                };
                var download = new Download(mod, folder);
                var completed = false;
                download.FileDownloadingEvent += e => download.Stop();
                download.CompleteEvent += () => completed = true;

                download.Start();

                Assert.False(completed);
                Assert.False(File.Exists(Path.Combine(folder, "big.pbo")));
                Assert.False(File.Exists(Path.Combine(folder, "bighash")));
            }
        }

        [Fact]
        public void InitialiseReadsQuickValidateAsNotInstalledInstalledOrNeedsUpdate()
        {
            var folder = Path.Combine(TestLauncher.Start(), "@TestMod");
            var mod = HttpMod("http://127.0.0.1/");
            Directory.CreateDirectory(Path.Combine(folder, "addons"));

            mod.Initialise();
            var empty = mod.ModStatus;
            foreach (var file in Contents)
                File.WriteAllText(Path.Combine(folder, file.Key), file.Value);
            mod.Initialise();
            var unverified = mod.ModStatus;
            File.WriteAllText(Path.Combine(folder, "modhash"), "");
            mod.Initialise();

            Assert.Equal(ModStatus.NotInstalled, empty);
            Assert.Equal(ModStatus.NeedsUpdate, unverified);
            Assert.Equal(ModStatus.Installed, mod.ModStatus);
        }

        [Fact]
        public void WorkshopModRulesSizeAndErrorStatus()
        {
            var workshop = JsonConvert.DeserializeObject<Mod>("{\"workshop\":123,\"website\":\"http://example.invalid/\"}");
            var http = HttpMod("http://127.0.0.1/");
            http.ModStatus = ModStatus.Installed;

            http.ErrorStatus = "";
            var cleared = http.ModStatus;
            http.ErrorStatus = "disk full";

            Assert.True(workshop.IsSteamMod);
            Assert.Equal("http://steamcommunity.com/sharedfiles/filedetails/?id=123", workshop.Website.ToString());
            Assert.False(http.IsSteamMod);
            Assert.Equal(14, http.Size);
            Assert.Equal(ModStatus.Installed, cleared);
            Assert.Equal(ModStatus.Error, http.ModStatus);
        }

        [Fact]
        public void WorkshopModDownloadSubscribesUntilInstalledWithAPath()
        {
            TestLauncher.Start();
            Assert.True(SteamWorkshop.Init(107410));
            var id = (ulong)new Random().Next(1, int.MaxValue);
            var mod = new Mod { Name = "Workshop Mod", Workshop = (long)id };
            var progress = new List<string>();
            mod.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "ProgressStatus")
                    lock (progress)
                        progress.Add(mod.ProgressStatus);
            };

            mod.DownloadCommand.Execute(null);

            WaitFor(() => mod.ModStatus == ModStatus.Installed);
            Assert.Contains("Progress: 1 MB out of 4 MB", progress);
            Assert.True(SteamWorkshop.IsSubscribed(id));
            Assert.True(Directory.Exists(mod.GetModPath()));
        }

        [Fact]
        public void WorkshopPathOfAnItemNotInstalledThrows()
        {
            Assert.True(SteamWorkshop.Init(107410));
            var id = (ulong)new Random().Next(1, int.MaxValue);
            SteamWorkshop.Subscribe(id);

            Assert.Throws<SteamWorkshopException>(() => SteamWorkshop.GetModPath(id));
            SteamWorkshop.Unsubscribe(id);
            Assert.False(SteamWorkshop.IsSubscribed(id));
        }
    }
}
