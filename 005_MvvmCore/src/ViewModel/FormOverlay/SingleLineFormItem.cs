/*
 * Groups several form items into one row with an optional header, exposing them both as a
 * read-only dictionary and as a sequence. Because it enumerates its children, FormDictionary's
 * lookup can find their keys through it. The group is valid only while all of its children are.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Mvvm.Core.ViewModel.FormOverlay {
    public class SingleLineFormItem : FormItem<IEnumerable<FormItem>>, IEnumerable<FormItem>
    {
        private readonly IReadOnlyDictionary<string, FormItem> _formItems;
        private string _groupHeader;
        private bool _showGroupHeader;

        public SingleLineFormItem(string key, string groupDisplayName, IDictionary<string, FormItem> formItems) : base(key) {
            GroupHeader = groupDisplayName;
            // ReadOnlyDictionary wraps the passed dictionary rather than copying it, and Value
            // holds that same dictionary's live Values, so both views follow later changes to it.
            _formItems = new ReadOnlyDictionary<string, FormItem>(formItems);
            Value = formItems.Values;
            // The header is shown only for a name with non-whitespace text; the other constructors
            // pass an empty name and leave it hidden.
            if (!string.IsNullOrWhiteSpace(groupDisplayName))
                ShowGroupHeader = true;
        }

        public SingleLineFormItem(string key, IDictionary<string, FormItem> formItems) : this(key, string.Empty, formItems) {}

        public SingleLineFormItem(IDictionary<string, FormItem> formItems) : this(Guid.NewGuid().ToString(), string.Empty, formItems) {

        }

        public string GroupHeader {
            get { return _groupHeader; }
            set {
                _groupHeader = value;
                RaisePropertyChanged(() => GroupHeader);
            }
        }

        public IReadOnlyDictionary<string, FormItem> Items {
            get { return _formItems; }
        }

        public bool ShowGroupHeader {
            get { return _showGroupHeader; }
            set {
                _showGroupHeader = value;
                RaisePropertyChanged(() => ShowGroupHeader);}
        }

        protected override bool ValidateValue() {
            // An empty group is valid, since All returns true when there are no items.
            return Value.All(item => item.IsValidValue);
        }

        public IEnumerator<FormItem> GetEnumerator() {
            return Value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
