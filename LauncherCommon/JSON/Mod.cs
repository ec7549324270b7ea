using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Timer = System.Timers.Timer;
using LauncherCommon.ComponentModel;
using LauncherCommon.Downloader;
using LauncherCommon.Extensions;
using LauncherCommon.Input;
using LauncherCommon.Steam;
using LauncherCommon.Core;
using MahApps.Metro.Controls.Dialogs;
using LauncherCommon.Service;

namespace LauncherCommon.JSON
{
    /// <summary>
    /// Catalogue entry deserialized from JSON that also carries live install state for binding;
    /// store mods go through workshop subscription, the rest are fetched file by file into a folder
    /// named "@" plus Folder.
    /// </summary>
    public class Mod : ObservableObject
    {
        /// <summary>
        /// The DayZ mod id
        /// </summary>
        public const int DayZModId = 14;

	    /// <summary>
	    /// Starts as Loading until Initialise sets a real state.
	    /// </summary>
	    private ModStatus _modStatus = ModStatus.Loading;
        private string _progressStatus = "";
        private string _errorStatus = "";
        private Uri _website;
        private int _progressValue;
        private ICommand _downloadCommand;
        private ICommand _deleteCommand;
        private ICommand _cancelCommand;
        private ICommand _folderCommand;
        private CancellationTokenSource _cancelDownloadToken;
        private Download _download;

        public Mod() : base(true)
        {
        }

        /// <summary>
        /// The id of the mod, could be arma 2 (1), arma 2 ope (2), arma 2 asm (3) or dayz (14)
        /// Could also be another service id if NOT a steam workshop mod
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// The name of the mod (for displaying purposes)
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The hash of the mod (sha-1)
        /// Folder that contains all the files should be <workshop / modid>
        /// </summary>
        [JsonProperty("hash")]
        public string Hash { get; set; }

        /// <summary>
        /// Folder does not include the starting @
        /// </summary>
        [JsonProperty("folder")]
        public string Folder { get; set; }

        /// <summary>
        /// The download url of the mod
        /// </summary>
        [JsonProperty("download")]
        public Uri DownloadUrl { get; set; }

        /// <summary>
        /// The mod list of files, make sure you escape the urls for example if the file is called "test123 asd.pbo"
        /// then it should be "test123%20asd.pbo" in the download field
        /// For steam workshop mods, this is automatically managed
        /// </summary>
        [JsonProperty("files")]
        public List<ModFile> Files { get; set; } = new List<ModFile>();

        /// <summary>
        /// The version of the mod, this is to determine if it needs updating or not
        /// For steam workshop it is automatically managed
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// The mod website, this is automatically configured for steam workshop mods
        /// </summary>
        [JsonProperty("website")]
        public Uri Website
        {
            // For store mods any website given in the JSON is ignored and the workshop page is
            // built from the id.
            get
            {
                if (IsSteamMod)
                {
                    // Example: a Workshop value of 123 gives the URL ending "?id=123".
                    return new Uri("http://steamcommunity.com/sharedfiles/filedetails/?id=" + Workshop);
                }

                return _website;
            }
            set => _website = value;
        }

        /// <summary>
        /// The mod type (dayz for dayz, primary for arma 2, arma2asm for arma 2, arma 2 ope for arma 2 operation arrowhead)
        /// </summary>
        [JsonProperty("type")]
        public ModType Type { get; set; }

        /// <summary>
        /// This determines if it is a steam workshop mod or not, if it is not a steam workshop mod, do not set it or it will be counted as steam workshop mod
        /// </summary>
        [JsonProperty("workshop")]
        public long Workshop { get; set; }

        /// <summary>
        /// The total size of the mod, it is the size of all the files added up
        /// </summary>
        public long Size => Files.Select(f => f.Size).Sum();

        /// <summary>
        /// Disables the mod in download functions
        /// </summary>
        public bool Disabled { get; set; }

        /// <summary>
        /// Gets or sets the status of the mod
        /// </summary>
        public ModStatus ModStatus
        {
            get => _modStatus;
            set
            {
                _modStatus = value;

                // IsDownloading and IsInstalled are derived from this field, so bindings to them
                // are refreshed here too.
                OnPropertyChanged("ModStatus");
                OnPropertyChanged("IsDownloading");
                OnPropertyChanged("IsInstalled");
            }
        }

