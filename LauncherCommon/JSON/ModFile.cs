using Newtonsoft.Json;

namespace LauncherCommon.JSON
{
    /// <summary>
    /// One file of an HTTP mod.
    /// </summary>
    public class ModFile
    {
        /// <summary>
        /// The path inside the mod folder, such as "addons/test.pbo"
        /// </summary>
        [JsonProperty("path")]
        public string Path { get; set; }

        /// <summary>
        /// The escaped URL, relative to the mod's download url, such as "addons/test123%20asd.pbo"
        /// </summary>
        [JsonProperty("download")]
        public string Download { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        /// <summary>
        /// The sha-1 of the file, in hex
        /// </summary>
        [JsonProperty("hash")]
        public string Hash { get; set; }
    }
}
