/*
 * Shows a receiver's correction source as a display item. On each position update it copies the
 * active source, the requested source and the SBAS mode from a Hemisphere receiver, then derives
 * the Data text from the active source, the Units text from the requested source, and the spinner
 * state from the requested source. Other receiver types leave the item unchanged.
 */
using GARRINIX.Positioning;
using Geode.Core.Model;
using GARRINIX.Devices;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Hemisphere;

namespace Geode.Core.ViewModel
{
    public class CorrectionSourceItem : LocationItemViewModel
    {
        private CorrectionSourceType _activeCorrectionSource;
        private CorrectionSourceType _requestedCorrectionSource;
        private SBAS _sbasCorrectionmode;

        public CorrectionSourceItem(IGnssReceiverHost receiverHost, AppSettings settings, ILogger logger, int sortOrderId) : base(receiverHost, settings, logger, sortOrderId)
        {
            Caption = Properties.Resources.CorrectionSource;
        }

        public CorrectionSourceType ActiveCorrectionSource
        {
            get => _activeCorrectionSource;
            set => Set(ref _activeCorrectionSource, value);
        }

        public CorrectionSourceType RequestedCorrectionSource
        {
            get => _requestedCorrectionSource;
            set => Set(ref _requestedCorrectionSource, value);
        }

        public SBAS SbasCorrectionMode
        {
            get => _sbasCorrectionmode;
            set => Set(ref _sbasCorrectionmode, value);
        }

        protected override void Update(GnssPosition position)
        {
            // Returning early keeps the previous values when the receiver is not a
            // HemisphereReceiver. The three properties must be set before the Update helpers run,
            // because the helpers read those properties.
            if (!(Receiver is HemisphereReceiver receiver)) return;
            ActiveCorrectionSource = receiver.ActiveCorrectionSource;
            RequestedCorrectionSource = receiver.RequestedCorrectionSource;
            SbasCorrectionMode = receiver.SbasCorrectionMode;
            UpdateData();
            UpdateUnits();
            UpdateSpinner();
        }

        private void UpdateData()
        {
            if (ActiveCorrectionSource == CorrectionSourceType.SBAS && SbasCorrectionMode == SBAS.None)
            {
                Data = CorrectionSourceType.SBAS.ToString();
            }
            else
            {
                Data = ActiveCorrectionSource.ToString();
            }
        }

        private void UpdateSpinner()
        {
            // The spinner is shown only while RequestedCorrectionSource is None and hidden as soon
            // as any specific source is requested.
            HideSpinner = RequestedCorrectionSource != CorrectionSourceType.None;
        }

        private void UpdateUnits()
        {
            if (RequestedCorrectionSource == CorrectionSourceType.SBAS && SbasCorrectionMode == SBAS.None)
            {
                Units = CorrectionSourceType.SBAS.ToString();
            }
            else if (RequestedCorrectionSource == CorrectionSourceType.None)
            {
                Units = CorrectionOption.Auto.ToString();
            }
            else
            {
                Units = RequestedCorrectionSource.ToString();
            }
        }
    }
}
