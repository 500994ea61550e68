/*
 * Form field holding a string value along with a label, a length limit, a read-only flag and
 * header visibility, each raising property-change notification when set. Validation first rejects
 * an empty value on required items, then accepts any value when no validator was given, and
 * otherwise defers to the validator delegate.
 */
using System;
using System.Linq.Expressions;

namespace Mvvm.Core.ViewModel.FormOverlay
{
    public class StringFormItem : FormItem<string>
    {
        private readonly Func<string, bool> _validator;
        private string _displayName;
        private bool _readOnly;
        /// <summary>
        /// Starts at int.MaxValue until a caller sets a smaller limit.
        /// </summary>
        private int _maxLength = int.MaxValue;
        /// <summary>
        /// The header is shown by default, even when there is no display name.
        /// </summary>
        private bool _showHeader = true;

        #region Constructors and Public Methods

        public StringFormItem(string key)
            : this(key, null, null)
        {

        }

        public StringFormItem(string key, string displayName)
            : this(key, displayName, null)
        {
        }

        /// <summary>
        /// Construct a FormItem Line in the form
        /// </summary>
        /// <param name="key">The non-human readable database value for the item</param>
        /// <param name="displayName">The label of the text box</param>
        /// <param name="validator">A function used to test whether a value is valid</param>
        public StringFormItem(string key, string displayName, Func<string, bool> validator)
            : base(key)
        {
            DisplayName = displayName;
            _validator = validator;

            // The header is already true by default, so this branch only raises a change
            // notification and never hides the header.
            if (!String.IsNullOrEmpty(displayName))
            {
                ShowHeader = true;
            }
        }

        #endregion

        #region Notifying Public Properties

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value; 
                // Raises notification on every assignment, even when the new value equals the old
                // one.
                RaisePropertyChanged(() => DisplayName);
            }
        }

        public int MaxLength
        {
            get
            {
                return _maxLength;
            }
            set
            {
                _maxLength = value;
                RaisePropertyChanged(() => MaxLength);
            }
        }

        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                _readOnly = value;
                RaisePropertyChanged(() => ReadOnly);
            }
        }

        public bool ShowHeader
        {
            get
            {
                return _showHeader;
            }
            set
            {
                _showHeader = value;
                RaisePropertyChanged(() => ShowHeader);
            }
        }

        #endregion

        #region Protected and Private Methods

        protected override bool ValidateValue()
        {
            // For example, a required item whose Value is null or "" fails here before any
            // validator runs, while an empty value on an optional item goes on to the validator.
            if (IsRequired && String.IsNullOrEmpty(Value))
            {
                return false;
            }

            // special case if there is no validator to say it's valid
            if (_validator == null)
            {
                return true;
            }

            // If the validator throws, the exception reaches the caller of ValidateValue.
            return _validator.Invoke(Value);
        }

        #endregion


    }
}
