using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using LauncherCommon.JSON;

namespace LauncherCommon.Downloader
{
    /// <summary>
    /// Fetches an HTTP mod's files into its folder over HTTP. Once every file matches its hash, a
    /// "verified" file named after the mod's hash is written in the folder.
    /// </summary>
    public class Download
    {
        private const int BufferSize = 81920;

        private readonly Mod _mod;
        private readonly string _path;
        private volatile bool _stopped;

        public Download(Mod mod, string path)
        {
            _mod = mod;
            _path = path;
        }

        public event FileDownloadingEventHandler FileDownloadingEvent;

        public event FileDownloadedEventHandler FileDownloadedEvent;

        public event Action CompleteEvent;

        public long TotalSize => _mod.Size;

        private string VerifiedFile => Path.Combine(_path, _mod.Hash);

        /// <summary>
        /// Checks the files by size only: true when all are there with the verified file, false
        /// when none of the mod is there; anything between throws DownloadException.
        /// </summary>
        public bool QuickValidate()
        {
            var present = _mod.Files.Count(file => File.Exists(FilePath(file)));
            if (present == 0 && !File.Exists(VerifiedFile))
                return false;
            if (File.Exists(VerifiedFile) && _mod.Files.All(file => File.Exists(FilePath(file)) && new FileInfo(FilePath(file)).Length == file.Size))
                return true;
            throw new DownloadException(_mod.Name + " is incomplete or out of date");
        }

        /// <summary>
        /// Fetches each file that is missing or doesn't match its hash, then writes the verified
        /// file. Blocks until done; Stop ends it early without writing the verified file.
        /// </summary>
        public void Start()
        {
            var filesDone = 0;
            long bytesDone = 0;
            using (var client = new HttpClient())
            {
                foreach (var file in _mod.Files)
                {
                    if (!Matches(file))
                    {
                        Fetch(client, file);
                        if (_stopped)
                            return;
                        if (!Matches(file))
                            throw new DownloadException(file.Path + " does not match its hash");
                    }

                    filesDone++;
                    bytesDone += file.Size;
                    FileDownloadedEvent?.Invoke(new FileDownloadedEventArgs(_mod.Files.Count - filesDone, _mod.Files.Count, bytesDone));
                }
            }

            File.WriteAllText(VerifiedFile, _mod.Version ?? "");
            CompleteEvent?.Invoke();
        }

        public void Stop()
        {
            _stopped = true;
        }

        /// <summary>
        /// A file cut short by Stop is deleted.
        /// </summary>
        private void Fetch(HttpClient client, ModFile file)
        {
            var target = FilePath(file);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            var watch = Stopwatch.StartNew();
            using (var response = client.GetAsync(new Uri(_mod.DownloadUrl, file.Download), HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
            {
                if (!response.IsSuccessStatusCode)
                    throw new DownloadException(file.Path + " could not be downloaded: " + (int)response.StatusCode);
                using (var input = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                using (var output = File.Create(target))
                {
                    var buffer = new byte[BufferSize];
                    long received = 0;
                    int read;
                    while (!_stopped && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        received += read;
                        var seconds = Math.Max(watch.Elapsed.TotalSeconds, 0.001);
                        FileDownloadingEvent?.Invoke(new FileDownloadingEventArgs(received, (long)(received / seconds)));
                    }
                }
            }

            if (_stopped)
                File.Delete(target);
        }

        private bool Matches(ModFile file)
        {
            var target = FilePath(file);
            if (!File.Exists(target) || new FileInfo(target).Length != file.Size)
                return false;
            using (var sha1 = SHA1.Create())
            using (var stream = File.OpenRead(target))
            {
                var hash = BitConverter.ToString(sha1.ComputeHash(stream)).Replace("-", "");
                return string.Equals(hash, file.Hash, StringComparison.OrdinalIgnoreCase);
            }
        }

        private string FilePath(ModFile file)
        {
            return Path.Combine(_path, file.Path);
        }
    }
}
