/*
 * A configurable NMEA receiver with its own logger, data provider and NMEA processor. It detects
 * whether a provider carries its receiver type and sends ReceiverCommand objects, optionally
 * waiting for them, or raw text. It raises events for command timeouts, baud rate changes and
 * processed data, and saves settings to an ISettingStore.
 */
using System;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices
{
    public interface IGnssReceiver : INmeaGnssDevice, IConfigurationManager
    {
     
        ILogger Logger { get; }

        string ReceiverName { get; }

        IGnssDataProvider DataProvider { get; }

        bool IsConnected { get; }

        ReceiverUpdateRates EstimatedUpdateRate { get; }


        event EventHandler<ReceiverCommand> CommandTimeout;

        DetectionResult Detect(IGnssDataProvider dataProvider);

        DeviceCommandResult SendCommand(ReceiverCommand command, bool wait);

        DeviceCommandResult SendCommand(ReceiverCommand command);

        void SendCommand(string command);

        void Save(ISettingStore storage);

        event EventHandler<int> BaudRateChanged;

       

        void OnPreviewSave();

        event EventHandler<GnssProcessedDataEventArgs> DataProcessed;

        INmeaProcessor NmeaProcessor { get; }

        string ReceiverModel { get; }
    }
}
