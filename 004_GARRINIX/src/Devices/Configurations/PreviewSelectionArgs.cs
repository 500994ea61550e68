namespace GARRINIX.Devices.Configurations
{
    using System;

    /// <summary>
    /// Carries a pick-list selection before it is committed. A handler may set UserWarning to have
    /// a warning shown to the user; the selection itself goes ahead.
    /// </summary>
    public class PreviewSelectionArgs : EventArgs
    {
        public PreviewSelectionArgs(object newValue, object oldValue, bool isUndo)
        {
            NewValue = newValue;
            OldValue = oldValue;
            IsUndo = isUndo;
        }

        /// <summary>
        /// The item value being selected; null when the selection is cleared.
        /// </summary>
        public object NewValue { get; }

        /// <summary>
        /// The item value committed before, or null.
        /// </summary>
        public object OldValue { get; }

        /// <summary>
        /// True when the selection comes from undoing an edit.
        /// </summary>
        public bool IsUndo { get; }

        public UserWarningContents UserWarning { get; set; }

        /// <summary>
        /// The text of a warning for the user.
        /// </summary>
        public class UserWarningContents
        {
            public UserWarningContents(string message, string caption)
            {
                Message = message;
                Caption = caption;
            }

            public string Message { get; }

            public string Caption { get; }
        }
    }
}
