using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;

using Geode.Core.Model;

using GalaSoft.MvvmLight;
using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    /// <summary>
    ///     Represents a line on the info panel
    /// </summary>
    public class InfoItem : UIDispatcherViewModelBase
    {
        #region Fields

        private readonly Func<string> _getPropertyValue;

        private readonly INotifyPropertyChanged _parent;

        private readonly string _value;

        private ObservableCollection<IMenuItem> _actions;

        private string _color;

        private int _fontSize;

        private bool _isBold;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoItem"/> class.
        /// </summary>
        public InfoItem(string propertyName, Func<string> getPropertyValue, INotifyPropertyChanged parent)
        {
            PropertyName = propertyName;
            _getPropertyValue = getPropertyValue;
            _parent = parent;

            // This subscription is only removed in Cleanup. Until then, the parent keeps this item
            // reachable.
            _parent.PropertyChanged += OnPropertyChange;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoItem"/> class.
        /// </summary>
        public InfoItem(Expression<Func<string>> exp, INotifyPropertyChanged parent)
            : this(exp.GetPropertyName(), exp.Compile(), parent)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoItem"/> class.
        /// </summary>
        public InfoItem(string value)
        {
            // A fixed text item has no parent, so Cleanup has nothing to unsubscribe when this
            // constructor is used.
            _value = value;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="InfoItem" /> class.
        /// </summary>
        public InfoItem(bool separator)
        {
            // A separator item has neither a value nor a getter, so reading Text throws.
            Separator = separator;
        }

        #endregion

        #region Public Properties

        public ObservableCollection<IMenuItem> Actions
        {
            get => _actions;
            set => Set(ref _actions, value);
        }

        public string Color
        {
            get => _color;
            set => Set(ref _color, value);
        }

        public int FontSize
        {
            get => _fontSize;
            set => Set(ref _fontSize, value);
        }

        public bool IsBold
        {
            get => _isBold;
            set => Set(ref _isBold, value);
        }

        public string PropertyName { get; }

        public bool Separator { get; }

        /// <summary>
        /// A fixed value takes precedence. Otherwise the getter is called on each read, so the text
        /// always reflects the parent's current state.
        /// </summary>
        public string Text => _value ?? _getPropertyValue();

        #endregion

        #region Public Methods and Operators

        public override void Cleanup()
        {
            base.Cleanup();

            if (_parent != null)
            {
                _parent.PropertyChanged -= OnPropertyChange;
            }
        }

        #endregion

        #region Methods

        private void OnPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the watched property refresh Text. Other parent changes are ignored.
            if (PropertyName.Equals(e.PropertyName))
            {
                RaisePropertyChanged(() => Text);
            }
        }

        #endregion
    }
}
