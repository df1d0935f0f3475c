using System;
using System.Runtime.Serialization;

namespace SQPulseBrokerCommon
{
    /// <summary>
    /// The last status a worker reported and when it reported it.
    /// </summary>
    [DataContract]
    public class MMSStatus
    {
        private string lastKnownStatus;

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Setting the status also sets Time to now.
        /// </summary>
        [DataMember]
        public string LastKnownStatus
        {
            get { return lastKnownStatus; }
            set
            {
                lastKnownStatus = value;
                Time = DateTime.Now;
            }
        }

        [DataMember]
        public DateTime Time { get; set; }
    }
}
