/*
 * Carries what a form overlay shows: a title, whether cancel is allowed (true by default) and the
 * form items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Mvvm.Core.ViewModel.FormOverlay {
    public class FormOverlayData {
        private readonly IDictionary<string, FormItem> _formItems;
        private readonly IReadOnlyCollection<FormItem> _items;

        public FormOverlayData(IDictionary<string, FormItem> formItems) {
            AllowCancel = true;
            _formItems = formItems;
            // FormItems is a snapshot of the values taken here, while the indexer reads the live
            // dictionary, so items added later appear only through the indexer.
            _items = new ReadOnlyCollection<FormItem>(formItems.Values.ToList());
        }
        public FormOverlayData(IFormDictionary formItems) : this((IDictionary<string, FormItem>)formItems) { }

        public IReadOnlyCollection<FormItem> FormItems { get { return _items; } }

        public string Title { get; set; }

        public bool AllowCancel { get; set; }

        public FormItem this[string item] {
            get { return _formItems[item]; }
        }
    }

}
