/*
 * Serializable fault carrying inner-exception and stack-trace strings as public fields beside the
 * inherited Message.
 */
using System.Runtime.Serialization;

namespace SQPulseBrokerFaults
{
    [DataContract]
    public class UnknownPulseBrokerFault : SQPulseBrokerFaultBase
    {
        [DataMember] 
        public string InnerException;
        [DataMember] 
        public string StackTrace;
    }
}
