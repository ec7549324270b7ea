using System;

namespace LauncherCommon.Downloader
{
    public delegate void FileDownloadingEventHandler(FileDownloadingEventArgs eventArgs);

    /// <summary>
    /// Progress within the file being fetched.
    /// </summary>
    public class FileDownloadingEventArgs : EventArgs
    {
        public FileDownloadingEventArgs(long bytesReceived, long speed)
        {
            BytesReceived = bytesReceived;
            Speed = speed;
        }

        public long BytesReceived { get; }

        /// <summary>
        /// Bytes per second since the file was started
        /// </summary>
        public long Speed { get; }
    }
}
