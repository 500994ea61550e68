using System;
using Geode.Core.Services;
using GARRINIX.Devices.Configurations;

namespace Geode.Core.ViewModel
{
    /// <summary>
    /// A button that stays pressed while its setting is on (for example Start/Stop NTRIP).
    /// IsChecked reads and writes the parameter's checked state.
    /// </summary>
    public class ToggleButtonConfigurationParameterViewModel : ButtonConfigurationParameterViewModel
    {
        public ToggleButtonConfigurationParameterViewModel(ButtonConfigurationParameter item,
            ReceiverConfigurationViewModel parent, IAnalytics analytics) : base(item, parent, analytics)
        {
        }

        public bool IsChecked
        {
            get => ButtonParameter.IsChecked;
            set
            {
                if (ButtonParameter.IsChecked != value)
                {
                    ButtonParameter.IsChecked = value;
                    RaisePropertyChanged(nameof(IsChecked));
                }
            }
        }

        /// <summary>
        /// The parameter raises no event for its checked state; it sets it together with its
        /// label, so a label change also re-reads IsChecked.
        /// </summary>
        protected override void OnLabelChanged(object sender, EventArgs e)
        {
            base.OnLabelChanged(sender, e);
            RaisePropertyChanged(nameof(IsChecked));
        }
    }
}
