using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices.Hemisphere
{
	/// <summary>
	/// Parameter that only carries text for display; it has no value to validate or save.
	/// </summary>
	public class DisplayTextConfigurationParameter : ConfigurationParameter
	{
		public DisplayTextConfigurationParameter(ReceiverConfiguration parent, string displayName) : base(parent, ConfigurationParameterType.DisplayText)
		{
			DisplayName = displayName;
		}

		public string DisplayText { get; set; }
	}
}
