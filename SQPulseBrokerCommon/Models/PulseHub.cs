using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SQPulseBrokerCommon.Models
{
	/// <summary>
	/// A hub as MMS Web and the API see it.
	/// </summary>
	[DataContract]
	public class PulseHub
	{
		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string UID { get; set; }

		[DataMember]
		public List<PulseSensor> PulseSensors { get; set; }
	}
}
