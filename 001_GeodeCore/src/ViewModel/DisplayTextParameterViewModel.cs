/*
 * Wraps a display-text configuration parameter as a read-only entry in a receiver configuration
 * screen. It reports no changes, is always valid, and does nothing on commit or undo. Value
 * follows the parameter's DisplayText: it is copied at construction and again whenever the
 * parameter raises DisplayTextUpdated, which goes through Refresh.
 */
using System;

using GARRINIX.Devices.Hemisphere;


namespace Geode.Core.ViewModel
{
    public class DisplayTextParameterViewModel : ConfigurationParameterViewModel
    {
        #region Fields

        private bool _isValid;

        private string _value;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayTextParameterViewModel"/> class.
        /// </summary>
        public DisplayTextParameterViewModel(DisplayTextConfigurationParameter item, ReceiverConfigurationViewModel parent)
            : base(item, parent)
        {
            DisplayTextParameter = item;

            // Assigning Value through its setter means the parent is told about a change already
            // during construction when DisplayText is not null, since _value starts as null.
            Value = item.DisplayText;

            // Each DisplayTextUpdated event re-reads DisplayText through Refresh, so the shown
            // text tracks the parameter without user edits.
            item.DisplayTextUpdated += OnDisplayTextUpdated;
        }

        #endregion

        #region Public Properties

        public DisplayTextConfigurationParameter DisplayTextParameter { get; }

        /// <summary>
        /// Value changes come only from the parameter, so there is never anything to commit or
        /// undo.
        /// </summary>
        public override bool HasChanges => false;

        public bool HasDisplayName => !string.IsNullOrWhiteSpace(DisplayName);

        public override bool IsValid => true;

        public string Value
        {
            get => _value;

            set
            {
                // Set returns true only when the new text differs from the stored one, so repeated
                // identical updates do not notify the parent.
                if (Set(ref _value, value))
                {
                    Parent.NotifyHasChangesChanged();
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        public override void CommitChanges()
        {
        }

        #endregion

        #region Methods

        private void OnDisplayTextUpdated(object sender, EventArgs e)
        {
            Refresh();
        }

        public override void Refresh()
        {
            Value = DisplayTextParameter.DisplayText;
        }

        public override void Undo()
        {
            
        }

        #endregion
    }
}
