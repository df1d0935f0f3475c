using System.Runtime.Serialization;

namespace SQPulseBrokerCommon.Models
{
	/// <summary>
	/// A sensor as MMS Web and the API see it; IsPersisted tells whether its readings are kept.
	/// </summary>
	[DataContract]
	public class PulseSensor
	{
		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string SensorType { get; set; }

		[DataMember]
		public string UID { get; set; }

		[DataMember]
		public bool IsPersisted { get; set; }
	}
}
