using System.Collections.Generic;
using System.Linq;
using LauncherCommon.JSON;

namespace LauncherCommon.Core
{
	/// <summary>
	/// The servers joined, newest first, kept as "ip:port" in the ini's History section and
	/// written by the ini's Save.
	/// </summary>
	public class History
	{
		private const string Section = "History";
		private const int MaxServers = 10;
		private readonly IniParser _iniFile;

		public History(IniParser iniFile)
		{
			_iniFile = iniFile;
		}

		private IEnumerable<string> Servers
		{
			get { return _iniFile.GetSetting(Section, "Servers", "").Split(',').Where(s => s != ""); }
		}

		public void Add(Server server)
		{
			var servers = new[] { server.Address }.Concat(Servers.Where(s => s != server.Address)).Take(MaxServers);
			_iniFile.SetSetting(Section, "Servers", string.Join(",", servers));
		}
	}
}
