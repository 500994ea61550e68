/*
 * A JascCommand preset to the HemisphereNmeaSentences.Gga sentence, with nothing else added.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public class GgaCommand : JascCommand
    {
        public GgaCommand()
            : base(HemisphereNmeaSentences.Gga)
        {
        }
    }
}
