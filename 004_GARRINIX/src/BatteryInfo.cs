/*
 * Immutable record of one battery: its charge percentage, a state cast from a raw integer, and an
 * identifier.
 */
namespace GARRINIX
{
    public class BatteryInfo
    {
        public int Percentage { get; }
        public BatteryState Status { get; }
        public int Id { get; }

        public BatteryInfo(int percentage, int status, int id)
        {
            this.Percentage = percentage;
            this.Status = (BatteryState)status;
            this.Id = id;
        }
    }
}
