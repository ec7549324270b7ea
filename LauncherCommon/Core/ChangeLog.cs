using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LauncherCommon.Util;
using LauncherLog;
using Newtonsoft.Json;

namespace LauncherCommon.Core
{
	/// <summary>
	/// The changelog's topics, downloaded once at start. The count of topics the user has seen is
	/// kept in the settings, so new topics can be shown when the launcher opens.
	/// </summary>
	public class ChangeLog
	{
		public static ObservableCollection<Topic> Topics { get; } = new ObservableCollection<Topic>();

		public static bool NewTopics
		{
			get { return Topics.Count > Settings.Instance.ChangeLogSeen; }
		}

		/// <summary>
		/// A changelog that can't be had is logged and leaves the topics empty.
		/// </summary>
		public static void Load()
		{
			try
			{
				var topics = JsonConvert.DeserializeObject<List<Topic>>(Http.Get(Settings.LauncherSettings.ChangeLogUri.ToString()));
				foreach(var topic in topics)
					Topics.Add(topic);
			}
			catch(Exception e)
			{
				Logger.Log<ChangeLog>(e);
			}
		}

		/// <summary>
		/// Called once the topics have been shown.
		/// </summary>
		public static void MarkSeen()
		{
			Settings.Instance.ChangeLogSeen = Topics.Count;
		}

		public class Topic
		{
			[JsonProperty("title")]
			public string Title { get; set; }

			[JsonProperty("date")]
			public string Date { get; set; }

			[JsonProperty("text")]
			public string Text { get; set; }
		}
	}
}
