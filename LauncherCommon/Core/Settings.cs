/*
 * Holds the launcher's static startup state and a single settings object that is backed by
 * settings.ini. Load must run first: it stores the launcher description that IsArma2, IsArma3 and
 * the constructor read, sets up logging, shows a loading window, builds Instance, initialises
 * Steam and the data, and subscribes handlers to LauncherLoadedEvent. Loaded later raises that
 * event, which closes the window and hands a command-line argument to the server parser. Property
 * setters write into the in-memory ini, and the file changes only when Save runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using LauncherCommon.ComponentModel;
using LauncherCommon.Input;
using LauncherCommon.JSON;
using LauncherCommon.LogUploader;
using LauncherCommon.Steam;
using LauncherCommon.Util;
using LauncherCommon.Window;
using LauncherLog;
using LauncherLog.Handlers;
using static LauncherLog.Logger;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace LauncherCommon.Core
{
	public class Settings : ObservableObject
	{
		#region Vars

		/// <summary>
		/// Assigned only inside Load, so it stays null until Load has built the settings object.
		/// </summary>
		public static Settings Instance { get; private set; }
		/// <summary>
		/// Set before anything else in Load, because the constructor and the Is* properties read
		/// it.
		/// </summary>
		public static ILauncherSettings LauncherSettings { get; private set; }
		public static bool SteamEnabled { get; private set; }
		public static string Logfile { get; private set; }

		public static bool Debug = false;

		private bool _use64Bit;
		private bool _higherProcessPriority;
		private bool _noSplash;
		private bool _noPause;
		private bool _showScriptErrors;
		private bool _windowMode;
		private int _windowX;
		private int _windowY;
		private bool _launchDayZModAsSteamApp;
		private bool _prefetchMission;

		private int _changelogSeen;

		private const string SettingsFilename = "settings.ini";
		private readonly IniParser _iniFile;

		#endregion

		public static bool IsArma2
		{
			get { return LauncherSettings.Arma2; }
		}

		public static bool IsArma3
		{
			get { return LauncherSettings.Arma3; }
		}

		public static bool IsBoth
		{
			get { return IsArma2 && IsArma3; }
		}

		/// <summary>
		/// True for both CustomLauncher and PrivateLauncher. The changelog check in Load excludes
		/// only CustomLauncher.
		/// </summary>
		public static bool IsCustomLauncher
		{
			get { return LauncherSettings.Launcher == Launcher.CustomLauncher || LauncherSettings.Launcher == Launcher.PrivateLauncher; }
		}

		/// <summary>
		/// Loaded raises this event, and the handlers run in the order Load added them.
		/// </summary>
		public static event LauncherLoadedEventHandler LauncherLoadedEvent;

		#region Init
		/// <summary>
		/// The Settings constructor runs after logging is ready, so any path lookup failures it
		/// logs reach output.log. The data and server steps come after Steam init, so SteamEnabled
		/// is already decided when they run.
		/// </summary>
		public static void Load(ILauncherSettings launcher)
		{
			LauncherSettings = launcher;

			AppDomain.CurrentDomain.UnhandledException += UnhandledException;

			LoggerHandlerManager.AddHandler(new ConsoleLoggerHandler());

			// The log sits next to the entry executable. It is deleted before the file handler is
			// added so that each run starts a fresh log, and a failed delete, for example on a
			// locked file, is ignored.
			Logfile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) ?? "", "output.log");
			if(File.Exists(Logfile))
			{
				try
				{
					File.Delete(Logfile);
				}
				catch
				{
					// Ignored
				}
			}
			LoggerHandlerManager.AddHandler(new FileLoggerHandler(Logfile));

			// The loading window stays open until the first LauncherLoadedEvent handler closes it.
			Loading loading = new Loading();
			loading.Show();

			Logger.Log<Settings>("Loading settings");

			Instance = new Settings();
			// NoSteam skips Steam init, so SteamEnabled stays false. A failed init shows a message
			// only when Steam is Required; otherwise it only leaves SteamEnabled false.
			if(LauncherSettings.Steam != SteamUsage.NoSteam)
			{
				Logger.Log<Settings>("Steam Init");
				SteamEnabled = Steam.SteamWorkshop.Init(LauncherSettings.AppId);

				if(!SteamEnabled && LauncherSettings.Steam == SteamUsage.Required)
				{
					Logger.Log<Settings>(Logger.Level.Error, "Steam init failed");
					MessageBox.Show("It looks like Steam isn't running or you dont own ARMA 3, the launcher will still work but you will not be able to download/play with Steam mods.");
				}
			}

			Logger.Log<Settings>("Getting JSON data");
			Data.GetData();

			Logger.Log<Settings>("Checking launcher verson");
			Data.CheckVersion();

			Logger.Log<Settings>("Init mods");
			Data.InitialiseMods();

			Logger.Log<Settings>("Downloading changelog");
			ChangeLog.Load();

			Logger.Log<Settings>("Start server querying");
			QueryManager.ProcessServers();

			// A registration failure, such as denied write access to HKEY_CLASSES_ROOT, is logged
			// and startup continues.
			if(LauncherSettings.UseCustomProtocol)
			{
				try
				{
					AddRegistryProtocol();
				}
				catch(Exception e)
				{
					Logger.Log<Settings>(e);
				}
			}

			LauncherLoadedEvent += delegate
			{
				loading.Close();
				if(LauncherSettings.Launcher != Launcher.CustomLauncher && ChangeLog.NewTopics)
					Root.Instance.ChangeLogFlyoutIsOpen = true;
			};
			// args[0] is the program itself, so a protocol link passed through "%1" arrives as
			// args[1].
			string[] args = Environment.GetCommandLineArgs();
			if(args.Length < 2)
				return;
			
			LauncherLoadedEvent += delegate
				{
					// The argument is parsed on a background task, so the handler returns without
					// waiting for it.
					Task.Factory.StartNew(() => JSON.Server.Parse(args[1]));
				};
		}

		/// <summary>
		/// Reports and logs the exception when the object is one, shows a message, then ends the
		/// process with exit code 0.
		/// </summary>
		private static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var ex = e.ExceptionObject as Exception;
			if(ex != null)
			{
				Stats.SendError(ex);
				Logger.Log<Settings>(ex);
			}

			MessageBox.Show("There was an error that could not be recovered from.", "Error");
			Environment.Exit(0);
		}


		/// <summary>
		/// The command is built as the quoted executable path followed by a quoted "%1". For
		/// C:\L\launcher.exe that gives "C:\L\launcher.exe" "%1".
		/// </summary>
		private static void AddRegistryProtocol()
		{
			Logger.Log<Settings>("AddRegistryProtocol");
			string appPath = Assembly.GetEntryAssembly().Location;
			if(appPath == null)
				return;
			string protocolName = LauncherSettings.CustomProtocol;
			string protocolCommand = "\"" + appPath + "\" \"%1\"";
			RegistryKey existingProtocol = Registry.ClassesRoot.OpenSubKey(protocolName);

			// An existing registration is kept only if its command is exactly this executable,
			// quoted, plus " \"%1\""; a different path (for example after moving the launcher)
			// causes it to be rewritten.
			if(existingProtocol != null)
			{
				string existingCommand;
				using(existingProtocol)
				using(RegistryKey command = existingProtocol.OpenSubKey(@"Shell\Open\Command"))
					existingCommand = command?.GetValue("").ToString();
				if(existingCommand != protocolCommand)
				{
					// Clearing the reference sends control on to CreateSubKey, which opens the
					// existing key and overwrites its values.
					existingProtocol = null;
					Logger.Log<Settings>("Removing registry, appPath doesnt match: " + appPath + ", " + existingCommand);
				}
			}

			if(existingProtocol != null)
				return;

			RegistryKey protocolKey = Registry.ClassesRoot.CreateSubKey(protocolName);
			if(protocolKey == null)
				return;
			protocolKey.SetValue(string.Empty, "URL: Launcher Protcol");
			protocolKey.SetValue("URL Protocol", string.Empty);
			using(RegistryKey icon = protocolKey.CreateSubKey("DefaultIcon"))
				icon?.SetValue("", appPath);

			RegistryKey subkey = protocolKey.CreateSubKey(@"Shell\Open\Command");
			// The parent handle is closed here, while subkey stays a separate open handle until
			// its using block ends.
			protocolKey.Close();
			if(subkey == null)
				return;
			// The same command as the comparison above, or the key would be rewritten on every
			// start.
			using(subkey)
				subkey.SetValue("", protocolCommand);

			Logger.Log<Settings>("Writing to registry: " + appPath);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Reads the product version from the file resource of the entry executable.
		/// </summary>
		public string Version
		{
			get
			{
				Assembly entry = Assembly.GetEntryAssembly();
				return entry.Location == null ? "0.0.0.0" : FileVersionInfo.GetVersionInfo(entry.Location).ProductVersion;
			}
		}

		public static Uri NewsUrl
		{
			get { return LauncherSettings.NewsUri; }
		}

		public static Uri AdsUrl
		{
			get { return LauncherSettings.AdUri; }
		}

		public static bool ShowPerfBuilds
		{
			get { return LauncherSettings.ShowPerfBuilds; }
		}

		/// <summary>
		/// True only when settings.ini was absent at construction. The Find*Path methods use it to
		/// decide whether to show their not-found messages.
		/// </summary>
		public bool FirstOpen { get; }

		/// <summary>
		/// Each setter updates the field and the in-memory ini together, so the value reaches disk
		/// only on a later Save.
		/// </summary>
		public string ModPath
		{
			get { return _modPath; }
			set
			{
				_modPath = value;
				_iniFile.SetSetting("General", "ModPath", value);
				OnPropertyChanged("ModPath");
			}
		}

		public string Arma2Path
		{
			get { return _arma2Path; }
			set
			{
				_arma2Path = value;
				_iniFile.SetSetting("ARMA", "ARMA2Path", value);
				OnPropertyChanged("Arma2Path");
			}
		}

		public string Arma2Profile
		{
			get { return _arma2Profile; }
			set
			{
				_arma2Profile = value;
				_iniFile.SetSetting("ARMA", "ARMA2Profile", value);
				OnPropertyChanged("Arma2Profile");
			}
		}

		public string Arma3Path
		{
			get { return _arma3Path; }
			set
			{
				_arma3Path = value;
				_iniFile.SetSetting("ARMA", "ARMA3Path", value);
				OnPropertyChanged("Arma3Path");
			}
		}

		public string Arma3Profile
		{
			get { return _arma3Profile; }
			set
			{
				_arma3Profile = value;
				_iniFile.SetSetting("ARMA", "ARMA3Profile", value);
				OnPropertyChanged("Arma3Profile");
			}
		}

		public string AdditionalParams
		{
			get { return _additionalParams; }
			set
			{
				_additionalParams = value;
				_iniFile.SetSetting("ARMA", "AdditionalParams", value);
				OnPropertyChanged("AdditionalParams");
			}
		}

		public bool Use64Bit
		{
			get { return _use64Bit; }
			set
			{
				_use64Bit = value;
				// Booleans are stored as "1" or "0", and the constructor treats anything other
				// than "1" as false.
				_iniFile.SetSetting("ARMA", "Use64Bit", value ? "1" : "0");
				OnPropertyChanged("Use64Bit");
			}
		}

		public bool HigherProcessPriority
		{
			get { return _higherProcessPriority; }
			set
			{
				_higherProcessPriority = value;
				_iniFile.SetSetting("ARMA", "HigherProcessPriority", value ? "1" : "0");
				OnPropertyChanged("HigherProcessPriority");
			}
		}

		public bool NoSplash
		{
			get { return _noSplash; }
			set
			{
				_noSplash = value;
				_iniFile.SetSetting("ARMA", "NoSplash", value ? "1" : "0");
				OnPropertyChanged("NoSplash");
			}
		}

		/// <summary>
		/// The initial true is replaced in the constructor, which reads the key with a default of
		/// "0".
		/// </summary>
		private bool _noLogs = true;
		public bool NoLogs
		{
			get { return _noLogs; }
			set
			{
				_noLogs = value;
				_iniFile.SetSetting("ARMA", "NoLogs", value ? "1" : "0");
				OnPropertyChanged("NoLogs");
			}
		}

		public bool NoPause
		{
			get { return _noPause; }
			set
			{
				_noPause = value;
				_iniFile.SetSetting("ARMA", "NoPause", value ? "1" : "0");
				OnPropertyChanged("NoPause");
			}
		}

		public bool ShowScriptErrors
		{
			get { return _showScriptErrors; }
			set
			{
				_showScriptErrors = value;
				_iniFile.SetSetting("ARMA", "ShowScriptErrors", value ? "1" : "0");
				OnPropertyChanged("ShowScriptErrors");
			}
		}

		public bool WindowMode
		{
			get { return _windowMode; }
			set
			{
				_windowMode = value;
				_iniFile.SetSetting("ARMA", "WindowMode", value ? "1" : "0");
				OnPropertyChanged("WindowMode");
			}
		}

		public Favourites Favourites { get; }
		public History History { get; }

		private string _lastPassword = "";
		/// <summary>
		/// No property-change notification is raised here, unlike the path and flag setters, so
		/// bound views do not see updates.
		/// </summary>
		public string LastPassword
		{
			get { return _lastPassword; }
			set
			{
				_lastPassword = value;
				_iniFile.SetSetting("General", "LastPassword", _lastPassword);
			}
		}

		private string _clientGuid = "";
		public string ClientGuid
		{
			get { return _clientGuid; }
			set
			{
				_clientGuid = value;
				_iniFile.SetSetting("General", "GUID", _clientGuid);
			}
		}

		private int _windowWidth = 1000;
		public int WindowWidth
		{
			get { return _windowWidth; }
			set
			{
				_windowWidth = value;
				_iniFile.SetSetting("Window", "Width", _windowWidth.ToString());
			}
		}

		private int _windowHeight = 825;
		public int WindowHeight
		{
			get { return _windowHeight; }
			set
			{
				_windowHeight = value;
				_iniFile.SetSetting("Window", "Height", _windowHeight.ToString());
			}
		}

		public int WindowX
		{
			get { return _windowX; }
			set
			{
				_windowX = value;
				_iniFile.SetSetting("Window", "X", _windowX.ToString());
			}
		}

		public int WindowY
		{
			get { return _windowY; }
			set
			{
				_windowY = value;
				_iniFile.SetSetting("Window", "Y", _windowY.ToString());
			}
		}

		public bool LaunchDayZModAsSteamApp
		{
			get { return _launchDayZModAsSteamApp; }
			set
			{
				_launchDayZModAsSteamApp = value;
				_iniFile.SetSetting("ARMA", "LaunchDayZModAsSteamApp", value ? "1" : "0");
				OnPropertyChanged("LaunchDayZModAsSteamApp");
			}
		}

		public bool PrefetchMission
		{
			get { return _prefetchMission; }
			set
			{
				_prefetchMission = value;
				_iniFile.SetSetting("General", "PrefetchMission", value ? "1" : "0");
				OnPropertyChanged("PrefetchMission");
			}
		}

		/// <summary>
		/// This setter saves the whole ini file at once, including any other settings still
		/// pending.
		/// </summary>
		public int ChangeLogSeen
		{
			get { return _changelogSeen; }
			set
			{
				_changelogSeen = value;
				_iniFile.SetSetting("General", "ChangeLogSeen", _changelogSeen.ToString());
				_iniFile.Save();
			}
		}

		public string AppPath { get; }

		public string SteamPath { get; }

		public ObservableCollection<PerfBuild> PerfBuilds => Data.PerfBuilds;

		public List<string> Arma2Profiles { get; }

		public List<string> Arma3Profiles { get; }

		#endregion

		#region strings

		private string _modPath = "";
		private string _arma2Path = "";
		private string _arma2Profile = "";
		private string _arma3Path = "";
		private string _arma3Profile = "";
		private string _additionalParams = "";

		#endregion

		#region registries

		/// <summary>
		/// Keyed first by game, then by the "x86" or "x64" string from GetBitness. Steam has the
		/// same path under both keys.
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, string>> _regkeys = new Dictionary<string, Dictionary<string, string>>
		{
			{
				"arma3", new Dictionary < string, string >
				{
					{ "x86", @"SOFTWARE\Bohemia Interactive\ArmA 3" },
					{ "x64", @"SOFTWARE\Wow6432Node\Bohemia Interactive\arma 3"}
				}
			},
			{
				"arma2", new Dictionary < string, string >
				{
					{ "x86", @"SOFTWARE\Bohemia Interactive Studio\ArmA 2" },
					{ "x64", @"SOFTWARE\Wow6432Node\Bohemia Interactive Studio\ArmA 2"}
				}
			},
			{
				"arma2oa", new Dictionary < string, string >
				{
					{ "x86", @"SOFTWARE\Bohemia Interactive Studio\ArmA 2 OA" },
					{ "x64", @"SOFTWARE\Wow6432Node\Bohemia Interactive Studio\ArmA 2 OA"}
				}
			},
			{
				"steam", new Dictionary < string, string >
				{
					{ "x86", @"SOFTWARE\Valve\Steam" },
					{ "x64", @"SOFTWARE\Valve\Steam"}
				}
			}
		};

		#endregion

		#region Constructor

		/// <summary>
		/// Reading each value through its setter writes it back into the ini. As a result, defaults
		/// and detected paths join the file at the final Save.
		/// </summary>
		private Settings() : base(true)
		{
			AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string settingsFile = Path.Combine(AppPath ?? "", SettingsFilename);
			FirstOpen = !File.Exists(settingsFile);

			// A new file is filled with defaults by CreateIniFile. An existing file is only
			// parsed.
			_iniFile = !File.Exists(settingsFile) ? CreateIniFile(settingsFile) : new IniParser(settingsFile);
			SteamPath = FindSteamPath();

			if(IsArma2)
			{
				// An empty stored path triggers a registry lookup, and a found path is stored back
				// through the setter.
				Arma2Path = _iniFile.GetSetting("ARMA", "ARMA2Path", "");
				if(Arma2Path == "")
				{
					Arma2Path = FindArma2Path();
				}
				// The selected profile is read as stored and is not checked against this list.
				Arma2Profiles = LoadProfiles(new[] {"Arma 2", "ArmA 2 Other Profiles"}, "ArmA2OAProfile");
				Arma2Profile = _iniFile.GetSetting("ARMA", "ARMA2Profile", "");
			}
			if(IsArma3)
			{
				Arma3Path = _iniFile.GetSetting("ARMA", "ARMA3Path", "");
				if(Arma3Path == "")
				{
					Arma3Path = FindArma3Path();
				}
				Arma3Profiles = LoadProfiles(new[] { "Arma 3", "Arma 3 - Other Profiles" }, "Arma3Profile");
				Arma3Profile = _iniFile.GetSetting("ARMA", "ARMA3Profile", "");
			}
			ModPath = _iniFile.GetSetting("General", "ModPath", "");

			if(ModPath == "")
			{
				ModPath = FindModPath();
			}

			try
			{
				// Each fallback in a catch block matches the default passed to GetSetting.
				Use64Bit = _iniFile.GetSetting("ARMA", "Use64Bit", "1") == "1";
			}
			catch
			{
				Use64Bit = true;
			}

			try
			{
				HigherProcessPriority = _iniFile.GetSetting("ARMA", "HigherProcessPriority", "1") == "1";
			}
			catch
			{
				HigherProcessPriority = true;
			}

			try
			{
				// A new file holds NoSplash "0" from CreateIniFile, so this "1" default applies
				// only when the key is missing from an existing file.
				NoSplash = _iniFile.GetSetting("ARMA", "NoSplash", "1") == "1";
			}
			catch
			{
				NoSplash = true;
			}

			try
			{
				NoLogs = _iniFile.GetSetting("ARMA", "NoLogs", "0") == "1";
			}
			catch
			{
				NoLogs = false;
			}

			try
			{
				NoPause = _iniFile.GetSetting("ARMA", "NoPause", "0") == "1";
			}
			catch
			{
				NoPause = false;
			}

			try
			{
				ShowScriptErrors = _iniFile.GetSetting("ARMA", "ShowScriptErrors", "0") == "1";
			}
			catch
			{
				ShowScriptErrors = false;
			}

			try
			{
				WindowMode = _iniFile.GetSetting("ARMA", "WindowMode", "0") == "1";
			}
			catch
			{
				WindowMode = false;
			}

			try
			{
				AdditionalParams = _iniFile.GetSetting("ARMA", "AdditionalParams", "");
			}
			catch
			{
				AdditionalParams = "";
			}

			try
			{
				LastPassword = _iniFile.GetSetting("General", "LastPassword", "");
			}
			catch
			{
				LastPassword = "";
			}

			try
			{
				// A missing key yields a new GUID, and the setter records it, so the same GUID is
				// read on later runs once saved.
				ClientGuid = _iniFile.GetSetting("General", "GUID", Guid.NewGuid().ToString());
			}
			catch
			{
				// A missing key gets a fresh GUID through the default above, as does a failed read.
				ClientGuid = Guid.NewGuid().ToString();
			}

			try
			{
				// A missing key returns "", and Convert.ToInt32("") throws a FormatException, so
				// the height becomes 825.
				WindowHeight = Convert.ToInt32(_iniFile.GetSetting("Window", "Height", ""));
			}
			catch
			{
				WindowHeight = 825;
			}

			try
			{
				WindowWidth = Convert.ToInt32(_iniFile.GetSetting("Window", "Width", ""));
			}
			catch
			{
				WindowWidth = 1000;
			}

			try
			{
				// CreateIniFile writes no X or Y, so on first run these throw on "" and fall back
				// to 0.
				WindowX = Convert.ToInt32(_iniFile.GetSetting("Window", "X", ""));
			}
			catch
			{
				WindowX = 0;
			}

			try
			{
				WindowY = Convert.ToInt32(_iniFile.GetSetting("Window", "Y", ""));
			}
			catch
			{
				WindowY = 0;
			}

			try
			{
				LaunchDayZModAsSteamApp = _iniFile.GetSetting("ARMA", "LaunchDayZModAsSteamApp", "0") == "1";
			}
			catch
			{
				LaunchDayZModAsSteamApp = false;
			}

			try
			{
				PrefetchMission = _iniFile.GetSetting("General", "PrefetchMission", "1") == "1";
			}
			catch
			{
				PrefetchMission = true;
			}

			try
			{
				// Because the ChangeLogSeen setter saves, the file is written here as well as at
				// the end of the constructor.
				ChangeLogSeen = Convert.ToInt32(_iniFile.GetSetting("General", "ChangeLogSeen", "0"));
			}
			catch
			{
				ChangeLogSeen = 0;
			}

			// Favourites and History are given the same parser, so their changes share its saves.
			Favourites = new Favourites(_iniFile);
			History = new History(_iniFile);

			_iniFile.Save();
		}

		/// <summary>
		/// Collects profile names from folders under the user's Documents folder, searching
		/// subdirectories too. Entry "" always comes first and duplicates are skipped. For example,
		/// My%20Name.vars.Arma3Profile loses its extension, is cut at the first dot to My%20Name,
		/// and URL-decodes to My Name.
		/// </summary>
		private List<string> LoadProfiles(IEnumerable<string> foldernames, string ext)
		{
			List<string> profiles = new List<string>() { "" };
			foreach (var foldername in foldernames)
			{
				string profilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), foldername);
				if(!Directory.Exists(profilePath))
					continue;
				foreach(var profile in Directory.EnumerateFiles(profilePath, "*." + ext, SearchOption.AllDirectories))
				{
					string name = Path.GetFileNameWithoutExtension(profile);
					if(name != null)
					{
						int dotIndex = name.IndexOf('.');
						if(dotIndex >= 0)
						{
							name = name.Substring(0, dotIndex);
						}
						name = WebUtility.UrlDecode(name);
						if(name != null && !profiles.Contains(name))
							profiles.Add(name);
					}
				}
			}
			return profiles;
		}

		/// <summary>
		/// A missing key is routed through the catch by the throw, as is a missing MAIN value
		/// through its null ToString. Both cases log, show a message only on first open, and return
		/// "".
		/// </summary>
		public string FindArma2Path()
		{
			try
			{
				RegistryKey arma2 = Registry.LocalMachine.OpenSubKey(_regkeys["arma2"][GetBitness()]);
				if (arma2 != null)
				{
					using (arma2) return arma2.GetValue("MAIN").ToString();
				}
				throw new Exception();
			}
			catch (Exception ex)
			{
				Logger.Log<Settings>(ex);
				if (FirstOpen)
				{
					MessageBox.Show("Unable to locate Arma2 install. Please open ARMA2 directly from Steam or enter the path manually.");
				}
				return "";
			}
		}
		/// <summary>
		/// Follows the same steps as FindArma2Path, using the arma2oa registry entry.
		/// </summary>
		public string FindArma2OaPath()
		{
			try
			{
				RegistryKey arma2oa = Registry.LocalMachine.OpenSubKey(_regkeys["arma2oa"][GetBitness()]);
				if (arma2oa != null)
				{
					using (arma2oa) return arma2oa.GetValue("MAIN").ToString();
				}
				throw new Exception();
			}
			catch (Exception ex)
			{
				Logger.Log<Settings>(ex);
				if (FirstOpen)
				{
					MessageBox.Show("Unable to locate Arma2OA install. Please open ARMA2OA directly from Steam or enter the path manually.");
				}
				return "";
			}
		}

		public static string FindSteamPath()
		{
			try
			{
				// Registry.GetValue returns null when the key does not exist, so SteamPath can be
				// null as well as "" or a path.
				return Registry.GetValue("HKEY_CURRENT_USER\\Software\\Valve\\Steam", "SteamExe", "") as string;
			}
			catch (Exception ex)
			{
				Logger.Log<Settings>(ex);
				return "";
			}
		}

		public string FindArma3Path()
		{
			try
			{
				RegistryKey arma3 = Registry.LocalMachine.OpenSubKey(_regkeys["arma3"][GetBitness()]);
				if (arma3 != null)
				{
					using (arma3) return arma3.GetValue("MAIN").ToString();
				}
				throw new Exception();
			}
			catch (Exception ex)
			{
				Logger.Log<Settings>(ex);
				if (FirstOpen)
				{
					MessageBox.Show("Unable to locate ARMA3 install. Please open ARMA3 directly from Steam or enter the path manually.");
				}
				return "";
			}
		}

		/// <summary>
		/// Returns the launcher description's default. The catch covers only exceptions thrown by
		/// that getter.
		/// </summary>
		public string FindModPath()
		{
			try
			{
				return LauncherSettings.DefaultModPath;
			}
			catch (Exception ex)
			{
				Logger.Log<Settings>(ex);
				MessageBox.Show("Unable to locate Mods directory install, please manually enter the path.");
				return "";
			}
		}

		#endregion

		#region Ini file

		/// <summary>
		/// The handle from File.Create is disposed at once so that the parser can open the file.
		/// Use64Bit is written only for Arma 3 launchers.
		/// </summary>
		private static IniParser CreateIniFile(string settingsFile)
		{
			using(File.Create(settingsFile))
			{ }
			var iniFile = new IniParser(settingsFile);

			iniFile.AddSetting("General", "ModPath", "");
			iniFile.AddSetting("General", "LastPassword", "");
			iniFile.AddSetting("General", "GUID", Guid.NewGuid().ToString());
			iniFile.AddSetting("General", "PrefetchMission", "1");
			iniFile.AddSetting("General", "ChangeLogSeen", "0");

			// Arma Settings
			if (IsArma2)
			{
				iniFile.AddSetting("ARMA", "ARMA2Path", "");
				iniFile.AddSetting("ARMA", "ARMA2Profile", "");
			}
			if (IsArma3)
			{
				iniFile.AddSetting("ARMA", "ARMA3Path", "");
				iniFile.AddSetting("ARMA", "ARMA3Profile", "");
				iniFile.AddSetting("ARMA", "Use64Bit", "1");
			}
			iniFile.AddSetting("ARMA", "HigherProcessPriority", "1");
			iniFile.AddSetting("ARMA", "NoSplash", "0");
			iniFile.AddSetting("ARMA", "NoLogs", "0");
			iniFile.AddSetting("ARMA", "NoPause", "0");
			iniFile.AddSetting("ARMA", "ShowScriptErrors", "0");
			iniFile.AddSetting("ARMA", "WindowMode", "0");
			iniFile.AddSetting("ARMA", "AdditionalParams", "");
			iniFile.AddSetting("ARMA", "LaunchDayZModAsSteamApp", "0");

			iniFile.AddSetting("Window", "Width", "1000");
			iniFile.AddSetting("Window", "Height", "825");

			iniFile.Save();

			return iniFile;
		}

		public void SaveSettings()
		{
			SaveSettings(true);
		}

		/// <summary>
		/// Passing true also reinitialises the mods and refreshes the server view, so a changed mod
		/// path shows up in the list.
		/// </summary>
		public void SaveSettings(bool refreshmods)
		{
			_iniFile.Save();
			if(!refreshmods)
				return;
			Data.InitialiseMods();
			Data.ServersCollectionView.Refresh();
		}
		#endregion

		#region Commands

		public ICommand SaveSettingsCommand
		{
			// Each command is created on first access and then reused by every later binding.
			get { return _saveSettingsCommand ?? (_saveSettingsCommand = new CommandHandler(SaveSettings, true)); }
		}

		public ICommand OpenModsCommand
		{
			get { return _openModsCommand ?? (_openModsCommand = new CommandHandler(OpenModsDirectory, true)); }
		}

		public ICommand LaunchUpdaterCommand
		{
			get { return _launchUpdaterCommand ?? (_launchUpdaterCommand = new CommandHandler(LaunchUpdater, true)); }
		}

		public ICommand BrowseModPathCommand
		{
			get { return _browseModPathCommand ?? (_browseModPathCommand = new CommandHandler(BrowseForModPath, true)); }
		}

		public ICommand BrowseArma2PathCommand
		{
			get { return _browseArma2PathCommand ?? (_browseArma2PathCommand = new CommandHandler(BrowseForArma2Path, true)); }
		}

		public ICommand BrowseArma3PathCommand
		{
			get { return _browseArma3PathCommand ?? (_browseArma3PathCommand = new CommandHandler(BrowseForArma3Path, true)); }
		}

		public ICommand UploadLauncherLogCommand
		{
			get { return _uploadLauncherLogCommand ?? (_uploadLauncherLogCommand = new CommandHandler(UploadLauncherLog, true)); }
		}

		public ICommand UploadArma2LogCommand
		{
			get { return _uploadArma2LogCommand ?? (_uploadArma2LogCommand = new CommandHandler(UploadArma2Log, true)); }
		}

		public ICommand UploadArma3LogCommand
		{
			get { return _uploadArma3LogCommand ?? (_uploadArma3LogCommand = new CommandHandler(UploadArma3Log, true)); }
		}

		private ICommand _saveSettingsCommand;
		private ICommand _openModsCommand;
		private ICommand _launchUpdaterCommand;
		private ICommand _browseModPathCommand;
		private ICommand _browseArma2PathCommand;
		private ICommand _browseArma3PathCommand;
		private ICommand _uploadLauncherLogCommand;
		private ICommand _uploadArma2LogCommand;
		private ICommand _uploadArma3LogCommand;

		#endregion
		/// <summary>
		/// Opens the mods' directory in File Explorer.
		/// </summary>
		private void OpenModsDirectory()
		{
			// A blank mod path does nothing. Otherwise the directory path is passed to
			// Process.Start, which opens it in the shell.
			if(String.IsNullOrWhiteSpace(_modPath))
				return;
			Process.Start(_modPath);
		}

		public static void LaunchUpdater()
		{
			Logger.Log<Settings>("Update Launcher");
			Updater.Run();
		}

		/// <summary>
		/// Gets a string representing whether to use x86 or x64.
		/// </summary>
		/// <returns>"x86" or "x64".</returns>
		public string GetBitness()
		{
			// The pointer size reflects the running process, not the OS, so a 32-bit process gets
			// "x86". Any other size also falls back to "x86".
			switch (IntPtr.Size)
			{
				case 4:
					return "x86";
				case 8:
					return "x64";
			}

			return "x86";
		}

		private void BrowseForModPath()
		{
			// The dialog opens at the current path. Cancelling leaves the setting unchanged, and
			// an accepted choice is not saved until Save runs.
			using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = ModPath })
			{
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					ModPath = dialog.SelectedPath;
				}
			}
		}

		private void BrowseForArma3Path()
		{
			using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = Arma3Path })
			{
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					Arma3Path = dialog.SelectedPath;
				}
			}
		}

		private void BrowseForArma2Path()
		{
			using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = Arma2Path })
			{
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					Arma2Path = dialog.SelectedPath;
				}
			}
		}

		private static void UploadLauncherLog()
		{
			Upload.UploadLauncherLog();
		}

		private static void UploadArma3Log()
		{
			Upload.UploadArma3Log();
		}

		private static void UploadArma2Log()
		{
			Upload.UploadArma2Log();
		}

		/// <summary>
		/// Raises LauncherLoadedEvent, running the handlers added by Load. If Load has not run, no
		/// handler is subscribed and nothing happens.
		/// </summary>
		public static void Loaded()
		{
			System.Console.WriteLine("loaded2");
			LauncherLoadedEvent?.Invoke();
		}
		}
}
