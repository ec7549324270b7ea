namespace LauncherCommon.Core
{
	/// <summary>
	/// How much a setup depends on Steam, from none to required.
	/// </summary>
	public enum SteamUsage
	{
		NoSteam,
		Optional,
		Required
	}
}
