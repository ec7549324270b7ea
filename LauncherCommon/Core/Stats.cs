using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LauncherCommon.JSON;
using LauncherCommon.Util;
using LauncherLog;

namespace LauncherCommon.Core
{
	/// <summary>
	/// Posts usage and error reports to the stats service; a report that fails is only logged.
	/// </summary>
	public class Stats
	{
		public static void SendError(Exception exception)
		{
			Send("error", exception.ToString());
		}

		/// <summary>
		/// Called on the UI thread, so the post runs on a worker.
		/// </summary>
		public static void ModDownload(Mod mod)
		{
			Task.Run(() => Send("moddownload", mod.Id.ToString()));
		}

		private static void Send(string type, string value)
		{
			try
			{
				Http.Post(Settings.LauncherSettings.StatsUri, new Dictionary<string, string>
				{
					{ "uid", Settings.Instance?.ClientGuid ?? "" },
					{ "type", type },
					{ "value", value }
				});
			}
			catch(Exception e)
			{
				Logger.Log<Stats>(e);
			}
		}
	}
}
