namespace LauncherCommon.JSON
{
    /// <summary>
    /// What a mod is for: "dayz", "primary" (ARMA 2), "arma2asm" or "arma2ope" in the JSON.
    /// </summary>
    public enum ModType
    {
        DayZ,
        Primary,
        Arma2Asm,
        Arma2Ope
    }
}
