using System.IO;

namespace LauncherLog.Handlers
{
    /// <summary>
    /// Appends to the file and flushes every line. The file is shared for reading and writing,
    /// so the log can be read (and uploaded) while the launcher still writes to it.
    /// </summary>
    public class FileLoggerHandler : ILoggerHandler
    {
        private readonly StreamWriter _writer;

        public FileLoggerHandler(string path)
        {
            var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            _writer = new StreamWriter(stream) { AutoFlush = true };
        }

        public void Publish(string line)
        {
            _writer.WriteLine(line);
        }
    }
}
