/*
 * Wraps any view object and reads or writes its DataContext through reflection; the view's runtime
 * type must have a property named DataContext, since otherwise the lookup yields null.
 */
using System.Reflection;

namespace Mvvm.Core {
    public class ViewWrapper : IView {
        private readonly PropertyInfo _datacontextProperty;

        public ViewWrapper(object view) {
            View = view;
            _datacontextProperty = view.GetType().GetRuntimeProperty("DataContext");
        }

        public object DataContext {
            get { return _datacontextProperty.GetValue(View); }
            set { _datacontextProperty.SetValue(View, value); }
        }

        public object View { get; }
    }
}
