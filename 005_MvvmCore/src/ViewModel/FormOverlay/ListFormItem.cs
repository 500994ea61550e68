/*
 * Choice field with a fixed list of strings, a title and an optional validator for the chosen
 * value.
 */
using System;
using System.Collections.Generic;

namespace Mvvm.Core.ViewModel.FormOverlay {
    public class ListFormItem : FormItem<string> {
        private readonly Func<string, bool> _validator;
        private string _title;

        public ListFormItem(string key, string title, IEnumerable<string> items)
            : this(key, title, items, null){
        }

        public ListFormItem(string key, string title, IEnumerable<string> items, Func<string, bool> validator) : base(key) {
            // Copies the source items, so later changes to that sequence are not seen.
            Items = new List<string>(items);
            Title = title;
            _validator = validator;
        }

        public IReadOnlyList<string> Items { get; set; }

        public bool ShowHeader { get; set; }

        public string Title { get { return _title; }
            set {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Optional fields go straight to the validator, even with a null or empty value; required
        /// ones fail on empty first. Example: a required field with value "" gives false without
        /// calling the validator.
        /// </summary>
        protected override bool ValidateValue() {

            if(!IsRequired)
                return _validator == null || _validator(Value);
            
            if (string.IsNullOrEmpty(Value))
                return false;

            return _validator == null || _validator(Value);
        }
    }
}