        /// <summary>
        /// Gets or sets the progress status
        /// </summary>
        public string ProgressStatus
        {
            get => _progressStatus;
            set
            {
                _progressStatus = value;
                OnPropertyChanged("ProgressStatus");
            }
        }

        /// <summary>
        /// Gets or sets the download progress
        /// </summary>
        public int ProgressValue
        {
            get => _progressValue;
            set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        /// <summary>
        /// Gets or sets the error status
        /// </summary>
        public string ErrorStatus
        {
            get => _errorStatus;
            set
            {
                _errorStatus = value;

                // Setting any non-empty error forces the Error state; clearing it to "" leaves
                // ModStatus unchanged, so the caller must set the next state itself.
                if (_errorStatus != "")
                {
                    ModStatus = ModStatus.Error;
                }

                OnPropertyChanged("HasError");
                OnPropertyChanged("ErrorStatus");
            }
        }

        /// <summary>
        /// Returns true if this is a steam workshop mod, false if it is a service mod
        /// </summary>
        public bool IsSteamMod => Workshop > 0;

        /// <summary>
        /// Returns true if the mod is currently being downloaded
        /// </summary>
        public bool IsDownloading => _modStatus == ModStatus.Downloading;

        /// <summary>
        /// Returns true if the mod is installed
        /// </summary>
        public bool IsInstalled => _modStatus == ModStatus.Installed || _modStatus == ModStatus.NeedsUpdate;

        /// <summary>
        /// Returns true if there is a download error
        /// </summary>
        public bool HasError => _modStatus == ModStatus.Error;

        /// <summary>
        /// Returns true if the mod has a website
        /// </summary>
        public bool HasWebsite => IsSteamMod || Website != null;

        /// <summary>
        /// The ICommand for downloading the mod
        /// </summary>
        public ICommand DownloadCommand => _downloadCommand ?? (_downloadCommand = new CommandHandler(Download, true));

        /// <summary>
        /// The ICommand for deleting the mod
        /// </summary>
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new CommandHandler(Delete, true));

        /// <summary>
        /// The ICommand for cancelling a mod download
        /// </summary>
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new CommandHandler(Cancel, true));

        /// <summary>
        /// The ICommand for opening the folder
        /// </summary>
        public ICommand FolderCommand => _folderCommand ?? (_folderCommand = new CommandHandler(OpenFolder, true));

