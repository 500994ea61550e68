/*
 * Sends the $JI query and parses its comma-separated reply field by field into serial, fleet,
 * hardware, date and version properties. The base command calls OnFieldParsed once per field with
 * its index. Each call records the raw field in a builder and reports whether that field was
 * valid. ResponseString rebuilds the reply text from the builder, and FullResponse formats the
 * parsed values into one readable line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GARRINIX.Devices.Commands;
using SELVEREN.Common.Logging;

namespace GARRINIX.Devices.Hemisphere
{
    public class ReceiverInfoCommand : HemisphereAsciiCommand
    {
        public const string ID = "JI";
        /// <summary>
        /// Collects each field followed by a comma, in the order OnFieldParsed receives them.
        /// </summary>
        private StringBuilder _replyBuilder = new StringBuilder();

        #region Constructor

        protected internal ReceiverInfoCommand() : base(ID, "$JI\r\n")
        {
        }

        #endregion

        #region Parsed Data

        public string HardwareVersion { get; private set; }

        public int FleetNumber { get; private set; }

        public string SerialNumber { get; private set; }

        public DateTime ProductionDateCode { get; private set; }

        public DateTime SubscriptionBeginDate { get; private set; }

        public DateTime SubscriptionExpireDate { get; private set; }

        public string SoftwareVersionNumber { get; private set; }

        public string DspVersion { get; private set; }

        #endregion

        public string FullResponse => $"SerialNumber: {SerialNumber}, FleetNumber: {FleetNumber}, " +
            $"HardwareVersion: {HardwareVersion}, " +
            $"ProductionDateCode: {ProductionDateCode:D}, SubscriptionBeginDate: {SubscriptionBeginDate:D}, " +
            $"SubscriptionExpireDate: {SubscriptionExpireDate:D}, SoftwareVersionNumber: {SoftwareVersionNumber}, " +
            "DspVersion: " + DspVersion;

        /// <summary>
        /// Drops the comma added after the last field; for example, fields A and 12 give
        /// "$&gt;JI,A,12". At least one field must have been parsed so there is a comma to remove.
        /// </summary>
        public override string ResponseString => "$>JI," + _replyBuilder.ToString().Remove(_replyBuilder.Length - 1);

        /// <summary>
        /// Returning false marks the field invalid. Text fields fail when empty, numeric and date
        /// fields fail when they don't parse, and any index past 7 fails. The field is appended
        /// before it is checked, so invalid fields still show in ResponseString.
        /// </summary>
        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
        {
            _replyBuilder.Append(fieldData);
            _replyBuilder.Append(",");

            switch (fieldIndex)
            {
                case 0:
                    SerialNumber = fieldData;
                    return !string.IsNullOrEmpty(SerialNumber);

                case 1:
                    if (int.TryParse(fieldData, out int fleetNumber))
                    {
                        FleetNumber = fleetNumber;
                        return true;
                    }

                    return false;

                case 2:
                    HardwareVersion = fieldData;
                    return !string.IsNullOrEmpty(HardwareVersion);

                // The production date is day-first with no separators, so 15032019 parses as 15
                // March 2019, with the text read as UTC.
                case 3:
                    if (DateTime.TryParseExact(fieldData, "ddMMyyyy", CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal, out DateTime productionDateCode))
                    {
                        ProductionDateCode = productionDateCode;
                        return true;
                    }

                    return false;

                // Subscription dates are month-first with slashes, such as 03/15/2019, so a value
                // in the production-date format fails here.
                case 4:
                    if (DateTime.TryParseExact(fieldData, "MM/dd/yyyy", CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal, out DateTime subscriptionBeginDate))
                    {
                        SubscriptionBeginDate = subscriptionBeginDate;
                        return true;
                    }

                    return false;

                case 5:
                    if (DateTime.TryParseExact(fieldData, "MM/dd/yyyy", CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal, out DateTime subscriptionExpireDate))
                    {
                        SubscriptionExpireDate = subscriptionExpireDate;
                        return true;
                    }

                    return false;

                case 6:
                    SoftwareVersionNumber = fieldData;
                    return !string.IsNullOrEmpty(SoftwareVersionNumber);

                case 7:
                    DspVersion = fieldData;
                    return !string.IsNullOrEmpty(DspVersion);

                default:
                    return false;
            }
        }
    }
}
