namespace LauncherCommon.Core
{
	/// <summary>
	/// The signature of Settings.LauncherLoadedEvent, which Settings.Loaded raises.
	/// </summary>
	public delegate void LauncherLoadedEventHandler();
}
