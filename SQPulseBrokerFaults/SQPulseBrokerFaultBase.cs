using System.Runtime.Serialization;

namespace SQPulseBrokerFaults
{
    [DataContract]
    public class SQPulseBrokerFaultBase
    {
        public SQPulseBrokerFaultBase()
        {
            // This applies only to faults built in code. Deserialization skips constructors, so a
            // received fault without Message can still hold null.
            Message = string.Empty;
        }

        /// <summary>
        /// The message to deliver back to the caller about this fault
        /// </summary>
        [DataMember]
        public string Message { get; set; }
    }
}
