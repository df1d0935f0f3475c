/*
 * Runs three background workers (Pulse, DataServer and MMS Web) that share one bag of hubs, and
 * answers queries about those hubs' sensors, events and worker status. RunService must be called
 * first. It creates the shared hub bag and pulse-data queue, gives them to each worker during
 * initialization, builds the status list, and then loops until exit is requested. On each pass it
 * checks each worker's thread, logs the statuses and POSTs them as JSON to MMS Web. stopService
 * closes each hub's sensors and event stream, then each worker, then this broker.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using Newtonsoft.Json;
using SQPulseBrokerCommon;
using SQPulseBrokerCommon.Models;
using SQPulseBrokerHostService.HostService;
using SQPulseBrokerHostService.MMSWeb;
using SQPulseBrokerHostService.Pulse;
using SQPulseBrokerHostService.Pulse.Data;
using SQPulseBrokerResources.Properties;
using SQPulseBrokerUtilities;

namespace SQPulseBrokerHostService
{
    /// <summary>
    /// Inherits logger, ExitRequested, Enabled, Close and the base Initialize from SQPulseBroker;
    /// every method here brackets its work with LogEnter/LogExit under a name built from the
    /// reflected type and method name.
    /// </summary>
    public class SQPulseBrokerWorker : SQPulseBroker
    {
        /// <summary>
        /// Pause in milliseconds between passes of the RunService loop; starts at 1000 and is
        /// replaced only when this class's Initialize is called.
        /// </summary>
        private int timerIntervalInMilliseconds;
        /// <summary>
        /// The three worker fields stay null until RunService initializes them; the thread-alive
        /// checks test for that null before touching the worker's thread.
        /// </summary>
        private MMSPulseWorker pulseWorker;
        private MMSDataServerWorker dataServerWorker;
        private MMSWebWorker mmsWebWorker;

        /// <summary>
        /// Shared with all three workers at initialization; RunService replaces it with a new,
        /// empty bag before any worker is created.
        /// </summary>
        public ConcurrentBag<MMSPulseHub> AvailableHubs { get; set; }
        /// <summary>
        /// Handed to the Pulse and DataServer workers only; the MMS Web worker does not receive it.
        /// </summary>
        public ConcurrentQueue<MMSPulseData> PulseData { get; set; }
        /// <summary>
        /// Supplies each worker's processing interval in seconds; the constructor creates a default
        /// instance so the property is never null before a caller replaces it.
        /// </summary>
        public PulseConfig MMSECConfiguration { get; set; }
        /// <summary>
        /// Used as a plain string prefix: processData appends "api/breeze/SetECServiceStatus" with
        /// no separator, so the value needs a trailing slash to form a valid path.
        /// </summary>
        public string MMSWebAddress { get; set; }
        /// <summary>
        /// The Status objects of the Pulse, DataServer and MMS Web workers, in that order;
        /// processData serializes this list on every pass and getStatus returns it.
        /// </summary>
        private List<MMSStatus> StatusList { get; set; }

        public SQPulseBrokerWorker()
        {
            timerIntervalInMilliseconds = 1000;
            MMSECConfiguration = new PulseConfig();
        }

        /// <summary>
        /// Creates the MMS Web worker and hands it settings whose thread function is the worker's
        /// own RunService, with its interval taken from MMSECConfiguration. It also receives the
        /// shared hubs, the configuration and MMSWebAddress, so all three must be set before this
        /// runs.
        /// </summary>
        private void InitializeMMSWebWorkerThread()
        {
            // ReflectedType can be null, in which case the type part of the logged name becomes an
            // empty string instead of throwing.
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                logger.LogInfo("Initalizing MMS Web worker.");

                mmsWebWorker = new MMSWebWorker();

                SQPulseBrokerSettings settings = new SQPulseBrokerSettings
                {
                    Enabled = true,
                    TimerIntervalInSeconds = MMSECConfiguration.MMSWebProcessingIntervalInSeconds,
                    ThreadWorkerFunction = mmsWebWorker.RunService
                };

                mmsWebWorker.Initialize(settings, AvailableHubs, MMSECConfiguration, MMSWebAddress);

                logger.LogExit(methodNamespace);
            }
            catch (Exception ex)
            {
                // The failure is not logged here; the exception is rethrown unchanged, so
                // RunService's handler logs it and stops.
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Same pattern as the MMS Web setup, but the Pulse worker receives the pulse-data queue
        /// first and the hubs second, with its own interval from the configuration.
        /// </summary>
        private void InitializePulseWorkerThread()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                logger.LogInfo("Initalizing Pulse worker.");

                pulseWorker = new MMSPulseWorker();

                SQPulseBrokerSettings settings = new SQPulseBrokerSettings
                {
                    Enabled = true,
                    TimerIntervalInSeconds = MMSECConfiguration.PulseProcessingIntervalInSeconds,
                    ThreadWorkerFunction = pulseWorker.RunService
                };

                pulseWorker.Initialize(settings, PulseData, AvailableHubs, MMSECConfiguration);
                
                logger.LogExit(methodNamespace);
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Builds the DataServer worker with its own interval from the configuration. Note the
        /// argument order at the Initialize call (hubs before queue), which differs from the Pulse
        /// worker's.
        /// </summary>
        private void InitializeDataServerWorkerThread()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);
            
            try
            {
                logger.LogEnter(methodNamespace);

                logger.LogInfo("Initalizing DataServer worker.");

                dataServerWorker = new MMSDataServerWorker();

                SQPulseBrokerSettings settings = new SQPulseBrokerSettings
                {
                    Enabled = true,
                    TimerIntervalInSeconds = MMSECConfiguration.DataServerProcessingIntervalInSeconds,
                    ThreadWorkerFunction = dataServerWorker.RunService
                };

                dataServerWorker.Initialize(settings, AvailableHubs, PulseData, MMSECConfiguration);
                
                logger.LogExit(methodNamespace);
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Hides the base Initialize with new rather than overriding it, so the interval is
        /// converted only when the call is made through a SQPulseBrokerWorker reference. A call
        /// through an SQPulseBroker reference keeps the 1000 ms default.
        /// </summary>
        public new void Initialize(SQPulseBrokerSettings settings)
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                // Seconds become milliseconds and are truncated by the cast: 2.5 gives 2500, and
                // 0.0015 gives 1.5, which truncates to 1.
                timerIntervalInMilliseconds = (int)(settings.TimerIntervalInSeconds * 1000);

                // The interval is stored before the base call, so it is already set even if base
                // initialization throws.
                base.Initialize(settings);

                logger.LogExit(methodNamespace);
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Blocks the calling thread until ExitRequested becomes true, so it is meant to run as a
        /// thread's body. The shared collections must exist before the workers are initialized
        /// because each worker is given these instances.
        /// </summary>
        public void RunService()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                AvailableHubs = new ConcurrentBag<MMSPulseHub>();
                PulseData = new ConcurrentQueue<MMSPulseData>();

                //Initialize all of the processing threads
                InitializePulseWorkerThread();
                // Each initializer reads MMSECConfiguration, and the MMS Web one also reads
                // MMSWebAddress, so a caller must set both before RunService starts.
                InitializeDataServerWorkerThread();
                InitializeMMSWebWorkerThread();

                // Built only after all three workers exist, because it reads each worker's Status;
                // the list order is also the order of the array POSTed to MMS Web.
                StatusList = new List<MMSStatus>()
                {
                    pulseWorker.Status,
                    dataServerWorker.Status,
                    mmsWebWorker.Status
                };

                // The exit flag is checked once per interval, so after a stop request this method
                // can take up to one full interval to return. While Enabled is false the loop
                // keeps sleeping without processing.
                while (!ExitRequested)
                {
                    if (Enabled)
                    {
                        processData();
                    }

                    Thread.Sleep(timerIntervalInMilliseconds);
                }
                
                logger.LogExit(methodNamespace);
            }
            catch (Exception ex)
            {
                // Any exception from worker setup or from a processData pass ends the loop; it is
                // logged here and rethrown to the thread's owner.
                logger.LogError("[ERROR] Error starting Worker Thread: ", ex);
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Requires RunService to have run, since AvailableHubs and the three worker fields are
        /// used without null checks. Sensors and event streams are closed before the workers so
        /// that each hub's connections are shut down first, and this broker's own Close comes last.
        /// </summary>
        public void stopService()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);
                logger.LogInfo("Shutting down sensor connections.");

                foreach (MMSPulseHub hub in this.AvailableHubs)
                {
                    logger.LogInfo("Shutting down sensors for Hub " + hub.Name);
                    foreach(MMSPulseSensor sensor in hub.Sensors)
                    {
                        // GetCurrentData is called only to get the sensor name for the log line.
                        logger.LogInfo("Shutting down sensor connection " + sensor.GetCurrentData().SensorName);
                        sensor.Close();
                    }
                    logger.LogInfo("Closing the event stream.");
                    hub.EventStream.Close();
                }

                logger.LogInfo("Closing the Pulse Thread.");
                pulseWorker.Close();

                logger.LogInfo("Closing the DataServer Thread.");
                dataServerWorker.Close();

                logger.LogInfo("Closing the MMS Web Thread.");
                mmsWebWorker.Close();

                logger.LogInfo("Closing the EdgeClientWorker Thread.");
                Close();

                logger.LogInfo("Shutdown complete.");
                
                logger.LogExit(methodNamespace);
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// False when the worker has not been created, has no thread yet, or its thread has
        /// finished; true only when the thread reports IsAlive.
        /// </summary>
        public bool pulseThreadAlive()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                if (pulseWorker == null)
                {
                    return false;
                }

                if (pulseWorker.workerThread == null)
                {
                    return false;
                }

                if (!pulseWorker.workerThread.IsAlive)
                {
                    return false;
                }

                logger.LogExit(methodNamespace);

                return true;
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Same three checks as pulseThreadAlive, applied to the DataServer worker.
        /// </summary>
        public bool dataServerThreadAlive()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                if (dataServerWorker == null)
                {
                    return false;
                }

                if (dataServerWorker.workerThread == null)
                {
                    return false;
                }

                if (!dataServerWorker.workerThread.IsAlive)
                {
                    return false;
                }

                logger.LogExit(methodNamespace);

                return true;
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Same three checks as pulseThreadAlive, applied to the MMS Web worker.
        /// </summary>
        public bool mmsWebThreadAlive()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                if (mmsWebWorker == null)
                {
                    return false;
                }

                if (mmsWebWorker.workerThread == null)
                {
                    return false;
                }

                if (!mmsWebWorker.workerThread.IsAlive)
                {
                    return false;
                }

                logger.LogExit(methodNamespace);

                return true;
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Runs once per RunService pass. It overwrites the LastKnownStatus of any worker whose
        /// thread is not alive with an error text, logs all three statuses, and POSTs StatusList as
        /// JSON to MMS Web. A failed POST is only logged and does not stop the loop.
        /// </summary>
        public void processData()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                // The error text replaces whatever status the worker last reported, so a worker
                // that exited shows the error instead of its final message.
                if (!pulseThreadAlive())
                {
                    pulseWorker.Status.LastKnownStatus = "[ERROR: Pulse module has exited]";
                }

                if (!dataServerThreadAlive())
                {
                    dataServerWorker.Status.LastKnownStatus = "[ERROR: DataServer module has exited]";
                }

                if (!mmsWebThreadAlive())
                {
                    mmsWebWorker.Status.LastKnownStatus = "[ERROR: MMS Web module has exited]";
                }

                logger.LogInfo("Current Status:");
                logger.LogInfo("    " + pulseWorker.Status.Name + " Status: " + pulseWorker.Status.LastKnownStatus + " (" + pulseWorker.Status.Time + ")");
                logger.LogInfo("    " + dataServerWorker.Status.Name + " Status: " + dataServerWorker.Status.LastKnownStatus + " (" + dataServerWorker.Status.Time + ")");
                logger.LogInfo("    " + mmsWebWorker.Status.Name + " Status: " + mmsWebWorker.Status.LastKnownStatus + " (" + mmsWebWorker.Status.Time + ")");

                // Serializes the list shared with getStatus, so the JSON includes any error text
                // set just above.
                string json = JsonConvert.SerializeObject(StatusList);
                logger.LogInfo("JSON to send to MMS Web: " + json);

                RestfulHelper rh = new RestfulHelper();

                string path = MMSWebAddress + "api/breeze/SetECServiceStatus";
                logger.LogInfo("Sending current status to MMS Web: " + path);

                string receivedJSON;
                // The reply body placed in receivedJSON is not read; only the success flag matters
                // here.
                if (!rh.Fetch(path, out receivedJSON, "POST", json))
                {
                    logger.LogError("[ERROR] POST of Status values failed.", null);
                }

                logger.LogExit(methodNamespace);
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        #region Public API Functions

        /// <summary>
        /// Linear search over every sensor of every hub. It matches guid.ToString(), which is the
        /// hyphenated 36-character form, against the sensor's UID text after upper-casing both, so
        /// letter case in the stored UID does not matter. It returns the first match whose UID also
        /// parses as a Guid, and null when nothing matches.
        /// </summary>
        private SensorSettings getSensorSettings(Guid guid)
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);
                string SensorID = guid.ToString();

                foreach (MMSPulseHub hub in AvailableHubs)
                {
                    foreach (MMSPulseSensor sensor in hub.Sensors)
                    {
                        string uid = sensor.UID;
                        // A UID stored in another text form, such as braces or no hyphens, never
                        // equals the hyphenated form and is skipped even if it names the same
                        // Guid.
                        if (SensorID.ToUpper().Equals(uid.ToUpper()))
                        {
                            // Starts as Guid.Empty and is overwritten by TryParse; it is used only
                            // when parsing succeeds.
                            Guid guidUID = new Guid();
                            if (Guid.TryParse(uid, out guidUID))
                            {
                                SensorSettings settings = new SensorSettings();

                                settings.UID = guidUID;
                                settings.Type = sensor.Type;
                                settings.Name = sensor.Name;
                                settings.CriticalTolerance = sensor.CriticalTolerance;
                                settings.WarningTolerance = sensor.WarningTolerance;
                                settings.SwingTolerance = sensor.SwingTolerance;

                                return settings;
                            }
                            else
                            {
                                // A matched UID that fails to parse is logged, and the search
                                // continues with the remaining sensors.
                                logger.LogError("Unable to convert GUID: " + uid, null);
                            }
                        }
                    }
                }
                logger.LogExit(methodNamespace);
                return null;
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Same lookup as getSensorSettings(Guid), but it returns only the Guid and the sensor's
        /// current Data.Status, or null when no sensor matches.
        /// </summary>
        private SensorState getSensorState(Guid guid)
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);
                string SensorID = guid.ToString();

                foreach (MMSPulseHub hub in AvailableHubs)
                {
                    foreach (MMSPulseSensor sensor in hub.Sensors)
                    {
                        string uid = sensor.UID;
                        
                        if (SensorID.ToUpper().Equals(uid.ToUpper()))
                        {
                            Guid guidUID = new Guid();
                            if (Guid.TryParse(uid, out guidUID))
                            {
                                SensorState sensorState = new SensorState();

                                sensorState.sensorGuid = guidUID;
                                sensorState.sensorState = sensor.Data.Status;

                                return sensorState;
                            }
                            else
                            {
                                logger.LogError("Unable to convert GUID: " + uid, null);
                            }
                        }
                    }
                }

                logger.LogExit(methodNamespace);
                return null;
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Looks up each Guid in turn and drops unknown ones, so the result can be shorter than the
        /// input and its positions need not line up with it. A repeated Guid yields a repeated
        /// entry, an empty input gives an empty list, and a null input throws when the foreach
        /// starts.
        /// </summary>
        public List<SensorSettings> getSensorSettings(List<Guid> sensorGuids)
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                List<SensorSettings> settings = new List<SensorSettings>();

                foreach(Guid guid in sensorGuids)
                {
                    SensorSettings setting = getSensorSettings(guid);
                    if (setting != null)
                    {
                        settings.Add(setting);
                    }
                }

                logger.LogExit(methodNamespace);
                return settings;
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Same filtering behavior as the settings lookup: unknown Guids are dropped, duplicates
        /// repeat, and an empty input gives an empty list.
        /// </summary>
        public List<SensorState> getSensorStates(List<Guid> sensorGuids)
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                List<SensorState> states = new List<SensorState>();

                foreach (Guid guid in sensorGuids)
                {
                    SensorState state = getSensorState(guid);
                    if (state != null)
                    {
                        states.Add(state);
                    }
                }

                logger.LogExit(methodNamespace);
                return states;
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Finds the first hub whose Name equals hubID, ignoring case, and returns a new list built
        /// from a snapshot of its events in reverse of eventList's enumeration order. Later
        /// additions to the stream do not change the returned list. Returns null when the hub is
        /// missing, its event list is null, or the list is empty; only the log tells these cases
        /// apart.
        /// </summary>
        public List<MMSPulseEvent> getEventData(string hubID)
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                List<MMSPulseEvent> events = null;

                foreach (MMSPulseHub hub in AvailableHubs)
                {

                    // A null hubID throws here as soon as at least one hub exists; with no hubs
                    // the method logs and returns null.
                    if (hub.Name.ToUpper().Equals(hubID.ToUpper()))
                    {
                        if (hub.EventStream.eventList != null)
                        {
                            if (hub.EventStream.eventList.Count != 0)
                            {
                                logger.LogExit(methodNamespace);
                                // ToArray takes the snapshot before Reverse, so the copy holds
                                // events that existed at this moment; three events e1, e2, e3 come
                                // back as e3, e2, e1.
                                return new List<MMSPulseEvent>(hub.EventStream.eventList.ToArray().Reverse());
                            }
                            else
                            {
                                logger.LogPulseEventInfo("No events found for hub: " + hub.Name);
                                logger.LogExit(methodNamespace);
                                return null;
                            }
                        }
                        else
                        {
                            logger.LogError("eventList is null", null);
                            logger.LogExit(methodNamespace);
                            return null;
                        }
                    }
                }

                logger.LogError("Unable to find hub with ID: " + hubID, null);
                logger.LogExit(methodNamespace);
                // events is still null here, so an unknown hub also yields null.
                return events;
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// Returns a fresh MMSPulseVersion each call, holding whatever its constructor fills in.
        /// </summary>
        public MMSPulseVersion getVersion()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                MMSPulseVersion version = new MMSPulseVersion();

                logger.LogExit(methodNamespace);
                return version;
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// The status objects of the Pulse, DataServer and MMS Web workers; null until RunService
        /// has created the workers.
        /// </summary>
        public List<MMSStatus> getStatus()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            logger.LogEnter(methodNamespace);
            logger.LogExit(methodNamespace);
            // Returns the list instance itself, not a copy, so the caller sees the same Status
            // objects that processData serializes.
            return StatusList;
        }

        /// <summary>
        /// The available hubs in the form that MMS Web gets them.
        /// </summary>
        public List<PulseHub> getAvailableHubs()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(methodNamespace);

                // Conversion is delegated to the MMS Web worker, so this throws until RunService
                // has created that worker.
                List<PulseHub> hubs = mmsWebWorker.ConvertECHubsToMMSHubs(AvailableHubs);

                logger.LogExit(methodNamespace);
                return hubs;
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }

        /// <summary>
        /// True when the DataServer answers getHubs; false on a DataServer fault or a communication
        /// error.
        /// </summary>
        public bool verifyDataServer()
        {
            Type t = MethodBase.GetCurrentMethod().ReflectedType;
            string methodNamespace = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, t != null ? t.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);
            // Declared outside the try so the catch blocks can abort it; it is still null if the
            // constructor itself throws.
            DataServerWCFService.DataServerWCFServiceClient client = null;

            try
            {
                logger.LogEnter(methodNamespace);

                // "wsHttp" names an endpoint configuration that the WCF client looks up in the
                // application configuration.
                client = new DataServerWCFService.DataServerWCFServiceClient("wsHttp");
                // The returned hubs are discarded; the call only proves that the DataServer
                // answers.
                client.getHubs();
                // Close runs only on success; the catch blocks use Abort instead, because a
                // channel in the faulted state cannot be closed gracefully.
                client.Close();

                logger.LogExit(methodNamespace);
                return true;
            }
            catch (FaultException<DataServerWCFService.DataServerFault> ex)
            {
                client.Abort();
                logger.LogError(LogStrings.SQPulseBrokerDataServerUnavailable + " " + ex.Detail.Message);
                logger.LogExit(methodNamespace);
                return false;
            }
            catch (CommunicationException ex)
            {
                client.Abort();
                logger.LogError(LogStrings.SQPulseBrokerDataServerCommunicationError + " " + ex.Message);
                logger.LogExit(methodNamespace);
                return false;
            }
            catch (Exception ex)
            {
                logger.LogExit(methodNamespace);
                throw;
            }
        }
        #endregion
    }
}
