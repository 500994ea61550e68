/*
 * Holds a read-only text value for a receiver configuration, shown under a given display name. It
 * raises DisplayTextUpdated whenever the text is set to a different string.
 */
using System;
using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices.Hemisphere
{
	public class DisplayTextConfigurationParameter : ConfigurationParameter
	{
		public DisplayTextConfigurationParameter(ReceiverConfiguration parent, string displayName) : base(parent, ConfigurationParameterType.DisplayText)
		{
			DisplayName = displayName;
		}

		private string _displayText;

		public event EventHandler DisplayTextUpdated;

		/// <summary>
		/// DisplayTextUpdated fires only when the text actually changes.
		/// </summary>
		public string DisplayText
		{
			get { return _displayText; }
			set
			{
				// The comparison is by string value, so null and an empty string count as
				// different and raise the event.
				if (_displayText != value)
				{
					_displayText = value;
					DisplayTextUpdated?.Invoke(this, EventArgs.Empty);
				}
			}
		}
	}
}
