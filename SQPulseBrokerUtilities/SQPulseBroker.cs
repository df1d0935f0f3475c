/*
 * Runs a single background worker thread and gives callers a flag for asking it to stop.
 * Initialize copies the enabled flag from an SQPulseBrokerSettings and starts a thread on its
 * worker delegate. Close sets ExitRequested and waits briefly on that thread, so the worker
 * delegate is what has to watch the flag.
 */
using System;
using System.Linq;
using SQPulseBrokerCommon;
using System.Threading;
using System.Reflection;
using SQPulseBrokerUtilities;

namespace SQPulseBrokerUtilities
{
    public class SQPulseBroker
    {
        /// <summary>
        /// Null until Initialize runs, and replaced on each later call to Initialize.
        /// </summary>
        public Thread workerThread;
        protected readonly SQPulseBrokerLogger logger;

        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Starts false and is set to true only by Close, before the thread is joined.
        /// </summary>
        public bool ExitRequested
        {
            get;
            set;
        }

        public MMSStatus Status
        {
            get;
            set;
        }

        public SQPulseBroker()
        {
            logger = new SQPulseBrokerLogger();
            ExitRequested = false;
            Status = new MMSStatus();
        }

        public void Close()
        {
            // Builds the name used in the enter and exit log lines from the declaring type's full
            // name and the method name, with an empty type name when ReflectedType is null.
            string functionName = string.Format(SQPulseBrokerResources.Properties.LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(functionName);
                ExitRequested = true;

                logger.LogInfo("Stopping the thread.");
                if (workerThread != null)
                {
                    // Waits at most one millisecond, and the Boolean result of Join is not
                    // checked.
                    workerThread.Join(1);
                }
                logger.LogInfo("Thread stopped.");

                logger.LogExit(functionName);
            }
            catch (Exception)
            {
                logger.LogExit(functionName);
                throw;
            }
        }

        public void Initialize(SQPulseBrokerSettings settings)
        {
            string functionName = string.Format(SQPulseBrokerResources.Properties.LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(functionName);

                // The flag is only stored, and the thread below is started whatever its value.
                Enabled = settings.Enabled;
                // A null ThreadWorkerFunction makes the Thread constructor throw, and the catch
                // below wraps that exception.
                workerThread = new Thread(settings.ThreadWorkerFunction);
                workerThread.Start();

                logger.LogExit(functionName);
            }
            catch (Exception e)
            {
                logger.LogError(string.Format("[ERROR] {0}: {1}", "Unable to initialize the SQPulseBroker class.", e.Message), null);
                logger.LogExit(functionName);
                // The new exception carries only the original message text, joined with a dot.
                throw new Exception(string.Format("{0}.{1}", "Unable to initialize the SQPulseBroker class.", e.Message));
            }
        }
    }
}
