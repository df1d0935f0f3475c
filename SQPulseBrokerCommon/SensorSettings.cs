using System;
using System.Runtime.Serialization;

namespace SQPulseBrokerCommon
{
    /// <summary>
    /// A sensor's identity and its tolerances, as the API returns them.
    /// </summary>
    [DataContract]
    public class SensorSettings
    {
        [DataMember]
        public Guid UID { get; set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public SensorTolerance CriticalTolerance { get; set; }

        [DataMember]
        public SensorTolerance WarningTolerance { get; set; }

        [DataMember]
        public SensorTolerance SwingTolerance { get; set; }
    }
}
