/*
 * Relays a firmware update through events. RequestUpdate passes the chosen file to UpdateRequested
 * handlers, and the notify methods let whatever performs the update report start, progress,
 * completion or error to subscribers. Each method only raises its event synchronously and does
 * nothing when no handler is attached.
 */
namespace GARRINIX.Devices.Configurations
{
    using System;

    using SELVEREN.Common;
    
    public class FirmwareUpdateConfigurationParameter : ConfigurationParameter
    {
        public FirmwareUpdateConfigurationParameter(ReceiverConfiguration parent) : base(parent,
            ConfigurationParameterType.FirmwareUpdate)
        {            
        }

        public event EventHandler<ProgressEventArgs> ProgressUpdated;

        public event EventHandler<EventArgs> UpdateComplete;

        public event EventHandler<ExceptionEventArgs> UpdateError;

        public event EventHandler<FirmwareUpdateRequestedEventArgs> UpdateRequested;

        public event EventHandler<EventArgs> UpdateStarted;

        public void RequestUpdate(string file)
        {
            // The file string is passed on as given, without checks.
            UpdateRequested?.Invoke(this, new FirmwareUpdateRequestedEventArgs(file));
        }

        public void UpdateProgress(ProgressEventArgs progress)
        {
            ProgressUpdated?.Invoke(this, progress);
        }
                
        public void NotifyUpdateStarted()
        {
            UpdateStarted?.Invoke(this, EventArgs.Empty);
        }
        
        public void NotifyUpdateComplete()
        {
            UpdateComplete?.Invoke(this, EventArgs.Empty);
        }
        
        public void NotifyUpdateError(Exception ex)
        {
            // The exception is wrapped in ExceptionEventArgs for UpdateError handlers.
            UpdateError?.Invoke(this, new ExceptionEventArgs(ex));
        }

        
    }
}
