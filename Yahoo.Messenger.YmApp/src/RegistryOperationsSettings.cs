using System.Collections.Generic;
using System.Configuration;

namespace Yahoo.Messenger.YmApp
{
	/// <summary>
	/// The registry values the program writes at start-up. The installer may change them in the
	/// applicationSettings section of the program's .config file.
	/// </summary>
	public sealed class RegistryOperationsSettings : ApplicationSettingsBase
	{
		/// <summary>
		/// By default: the program's path as ApplicationPath, where the desktop gadget reads it to
		/// start the program.
		/// </summary>
		[ApplicationScopedSetting]
		[SettingsSerializeAs(SettingsSerializeAs.Xml)]
		[DefaultSettingValue(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfRegistryOperation>
  <RegistryOperation Hive=""CurrentUser"" Key=""Software\Yahoo\MessengerForVista"" ValueName=""ApplicationPath"" Value=""{ApplicationPath}"" />
</ArrayOfRegistryOperation>")]
		public List<RegistryOperation> GadgetInstallOperations
		{
			get { return (List<RegistryOperation>)this["GadgetInstallOperations"]; }
		}
	}
}
