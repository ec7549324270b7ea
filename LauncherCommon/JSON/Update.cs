using System;
using Newtonsoft.Json;

namespace LauncherCommon.JSON
{
    /// <summary>
    /// The newest launcher build; a launcher of any other version runs the Updater.
    /// </summary>
    public class Update
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("url")]
        public Uri Url { get; set; }
    }
}
