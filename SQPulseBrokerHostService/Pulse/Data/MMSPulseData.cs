/*
 * Carries one sensor reading together with the hub, sensor name, type and ID it belongs to, plus a
 * flag marking it unread.
 */
namespace SQPulseBrokerHostService.Pulse.Data
{
    public class MMSPulseData
    {
        public string HubName { get; set; }
        public string SensorName { get; set; }
        public string SensorType { get; set; }
        public string SensorID { get; set; }
        public bool IsDirty { get; set; }
        public float? Value { get; set; }
        public string TimeStamp { get; set; }
        public int Status { get; set; }

        public MMSPulseData()
        {
            HubName = null;
            SensorName = null;
            SensorType = null;
            Value = null;
            TimeStamp = null;
            // Starts at -1, which differs from the 0 status that marks a normal reading.
            Status = -1;
            IsDirty = false;
            SensorID = null;
        }
    }
}
