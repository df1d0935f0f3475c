/*
 * Serializable data-contract fault that adds inner-exception and stack-trace text to its base
 * fault.
 */
using System.Runtime.Serialization;

namespace SQPulseBrokerFaults
{
    [DataContract]
    public class UnknownDSFault : SQPulseBrokerFaultBase
    {
        [DataMember]
        public string InnerException;

        [DataMember]
        public string StackTrace;
    }
}
