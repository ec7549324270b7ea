using System.Collections.Generic;
using LauncherLog.Handlers;

namespace LauncherLog
{
    /// <summary>
    /// Holds the handlers every logged line goes to. Lines come from worker threads too, so
    /// publishing is serialised by one lock and each line reaches the handlers whole.
    /// </summary>
    public static class LoggerHandlerManager
    {
        private static readonly object HandlersLock = new object();

        private static readonly List<ILoggerHandler> Handlers = new List<ILoggerHandler>();

        public static void AddHandler(ILoggerHandler handler)
        {
            lock (HandlersLock)
            {
                Handlers.Add(handler);
            }
        }

        internal static void Publish(string line)
        {
            lock (HandlersLock)
            {
                foreach (var handler in Handlers)
                {
                    handler.Publish(line);
                }
            }
        }
    }
}
