using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;


namespace Mvvm.Core
{
    /// <summary>
    /// Represents the base clase for view models with the <see cref="RaisePropertyChanged" /> marshalled onto the UI thread.
    /// </summary>
    /// <seealso cref="GalaSoft.MvvmLight.ViewModelBase" />
    public abstract class UIDispatcherViewModelBase : ViewModelBase
    {
        /// <summary>
        ///     Sends a request to raise the <see cref="INotifyPropertyChanged.PropertyChanged" /> event on the UI thread.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        public override void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Requires System.Mvvm.Current to be set, or this throws NullReferenceException. The
            // event is queued, so it fires after this call returns.
            System.Mvvm.Current.BeginInvokeOnUI(() => base.RaisePropertyChanged(propertyName));
        }
    }
}
