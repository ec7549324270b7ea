using System;
using System.Collections.Generic;
using System.IO;
using LauncherLog;
using LauncherLog.Handlers;
using Xunit;

namespace Tests
{
    public class LauncherLogTests
    {
        private class ListHandler : ILoggerHandler
        {
            public readonly List<string> Lines = new List<string>();

            public void Publish(string line)
            {
                Lines.Add(line);
            }
        }

        [Fact]
        public void MessageReachesEveryHandlerNamingTypeAndLevel()
        {
            var first = new ListHandler();
            var second = new ListHandler();
            LoggerHandlerManager.AddHandler(first);
            LoggerHandlerManager.AddHandler(second);

            Logger.Log<LauncherLogTests>(Logger.Level.Error, "disk full");

            foreach (var handler in new[] { first, second })
            {
                var line = Assert.Single(handler.Lines, l => l.Contains("disk full"));
                Assert.Contains("Error", line);
                Assert.Contains("LauncherLogTests", line);
            }
        }

        [Fact]
        public void FileStaysReadableAndGetsExceptionsWhileHeld()
        {
            var path = Path.GetTempFileName();
            LoggerHandlerManager.AddHandler(new FileLoggerHandler(path));
            Exception thrown;
            try
            {
                throw new InvalidOperationException("no mod path");
            }
            catch (Exception e)
            {
                thrown = e;
            }

            Logger.Log<LauncherLogTests>(thrown);
            string text;
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                text = reader.ReadToEnd();
            }
            Logger.Log<LauncherLogTests>("after the read");

            Assert.Contains("System.InvalidOperationException: no mod path", text);
            Assert.Contains(nameof(FileStaysReadableAndGetsExceptionsWhileHeld), text);
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("after the read", reader.ReadToEnd());
            }
        }
    }
}
