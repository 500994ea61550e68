/*
 * A JascCommand preset to the HemisphereNmeaSentences.Gbs sentence, with nothing else added.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public class GbsCommand : JascCommand
    {
        public GbsCommand() : base(HemisphereNmeaSentences.Gbs)
        {
        }
    }
}
