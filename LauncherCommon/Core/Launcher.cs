namespace LauncherCommon.Core
{
	/// <summary>
	/// MainLauncher opens LauncherMain; the other two open LauncherCustom.
	/// </summary>
	public enum Launcher
	{
		MainLauncher,
		CustomLauncher,
		PrivateLauncher
	}
}
