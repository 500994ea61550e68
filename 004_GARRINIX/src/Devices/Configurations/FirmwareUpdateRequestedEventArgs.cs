/*
 * Carries the file string given to RequestUpdate to UpdateRequested handlers.
 */
namespace GARRINIX.Devices.Configurations
{
    public class FirmwareUpdateRequestedEventArgs
    {
        public FirmwareUpdateRequestedEventArgs(string file)
        {
            File = file;
        }

        public string File { get; }
    }
}