        /// <summary>
        /// Works out the current state from disk or the workshop. It clears any error first, so a
        /// previous Error is replaced by whatever state is found now.
        /// </summary>
        internal void Initialise()
        {
            ErrorStatus = "";

            if (IsSteamMod)
            {
                // With Steam off, a store mod cannot be handled at all, so it is marked Disabled
                // and Download refuses it.
                if (!Settings.SteamEnabled)
                {
                    Disabled = true;
                    ModStatus = ModStatus.Disabled;
                    return;
                }

                // Workshop is positive here (IsSteamMod), so the conversion to ulong cannot fail
                // on a negative value.
                var id = Convert.ToUInt64(Workshop);

                if (SteamWorkshop.IsInstalled(id))
                {
                    ModStatus = ModStatus.Installed;
                }
                else if (SteamWorkshop.IsSubscribed(id))
                {
                    // A subscribed but not yet installed item is still being fetched by the
                    // client, so progress reporting is re-attached.
                    SteamDownloadProgress(id);
                    ModStatus = ModStatus.Downloading;
                }
                else
                {
                    ModStatus = ModStatus.NotInstalled;
                }
            }
            else
            {
                string path;

                try
                {
                    path = GetModPath();
                }
                catch (Exception ex)
                {
                    // No mod path configured counts as not installed rather than an error.
                    ModStatus = ModStatus.NotInstalled;
                    LauncherLog.Logger.Log<Mod>(ex.Message);

                    return;
                }

                // The hash file sits inside the mod folder and is named after Hash.
                var hashFilePath = Path.Combine(path, Hash);
                LauncherLog.Logger.Log<Mod>("Checking mod " + Name);

                if (!Directory.Exists(path))
                {
                    ModStatus = ModStatus.NotInstalled;
                    LauncherLog.Logger.Log<Mod>("No folder for " + Name);
                    return;
                }

                try
                {
                    LauncherLog.Logger.Log<Mod>("Quick validating " + Name);
                    // A failing quick check gives NotInstalled; only an exception reaches the
                    // fallback below.
                    ModStatus = new Download(this, path).QuickValidate() ? ModStatus.Installed : ModStatus.NotInstalled;
                }
                catch (Exception e)
                {
                    LauncherLog.Logger.Log<Mod>(e);

                    // Mod has a "verified" hash file, progress has been made
                    if (File.Exists(hashFilePath))
                    {
                        ModStatus = ModStatus.Installed;
                    } // Mod has no "verified" hash file, but the folder has been created
                    else if (Directory.Exists(path))
                    {
                        // If neither the hash file nor the folder exists, the status keeps
                        // whatever value it had before, which is Loading on first run.
                        ModStatus = ModStatus.NeedsUpdate;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the full path of the mod folder
        /// </summary>
        /// <returns></returns>
        public string GetModPath()
        {
            if (IsSteamMod)
            {
                return SteamWorkshop.GetModPath(Convert.ToUInt64(Workshop));
            }

            // Only an exact empty string is rejected here; the empty check is only on the setting,
            // and Folder is not checked.
            if (Settings.Instance.ModPath == "")
            {
                throw new ArgumentException("Mod path is not set");
            }

            return Path.Combine(Settings.Instance.ModPath, "@" + Folder);
        }

        /// <summary>
        /// Deletes the mod
        /// </summary>
        private async void Delete()
        {
            // For store mods "delete" means unsubscribing; files are left to the client.
            var title = IsSteamMod ? "Unsubscribe" : "Delete";
            var result = await DialogService.ShowMessage($"{(IsSteamMod ? $"Are you sure you want to unsubscribe from the mod: {Name}" : $"Are you sure you want to delete the mod: {Name}")}", title, MessageDialogStyle.AffirmativeAndNegative);

            if (result != MessageDialogResult.Affirmative)
            {
                return;
            }

            if (IsSteamMod)
            {
                SteamWorkshop.Unsubscribe(Convert.ToUInt64(Workshop));
                ModStatus = ModStatus.NotInstalled;
                return;
            }

            try
            {
                var path = GetModPath();

                if (!Directory.Exists(path))
                {
                    return;
                }

                // Recursive, so the whole @folder goes.
                Directory.Delete(path, true);
            }
            catch (Exception e)
            {
                LauncherLog.Logger.Log<Mod>(e);
                MessageBox.Show(e.Message);
            }

            // Reached even when deletion threw, so the status shows NotInstalled after a partial
            // delete.
            ModStatus = ModStatus.NotInstalled;
        }

        /// <summary>
        /// Downloads the mod
        /// </summary>
        public async void Download()
        {
            // Ignores repeat clicks while a download is running or being stopped.
            if (ModStatus == ModStatus.Stopping || ModStatus == ModStatus.Downloading || ModStatus == ModStatus.Disabled)
            {
                return;
            }

            Stats.ModDownload(this);

            if (IsSteamMod)
            {
                var id = Convert.ToUInt64(Workshop);

                // An installed store mod is verified instead of subscribed again, so the same
                // command also repairs it.
                if (!IsInstalled)
                {
                    SteamWorkshop.Subscribe(id);
                }
                else
                {
                    SteamWorkshop.Verify(id);
                }

                ModStatus = ModStatus.Downloading;
                SteamDownloadProgress(id);
            }
            else
            {
                // An empty file list means the catalogue came back without data, so nothing is
                // downloaded.
                if (Files.Count == 0)
                {
                    await DialogService.ShowMessage("It looks like there is a problem with the launcher services, this is NOT a problem with your launcher. Please try again later.", "Error", MessageDialogStyle.Affirmative);
                    return;
                }

                if (ModStatus == ModStatus.Downloading)
                    return;

                // Set before the task starts, so a second click meets the guard above.
                ModStatus = ModStatus.Downloading;
                ProgressStatus = "Progress: 0 files out of 0 files";
                _cancelDownloadToken = new CancellationTokenSource();
                // LongRunning keeps the blocking file loop off the shared pool threads; the token
                // only stops a task that has not started yet, and Cancel also stops the running
                // download.
                await Task.Factory.StartNew(DownloadTask, _cancelDownloadToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
        }

        /// <summary>
        /// The task which downloads the http mod
        /// </summary>
        private void DownloadTask()
        {
            // These are captured by both progress handlers, so the downloading handler can add
            // bytes in flight to the completed total.
            var fileLeft = 0;
            var totalFiles = 0;
            long bytesDone = 0;

            try
            {
                _download = new Download(this, GetModPath());
            }
            catch (Exception e)
            {
                LauncherLog.Logger.Log<Mod>(e);
                ErrorStatus = e.Message;
                LauncherLog.Logger.Log<Mod>($"Error Downloading Mod {Name} - {e.Message}");
                return;
            }

            var bytesTotal = _download.TotalSize;

            // Event handlers set bound properties from the worker thread and rely on change
            // notification reaching the UI from there.
            _download.FileDownloadedEvent += delegate (FileDownloadedEventArgs eventArgs)
            {
                fileLeft = eventArgs.FilesLeft;
                totalFiles = eventArgs.FilesTotal;
                bytesDone = eventArgs.BytesDone;

                ProgressStatus = $"Progress: {fileLeft} files out of {totalFiles} files ({bytesDone.ToBytes()}/{bytesTotal.ToBytes()})";

                try
                {
                    // Skipped at zero bytes done; division by a zero bytesTotal would give NaN,
                    // which Convert.ToInt32 rejects and the catch logs.
                    if (bytesDone > 0)
                        ProgressValue = Convert.ToInt32(Convert.ToDouble(bytesDone) / Convert.ToDouble(bytesTotal) * 100);
                }
                catch (Exception e)
                {
                    LauncherLog.Logger.Log<Mod>(e);
                }
            };

            _download.FileDownloadingEvent += delegate (FileDownloadingEventArgs eventArgs)
            {
                ProgressStatus = $"Progress: {fileLeft} files out of {totalFiles} files ({(bytesDone + eventArgs.BytesReceived).ToBytes()}/{bytesTotal.ToBytes()}) ({eventArgs.Speed.ToBytes()}/s)";

                try
                {
                    // Example: 30 MB done plus 10 MB in flight of 80 MB total gives 50.
                    ProgressValue = Convert.ToInt32(Convert.ToDouble(bytesDone + eventArgs.BytesReceived) / Convert.ToDouble(bytesTotal) * 100);
                }
                catch (Exception e)
                {
                    LauncherLog.Logger.Log<Mod>(e);
                }
            };

            _download.CompleteEvent += delegate { ModStatus = ModStatus.Installed; };
            ModStatus = ModStatus.Downloading;

            try
            {
                _download.Start();
            }
            catch (Exception e)
            {
                LauncherLog.Logger.Log<Mod>(e);
                ErrorStatus = e.Message;
            }
            finally
            {
                // Unless the download failed, the state is worked out again from disk at the end,
                // which replaces Installed from CompleteEvent or Stopping from Cancel; a failure
                // keeps its Error so the user sees it.
                if (!HasError)
                    Initialise();
            }
        }

        /// <summary>
        /// Cancels the mod download
        /// </summary>
        private void Cancel()
        {
            // The client stops fetching a workshop item once it is unsubscribed, which also ends
            // its progress reports.
            if (IsSteamMod)
            {
                SteamWorkshop.Unsubscribe(Convert.ToUInt64(Workshop));
                ModStatus = ModStatus.NotInstalled;
                return;
            }

            // Cancelling the token and stopping the Download are both needed: the token alone does
            // not stop a download already running.
            _cancelDownloadToken?.Cancel();
            _download?.Stop();
            // Stopping makes Download ignore clicks until Initialise runs in the task's finally
            // block.
            ModStatus = ModStatus.Stopping;
        }

        /// <summary>
        /// Gets the steam download progress
        /// </summary>
        /// <param name="modid"></param>
        private void SteamDownloadProgress(ulong modid)
        {
            SteamWorkshop.DownloadProgress(modid,
                (processed, total) =>
                {
                    // A zero total means the client has not reported a size yet; returning early
                    // also avoids dividing by zero.
                    if (total == 0)
                    {
                        ProgressStatus = "Waiting...";
                        return;
                    }

                    ProgressStatus = "Progress: " + (Convert.ToInt64(processed)).ToBytes() + " out of " + (Convert.ToInt64(total)).ToBytes();
                    ProgressValue = Convert.ToInt32((Convert.ToDouble(processed) / Convert.ToDouble(total)) * 100);
                }, () => { ModStatus = ModStatus.Installed; });
        }

        /// <summary>
        /// Opens the folder
        /// </summary>
        private void OpenFolder()
        {
            try
            {
                // Opens the folder in the shell. Any error, such as an unset path or a missing
                // folder, is ignored silently.
                System.Diagnostics.Process.Start(GetModPath());
            }
            catch
            {
                // ignored
            }
        }
    }
}
