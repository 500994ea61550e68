/*
 * A JascCommand preset to the HemisphereNmeaSentences.Vtg sentence, with nothing else added.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public class VtgCommand : JascCommand
    {
        public VtgCommand() : base(HemisphereNmeaSentences.Vtg)
        {
        }
    }
}
