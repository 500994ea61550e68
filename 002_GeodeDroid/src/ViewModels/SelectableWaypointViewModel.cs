/*
 * Wraps a screen geometry view model with a selection flag for waypoint lists. Changes to
 * IsSelected raise PropertyChanged through the MvvmLight Set helper, which notifies only when the
 * value actually changes.
 */
namespace Geode.Droid.ViewModels
{
    using GalaSoft.MvvmLight;
    using Geode.Core.ViewModel;

    public class SelectableWaypointViewModel : ViewModelBase
    {
        private bool _isSelected;

        public SelectableWaypointViewModel(ScreenGeometryViewModel viewModel)
        {
            GeometryViewModel = viewModel;
        }

        public ScreenGeometryViewModel GeometryViewModel { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }
    }
}
