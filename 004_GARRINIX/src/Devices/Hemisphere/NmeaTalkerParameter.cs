/*
 * Wraps one NMEA talker as an on/off checkbox setting, and picks its display name and description
 * from the talker value given at construction.
 */
using GARRINIX.Devices.Configurations;
using GARRINIX.Nmea;
using GARRINIX.Properties;
using System;

namespace GARRINIX.Devices.Hemisphere
{
    public class NmeaTalkerParameter : CheckboxConfigurationParameter
    {
        public NmeaTalkerParameter(ReceiverConfiguration parent, NmeaTalker value) : base(parent, null, false, "ON", "OFF", null)
        {
            Value = value;
            // The talker decides the label. Ga and Gb get a name but no description, and Gn reuses
            // the GLONASS description text.
            if (Value == NmeaTalker.Gp)
            {
                DisplayName = Resources.GPS;
                Description = Resources.GPTalkerDescription;
            }
            else if (Value == NmeaTalker.Gn)
            {
                DisplayName = "Multi-GNSS";
                Description = Resources.GLTalkerDescription;
            }
            else if (Value == NmeaTalker.Gl)
            {
                DisplayName = Resources.GLONASS;
                Description = Resources.GLTalkerDescription;
            }
            else if (Value == NmeaTalker.Ga)
            {
                DisplayName = "Galileo";
            }
            else if (Value == NmeaTalker.Gb)
            {
                DisplayName = "Beidou";
            }
            else
            {
                // A talker outside these five is rejected at construction, so an instance can only
                // hold one of the listed talkers.
                throw new ArgumentOutOfRangeException();
            }
        }
        public NmeaTalker Value { get; }
    }
}
