/*
 * A JascCommand preset to the HemisphereNmeaSentences.Gsa sentence, with nothing else added.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public class GsaCommand : JascCommand
    {
        public GsaCommand()
            : base(HemisphereNmeaSentences.Gsa)
        {
        }
    }
}
