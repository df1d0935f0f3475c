namespace SQPulseBrokerCommon.Models
{
	/// <summary>
	/// The processing interval of each worker.
	/// </summary>
	public class PulseConfig
	{
		public double PulseProcessingIntervalInSeconds { get; set; }

		public double DataServerProcessingIntervalInSeconds { get; set; }

		public double MMSWebProcessingIntervalInSeconds { get; set; }
	}
}
