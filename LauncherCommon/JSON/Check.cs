/*
 * Carries one server check result: a status, a message text and the server it concerns.
 */
using Newtonsoft.Json;

namespace LauncherCommon.JSON
{
    public class Check
    {
        public CheckStatus Status { get; set; }

        public string Message { get; set; }

        public Server Server { get; set; }
    }
}
