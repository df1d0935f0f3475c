/*
 * A WCF data contract for one hub event: an integer id, the time stamp and description as text,
 * and four free text parameters whose meaning this class does not fix.
 */
using System.Runtime.Serialization;

namespace SQPulseBrokerCommon
{
    /// <summary>
    /// One event of a hub's event stream.
    /// </summary>
    [DataContract]
    public class MMSPulseEvent
    {
        [DataMember]
        public int EventID { get; set; }

        [DataMember]
        public string TimeStamp { get; set; }

        [DataMember]
        public string EventDescription { get; set; }

        [DataMember]
        public string Param0 { get; set; }

        [DataMember]
        public string Param1 { get; set; }

        [DataMember]
        public string Param2 { get; set; }

        [DataMember]
        public string Param3 { get; set; }
    }
}
