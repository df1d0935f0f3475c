/*
 * Serializable fault adding a Status value to the inherited Message text.
 */
using System.Runtime.Serialization;
using SQPulseBrokerCommon;

namespace SQPulseBrokerFaults
{
    [DataContract]
    public class SQPulseBrokerFault: SQPulseBrokerFaultBase
    {
        [DataMember(Name = "Status")]
        public SQPulseBrokerFaultStatus Status { get; set; }
    }
}
