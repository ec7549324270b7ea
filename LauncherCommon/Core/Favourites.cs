using System.Collections.Generic;
using System.Linq;
using LauncherCommon.JSON;

namespace LauncherCommon.Core
{
	/// <summary>
	/// The servers the user marked, kept as "ip:port" in the ini's Favourites section and written
	/// by the ini's Save.
	/// </summary>
	public class Favourites
	{
		private const string Section = "Favourites";
		private readonly IniParser _iniFile;
		private readonly List<string> _servers;

		public Favourites(IniParser iniFile)
		{
			_iniFile = iniFile;
			_servers = iniFile.GetSetting(Section, "Servers", "").Split(',').Where(s => s != "").ToList();
		}

		public bool Contains(Server server)
		{
			return _servers.Contains(server.Address);
		}

		/// <summary>
		/// Marks the server, or unmarks it when it was marked.
		/// </summary>
		public void Toggle(Server server)
		{
			if(!_servers.Remove(server.Address))
				_servers.Add(server.Address);
			_iniFile.SetSetting(Section, "Servers", string.Join(",", _servers));
		}
	}
}
