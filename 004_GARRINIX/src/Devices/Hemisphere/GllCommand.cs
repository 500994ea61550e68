/*
 * A JascCommand preset to the HemisphereNmeaSentences.Gll sentence, with nothing else added.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public class GllCommand : JascCommand
    {
        public GllCommand()
            : base(HemisphereNmeaSentences.Gll)
        {
        }
    }
}
