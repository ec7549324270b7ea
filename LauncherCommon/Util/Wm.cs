namespace LauncherCommon.Util
{
    /// <summary>
    /// Window messages as NativeMethods.MessageHandler receives them; no handler reads one yet.
    /// </summary>
    public enum Wm
    {
    }
}
