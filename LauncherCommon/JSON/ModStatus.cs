using LauncherCommon.Attributes;

namespace LauncherCommon.JSON
{
    /// <summary>
    /// A mod's state, shown in the mods view in its ColorInfo colour.
    /// </summary>
    public enum ModStatus
    {
        [ColorInfo("Gray")]
        Loading,
        [ColorInfo("Firebrick")]
        NotInstalled,
        [ColorInfo("ForestGreen")]
        Installed,
        [ColorInfo("DarkOrange")]
        NeedsUpdate,
        [ColorInfo("RoyalBlue")]
        Downloading,
        [ColorInfo("DarkOrange")]
        Stopping,
        [ColorInfo("Red")]
        Error,
        [ColorInfo("DarkGray")]
        Disabled
    }
}
