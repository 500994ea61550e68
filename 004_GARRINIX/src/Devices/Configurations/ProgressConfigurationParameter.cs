namespace GARRINIX.Devices.Configurations
{
    using System;

    using SELVEREN.Common;

    /// <summary>
    /// Holds no value of its own. It reports the start, progress, status text, end or failure of a
    /// long receiver operation run by its configuration.
    /// </summary>
    public class ProgressConfigurationParameter : ConfigurationParameter
    {
        private string _status;

        public ProgressConfigurationParameter(ReceiverConfiguration parent) : base(parent,
            ConfigurationParameterType.Progress)
        {
        }

        public event EventHandler<ProgressEventArgs> ProgressChanged;

        public event EventHandler<EventArgs> ProgressComplete;

        public event EventHandler<ExceptionEventArgs> ProgressError;

        public event EventHandler<EventArgs> ProgressStarted;

        public event EventHandler<EventArgs> StatusChanged;

        /// <summary>
        /// Text describing the current step. Every assignment raises StatusChanged.
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// These methods raise their events synchronously on the calling thread.
        /// </summary>
        public void NotifyStarted()
        {
            ProgressStarted?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateProgress(ProgressEventArgs progress)
        {
            ProgressChanged?.Invoke(this, progress);
        }

        public void NotifyComplete()
        {
            ProgressComplete?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyError(Exception ex)
        {
            ProgressError?.Invoke(this, new ExceptionEventArgs(ex));
        }
    }
}
