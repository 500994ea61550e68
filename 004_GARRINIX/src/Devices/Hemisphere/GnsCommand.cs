/*
 * A JascCommand preset to the HemisphereNmeaSentences.Gns sentence, with nothing else added.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public class GnsCommand : JascCommand
    {
        public GnsCommand() : base(HemisphereNmeaSentences.Gns)
        {
        }
    }
}
