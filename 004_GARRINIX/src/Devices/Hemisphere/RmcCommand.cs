/*
 * A JascCommand preset to the HemisphereNmeaSentences.Rmc sentence, with nothing else added.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public class RmcCommand : JascCommand
    {
        public RmcCommand()
            : base(HemisphereNmeaSentences.Rmc)
        {
        }
    }
}
