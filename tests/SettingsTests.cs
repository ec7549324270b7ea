/*
 * Tests how settings move between memory and settings.ini: Settings loading a handwritten ini
 * through TestLauncher.Start and writing it back, IniParser holding edits until Save, and
 * Favourites and History storing servers through a shared IniParser. Most checks of what reached
 * disk reread the file with a new IniParser.
 */
using System.IO;
using LauncherCommon.Core;
using LauncherCommon.JSON;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The ip is pasted into the JSON text unescaped, so only plain dotted addresses belong
        /// here.
        /// </summary>
        private static Server Server(string ip, int port)
        {
            return JsonConvert.DeserializeObject<Server>("{\"ip\":\"" + ip + "\",\"port\":" + port + "}");
        }

        [Fact]
        public void SettingsFillMissingKeysAndSaveFavouritesAndHistory()
        {
            // The ini leaves out HigherProcessPriority and ChangeLogSeen, and the checks below
            // show that loading writes their defaults, 1 and 0, back to the file.
            TestLauncher.Start(ini: "[General]\nModPath=C:\\Mods\n[ARMA]\nARMA3Path=C:\\Arma 3\nNoPause=1\n");

            Assert.Equal("C:\\Mods", Settings.Instance.ModPath);
            Assert.True(Settings.Instance.NoPause);
            var saved = new IniParser(TestLauncher.SettingsFile);
            Assert.Equal("1", saved.GetSetting("ARMA", "HigherProcessPriority", null));
            Assert.Equal("0", saved.GetSetting("General", "ChangeLogSeen", null));

            var server = Server("10.0.0.1", 2302);
            server.ToggleFavourite();
            Settings.Instance.History.Add(server);
            Settings.Instance.SaveSettings(false);
            // A fresh parser reads the file, so these checks prove that the favourite and the
            // history entry reached disk, with the history stored as ip:port.
            var reread = new IniParser(TestLauncher.SettingsFile);
            Assert.True(new Favourites(reread).Contains(server));
            Assert.Equal("10.0.0.1:2302", reread.GetSetting("History", "Servers", null));
        }

        [Fact]
        public void IniParserWritesNothingBeforeSave()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "; comment\n[General]\nModPath = D:\\Mods\n");
            var ini = new IniParser(path);

            // SetSetting replaces the existing value. AddSetting on a key that already exists
            // keeps E:\Mods, as the lookup below shows, and on a new section it adds the key.
            ini.SetSetting("General", "ModPath", "E:\\Mods");
            ini.AddSetting("General", "ModPath", "F:\\Mods");
            ini.AddSetting("Window", "Width", "1000");

            // Lower-case names still match, so section and key lookups ignore case.
            Assert.Equal("E:\\Mods", ini.GetSetting("general", "modpath", null));
            Assert.DoesNotContain("E:", File.ReadAllText(path));
            ini.Save();
            var reread = new IniParser(path);
            Assert.Equal("E:\\Mods", reread.GetSetting("General", "ModPath", null));
            Assert.Equal("1000", reread.GetSetting("Window", "Width", null));
        }

        [Fact]
        public void FavouriteToggleUnmarksAndHistoryKeepsNewestFirstOnce()
        {
            // Nothing is saved here: both objects share one parser, and the new Favourites below
            // reads its in-memory state.
            var ini = new IniParser(Path.GetTempFileName());
            var favourites = new Favourites(ini);
            var history = new History(ini);
            var first = Server("10.0.0.1", 2302);
            var second = Server("10.0.0.2", 2302);

            favourites.Toggle(first);
            favourites.Toggle(first);
            // Adding the first server again moves it to the front without a second entry, giving
            // first,second.
            history.Add(first);
            history.Add(second);
            history.Add(first);

            Assert.False(new Favourites(ini).Contains(first));
            Assert.Equal("10.0.0.1:2302,10.0.0.2:2302", ini.GetSetting("History", "Servers", null));
        }
    }
}
