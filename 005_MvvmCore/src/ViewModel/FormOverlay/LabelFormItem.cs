/*
 * Read-only text row for a form. Its key is a new GUID, so every label is unique in a dictionary,
 * and it always counts as valid.
 */
using GalaSoft.MvvmLight;

namespace Mvvm.Core.ViewModel.FormOverlay {
    public class LabelFormItem : FormItem<string> {
        private bool _isBold;
        public LabelFormItem(string text) : base(System.Guid.NewGuid().ToString()) {
            Value = text;
        }

        public bool IsBold {
            get { return _isBold; }
            set {
                _isBold = value;
                RaisePropertyChanged(() => IsBold);
            }
        }

        protected override bool ValidateValue() {
            return true;
        }
    }
}
