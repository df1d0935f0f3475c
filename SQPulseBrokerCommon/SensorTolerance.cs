/*
 * A low and a high float bound, serialized by WCF as a data contract.
 */
using System.Runtime.Serialization;

namespace SQPulseBrokerCommon
{
    [DataContract]
    public class SensorTolerance
    {
        [DataMember]
        public float LowValue { get; set; }

        [DataMember]
        public float HighValue { get; set; }
    }
}
