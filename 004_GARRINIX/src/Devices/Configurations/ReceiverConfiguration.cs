/*
 * Base for one group of receiver settings, identified by an integer Key and holding its parameters
 * and the commands that apply them. Save sends the commands to a receiver in list order, and
 * subclasses implement Refresh to read state back. Change events for enabled, visible, pending
 * changes and refresh requests let views follow along. Equality and hashing use only Key and the
 * exact runtime type, so two instances of one class with the same Key count as the same
 * configuration.
 */
namespace GARRINIX.Devices.Configurations
{
    using System;
    using System.Collections.Generic;

    using Commands;

    public abstract class ReceiverConfiguration
    {
        /// <summary>
        /// The cast sends a null commands array to the array constructor, so the call is not
        /// ambiguous between overloads.
        /// </summary>
        protected ReceiverConfiguration(int key) : this(key, (ReceiverCommand[])null)
        {            
        }

        protected ReceiverConfiguration(int key, params ReceiverCommand[] commands) : this(key, null, commands)
        {
        }

        protected ReceiverConfiguration(int key, IList<ConfigurationParameter> parameters, params ReceiverCommand[] commands)
        {
            Key = key;

            // A null commands array or parameter list becomes an empty list, so both collections
            // are non-null.
            Commands = new List<ReceiverCommand>(commands ?? new ReceiverCommand[0]);

            // Going from the default false to true raises IsEnabledChanged, though no handler can
            // be attached yet during construction.
            IsEnabled = true;

            Parameters = parameters ?? new List<ConfigurationParameter>();
        }

        public event EventHandler IsEnabledChanged;

        public event EventHandler IsVisibleChanged;

        public event EventHandler<HasChangesArgs> HasChangesChanged;

        public event EventHandler TriggerRefresh;

        public int Key { get; private set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public IList<ConfigurationParameter> Parameters { get; private set; }

        public IList<ReceiverCommand> Commands { get; private set; }
        
        public virtual void Save(IGnssReceiver receiver)
        {
            if (Commands == null)
            {
                return;
            }

            foreach (var command in Commands)
            {
                // Every command is sent with the second argument true. A throw from SendCommand
                // stops the remaining commands.
                receiver.SendCommand(command, true);
            }            
        }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                var isOldValueEnabled = _isEnabled;

                _isEnabled = value;
                
                // Handlers run only when the value actually changes.
                if (isOldValueEnabled != _isEnabled)
                {
                    RaiseIsEnabledChanged();
                }
            }
        }

        private bool _isVisible = true;

        /// <summary>
        /// Whether the configuration is shown; true until set otherwise. IsVisibleChanged fires
        /// only when the value actually changes.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    IsVisibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected bool Equals(ReceiverConfiguration other)
        {
            return Key == other.Key;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ReceiverConfiguration)obj);
        }
                
        public override int GetHashCode()
        {
            // Equal Keys give equal hash codes, matching Equals.
            return Key;
        }

        public override string ToString()
        {
            // For example, Key 5 gives "Key: 5, Type: " followed by the concrete class name.
            return $"Key: {Key}, Type: {GetType().Name}";
        }
        
        public abstract void Refresh(IGnssReceiver receiver);

        protected virtual void RaiseIsEnabledChanged()
        {
            IsEnabledChanged?.Invoke(this, EventArgs.Empty);
        }
                
        public virtual void RaiseHasChangesChanged(bool hasChanges)
        {
            HasChangesChanged?.Invoke(this, new HasChangesArgs(hasChanges));
        }

        public virtual void RaiseTriggerRefresh()
        {
            TriggerRefresh?.Invoke(this, EventArgs.Empty);
        }
    }
}
