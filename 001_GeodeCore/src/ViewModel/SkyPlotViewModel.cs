/*
 * Builds the satellite list for a sky plot from a GNSS receiver's satellite reports and sizes each
 * entry to the canvas. It subscribes to the current receiver's satellite and Atlas diagnostic
 * events, and moves those subscriptions whenever the device changes. Each diagnostic sentence
 * supplies a diff status. When that status exceeds 151, a JGEO command fetches an elevation and
 * azimuth, and the satellite built from them is appended to the list when the receiver's own list
 * lacks it. A watchdog timeout clears the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Geode.Core.Model;
using GalaSoft.MvvmLight.Command;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Nmea;
using GARRINIX.Positioning;

namespace Geode.Core.ViewModel
{
	public class SkyPlotViewModel : LocationItemViewModel
	{
		private double _canvasSize;
		private Satellite _atlasSatellite;
		private GARRINIX.Devices.IGnssReceiver _receiver;
		private double _outerCircleDiameter;
		/// <summary>
		/// Starts true so the first qualifying diagnostic sentence triggers a JGEO query; it stays
		/// false while a query or its one-minute wait is running.
		/// </summary>
		private bool _jGeoRequestNeedsUpdating = true;

		private IList<SatelliteData> _satellites;
		public IList<SatelliteData> Satellites
		{
			get => _satellites;
			set => Set(ref _satellites, value);
		}

		public JGeoCommand LastJGeoResponse { get; set; }

		public NmeaStringJascD1 LastNmeaStringJascD1 { get; set; }

		/// <summary>
		/// Zero until a JASC D1 sentence arrives, which blocks both the JGEO query and the added
		/// satellite.
		/// </summary>
		public int LastDiffStatus => LastNmeaStringJascD1?.DiffStatus ?? 0;

		public double CanvasSize
		{
			get
			{
				// An unset size of zero falls back to 600, but the circle properties read the
				// field directly and give 0 until this getter or the setter has run.
				if (_canvasSize == 0)
					_canvasSize = 600;

				return _canvasSize;
			}
			set => _canvasSize = value;
		}

		public SkyPlotViewModel(IGnssReceiverHost receiverHost, AppSettings settings, ILogger logger)
			: base(receiverHost, settings, logger, 0)
		{
			if (receiverHost == null)
				throw new ArgumentNullException(nameof(receiverHost));

			UpdateReceiver(receiverHost.Current);
		}

		protected override void Update(GARRINIX.Positioning.GnssPosition position)
		{
		}

		public double OuterCircleDiameter
		{
			get
			{
				// The outer circle fills the canvas, so OuterCircleOffset is always 0; at 600 the
				// inner circle is 300 wide at offset 150.
				_outerCircleDiameter = _canvasSize;
				return _outerCircleDiameter;
			}
		}

		public double OuterCircleOffset
		{
			get { return (_canvasSize - OuterCircleDiameter) / 2; }
		}

		public double InnerCircleDiameter
		{
			get { return _canvasSize / 2; }
		}

		public double InnerCircleOffset
		{
			get { return (_canvasSize - InnerCircleDiameter) / 2; }
		}

		private async Task EnsureJGeoRequestSent()
		{
			// Cleared before sending so diagnostic sentences arriving during the query cannot
			// start a second one.
			_jGeoRequestNeedsUpdating = false;

			// Query for Atlas-unique satellite data
			var jGeoCommand = new JGeoCommand { FailSilently = true };
			var result = _receiver.SendCommand(jGeoCommand, true);

			// On failure the flag is reset at once, so the next qualifying diagnostic sentence
			// retries without waiting.
			if (result.CompletedSuccessfully)
			{
				LastJGeoResponse = jGeoCommand;
				// Kept and reused for every satellite update until the next successful query
				// replaces it.
				_atlasSatellite = new Satellite(LastDiffStatus, LastJGeoResponse.Elevation, LastJGeoResponse.Azimuth, 50, "NA")
				{
					UsedInFix = true,
				};

				// Wait to ask again
				await Task.Delay(60 * 1000);
			}

			_jGeoRequestNeedsUpdating = true;
		}

		private void OnAtlasDiagnosticInfoReceived(object sender, AtlasDiagnosticInfoRecievedEventArgs e)
		{
			LastNmeaStringJascD1 = e.NmeaStringJascD1;

			// Fire-and-forget; the flag alone prevents overlapping queries.
			if (_jGeoRequestNeedsUpdating && LastDiffStatus > 151)
				EnsureJGeoRequestSent().DoNotAwait();
		}

		private ICommand _loadCommand;
		public ICommand LoadCommand
		{
			get
			{
				if (_loadCommand == null)
					_loadCommand = new RelayCommand(OnLoad);

				return _loadCommand;
			}
		}

		private void OnLoad()
		{
		}

		private ICommand _unloadCommand;
		public ICommand UnloadCommand
		{
			get
			{
				if (_unloadCommand == null)
					_unloadCommand = new RelayCommand(OnUnload);

				return _unloadCommand;
			}
		}

		/// <summary>
		/// Invokded when the Skypolt page is unloaded.
		/// </summary>
		private void OnUnload()
		{
		}

		protected override void OnWatchdogTimeout()
		{
			base.OnWatchdogTimeout();

			// Clearing the list empties the plot until the next satellite report arrives.
			Satellites = null;
		}

		/// <summary>
		/// Allow a view to manually indicate a timeout is required.
		/// </summary>
		public void Timeout()
		{
			OnWatchdogTimeout();
		}

		private void UpdateReceiver(GARRINIX.Devices.IGnssReceiver current)
		{
			// Unhooks the old receiver first so a replaced device no longer feeds this view model
			// and handlers are never attached twice.
			if (_receiver != null)
			{
				_receiver.GnssSatelliteInfoReceived -= WhenSatteliteInfoReceived;
				_receiver.NmeaProcessor.AtlasDiagnosticInfoReceived -= OnAtlasDiagnosticInfoReceived;
				Logger.Info($"UpdateReceiver removed GnssSatelliteInfoReceived");
			}

			_receiver = current;

			if (_receiver != null)
			{
				_receiver.GnssSatelliteInfoReceived += WhenSatteliteInfoReceived;
				_receiver.NmeaProcessor.AtlasDiagnosticInfoReceived += OnAtlasDiagnosticInfoReceived;
				Logger.Info($"UpdateReceiver added GnssSatelliteInfoReceived");
			}
		}

		protected override void WhenCurrentDeviceChanges(Object sender, EventArgs e)
		{
			base.WhenCurrentDeviceChanges(sender, e);

			UpdateReceiver(Receiver);
		}
		
		private void WhenSatteliteInfoReceived(object sender, GnssSatelliteInfoReceivedEventArgs e)
		{
			if (e.GnssSatelliteInfo?.Satellites == null)
				return;

			if (e.GnssSatelliteInfo.SatellitesInFix != null)
			{
				// Logs only on the first report or when the satellite count changes.
				if (Satellites == null || Satellites.Count != e.GnssSatelliteInfo.Satellites.Count)
				{
					Logger.DebugFormatted("SATS Fix: {0} Vis: {1} Total: {2}", e.GnssSatelliteInfo.SatellitesInFix.Count, e.GnssSatelliteInfo.NumberOfSatellitesInView, e.GnssSatelliteInfo.Satellites.Count);
				}
			}

			// Convert Satellite to SatelliteData, which adds some properties used in UI binding
			var adjusted = e.GnssSatelliteInfo.Satellites.Select(satellite => new SatelliteData(satellite, OuterCircleDiameter, _canvasSize, LastDiffStatus)).ToList();
			if (LastDiffStatus > 0 && _atlasSatellite != null && adjusted != null)
			{
				// Appended only when the receiver's list has no entry with that PRN, so the
				// satellite never appears twice.
				if (!adjusted.Any(x => x.AdjustedPrn == LastDiffStatus))
				{
					// The receiver does not report this satellite over NMEA, so it is
					// constructed from the last diff status value and the JGEO response
					adjusted.Add(new SatelliteData(_atlasSatellite, OuterCircleDiameter, _canvasSize, LastDiffStatus));
				}
			}

			Satellites = adjusted;
			// Shows the count as text; for example, 12 reported satellites plus the added one
			// gives "13".
			Data = Satellites?.Count.ToString();
		}
	}
}
