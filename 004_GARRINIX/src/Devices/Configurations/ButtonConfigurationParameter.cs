/*
 * Describes a button-style configuration parameter: a label, one or more asynchronous actions that
 * each take a GNSS receiver, an optional confirmation prompt and a toggle flag. Changes to the
 * label raise LabelChanged so a view can redraw. One constructor takes a required action plus any
 * extra ones and leaves the button non-toggling. The other takes exactly one action and sets the
 * toggle flag. The static New helper builds the ButtonAction entries that both constructors take.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GARRINIX.Devices.Configurations
{
    public class ButtonConfigurationParameter : ConfigurationParameter
    {
        /// <summary>
        /// Set only by the second constructor; the params constructor leaves it false.
        /// </summary>
        private readonly bool _isToggle;
        public event EventHandler LabelChanged;
        private string _label;

        /// <summary>
        /// The first action is required and the params array adds any extra ones, so Actions always
        /// holds at least one entry. Setting Label here goes through its setter, but no
        /// LabelChanged handler can be attached yet.
        /// </summary>
        public ButtonConfigurationParameter(ReceiverConfiguration parent, string label, ButtonAction action,
            params ButtonAction[] actions) : base(parent, ConfigurationParameterType.Button)
        {
            Label = label;
            _actions.Add(action);
            _actions.AddRange(actions);
        }

        public ButtonConfigurationParameter(ReceiverConfiguration parent, string label, ButtonAction action, bool isToggle) : base(parent, ConfigurationParameterType.Button)
        {
            Label = label;
            _actions.Add(action);
            _isToggle = isToggle;
        }

        /// <summary>
        /// Builds a ButtonAction from a delegate and a label so callers can write the list inline
        /// in a constructor call.
        /// </summary>
        public static ButtonAction New(Func<IGnssReceiver, Task> action, string label)
        {
            return new ButtonAction() { Action = action, Label = label };
        }

        public struct ButtonAction
        {
            public Func<IGnssReceiver, Task> Action { get; set; }

            public string Label { get; set; }
        }

        /// <summary>
        /// The initializer runs before either constructor body, so the Add calls there find the
        /// list already created.
        /// </summary>
        private readonly List<ButtonAction> _actions = new List<ButtonAction>();

        /// <summary>
        /// Returns the live list, so callers that add or remove items change the buttons this
        /// parameter carries.
        /// </summary>
        public IList<ButtonAction> Actions
        {
            get { return _actions; }
        }

        public string ConfirmMessageText { get; set; }

        public string ConfirmMessageCaption { get; set; }

        public bool IsChecked { get; set; }

        public string Label
        {
            get { return _label; }
            set
            {
                // Only a real change raises LabelChanged; assigning the same string again is
                // silent.
                if (_label != value)
                {
                    _label = value;
                    RaiseLabelChanged();
                }
            }
        }

        public bool IsToggle
        {
            get { return _isToggle; }
        }

        /// <summary>
        /// Reads the event into a local first, so a handler removed between the null check and the
        /// call cannot leave a null delegate to invoke.
        /// </summary>
        protected virtual void RaiseLabelChanged()
        {
            var handler = LabelChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
