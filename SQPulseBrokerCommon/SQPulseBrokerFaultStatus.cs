namespace SQPulseBrokerCommon
{
    /// <summary>
    /// Status carried by SQPulseBrokerException and SQPulseBrokerFault. No caller names a value,
    /// so only the enum's default value is ever used.
    /// </summary>
    public enum SQPulseBrokerFaultStatus
    {
    }
}
