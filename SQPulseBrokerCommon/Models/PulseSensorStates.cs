/*
 * An enum of sensor states whose only named value is Ok.
 */
namespace SQPulseBrokerCommon.Models
{
	public enum PulseSensorStates
	{
		Ok
	}
}
