/*
 * Holds a name and URL read from JSON fields "name" and "url".
 */
using System;
using Newtonsoft.Json;

namespace LauncherCommon.JSON
{
    public class PerfBuild
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("url")]
        public Uri Url { get; set; }
    }
}
