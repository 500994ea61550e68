using System;

using Mvvm.Core;

using JetBrains.Annotations;

namespace Geode.Core.ViewModel
{
    /// <summary>
    /// Selectable icon named by path, with a color and a selection state.
    /// </summary>
    public class IconViewModel : UIDispatcherViewModelBase
    {
        #region Fields

        private string _iconColor;

        private bool _isSelected;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="IconViewModel"/> class.
        /// </summary>
        public IconViewModel([NotNull] string iconPath)
        {
            IconPath = iconPath;
        }

        #region Public Events
        
        /// <summary>
        /// Event occurs when the is selected state changes.
        /// </summary>
        public event EventHandler IsSelectedChanged;

        #endregion

        #region Public Properties

        public string IconColor
        {
            get => _iconColor;
            set => Set(ref _iconColor, value);
        }

        public string IconPath { get; private set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // IsSelectedChanged is only raised on a real change, and it comes after
                // PropertyChanged.
                if (Set(ref _isSelected, value))
                {
                    RaiseIsSelectedChanged();
                }
            }
        }

        /// <summary>
        ///     Gets a new instance of the setup (wrench) icon.
        /// </summary>
        public static IconViewModel Setup => new IconViewModel("Wrench");

        #endregion

        #region Methods

        /// <summary>
        /// Raises the <see cref="IsSelectedChanged"/> event.
        /// </summary>
        protected virtual void RaiseIsSelectedChanged()
        {
            // The handler is copied first, so a concurrent unsubscribe cannot null it between the
            // check and the call.
            var handler = IsSelectedChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        
        #endregion
    }
}
