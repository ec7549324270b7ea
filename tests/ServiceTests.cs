/*
 * Checks the log uploader and the change log against a LocalHttpServer whose handler returns
 * canned text. Each test starts the server first, because TestLauncher.Start needs server.Address
 * to put the log-bin or change-log URI into the launcher settings. The test then calls the service
 * and checks its return value, its exception or the saved settings.ini.
 */
using System;
using System.IO;
using LauncherCommon.Core;
using LauncherCommon.LogUploader;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        [Fact]
        public void LogUploadPostsTheTextAndAnswersTheAddress()
        {
            var log = Path.GetTempFileName();
            File.WriteAllText(log, "line one");
            // The address comes back only when the posted body is exactly text=line+one, the
            // form-encoded file content, so any other encoding makes the assertion below fail.
            using (var server = new LocalHttpServer((request, body) =>
                       LocalHttpServer.Text(body == "text=line+one" ? "http://127.0.0.1/logbin/1\n" : "")))
            {
                TestLauncher.Start(launcher: new TestLauncherSettings { LogBinUri = new Uri(server.Address + "logbin") });

                // The expected value lacks the server's trailing newline, so Send has to return
                // the address trimmed.
                Assert.Equal("http://127.0.0.1/logbin/1", Upload.Send(log));
            }
        }

        [Fact]
        public void LogBinAnsweringNoAddressThrowsLogBinException()
        {
            var log = Path.GetTempFileName();
            using (var server = new LocalHttpServer((request, body) => LocalHttpServer.Text("error")))
            {
                TestLauncher.Start(launcher: new TestLauncherSettings { LogBinUri = new Uri(server.Address) });

                Assert.Throws<LogBinException>(() => Upload.Send(log));
            }
        }

        [Fact]
        public void ChangeLogTopicsAreNewUntilSeenAndTheSeenCountIsSaved()
        {
            var topics = "[{\"title\":\"One\",\"text\":\"a\"},{\"title\":\"Two\",\"text\":\"b\"}]";
            using (var server = new LocalHttpServer((request, body) => LocalHttpServer.Text(topics)))
            {
                TestLauncher.Start(launcher: new TestLauncherSettings { ChangeLogUri = new Uri(server.Address) });
                // Topics is static and outlives a single test, so it is emptied before Load to
                // count only this server's two topics.
                ChangeLog.Topics.Clear();

                ChangeLog.Load();
                var before = ChangeLog.NewTopics;
                ChangeLog.MarkSeen();

                Assert.True(before);
                Assert.False(ChangeLog.NewTopics);
                // The saved seen count is 2, the number of topics in the JSON above.
                Assert.Equal("2", new IniParser(TestLauncher.SettingsFile).GetSetting("General", "ChangeLogSeen", null));
            }
        }
    }
}
