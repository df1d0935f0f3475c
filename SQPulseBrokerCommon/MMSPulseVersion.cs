using System.Runtime.Serialization;

namespace SQPulseBrokerCommon
{
    [DataContract]
    public class MMSPulseVersion
    {
        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// The version is that of the assembly that holds this class.
        /// </summary>
        public MMSPulseVersion()
        {
            Version = typeof(MMSPulseVersion).Assembly.GetName().Version.ToString();
        }
    }
}
