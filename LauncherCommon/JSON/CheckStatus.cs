namespace LauncherCommon.JSON
{
    /// <summary>
    /// The outcome of a check: either fine or failed.
    /// </summary>
    public enum CheckStatus
    {
        Ok,
        Error
    }
}
