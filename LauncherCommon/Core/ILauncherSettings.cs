using System;

namespace LauncherCommon.Core
{
	/// <summary>
	/// What the program that starts the launcher hands to Settings.Load: which games and modes it
	/// runs, and the addresses of the services it talks to.
	/// </summary>
	public interface ILauncherSettings
	{
		bool Arma2 { get; }
		bool Arma3 { get; }
		bool UseBe { get; }
		bool ShowPerfBuilds { get; }
		bool UseCustomProtocol { get; }
		Launcher Launcher { get; }
		SteamUsage Steam { get; }
		uint AppId { get; }
		string CustomProtocol { get; }
		string DefaultModPath { get; }
		string LauncherName { get; }
		Uri NewsUri { get; }
		Uri AdUri { get; }
		Uri DataUri { get; }
		Uri WebsiteUri { get; }
		Uri SupportUri { get; }
		Uri DiscordUri { get; }
		Uri DonateUri { get; }
		Uri ChangeLogUri { get; }
		Uri StatsUri { get; }
		Uri LogBinUri { get; }
	}
}
