/*
 * Holds what SQPulseBroker.Initialize reads: an enabled flag, the delegate run on the worker
 * thread, and an interval.
 */
using System.Threading;

namespace SQPulseBrokerUtilities
{
    public class SQPulseBrokerSettings
    {
        public SQPulseBrokerSettings()
        {
            Enabled = true;
            // Has to be set before Initialize is called, or the Thread constructor throws.
            ThreadWorkerFunction = null;
            TimerIntervalInSeconds = 0;
        }

        public bool Enabled
        {
            get;
            set;
        }

        public ThreadStart ThreadWorkerFunction
        {
            get;
            set;
        }

        public double TimerIntervalInSeconds
        {
            get;
            set;
        }
    }
}
