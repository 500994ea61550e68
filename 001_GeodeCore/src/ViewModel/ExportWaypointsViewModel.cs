/*
 * Backs the waypoint export dialog. OnLoad takes the title and export model from the message; the
 * file name and format properties read from and write through to that model. The OK choice is
 * allowed only while a file name is set; OK runs the model's export and hides the dialog, and
 * Cancel only hides it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Geode.Core.Model;

using GalaSoft.MvvmLight.Command;

using Mvvm.Core.ViewModel;

namespace Geode.Core.ViewModel
{
    public class ExportWaypointsViewModel : ScreenViewModel<ExportWaypointsMessage>
    {
        #region Fields

        private RelayCommand _cancelCommand;

        private string _exportFileName;

        private ExportWaypointsMessage _message;

        private string _title;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportWaypointsViewModel"/> class.
        /// </summary>
        public ExportWaypointsViewModel()
        {
            // The field already starts as Csv, so this Set finds no change and does not touch
            // ExportModel, which is still null here.
            ExportWaypointsFormat = ExportWaypointsFormat.Csv;
        }

        #endregion

        #region Public Properties

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));

        public string ExportFileName
        {
            // Each read refreshes the field from the model, so the setter's change check compares
            // against the model's current file name.
            get => _exportFileName = ExportModel?.ExportFileName;
            set
            {
                if (Set(ref _exportFileName, value))
                {
                    ExportModel.ExportFileName = value;
                    // The OK state depends on the file name, so it is re-evaluated after each
                    // change.
                    RaiseCanSelectOkChanged();
                }
            }
        }

        public ExportWaypointsModel ExportModel { get; private set; }
        
        public ExportWaypointsFormat ExportWaypointsFormat
        {
            get => _exportWaypointsFormat = ExportModel.ExportWaypointsFormat;

            set
            {
                if (Set(ref _exportWaypointsFormat, value))
                {
                    ExportModel.ExportWaypointsFormat = value;
                    RaiseCanSelectOkChanged();
                }
            }
        }

        /// <summary>
        /// Lists every format except NotSpecified, in enum declaration order.
        /// </summary>
        public List<ExportWaypointsFormat> ExportWaypointsOptions =>
            ((ExportWaypointsFormat[]) System.Enum.GetValues(typeof(ExportWaypointsFormat))).Where(x => x != ExportWaypointsFormat.NotSpecified).ToList();

        public string Title
        {
            get => _title;
            set => Set(ref _title, value);
        }

        #endregion

        #region Methods

        private void Cancel()
        {
            _message?.Hide();
        }

        protected override bool CanSelectOk()
        {
            // Reads the property, so a null or empty file name on the model disables OK.
            if (string.IsNullOrEmpty(ExportFileName))
            {
                return false;
            }

            return true;
        }

        public override void OnLoad(ExportWaypointsMessage message)
        {
            _message = message;

            Title = _message.Title;
            // ExportModel must be stored here before the file name or format properties are read,
            // since both read from it.
            ExportModel = _message.ExportModel;
        }

        protected override void SelectOk()
        {
            // The export runs before the dialog hides.
            ExportModel.ExportGeometry();

            _message?.Hide();
        }

        #endregion

        private ExportWaypointsFormat _exportWaypointsFormat = ExportWaypointsFormat.Csv;
    }
}
