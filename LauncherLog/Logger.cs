using System;

namespace LauncherLog
{
    /// <summary>
    /// Formats one line per call (time, level, source and message) and hands it to every handler
    /// added through LoggerHandlerManager.
    /// </summary>
    public static class Logger
    {
        public enum Level
        {
            Info,
            Error
        }

        public static void Log<T>(string message)
        {
            Log<T>(Level.Info, message);
        }

        public static void Log<T>(Level level, string message)
        {
            Write(level, typeof(T).Name, message);
        }

        /// <summary>
        /// ToString gives the exception's type, message and stack, inner exceptions included.
        /// </summary>
        public static void Log<T>(Exception e)
        {
            Write(Level.Error, typeof(T).Name, e.ToString());
        }

        public static void Log(string message)
        {
            Write(Level.Info, "Launcher", message);
        }

        public static void Log(Exception e)
        {
            Write(Level.Error, "Launcher", e.ToString());
        }

        private static void Write(Level level, string source, string message)
        {
            LoggerHandlerManager.Publish($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{level}] [{source}] {message}");
        }
    }
}
