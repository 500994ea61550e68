/*
 * Binary message structures: a position, velocity and time record, and a four-byte header whose
 * explicit layout puts the ID at offset 0 and the data length at offset 2.
 */
using System.Runtime.InteropServices;

namespace GARRINIX.Devices.Hemisphere
{
    /// <summary>
    /// No layout attribute, so the default sequential layout applies, following field order with
    /// alignment padding.
    /// </summary>
    public struct Binary1Message
    {
        public byte AgeOfDifferential;

        public byte NumberOfSatellites;

        public ushort GpsWeek;

        public double GpsTimeOfWeek;

        public double Latitude;

        public double Longitude;

        public float Height;

        public float VelocityNorth;

        public float VelocityEast;

        public float VelocityUp;

        public float StandardDeviationOfResiduals;

        public ushort NavMode;

        public ushort LongAgeOfDifferential;

        public ushort CheckSum;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct BinaryMessageHeader
    {
        [FieldOffset(0)]
        public ushort ID;

        [FieldOffset(2)]
        public ushort DataLength;
    }

}
