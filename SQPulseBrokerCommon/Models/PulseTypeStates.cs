/*
 * Holds one health state for the machine pulse and one for each sensor kind. Every property starts
 * at Ok, so a newly built instance reports no fault until a caller sets a property.
 */
using System.Xml.Serialization;

namespace SQPulseBrokerCommon.Models
{
	public class PulseTypeStates
	{

		public PulseSensorStates MachinePulseState { get; set; }

		public PulseSensorStates CrashSensorState { get; set; }

		public PulseSensorStates VibrationSensorState { get; set; }

		public PulseSensorStates TemperatureSensorState { get; set; }

		public PulseSensorStates HumiditySensorState { get; set; }

		public PulseSensorStates PressureSensorState { get; set; }

		public PulseTypeStates()
		{
			// Runs on every construction, including the parameterless one that serializers call,
			// so each property starts at Ok rather than at the enum's zero value.
			Initialize();
		}

		private void Initialize()
		{
			MachinePulseState = PulseSensorStates.Ok;
			CrashSensorState = PulseSensorStates.Ok;
			VibrationSensorState = PulseSensorStates.Ok;
			TemperatureSensorState = PulseSensorStates.Ok;
			HumiditySensorState = PulseSensorStates.Ok;
			PressureSensorState = PulseSensorStates.Ok;
		}
	}
}
