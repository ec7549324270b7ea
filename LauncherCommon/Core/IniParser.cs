using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LauncherCommon.Core
{
	/// <summary>
	/// Holds an ini file's sections in memory; nothing reaches the disk before Save.
	/// </summary>
	public class IniParser
	{
		private readonly string _path;
		private readonly Dictionary<string, Dictionary<string, string>> _sections =
			new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Reads "[section]" and "key=value" lines; blank lines and ";" comments are skipped.
		/// </summary>
		public IniParser(string path)
		{
			_path = path;
			var section = "";
			foreach(var line in File.ReadAllLines(path).Select(l => l.Trim()))
			{
				if(line == "" || line.StartsWith(";"))
					continue;
				if(line.StartsWith("[") && line.EndsWith("]"))
				{
					section = line.Substring(1, line.Length - 2);
					continue;
				}
				var equals = line.IndexOf('=');
				if(equals > 0)
					SetSetting(section, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
			}
		}

		public string GetSetting(string section, string key, string defaultValue)
		{
			Dictionary<string, string> keys;
			string value;
			return _sections.TryGetValue(section, out keys) && keys.TryGetValue(key, out value) ? value : defaultValue;
		}

		/// <summary>
		/// Sets the value, adding the section or key where it is missing.
		/// </summary>
		public void SetSetting(string section, string key, string value)
		{
			Dictionary<string, string> keys;
			if(!_sections.TryGetValue(section, out keys))
				_sections[section] = keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			keys[key] = value ?? "";
		}

		/// <summary>
		/// Adds the key with its value; a key already there keeps its value.
		/// </summary>
		public void AddSetting(string section, string key, string value)
		{
			if(GetSetting(section, key, null) == null)
				SetSetting(section, key, value);
		}

		public void Save()
		{
			var lines = new List<string>();
			foreach(var section in _sections)
			{
				lines.Add("[" + section.Key + "]");
				lines.AddRange(section.Value.Select(setting => setting.Key + "=" + setting.Value));
				lines.Add("");
			}
			File.WriteAllLines(_path, lines);
		}
	}
}
