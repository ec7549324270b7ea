using System;

namespace LauncherCommon.Downloader
{
    public delegate void FileDownloadedEventHandler(FileDownloadedEventArgs eventArgs);

    /// <summary>
    /// Raised once each file is in place, fetched or already right.
    /// </summary>
    public class FileDownloadedEventArgs : EventArgs
    {
        public FileDownloadedEventArgs(int filesLeft, int filesTotal, long bytesDone)
        {
            FilesLeft = filesLeft;
            FilesTotal = filesTotal;
            BytesDone = bytesDone;
        }

        public int FilesLeft { get; }

        public int FilesTotal { get; }

        public long BytesDone { get; }
    }
}
