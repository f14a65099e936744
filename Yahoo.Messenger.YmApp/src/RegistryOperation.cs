using System;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace Yahoo.Messenger.YmApp
{
	/// <summary>
	/// Sets one string value in the registry. "{ApplicationPath}" in Value stands for the path of
	/// the running program.
	/// </summary>
	[Serializable]
	public class RegistryOperation
	{
		[XmlAttribute]
		public RegistryHive Hive { get; set; } = RegistryHive.CurrentUser;

		[XmlAttribute]
		public string Key { get; set; }

		[XmlAttribute]
		public string ValueName { get; set; }

		[XmlAttribute]
		public string Value { get; set; }
	}
}
