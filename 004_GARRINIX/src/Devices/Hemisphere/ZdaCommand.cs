/*
 * A JascCommand preset to the HemisphereNmeaSentences.Zda sentence, with nothing else added.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public class ZdaCommand : JascCommand
    {
        public ZdaCommand() : base(HemisphereNmeaSentences.Zda)
        {
        }
    }
}
