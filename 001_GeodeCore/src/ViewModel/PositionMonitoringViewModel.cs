/*
 * Tracks whichever GNSS receiver the host currently exposes and relays that receiver's position
 * and fix-quality events to UI bindings and listeners. The host's device-change event and
 * UpdateReceiver both detach the handlers from the previous receiver before attaching them to the
 * new one, so only the current receiver raises events into this object. Each position report goes
 * first to the optional callback, then to PositionChanged, then out as a Receiver property change.
 * Cleanup must be called to detach from both the host and the receiver.
 */
using System;
using GARRINIX.Devices;
using GARRINIX.Positioning;
using Mvvm.Core;
using static GalaSoft.MvvmLight.ObservableObject;

namespace Geode.Core.ViewModel
{
    public class PositionMonitoringViewModel : UIDispatcherViewModelBase
    {
        private readonly EventHandler<GnssPositionReceivedEventArgs> _handler;
        private readonly IGnssReceiverHost _receiverHost;

        public PositionMonitoringViewModel(IGnssReceiverHost receiverHost, EventHandler<GnssPositionReceivedEventArgs> handler = null)
        {
            _receiverHost = receiverHost;
            _handler = handler;

            _receiverHost.CurrentGnssDeviceChanged += WhenReceiverChanges;
            // The first binding comes from UpdateReceiver, which attaches both the position and
            // fix-quality handlers to the current receiver.
            UpdateReceiver();
        }

        public event EventHandler<GnssPositionReceivedEventArgs> PositionChanged;

        public FixQuality FixQuality
        {
            get
            {
                // With no receiver attached, this reports the enum's default value instead of
                // throwing.
                return Receiver?.FixQuality ?? default(FixQuality);
            }
        }

        public IGnssReceiver Receiver { get; private set; }

        public override void Cleanup()
        {
            base.Cleanup();
            _receiverHost.CurrentGnssDeviceChanged -= WhenReceiverChanges;
            if (Receiver != null)
            {
                Receiver.GnssPositionReceived -= WhenPositionChanges;
                Receiver.GnssFixQualityChanged -= WhenFixQualityChanges;
            }
        }

        /// <summary>
        /// WhenPositionChanges always routes through here, so an override changes how every
        /// PositionChanged notification is raised.
        /// </summary>
        protected virtual void RaisePositionChanged(GnssPositionReceivedEventArgs e)
        {
            PositionChanged?.Invoke(this, e);
        }

        protected void UpdateReceiver()
        {
            // Detaching first matters: if the host still returns the same receiver, attaching
            // again without this would subscribe twice and deliver each event twice.
            if (Receiver != null)
            {
                Receiver.GnssPositionReceived -= WhenPositionChanges;
                Receiver.GnssFixQualityChanged -= WhenFixQualityChanges;
            }
            Receiver = _receiverHost.Current;
            if (Receiver != null)
            {
                Receiver.GnssPositionReceived += WhenPositionChanges;
                Receiver.GnssFixQualityChanged += WhenFixQualityChanges;
            }
        }

        protected virtual void WhenFixQualityChanges(object sender, GnssFixQualityChangedEventArgs e)
        {
            RaisePropertyChanged(() => FixQuality);
            RaisePropertyChanged(() => Receiver);
        }

        protected virtual void WhenPositionChanges(object sender, GnssPositionReceivedEventArgs e)
        {
            // The constructor-supplied callback runs before PositionChanged subscribers and gets
            // the receiver as sender, not this view model.
            _handler?.Invoke(sender, e);
            RaisePositionChanged(e);
            RaisePropertyChanged(() => Receiver);
        }

        /// <summary>
        /// Same rebinding as UpdateReceiver, plus a Receiver property change so bindings see the
        /// new device.
        /// </summary>
        protected virtual void WhenReceiverChanges(object sender, EventArgs e)
        {
            if (Receiver != null)
            {
                Receiver.GnssPositionReceived -= WhenPositionChanges;
                Receiver.GnssFixQualityChanged -= WhenFixQualityChanges;
            }
            Receiver = _receiverHost.Current;
            if (Receiver != null)
            {
                Receiver.GnssPositionReceived += WhenPositionChanges;
                Receiver.GnssFixQualityChanged += WhenFixQualityChanges;
            }
            RaisePropertyChanged(() => Receiver);
        }
    }
}
