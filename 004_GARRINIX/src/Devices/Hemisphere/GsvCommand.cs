/*
 * A JascCommand preset to the HemisphereNmeaSentences.Gsv sentence, with nothing else added.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public class GsvCommand : JascCommand
    {
        public GsvCommand()
            : base(HemisphereNmeaSentences.Gsv)
        {
        }
    }
}
