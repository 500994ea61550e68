// Part of the plain stand-in for Android, which can't be had here: the framework's own resource ids (android.R) that
// the project uses. The framework layouts are built into this assembly from Resources/layout/.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int SpinnerItemStyle = 0x010100F0;
        }

        public sealed class Id
        {
            /// <summary>
            /// The text view of the framework's one-line list and spinner rows.
            /// </summary>
            public const int Text1 = 0x01020014;
        }

        public sealed class Layout
        {
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
            public const int SimpleDropDownItem1Line = 0x0109000A;
        }
    }
}
