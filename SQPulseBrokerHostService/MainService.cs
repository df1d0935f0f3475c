/*
 * OnStart turns the settings file into a SQPulseBrokerWorker, giving it the MMS Web address and
 * the three per-worker intervals. It then initializes the worker with the enabled flag, the
 * overall interval and the worker's own RunService, and only after that opens a WCF ServiceHost
 * around a SQPulseBrokerService built on this object. The interface methods at the end reach the
 * worker through the worker field, so they depend on a successful OnStart having set it. OnStop
 * stops the worker first and then closes the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;
using SQPulseBrokerCommon;
using SQPulseBrokerCommon.Models;
using SQPulseBrokerResources.Properties;
using SQPulseBrokerUtilities;
using SQPulseBrokerWCFService;

namespace SQPulseBrokerHostService
{
    /// <summary>
    /// The Windows service. OnStart reads the settings file beside the exe (or writes one with the
    /// defaults), starts the broker worker and opens the WCF API host; the API's calls are
    /// forwarded to the worker. OnStop stops both.
    /// </summary>
    public class MainService : ServiceBase, ISQPulseBrokerService
    {
        /// <summary>
        /// The name is resolved against the application base directory, the folder of the service
        /// executable, not against the current directory.
        /// </summary>
        private const string SettingsFileName = "SQPulseBrokerSettings.xml";

        private readonly SQPulseBrokerLogger logger;
        /// <summary>
        /// Set only in OnStart; the forwarded interface methods and OnStop all use it.
        /// </summary>
        private SQPulseBrokerWorker worker;
        /// <summary>
        /// Replaced on each OnStart after any earlier host is closed; closed again by OnStop.
        /// </summary>
        private ServiceHost serviceHost;

        public MainService()
        {
            // ServiceBase uses this name for the service, and as the event log source when it logs
            // automatically.
            ServiceName = "SQPulseBroker";
            logger = new SQPulseBrokerLogger();
        }

        protected override void OnStart(string[] args)
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            // The log name comes from the reflected type's full name and the method name put
            // through the format string. ReflectedType can be null, hence the empty fallback.
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);
                logger.LogInfo(LogStrings.SQPulseBrokerServiceStarting);

                SQPulseBrokerFileSettings fileSettings = ReadSettings(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName));

                logger.LogInfo(LogStrings.SQPulseBrokerInitialize);
                // The file's values are split here. The three per-worker intervals go into a
                // PulseConfig, while Enabled and ProcessingIntervalInSeconds go to Initialize
                // below.
                worker = new SQPulseBrokerWorker
                {
                    MMSWebAddress = fileSettings.MMSWebAddress,
                    MMSECConfiguration = new PulseConfig
                    {
                        PulseProcessingIntervalInSeconds = fileSettings.PulseProcessingIntervalInSeconds,
                        DataServerProcessingIntervalInSeconds = fileSettings.DataServerProcessingIntervalInSeconds,
                        MMSWebProcessingIntervalInSeconds = fileSettings.MMSWebProcessingIntervalInSeconds
                    }
                };
                // The worker is handed its own RunService as the thread function. With the
                // defaults, TimerIntervalInSeconds is 5.
                worker.Initialize(new SQPulseBrokerSettings
                {
                    Enabled = fileSettings.Enabled,
                    TimerIntervalInSeconds = fileSettings.ProcessingIntervalInSeconds,
                    ThreadWorkerFunction = worker.RunService
                });

                // Closes a host left from an earlier OnStart before the field is overwritten.
                if (serviceHost != null)
                {
                    logger.LogInfo(LogStrings.SQPulseBrokerClosingExistingService);
                    serviceHost.Close();
                }
                logger.LogInfo(LogStrings.SQPulseBrokerCreatingServiceHost);
                // The host serves this single service instance. No endpoint is added in code, so
                // WCF takes the endpoints from the application configuration.
                serviceHost = new ServiceHost(new SQPulseBrokerService(this));
                serviceHost.Open();

                logger.LogInfo(LogStrings.SQPulseBrokerInitializationComplete);
                logger.LogInfo(LogStrings.SQPulseBrokerServiceRunning);
                logger.LogExit(methodNamespace);
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so the failure still reaches ServiceBase
                // and the start fails.
                logger.LogError(LogStrings.SQPulseBrokerErrorStartingService, ex);
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        protected override void OnStop()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);
                logger.LogInfo(LogStrings.SQPulseBrokerClosingService);

                worker.stopService();
                serviceHost.Close();

                logger.LogInfo(LogStrings.SQPulseBrokerExitingService);
                logger.LogExit(methodNamespace);
            }
            catch (Exception ex)
            {
                logger.LogError(LogStrings.SQPulseBrokerErrorStoppingService, ex);
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Reads the settings file; where there is none, writes one with the defaults and uses them.
        /// </summary>
        private SQPulseBrokerFileSettings ReadSettings(string filePath)
        {
            SQPulseBrokerFileSettings fileSettings = new SQPulseBrokerFileSettings();

            if (!File.Exists(filePath))
            {
                logger.LogInfo(LogStrings.SQPulseBrokerSettingsFileDoesNotExist + " " + filePath);
                // These defaults are both written to disk and returned, so the next start reads
                // the same values from the file.
                fileSettings.Enabled = true;
                fileSettings.ProcessingIntervalInSeconds = 5;
                fileSettings.DataServerProcessingIntervalInSeconds = 5;
                fileSettings.PulseProcessingIntervalInSeconds = 2;
                fileSettings.MMSWebProcessingIntervalInSeconds = 5;
                fileSettings.MMSWebAddress = "http://localhost:8733/";
                try
                {
                    logger.LogInfo(LogStrings.SQPulseBrokerSavingSettingsFile + " " + filePath);
                    fileSettings.SerializeToDisk(filePath);
                }
                catch (Exception ex)
                {
                    logger.LogError(LogStrings.SQPulseBrokerErrorSavingSettingsFile, ex);
                    // A failed save is rethrown, so the service does not start on defaults it
                    // could not write.
                    throw;
                }
                return fileSettings;
            }

            try
            {
                logger.LogInfo(LogStrings.SQPulseBrokerReadingSettingsFile + " " + filePath);
                // Unlike the missing-file branch, no defaults are set first. The values returned
                // are whatever this instance holds after DeSerializeFromDisk has run on it.
                fileSettings.DeSerializeFromDisk(filePath);
            }
            catch (Exception ex)
            {
                logger.LogError(LogStrings.SQPulseBrokerErrorLoadingSettingsFile, ex);
                throw;
            }
            return fileSettings;
        }

        #region ISQPulseBrokerService: forwarded to the worker

        /// <summary>
        /// Each interface method calls straight through to the worker, with no logging or exception
        /// handling of its own. Worker exceptions therefore reach SQPulseBrokerService as they are.
        /// </summary>
        public List<SensorSettings> getSensorSettings(List<Guid> sensorGuids)
        {
            return worker.getSensorSettings(sensorGuids);
        }

        public List<SensorState> getSensorStates(List<Guid> sensorGuids)
        {
            return worker.getSensorStates(sensorGuids);
        }

        public List<MMSPulseEvent> getEventData(string hubID)
        {
            return worker.getEventData(hubID);
        }

        public MMSPulseVersion getVersion()
        {
            return worker.getVersion();
        }

        public List<MMSStatus> getStatus()
        {
            return worker.getStatus();
        }

        public List<PulseHub> getAvailableHubs()
        {
            return worker.getAvailableHubs();
        }

        public bool verifyDataServer()
        {
            return worker.verifyDataServer();
        }

        #endregion
    }
}
