/*
 * Defines the exception for broker failures, which can carry a fault status alongside the message
 * and inner exception.
 */
using System;
using System.Security.Permissions;

namespace SQPulseBrokerCommon
{
    [Serializable]
    public class SQPulseBrokerException : Exception
    {
        /// <summary>
        /// Set only by the constructors that take a status; the other constructors leave it at the
        /// enum's default value.
        /// </summary>
        public SQPulseBrokerFaultStatus status;

        public SQPulseBrokerException()
            : base()
        {
        }

        public SQPulseBrokerException(string message) : base(message)
        {
        }

        public SQPulseBrokerException(string message, SQPulseBrokerFaultStatus status) : base(message)
        {
            this.status = status;
        }

        public SQPulseBrokerException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public SQPulseBrokerException(string message, Exception innerException, SQPulseBrokerFaultStatus status) : base(message, innerException)
        {
            this.status = status;
        }
    }
}
