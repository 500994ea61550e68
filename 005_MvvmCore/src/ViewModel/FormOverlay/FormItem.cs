/*
 * Base view-model for one form field: a fixed key, an untyped value, a required flag that starts
 * true, a validity check each subclass supplies, and a typed wrapper over the value.
 */
using GalaSoft.MvvmLight;

namespace Mvvm.Core.ViewModel.FormOverlay {
    public abstract class FormItem : ViewModelBase {
        private readonly string _key;
        private object _value;

        protected abstract bool ValidateValue();

        protected FormItem(string key) {
            _key = key;
            IsRequired = true;
        }

        public string Key {
            get { return _key; }
        }

        public virtual object Value {
            get { return _value; }
            set {
                // IsValidValue is announced only when Set reports a real change, so listeners
                // recheck validity after each edit.
                if (Set(ref _value, value)) {
                    RaisePropertyChanged(() => IsValidValue);
                }
            }
        }

        public bool IsRequired { get; set; }
        public bool IsValidValue { get { return ValidateValue(); } }
    }

    public abstract class FormItem<TValueType> : FormItem {
        protected FormItem(string key) : base(key) { }
        public new TValueType Value {
            get { return base.Value == null ? default(TValueType) : (TValueType)base.Value; }
            set { base.Value = value; }
        }
    }
}
