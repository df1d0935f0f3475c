using System;
using System.Runtime.Serialization;

namespace SQPulseBrokerCommon
{
    [DataContract]
    public class SensorState
    {
        [DataMember]
        public Guid sensorGuid { get; set; }

        /// <summary>
        /// The status of the sensor's latest reading: 0 normal, -1 none yet, other values abnormal.
        /// </summary>
        [DataMember]
        public int sensorState { get; set; }
    }
}
