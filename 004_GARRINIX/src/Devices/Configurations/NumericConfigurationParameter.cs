/*
 * Integer setting with optional metric and imperial units, whose Value setter clamps input into
 * the range MinValue to MaxValue.
 */
namespace GARRINIX.Devices.Configurations
{
    using SELVEREN.Common.Units;

    public class NumericConfigurationParameter : ConfigurationParameter
    {
        private int _value;

        public NumericConfigurationParameter(ReceiverConfiguration parent, int value = 0, string displayName = null, string description = null) : base(parent, ConfigurationParameterType.NumericEntry)
        {
            DisplayName = displayName;
            Description = description;
            // MinValue stays 0 unless set, and the constructor stores value without clamping.
            MaxValue = int.MaxValue;

            _value = value;
        }

        public Unit MetricUnits { get; set; }

        public Unit ImperialUnits { get; set; }

        public int MaxValue { get; set; }

        public int MinValue { get; set; }

        public int Value
        {
            get { return _value; }
            set
            {
                // For example, with a range of 1 to 10, 15 becomes 10 and -3 becomes 1. If
                // MinValue exceeds MaxValue, the lower check runs last, so MinValue wins.
                if (value > MaxValue)
                {
                    value = MaxValue;
                }

                if (value < MinValue)
                {
                    value = MinValue;
                }

                _value = value;
            }
        }
    }
}
