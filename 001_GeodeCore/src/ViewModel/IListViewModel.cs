/*
 * Contract for a list view model with a logger and a selected item, which must be a ViewModelBase.
 */
using GalaSoft.MvvmLight;
using SELVEREN.Common.Logging;

namespace Geode.Core.ViewModel
{
    public interface IListViewModel<T>
        where T : ViewModelBase
    {
        ILogger Logger { get; }

        T SelectedItem { get; set; }
    }
}
