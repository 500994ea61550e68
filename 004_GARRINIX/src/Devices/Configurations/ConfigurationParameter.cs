/*
 * Base for one editable setting of a ReceiverConfiguration. It holds the setting's display text,
 * type tag and editable and visible flags, and raises change events for the flags. Subclasses
 * supply descriptions, extra per-option descriptions and validation through virtual hooks.
 */
namespace GARRINIX.Devices.Configurations
{
    using System;

    public abstract class ConfigurationParameter
    {
        private bool _isVisible = true;
        private string _description;

        protected ConfigurationParameter(ReceiverConfiguration parent, ConfigurationParameterType type)
        {            
            Parent = parent;
            Type = type;
        }
        
        public event EventHandler IsEditableChanged;

        public event EventHandler IsVisibleChanged;

        protected ReceiverConfiguration Parent { get; }

        public ConfigurationParameterType Type { get; private set; }

        public string Description
        {
            // While no description is cached, each read calls OnGetDescription again, until the
            // hook returns non-null or a value is assigned.
            get { return _description ?? (_description = OnGetDescription()); }
            set { _description = value; }
        }

        public virtual System.Collections.Generic.List<Tuple<string, string>> GetAdditionalDescriptions()
        {
            // Null means there are no extra descriptions, so callers must allow for it.
            return null;
        }

        protected virtual string OnGetDescription()
        {
            return null;
        }

        public string DisplayName { get; set; }

        private bool _isEditable = true;

        public bool IsEditable
        {
            get { return _isEditable; }
            protected internal set
            {
                // IsEditableChanged fires only when the value actually changes.
                if (_isEditable != value)
                {
                    _isEditable = value;
                    RaiseIsEditableChanged();
                }
            } 
        }

        protected virtual void RaiseIsEditableChanged()
        {
            IsEditableChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                // Unlike IsEditable, IsVisibleChanged fires on every set, even when the value is
                // unchanged.
                _isVisible = value;
                
                RaiseIsVisibleChanged();
            }
        }

        private void RaiseIsVisibleChanged()
        {
            IsVisibleChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual bool Validate()
        {
            return true;
        }
    }
}
