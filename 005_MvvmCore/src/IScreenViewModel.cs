using System.ComponentModel;
using System.Windows.Input;

namespace Mvvm.Core
{
    /// <summary>
    /// Strongly typed interface for defining screens that are not modal (dialog) screens.
    /// </summary>
    public interface IScreenViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Let the view model update its property state after a screen change.
        /// </summary>
        /// <param name="args"></param>
        void OnNavigateBack(BackNavigationArgs args);

        /// <summary>
        /// Command bound to the screen's confirm action.
        /// </summary>
        ICommand SelectOkCommand { get; }

        /// <summary>
        /// Back button will show if true.
        /// </summary>
        /// <returns></returns>
        bool CanNavigateBack();
    }
}
