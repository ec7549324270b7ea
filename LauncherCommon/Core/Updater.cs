using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using LauncherCommon.JSON;
using LauncherLog;

namespace LauncherCommon.Core
{
	public class Updater
	{
		/// <summary>
		/// Downloads the build that Data.Update names, starts it and ends this launcher. A failed
		/// update is logged and told to the user, and the launcher carries on.
		/// </summary>
		public static void Run()
		{
			try
			{
				var file = Path.Combine(Path.GetTempPath(), Settings.LauncherSettings.LauncherName + " " + Data.Update.Version + ".exe");
				Logger.Log<Updater>("Downloading " + Data.Update.Url + " to " + file);
				using(var client = new WebClient())
				{
					client.DownloadFile(Data.Update.Url, file);
				}
				Process.Start(file);
				Environment.Exit(0);
			}
			catch(Exception e)
			{
				Logger.Log<Updater>(e);
				MessageBox.Show("The launcher could not be updated, please try again later.", "Update");
			}
		}
	}
}
