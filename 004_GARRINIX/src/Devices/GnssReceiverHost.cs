/*
 * Keeps an ordered list of receiver types and picks the current GNSS receiver by asking each type
 * in turn to detect itself on a data provider. Each type is resolved through the service provider.
 * Every per-type result is recorded under the provider's string form, and the search stops at the
 * first success or at an error-out. The chosen receiver becomes Current, whose setter moves the
 * Error subscription, disposes the replaced receiver and raises CurrentGnssDeviceChanged. The
 * parameterless detection uses the provider stored by UpdateDataProvider, so that call must come
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Hemisphere;

// ReSharper disable once CheckNamespace
namespace GARRINIX.Devices
{
    public class GnssReceiverHost : IGnssReceiverHost, IDisposable
    {
        private readonly IAppServiceProvider _appServiceProvider;
        private readonly ILogger _logger;
        private IGnssDataProvider _dataProvider;
        /// <summary>
        /// Backing field for Current; assign through the property so the event wiring, disposal of
        /// the old receiver and the change event all happen.
        /// </summary>
        private IGnssReceiver _current;
        /// <summary>
        /// Detection order: earlier entries are tried first, and each type appears at most once.
        /// </summary>
        private readonly List<Type> _registeredReceivers = new List<Type>();
        /// <summary>
        /// Keyed by provider.ToString(), so providers with the same string form share one entry;
        /// each detection run clears and refills it, and GetDetectionResults removes it.
        /// </summary>
        private readonly Dictionary<string, IList<DetectionResult>> _lastDetectionResults =
            new Dictionary<string, IList<DetectionResult>>();

        public GnssReceiverHost(IAppServiceProvider appServiceProvider, ILogger logger)
        {
            _appServiceProvider = appServiceProvider;
            _logger = logger;

            // Later registrations without appendToEnd go in front of this one, so they are tried
            // before it.
            RegisterReceiver<HemisphereReceiver>();
        }

        /// <summary>
        /// Inserts T at the front, so the most recently registered type is tried first; a type
        /// already listed keeps its place and nothing is logged.
        /// </summary>
        public void RegisterReceiver<T>() 
            where T : GnssReceiver
        {
            var receiver = typeof(T);

            if (_registeredReceivers.Contains(receiver))
            {
                return;
            }

            if (_registeredReceivers.Any(registered => registered == receiver))
            {
                return;
            }

            if (_registeredReceivers.Contains(receiver))
            {
                _registeredReceivers.Remove(receiver);
            }

            _registeredReceivers.Insert(0, receiver);

            _logger.DebugFormatted("Registered receiver: '{0}'", receiver);
        }

        /// <summary>
        /// With appendToEnd true, T goes to the end and is tried last; with false it behaves like
        /// the front insert.
        /// </summary>
        public void RegisterReceiver<T>(bool appendToEnd) where T : GnssReceiver
        {
            if (!appendToEnd)
            {
                RegisterReceiver<T>();
                return;
            }

            var receiver = typeof(T);

            if (_registeredReceivers.Contains(receiver))
            {
                return;
            }

            if (_registeredReceivers.Any(registered => registered == receiver))
            {
                return;
            }

            if (_registeredReceivers.Contains(receiver))
            {
                _registeredReceivers.Remove(receiver);
            }

            _registeredReceivers.Add(receiver);

            _logger.DebugFormatted("Registered receiver: '{0}' appended", receiver);
        }

        /// <summary>
        /// Uses the stored provider and asks for it to stay enabled on success. If
        /// UpdateDataProvider was never called, the overload throws ArgumentNullException.
        /// </summary>
        public bool DetectReceiverType(string receiverTypeHint = null)
        {
            var device = DetectReceiverType(_dataProvider, true, receiverTypeHint);

            if (device != null)
            {
                _logger.InfoFormatted("setting current receiver to {0}", device.ReceiverName);
                // The overload has already set Current to this same instance, so the setter
                // returns early here.
                Current = device;
                return true;
            }

            // On failure the provider is switched off here even if it was enabled before detection
            // started.
            _dataProvider.Disable();
            return false;
        }

        /// <summary>
        /// Tries only T, bypassing the registered list and recording no results. On success it
        /// makes T Current and returns its IsEnabled, so a detected but disabled receiver becomes
        /// Current yet yields false.
        /// </summary>
        public bool Connect<T>(IGnssDataProvider provider)
            where T : IGnssReceiver
        {
            // The cast throws InvalidCastException unless the service provider's instance for T
            // derives from GnssReceiver.
            var receiver = (GnssReceiver) _appServiceProvider.Get(typeof(T));
            var result = receiver.Detect(provider);
            if (result == DetectionResult.Success)
            {
                _logger.InfoFormatted("Detected receiver type {0}", receiver);
                Current = receiver;
                return receiver.IsEnabled;
            }

            _logger.DebugFormatted("Failed to detect required data for {0}", receiver);
            if (result == DetectionResult.ErrorOut)
            {
                _logger.WarnFormatted("Detection errored out on {0}", receiver.ReceiverName);
            }

            return false;
        }

        /// <summary>
        /// Enables the provider if it is off, then tries the registered types in order, optionally
        /// putting hint matches first. It applies the enable/Current rules at the end and returns
        /// the detected receiver or null.
        /// </summary>
        public IGnssReceiver DetectReceiverType(IGnssDataProvider provider, bool leaveEnabled = false,
            string receiverTypeHint = null)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            IGnssReceiver device = null;

            // Remembers that detection turned the provider on, so a failed run can turn it back
            // off.
            var forceDisable = false;
            if (!provider.IsEnabled)
            {
                provider.Enable();
                forceDisable = true;
            }

            var providerKey = provider.ToString();
            if (!_lastDetectionResults.ContainsKey(providerKey))
            {
                _lastDetectionResults.Add(providerKey, new List<DetectionResult>());
            }
                
            var results = _lastDetectionResults[providerKey];
            results.Clear();

            // Works on a copy so that sorting by hint leaves the registered order untouched.
            var receivers = new List<Type>(_registeredReceivers);
            
            if (receiverTypeHint != null)
            {
                // For example, the hint "Foo-Bar X" becomes "foobarx" and matches any type whose
                // lowercased name contains that text.
                var receiverTypeHintNoDashes = receiverTypeHint.Replace("-", string.Empty).Replace(" ", string.Empty);
                receiverTypeHint = receiverTypeHintNoDashes.ToLowerInvariant();

                _logger.DebugFormatted("Detection hint: {0}", receiverTypeHint);

                // Matching types sort before non-matching ones, and ties fall back to registered
                // index. For example, registered [A, B, C] with only C matching gives [C, A, B].
                receivers.Sort((type, type2) =>
                {
                    // always put hint receivers first
                    var typeMatches = type.Name.ToLowerInvariant().Contains(receiverTypeHint);
                    if (typeMatches != type2.Name.ToLowerInvariant().Contains(receiverTypeHint))
                    {
                        return typeMatches ? -1 : 1;
                    }

                    var currentIndex = _registeredReceivers.IndexOf(type);
                    var newIndex = _registeredReceivers.IndexOf(type2);

                    if (currentIndex < newIndex)
                    {
                        return -1;
                    }

                    if (currentIndex == newIndex)
                    {
                        return 0;
                    }

                    return 1;
                });
            }
            else
            {
                _logger.DebugFormatted("No detection hint");
            }

            foreach (var receiverType in receivers)
            {
                var receiver = (GnssReceiver) _appServiceProvider.Get(receiverType);
                receiver.DetectionHint = receiverTypeHint;

                // The extra 1000 is added to whatever timeout the resolved instance already
                // carries.
                if (receivers.Count == 1)
                {
                    // increase detection timeout if only one receiver type is being detected
                    receiver.DetectionTimeout += 1000;
                }
                

                var result = receiver.Detect(provider);

                // Results are stored in attempt order, including the result that ends the loop.
                results.Add(result);

                if (result == DetectionResult.Success)
                {
                    _logger.InfoFormatted("Detected receiver type {0}", receiver);
                    device = receiver;
                    break;
                }

                // An ErrorOut result ends the search without trying the remaining types.
                _logger.DebugFormatted("Failed to detect required data for {0}", receiver);
                // ReSharper disable once InvertIf
                if (result == DetectionResult.ErrorOut)
                {
                    _logger.WarnFormatted("Detection errored out on {0}", receiver.ReceiverName);
                    break;
                }
            }

            // A failed run that enabled the provider itself turns it back off. Otherwise the
            // provider is turned off when leaveEnabled is false. Otherwise Current takes the
            // result, which is null when the provider was already enabled and nothing was found.
            if (device == null && forceDisable)
            {
                provider.Disable();
            }
            else if (!leaveEnabled)
            {
                provider.Disable();
            }
            else
            {
                Current = device;
            }

            return device;
        }

        /// <summary>
        /// Only this class can set it, through detection or Connect.
        /// </summary>
        public IGnssReceiver Current
        {
            get => _current;
            private set
            {
                if (_current == value)
                {
                    return;
                }

                var previous = _current;

                if (previous != null)
                {
                    // Unhooked before the switch so the old receiver's errors no longer reach
                    // ReceiverError.
                    previous.Error -= OnReceiverError;
                }

                _current = value;

                if (value != null)
                {
                    value.Error += OnReceiverError;
                }

                // ReSharper disable once InvertIf
                if (previous != _current)
                {
                    // The replaced receiver is disposed only if it is a GnssReceiver, and the
                    // change event fires even when the new value is null.
                    var disposable = previous as GnssReceiver;
                    disposable?.Dispose();
                    RaiseCurrentGnssDeviceChanged();
                }
            }
        }

        /// <summary>
        /// Re-raises a receiver's error with this host as the sender, so subscribers need not track
        /// which receiver is current.
        /// </summary>
        private void OnReceiverError(object sender, GnssDeviceErrorEventArgs e)
        {
            RaiseReceiverError(e);
        }

        public event EventHandler<GnssDeviceErrorEventArgs> ReceiverError;

        /// <summary>
        /// Only stores the reference; it neither enables the provider nor runs detection.
        /// </summary>
        public void UpdateDataProvider(IGnssDataProvider dataProvider)
        {
            if (dataProvider == null)
            {
                throw new ArgumentNullException("dataProvider");
            }

            _dataProvider = dataProvider;
        }

        public event EventHandler CurrentGnssDeviceChanged;

        /// <summary>
        /// Hands back the results of the latest run for this provider's string form and deletes
        /// them, so a second call returns null until detection runs again. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public IList<DetectionResult> GetDetectionResults(IGnssDataProvider dataProvider)
        {
            var providerKey = dataProvider.ToString();
            if (_lastDetectionResults.ContainsKey(providerKey))
            {
                var result = _lastDetectionResults[providerKey];
                _lastDetectionResults.Remove(providerKey);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Disables the current receiver if it is enabled and detaches the error handler. It then
        /// clears the field directly, bypassing the setter, so the receiver object is not disposed.
        /// The change event is raised even if Current was already null.
        /// </summary>
        public void Dispose()
        {
            if (_current != null && _current.IsEnabled)
            {
                _logger.Info("Disposing current receiver connection");
                _current.Disable();
            }

            if (_current != null)
            {
                _current.Error -= OnReceiverError;
            }

            _current = null;
            RaiseCurrentGnssDeviceChanged();
        }

        /// <summary>
        /// Virtual so subclasses can add work or suppress the event.
        /// </summary>
        protected virtual void RaiseCurrentGnssDeviceChanged()
        {
            CurrentGnssDeviceChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void RaiseReceiverError(GnssDeviceErrorEventArgs e)
        {
            ReceiverError?.Invoke(this, e);
        }
    }
}
