/*
 * Editor screen view model that receives its geometry through the EditGeometryMessage passed to
 * OnLoad and exposes that geometry for binding. It also holds the analytics service given to its
 * constructor.
 */
using Geode.Core.Services;

using Mvvm.Core.ViewModel;

namespace Geode.Core.ViewModel
{
    public class EditGeometryViewModel : ScreenViewModel<EditGeometryMessage>
    {
        #region Fields

        private EditGeometryMessage _message;

        #endregion

        #region Constructors

        public EditGeometryViewModel(IAnalytics analytics)
        {
            Analytics = analytics;
        }

        #endregion

        #region Properties

        public IAnalytics Analytics { get; }

        /// <summary>
        /// Reads through Message, so it throws a NullReferenceException if read before OnLoad has
        /// stored a message.
        /// </summary>
        public ScreenGeometryViewModel GeometryViewModel => Message.Geometry;

        public EditGeometryMessage Message
        {
            get => _message;

            // Set raises PropertyChanged for Message only when a different message instance is
            // stored.
            private set => Set(ref _message, value);
        }

        #endregion

        #region Public Methods and Operators

        public override void OnLoad(EditGeometryMessage message)
        {
            Message = message;
        }

        #endregion
    }
}
