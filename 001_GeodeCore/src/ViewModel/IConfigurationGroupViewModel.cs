/*
 * Exposes the app, logger and receiver that a configuration group works with, its selected child,
 * and a notification for changes to its pending edits.
 */
using System;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;

namespace Geode.Core.ViewModel
{
    public interface IConfigurationGroupViewModel
    {
        IApplication App { get; }
        ILogger Logger { get; }
        IGnssReceiver Receiver { get; }
        ConfigurationGroupViewModel SelectedChild { get; set; }

        void NotifyHasChangesChanged();
    }
}
