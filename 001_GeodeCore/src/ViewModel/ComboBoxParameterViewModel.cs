/*
 * Adds a selectable item list to a string parameter view model. It re-raises the list's change
 * notification whenever the underlying parameter reports that its items changed, and unsubscribes
 * in Cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Geode.Core.Services;
using GARRINIX.Devices.Configurations;

namespace Geode.Core.ViewModel
{
    public class ComboBoxParameterViewModel : StringParameterViewModel
    {
        public ComboBoxParameterViewModel(StringConfigurationParameter stringParameter, ReceiverConfigurationViewModel parent, IAnalytics analytics) : base(stringParameter, parent, analytics)
        {
            StringParameter.SelectableItemsChanged += OnSelectableItemsChanged;
        }

        public IList<string> SelectableItems => StringParameter.SelectableItems;

        public override void Cleanup()
        {
            base.Cleanup();
            // Detaching here stops the parameter from keeping a reference to this view model
            // through the handler.
            StringParameter.SelectableItemsChanged -= OnSelectableItemsChanged;
        }

        private void OnSelectableItemsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => SelectableItems);
        }
    }
}
