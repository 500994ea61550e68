using System.Collections.Generic;
using System.Linq;
using Geode.Core.ViewModel;
using GalaSoft.MvvmLight;
using GARRINIX.Devices.Configurations;
using Mvvm.Core;
using AsyncAwaitBestPractices;

namespace Geode.Core.ViewModel
{
    public class ConfigureReceiverMessage : 
        ScreenChangeMessage<ConfigureReceiverViewModel>
    {
        public bool AnalyticsEnabled { get; set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureReceiverMessage"/> class.
        /// </summary>
        public ConfigureReceiverMessage()
            : base(ViewContext.CleanOnMain)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureReceiverMessage"/> class.
        /// </summary>
        /// <param name="configurationGroup">The configuration group.</param>
        public ConfigureReceiverMessage(
            ConfigurationGroup configurationGroup)
            : base(ViewContext.CleanOnMain)
        {
            ConfigurationGroup = configurationGroup;
            // Throws if configurationGroup is null.
            AnalyticsEnabled = !ConfigurationGroupsWithDisabledAnalytics.Contains(configurationGroup.GroupKey);
        }

        /// <summary>
        /// Gets or sets the configuration group.
        /// </summary>
        /// <value>The configuration group.</value>
        public ConfigurationGroup ConfigurationGroup { get; set; }

        /// <summary>
        /// Occurs when the message has been hidden. If a ViewModel is set it will call its
        /// Cleanup method.
        /// </summary>
        /// <param name="viewHost">The view.</param>
        protected override void OnHidden(IViewNavigation viewHost)
        {
            base.OnHidden(viewHost);
            // The view model is cleaned up whenever the screen is hidden, so OnLoad must rebuild
            // its state on each show.
            ViewModel.Cleanup();
        }

        protected override void OnShow(IViewNavigation viewHost, ViewModelBase viewModel, bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);

            // Loading starts only after the base has shown the view and attached the view model.
            ViewModel.OnLoad(this);
        }

        /// <summary>
        /// Messages for these group keys leave analytics off; the parameterless constructor leaves
        /// it on.
        /// </summary>
        public static IReadOnlyList<int> ConfigurationGroupsWithDisabledAnalytics { get; } = new List<int>()
        {
            3,
            int.MaxValue
        };
    }
}
