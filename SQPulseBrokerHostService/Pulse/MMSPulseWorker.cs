using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using SQPulseBrokerCommon.Models;
using SQPulseBrokerHostService.Pulse.Data;
using SQPulseBrokerUtilities;
using Core;
using Core.Services;
using Core.TypeSystem;
using SQPulseBrokerHostService.Pulse.Events;
using SQPulseBrokerHostService.DataServerWCFService;
using SQPulseBrokerResources.Properties;

namespace SQPulseBrokerHostService.Pulse
{
    /// <summary>
    /// MMS PULSE BROKER WORKER THREAD
    /// </summary>
    public class MMSPulseWorker : SQPulseBroker
    {
        /// <summary>
        /// User settable properties for settings the interval in which the thread runs, 
        /// and to decide the makeup of the data.
        /// </summary>
        private int timerIntervalInMilliseconds;
        /// <summary>
        /// Shared with the caller once Initialize runs; hubs are only ever added here, so the
        /// broker reads a set that grows.
        /// </summary>
        public ConcurrentBag<MMSPulseHub> AvailableHubs { get; set; }
        /// <summary>
        /// Null until Initialize hands in the shared queue, so processData must not run before
        /// Initialize.
        /// </summary>
        public ConcurrentQueue<MMSPulseData> PulseData { get; set; }
        public PulseConfig MMSECConfiguration { get; set; }
        protected Stream HeartBeatStreamHandle { get; set; }
        protected StreamSubscription HeartBeatStreamSubscriptionHandle { get; set; }
        /// <summary>
        /// Written from the heartbeat subscription callback and read and pruned by processData on
        /// the worker thread; List&lt;string&gt; has no locking of its own, so both lock it, and
        /// PulseHubProcessedIDList with it.
        /// </summary>
        private List<string> PulseHubIDList { get; set; }
        private int totalHubsFound { get; set; }
        /// <summary>
        /// Every client id whose type has been resolved, pulse or not; heartbeats for ids in this
        /// list are ignored, so each client is set up at most once.
        /// </summary>
        private List<string> PulseHubProcessedIDList { get; set; }
        public List<MMSStreamMetadata> PulseConfig { get; set; }
        private List<HubData> DataServerHubs { get; set; }
        /// <summary>
        /// Heartbeats are dropped while this is false, so no hub is set up before the DataServer
        /// sensor ids are known.
        /// </summary>
        private bool DataServerOnline { get; set; }
        /// <summary>
        /// Created in InitializeEdgeClient; every stream, group and proxy call below goes through
        /// it, so Initialize must create it first.
        /// </summary>
        private Core.EdgeClient EdgeClientManager;

        /// <summary>
        /// Default constructor for the MMSPulseWorker class.
        /// </summary>
        public MMSPulseWorker()
        {
            // Initialize the timer interval
            timerIntervalInMilliseconds = 1000;

            // Initialize the available hubs
            AvailableHubs = new ConcurrentBag<MMSPulseHub>();

            // Initialize the pulse data queue
            PulseData = null;

            // Initialize the configuration
            MMSECConfiguration = null;

            // Initialize the worker thread name
            Status.Name = "Pulse";

            // Initialize the ID List for the Heartbeat
            PulseHubIDList = new List<string>();

            // Initialize the ID List for the Heartbeat
            PulseHubProcessedIDList = new List<string>();

            // Initialize the HeartBeat Stream
            HeartBeatStreamHandle = null;

            // Initialize the HeartBeat Subscription
            HeartBeatStreamSubscriptionHandle = null;

            // Initialize PulseConfig
            PulseConfig = null;

            // Initialize the DataServerHubs
            DataServerHubs = null;

            //Data Server Status
            DataServerOnline = false;

            // Counts only pulse hubs, not the non-pulse clients that are also marked processed.
            totalHubsFound = 0;
        }

        /// <summary>
        /// This method makes a call to the DataServer to identify existing available hubs.
        /// Any hubs that are available are stored in the DataServerHubs List
        /// </summary>
        public void GetHubData()
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            DataServerWCFServiceClient client = null;
            try
            {
                this.logger.LogEnter(apiName);

                this.logger.LogInfo("[PULSE] Getting DataServer Hubs.");
                // The endpoint is chosen by the configuration name "wsHttp", so that name must be
                // present in the service's WCF client settings.
                client = new DataServerWCFService.DataServerWCFServiceClient("wsHttp");
                // A null result is kept as is; getHub and getSensorGUID treat null and an empty
                // list alike as "not found".
                this.DataServerHubs = client.getHubs();

                if (this.DataServerHubs != null)
                {
                    this.logger.LogInfo("[PULSE] DataServer Hubs found " + this.DataServerHubs.Count());
                    foreach (HubData hub in DataServerHubs)
                    {
                        this.logger.LogInfo("[PULSE] HUB ID: " + hub.hubGuid);
                    }
                }
                else
                {
                    this.logger.LogInfo("[PULSE] No DataServer Hubs found.");
                }
                // Close is only reached on success; on a fault the channel is aborted instead,
                // because Close on a faulted channel throws.
                client.Close();

                // Only set after a successful call, so processData keeps retrying GetHubData each
                // cycle until one succeeds.
                DataServerOnline = true;

                this.logger.LogExit(apiName);
            }
            catch (FaultException<DataServerWCFService.DataServerFault> ex)
            {
                if (client != null)
                {
                    client.Abort();
                }

                // The fault path does not log exit, so the enter/exit pair is left unbalanced in
                // the log on a DataServer fault.
                this.logger.LogError("[PULSE] [ERROR] DataServer Error: Unable to get existing hubs from the DataServer - " + ex.Detail.Message, null);

            }
            catch (Exception ex)
            {
                if (client != null)
                {
                    client.Abort();
                }

                this.logger.LogError("[PULSE] [ERROR] DataServer Error: " + ex, null);
                this.logger.LogExit(apiName);
            }

        }

        /// <summary>
        /// Method to search through the existing Hubs and retrieve info for a given hub given its ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public HubData getHub(string id)
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {
                this.logger.LogEnter(apiName);
                //Check for no hub data
                if (DataServerHubs == null)
                {
                    this.logger.LogExit(apiName);
                    return null;
                }
                //Check for 0 hubs
                if (DataServerHubs.Count == 0)
                {
                    this.logger.LogExit(apiName);
                    return null;
                }
                foreach (HubData hub in DataServerHubs)
                {
                    // The hub guid is compared in its default ToString form (lowercase, with
                    // hyphens), so an id in another format never matches.
                    if (hub.hubGuid.ToString() == id)
                    {
                        this.logger.LogExit(apiName);
                        return hub;
                    }
                }
                this.logger.LogExit(apiName);
                return null;
            }
            catch (Exception ex)
            {
                this.logger.LogError("[PULSE] [ERROR] Error finding Hub: " + id + " " + ex, null);
                this.logger.LogExit(apiName);
                return null;
            }

        }

        /// <summary>
        /// Method to find the GUID given the stream
        /// </summary>
        /// <param name="hubID"></param>
        /// <param name="sensorType"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public bool getSensorGUID(string hubID, string sensorType, ref Guid guid)
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {
                this.logger.LogEnter(apiName);
                //Check for no hub data
                if (DataServerHubs == null)
                {
                    this.logger.LogExit(apiName);
                    return false;
                }
                //Check for 0 hubs
                if (DataServerHubs.Count == 0)
                {
                    this.logger.LogExit(apiName);
                    return false;
                }
                foreach (HubData hub in DataServerHubs)
                {
                    if (hub.hubGuid.ToString() == hubID)
                    {
                        // The first sensor with a matching type wins; later sensors of the same
                        // type on that hub are ignored.
                        foreach (SensorSettings sensor in hub.sensorData)
                        {
                            if (sensor.sensorType == sensorType)
                            {
                                guid = sensor.sensorGuid;
                                // This return skips LogExit, unlike the other exits.
                                return true;
                            }
                        }

                    }
                }
                // Reached when the hub is missing or has no sensor of that type; guid is left as
                // the caller set it.
                this.logger.LogExit(apiName);
                return false;
            }
            catch (Exception ex)
            {
                this.logger.LogError("[PULSE] [ERROR] Error finding Sensor " + sensorType + " for Hub " + hubID + ex, null);
                this.logger.LogExit(apiName);
                return false;
            }
        }

        //-----------------------------------------------------------------------------------------
        // Threading methods. The 'Initialize()' method is called first, followed by 'RunService()',
        // and then 'Close()' to safely shut down this thread.
        //-----------------------------------------------------------------------------------------

        /// <summary>
        /// Initializes the worker thread and is executed at the beginning of the thread processing.
        /// All one-time configuration jobs should be handled through this method.
        /// </summary>
        /// <param name="settings">Core configuration settings object</param>
        /// <param name="data">A reference to the PulseData shared variable</param>
        /// <param name="availableHubs">A reference to the AvailableHubs shared variable</param>
        public void Initialize(SQPulseBrokerSettings settings, ConcurrentQueue<MMSPulseData> data, 
            ConcurrentBag<MMSPulseHub> availableHubs, PulseConfig configuration)
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                this.logger.LogEnter(apiName);

                // Initialize PulseData
                PulseData = data;

                // Initialize AvailableHubs
                AvailableHubs = availableHubs;

                // Get the configuration message
                MMSECConfiguration = configuration;

                // Set the timer interval in milliseconds and initialize the next due time
                timerIntervalInMilliseconds = (int)(settings.TimerIntervalInSeconds * 1000);

                // Create the Edge Client Manager 
                string configFile = "ec_pulse_consumer.ini";
                string filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFile);
                logger.LogInfo("[PULSE] Initialize Edge Client Start: " + filePath);
                InitializeEdgeClient(filePath);
                logger.LogInfo("[PULSE] Initialize Edge Client End");

                // Data Server is not online so set global var
                DataServerOnline = false;
                // Get Existing Hubs from the DataServer
                GetHubData();

                // Initialize pulse config
                PulseConfig = getStreamMetadata();

                // Initialize the HeartBeat to receive data from Hubs
                InitializeHeartBeat();

                // Parse hub data
                this.logger.LogInfo("[PULSE] Parsing Hub data complete.");

                // Initialize the base class
                this.logger.LogInfo("[PULSE] Initializing the MMSPulseWorker thread.");

                base.Initialize(settings);

                Status.LastKnownStatus = "[OK] Initialize success";

                this.logger.LogExit(apiName);
            }
            catch (Exception)
            {
                Status.LastKnownStatus = "[ERROR] Initialize error";
                this.logger.LogExit(apiName);
                throw;
            }
        }
        /// <summary>
        /// Contains the looping and waiting criteria for worker thread. When the exiting criteria is met
        /// the method will exit.
        /// </summary>
        public void RunService()
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                this.logger.LogEnter(apiName);
                // Process the data until the next due time has been reached
                while (!ExitRequested)
                {
                    if (Enabled)
                    {
                        this.processData();
                    }
                    // The sleep runs even while disabled, so ExitRequested is checked at most once
                    // per interval.
                    Thread.Sleep(timerIntervalInMilliseconds);
                }

                this.logger.LogExit(apiName);
            }
            catch (Exception)
            {
                this.logger.LogExit(apiName);
                throw;
            }
        }

        /// <summary>
        /// RunService() calls processData() to handle the main thread execution.
        /// 
        ///     1) Check the newly detected heartbeat clients and set up the PULSE hubs among them.
        ///     2) Check the sensors of every available hub.
        ///         a) Update the sensor settings if they are not valid.
        ///         b) Add the current data of each persisted sensor that has changed
        ///            to the PULSE broker shared memory queue.
        /// </summary>
        public void processData()
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {
                this.logger.LogEnter(apiName);

                //First Connect to the Data Server and get the hub data
                if (!DataServerOnline)
                {
                    // A DataServer failure here does not block the rest of the cycle; the
                    // heartbeat callback keeps dropping events until this succeeds.
                    GetHubData();
                }
                


                //Check for all new heartbeats
                lock (PulseHubIDList)
                foreach (string hubID in PulseHubIDList)
                {
  
                    //Get the type
                    string clientType = getClientType(hubID);

                    if(clientType != null)
                    {
                        //We found a Pulse Device
                        if (clientType == "EC_PULSE_PUBLISHER")
                        {
                            //Add it to the Unique List
                            PulseHubProcessedIDList.Add(hubID);
                            totalHubsFound += 1;
                            this.logger.LogInfo("[PULSE] [UNIQUE HEARTBEAT] Unique Hub Detected: " + hubID + ", Unique Hub Count: " + totalHubsFound);
                            //Setup the Hub
                            SetupHub(hubID);
                        }
                        else
                        {
                            //We found a non pulse device, remove the stream
                            PulseHubProcessedIDList.Add(hubID);
                            this.logger.LogInfo("[PULSE] [UNIQUE HEARTBEAT] Non Pulse Client Detected: " + hubID + ", Type: " + clientType);
                            // Non-pulse clients lose the group made for them in addClient but stay
                            // marked processed, so later heartbeats don't recreate it.
                            EdgeClientManager.GetStreamRepo().Remove(hubID);
                        }
                    }
                }
                
                //Remove all unique hubs from the original list
                lock (PulseHubIDList)
                if(PulseHubIDList.Count > 0)
                {
                    foreach (string hubID in PulseHubProcessedIDList)
                    {
                        PulseHubIDList.Remove(hubID);
                    }
                }

                Status.LastKnownStatus = "[OK] Data NOT found";
                // This reflects what is still queued from earlier cycles; the loop below sets
                // "Data found" again when it adds something.
                if (PulseData.Count != 0)
                {
                    Status.LastKnownStatus = "[OK] Data found";
                }

                //Move the current sensor data to the PulseData queue
                int totalHubDataCount = 0;
                foreach (MMSPulseHub hub in AvailableHubs)
                {
                    // Reset each cycle, so the event stream count holds what arrived since the
                    // previous pass.
                    hub.EventStream.DataCount = 0;
                    int hubDataCount = 0;
                    foreach (MMSPulseSensor sensor in hub.Sensors)
                    {
                        if(!sensor.SettingsValid())
                        {
                            this.logger.LogInfo("[PULSE] [SETTINGS NOT VALID] Hub Process - Settings not valid. Updating settings for Sensor " + sensor.Type + ".");
                            sensor.UpdateSettings();
                        }
                        //Add to the total
                        totalHubDataCount += sensor.DataCount;
                        hubDataCount += sensor.DataCount;
                        this.logger.LogInfo("[PULSE] [TOTAL SENSOR DATA RECEIVED] Hub: " + hub.Name + ", Sensor: " + sensor.Type + ", Data: " + sensor.DataCount);
                        // Counts are per cycle: read, logged and then cleared.
                        sensor.DataCount = 0;
                        //Process the data
                        if (sensor.IsPersisted)
                        {
                            MMSPulseData data = sensor.GetCurrentData();
                            // Only changed readings are queued, so an unchanged sensor adds
                            // nothing to storage.
                            if (data.IsDirty)
                            {
                                PulseData.Enqueue(data);
                                this.logger.LogPulseInfo("Storing Pulse data for Hub (" + data.HubName + ") Sensor (" + data.SensorName + "): " + data.Value + ", TimeStamp: " +
                                    data.TimeStamp + ", Status: " + data.Status);
                                Status.LastKnownStatus = "[OK] Data found";
                            }

                        }
                    }
                    this.logger.LogInfo("[PULSE] [TOTAL HUB DATA RECEIVED] Hub: " + hub.Name + ", Data: " + hubDataCount);

                }
                this.logger.LogInfo("[PULSE] [TOTAL DATA RECEIVED FOR ALL HUBS] " + totalHubDataCount);

                // From the second cycle on the sleep comes from the pulse configuration; for
                // example 30 seconds gives 30000 ms. MMSECConfiguration must not be null here.
                this.timerIntervalInMilliseconds = (int)(this.MMSECConfiguration.PulseProcessingIntervalInSeconds * 1000);

                this.logger.LogExit(apiName);
            }
            catch (Exception)
            {
                Status.LastKnownStatus = "[ERROR] General Error";
                this.logger.LogExit(apiName);
                throw;
            }

        }

        /// <summary>
        /// Close() method should handle cleanup and exit processing.
        /// </summary>
        public void Close()
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {
                this.logger.LogEnter(apiName);

                //Clear the HeartBeat 
                if (HeartBeatStreamHandle != null && HeartBeatStreamSubscriptionHandle != null)
                {
                    // Unsubscribed before shutdown so the callback stops calling into the client
                    // while it is being torn down.
                    HeartBeatStreamHandle.Unsubscribe(HeartBeatStreamSubscriptionHandle);
                }

                //Shutdown the Edge Client
                this.logger.LogInfo("[PULSE] Shutting down EdgeClient");
                // Close requires a successful InitializeEdgeClient; otherwise EdgeClientManager is
                // null here.
                EdgeClientManager.Shutdown();
                this.logger.LogInfo("[PULSE] Dispose EdgeClient");
                EdgeClientManager.Dispose();

                //Close the worker thread
                base.Close();
                this.logger.LogExit(apiName);
            }
            catch (Exception)
            {
                this.logger.LogExit(apiName);
                throw;
            }
        }

        /// <summary>
        /// Method to initialize the Edge Client Manager
        /// </summary>
        /// <param name="configPath"></param>
        public void InitializeEdgeClient(string configPath)
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {
                this.logger.LogEnter(apiName);
                
                //Create the Manager and read in config file
                this.logger.LogInfo("[PULSE] Reading from Edge Client Path: " + configPath);
                EdgeClientManager = new Core.EdgeClient();
                EdgeClientManager.Init(configPath);

                this.logger.LogExit(apiName);
            }
            catch (Exception)
            {
                this.logger.LogExit(apiName);
                throw;
            }
        }
        /// <summary>
        /// Setup the Proxy so the Hub can publish
        /// </summary>
        /// <param name="address"></param>
        /// <param name="stream"></param>
        public void InitializeProxy(string address, Stream stream)
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {
                this.logger.LogEnter(apiName);
                //initialize the Proxy
                Stream addProxyParams;
                var proxyService = this.EdgeClientManager.GetServiceRepo().Get("MQTTService");
                var proxyMethod = proxyService.GetMethod("AddProxy");
                // The parameters are a one-off stream with a capacity of 10 built from the latest
                // MQTTService.ProxyParams type.
                addProxyParams = new Stream(this.EdgeClientManager.GetStreamTypeRepo().Get("MQTTService.ProxyParams").GetLatest(), 10);
                Action<Sample> pushNewSample = eventData =>
                {
                    try
                    {
                        if (eventData == null)
                        {
                            logger.LogError("[PULSE] [ERROR] Error in Edge Client Adding Stream: Data is null", null);
                            return;
                        }
                        // Binds the proxy to the given address with QoS 0, not retained, readable
                        // and writable, and a rule that always matches.
                        eventData.Set(eventData.EntryId("stream_name"), address);
                        eventData.Set(eventData.EntryId("topic_qos"), 0u, 0);
                        eventData.Set(eventData.EntryId("retained"), 0u, false);
                        eventData.Set(eventData.EntryId("is_write_only"), 0u, false);
                        eventData.Set(eventData.EntryId("rule"), "true()");
                    }
                    catch (Exception ex)
                    {
                        // Errors inside the sample callback are logged and not rethrown, so
                        // AddProxy can still run with a sample that was only partly filled.
                        logger.LogError("[PULSE] [ERROR] Error in Edge Client Adding Stream: Exception " + ex, null);
                    }
                };
                addProxyParams.PushNew(pushNewSample);

                // AddProxy takes its inputs in this order: the parameter stream first, then the
                // target stream.
                List<Stream> proxyParamsList = new List<Stream> { addProxyParams, stream };

                // Runs in the service state stream group with an empty output list.
                proxyMethod.Execute(proxyService.GetStateStreamGroup(), proxyParamsList, new List<Stream>());
                
                this.logger.LogExit(apiName);
            }
            catch (Exception)
            {
                this.logger.LogExit(apiName);
                throw;
            }

        }

        /// <summary>
        /// Returns the ClientName read from the client's ClientInfo stream, or null when it is
        /// missing, blank, or a single NUL character, which counts as "not read yet".
        /// </summary>
        private string getClientType(string id)
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {
                this.logger.LogEnter(apiName);

                //Read the latest ClientInfo for the client
                Stream heartbeatClientInfo = EdgeClientManager.GetStreamRepo().GetStream(id + ".ClientInfo");
                string clientName = null;
                Action<Sample> nextSample = stream =>
                {
                    clientName = stream.GetString(stream.EntryId("ClientName"));
                    return;

                };
                // clientName is only set if the callback runs, so a stream with no sample gives
                // null.
                heartbeatClientInfo.GetLatest(nextSample);

                if (clientName == null)
                {
                    this.logger.LogInfo("[PULSE TYPE] Unable to read ClientType. clientName was null");
                    this.logger.LogExit(apiName);
                    return null;
                }
                if (clientName != null)
                {
                    if (clientName.Trim().Length == 0)
                    {
                        this.logger.LogInfo("[PULSE TYPE] Unable to read ClientType. clientName length was 0");
                        this.logger.LogExit(apiName);
                        return null;
                    }
                    if (clientName.Length == 1)
                    {
                        // A lone NUL character is treated the same as an empty name.
                        if (clientName[0] == 0)
                        {
                            this.logger.LogInfo("[PULSE TYPE] Unable to read ClientType. clientName length was 1 with a value of 0.");
                            this.logger.LogExit(apiName);
                            return null;
                        }
                    }
                }
                this.logger.LogInfo("[PULSE TYPE] ClientType: " + clientName);
                this.logger.LogExit(apiName);
                return clientName;
            }
            catch (StreamNotFoundException)
            {
                this.logger.LogError("[PULSE TYPE] [ERROR] ClientInfo data not found for id: " + id, null);
                this.logger.LogExit(apiName);
                return null;
            }
            catch (Exception ex)
            {
                this.logger.LogError("[PULSE TYPE] [ERROR] Error in Edge Client Heartbeat type detection " + ex, null);
                this.logger.LogExit(apiName);
                return null;
            }
        }

        /// <summary>
        /// Add a new client and create a proxy to the ClientInfo
        /// </summary>
        /// <param name="id"></param>
        private void addClient(string id)
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {
                this.logger.LogEnter(apiName);

                //Create the ClientInfo and add as proxy so strategy can use it
                StreamGroup clientGroup = EdgeClientManager.GetStreamRepo().AddGroup(id);
                StreamTypeRepository streamTypeRepo = EdgeClientManager.GetStreamTypeRepo();
                Stream clientInfo = clientGroup.AddStream("ClientInfo", new Stream(streamTypeRepo.Get("ClientInfo").GetLatest(), 10));
                InitializeProxy(id + ".ClientInfo", clientInfo);

                // Added only after the proxy succeeds; if any step throws, the id is not listed
                // and a later heartbeat tries again.
                PulseHubIDList.Add(id);

                this.logger.LogExit(apiName);
            }
            catch (Exception ex)
            {
                this.logger.LogError("[PULSE TYPE] [ERROR] Error in adding client " + ex, null);
                this.logger.LogExit(apiName);
            }
        }

        /// <summary>
        /// Create the HeartBeat streams that are in the broker project.
        /// </summary>
        public void InitializeHeartBeat()
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {

                this.logger.LogEnter(apiName);

                this.logger.LogInfo("[PULSE] Setting up HeartBeat");


                //Get the Heartbeat Stream Created in the Broker project
                HeartBeatStreamHandle = EdgeClientManager.GetStreamRepo().GetStream("HeartBeatSrv.client_info");


                //This function is executed when the heartbeat is detected
                Action<SubscriptionArgs> processEvent = eventData =>
                {
                    try
                    {
                        // Events are dropped, not buffered, while the DataServer is offline; a hub
                        // is picked up from a later heartbeat.
                        if(!DataServerOnline)
                        {
                            return;
                        }
                        if (eventData == null)
                        {
                            logger.LogError("[PULSE] [ERROR] Error in Edge Client Heartbeat Event: Data is null", null);
                            return;
                        }

                        if (eventData.sample == null)
                        {
                            logger.LogError("[PULSE] [ERROR] Error in Edge Client Heartbeat Event: Data.sample is null", null);
                            return;
                        }

                    
                        //We found someone so get the ID
                        string ID = eventData.sample.GetString(eventData.sample.EntryId("ClientId"));
                    
                        if(ID == null)
                        {
                                
                            logger.LogError("[PULSE] [HEARTBEAT] Hub ID is null", null);
                            // These LogExit calls fall inside the callback and log an exit from
                            // InitializeHeartBeat, which has already returned.
                            logger.LogExit(apiName);
                            return;
                        }

                        if (ID.Trim().Length == 0)
                        {
                            logger.LogError("[PULSE] [HEARTBEAT] Hub ID is not valid", null);
                            logger.LogExit(apiName);
                            return;
                        }

                        // Both checks and the add run under the lists' lock, so processData moves
                        // no id between them meanwhile.
                        lock (PulseHubIDList)
                        {
                            // Checked first so that hubs already resolved cost nothing on each
                            // heartbeat.
                            if (PulseHubProcessedIDList.Contains(ID))
                            {
                                  return;
                             }
                        
                            //Add the hub to the ID list to be processed if it doesn't exist already
                            if (!PulseHubIDList.Contains(ID))
                            {
                                //This takes a couple heartbeats to get the clientinfo
                                logger.LogInfo("[PULSE] Adding new Client ID: " + ID);
                                addClient(ID);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        logger.LogError("[PULSE] [ERROR] Error in Edge Client Heartbeat Event: Exception " + ex, null);
                    }
                };
                // Always() delivers every heartbeat sample, so the callback runs once per
                // heartbeat from every client.
                HeartBeatStreamSubscriptionHandle = new StreamSubscription(SubscriptionRules.Always(), processEvent);
                HeartBeatStreamHandle.Subscribe(HeartBeatStreamSubscriptionHandle);

                this.logger.LogInfo("[PULSE] Setting up HeartBeat Complete");

                this.logger.LogExit(apiName);
            }
            catch (Exception)
            {
                this.logger.LogExit(apiName);
                throw;
            }

        }
        /// <summary>
        /// Method to set up Pulse Config with preset values.
        /// </summary>
        private List<MMSStreamMetadata> getStreamMetadata()
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {
                this.logger.LogEnter(apiName);

                // Fixed table of six sensors set up on every hub; the two accelerometers share a
                // type and settings type but differ in stream names and user type.
                List<MMSStreamMetadata> PulseConfig = new List<MMSStreamMetadata>();

                //Temperature
                MMSStreamMetadata temperature_stream = new MMSStreamMetadata()
                {
                    Name = "temp_sensor_1",
                    Group = "PULSE_DATA",
                    Type = "TData",
                    UserType = "Temperature",
                    SettingsName = "sensor_settings_temp_sensor_1",
                    SettingsGroup = "PULSE_SETTINGS",
                    SettingType = "TempSensorSettings",
                };
                PulseConfig.Add(temperature_stream);


                MMSStreamMetadata humidity_stream = new MMSStreamMetadata()
                {
                    Name = "humidity_sensor_1",
                    Group = "PULSE_DATA",
                    Type = "HData",
                    UserType = "Humidity",
                    SettingsName = "sensor_settings_humidity_sensor_1",
                    SettingsGroup = "PULSE_SETTINGS",
                    SettingType = "HumiditySensorSettings",
                };
                PulseConfig.Add(humidity_stream);

                //Accel 1
                MMSStreamMetadata accel_stream_1 = new MMSStreamMetadata()
                {
                    Name = "accel_sensor_1",
                    Group = "PULSE_DATA",
                    Type = "GData",
                    UserType = "Crash",
                    SettingsName = "sensor_settings_accel_sensor_1",
                    SettingsGroup = "PULSE_SETTINGS",
                    SettingType = "AccelSensorSettings",
                };
                PulseConfig.Add(accel_stream_1);

                //Accel2
                MMSStreamMetadata accel_stream_2 = new MMSStreamMetadata()
                {
                    Name = "accel_sensor_2",
                    Group = "PULSE_DATA",
                    Type = "GData",
                    UserType = "Vibration",
                    SettingsName = "sensor_settings_accel_sensor_2",
                    SettingsGroup = "PULSE_SETTINGS",
                    SettingType = "AccelSensorSettings",
                };
                PulseConfig.Add(accel_stream_2);

                //Pressure
                MMSStreamMetadata pressure_stream = new MMSStreamMetadata()
                {
                    Name = "pressure_sensor_1",
                    Group = "PULSE_DATA",
                    Type = "PData",
                    UserType = "Pressure",
                    SettingsName = "sensor_settings_pressure_sensor_1",
                    SettingsGroup = "PULSE_SETTINGS",
                    SettingType = "PressureSensorSettings",
                };
                PulseConfig.Add(pressure_stream);

                //Light
                MMSStreamMetadata light_stream = new MMSStreamMetadata()
                {
                    Name = "light_sensor_1",
                    Group = "PULSE_DATA",
                    Type = "LData",
                    UserType = "Light",
                    SettingsName = "sensor_settings_light_sensor_1",
                    SettingsGroup = "PULSE_SETTINGS",
                    SettingType = "LightSensorSettings",
                };
                PulseConfig.Add(light_stream);

                this.logger.LogExit(apiName);

                return PulseConfig;
            }
            catch (Exception)
            {
                this.logger.LogExit(apiName);
                throw;
            }

        }

        /// <summary>
        /// This method creates a new hub and adds it to the AvailableHubs list
        /// </summary>
        /// <param name="hubID"></param>
        public void SetupHub(string hubID)
        {
            string apiName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {
                

                this.logger.LogEnter(apiName);

                this.logger.LogInfo("[PULSE] Adding a new Hub Start");

                //The first thing we have to do is create the groups so we can add the streams for the hubs
                //Note the group name is the same as the hubID so producers and consumers can find it globally
                StreamGroup streamGroup = EdgeClientManager.GetStreamRepo().AddGroup(hubID + ".PULSE_DATA");
                StreamGroup settingsGroup = EdgeClientManager.GetStreamRepo().AddGroup(hubID + ".PULSE_SETTINGS");

                StreamTypeRepository streamTypeRepo = EdgeClientManager.GetStreamTypeRepo();
                MMSPulseHub pulseHub = new MMSPulseHub() { Name = hubID };

                //We have to explicitly loop through the streams for the hubs
                foreach (MMSStreamMetadata s in PulseConfig)
                {

                    //Next create the type and stream
                    //Basic datatype for storing timestamp and value
                    Stream stream = new Stream(streamTypeRepo.Get(s.Type).GetLatest(), 10);

                    //Basic sensor settings
                    Stream sensorSettings = new Stream(streamTypeRepo.Get(s.SettingType).GetLatest(), 10);


                    //Finally we can add the streams to the groups
                    Stream addedStream = streamGroup.AddStream(s.Name, stream);
                    // The original stream and sensorSettings objects go to the sensor below, while
                    // addedStream and addedSettingsStream are the ones the proxies are bound to.
                    Stream addedSettingsStream = settingsGroup.AddStream(s.SettingsName, sensorSettings);

                    //Setup the proxy fors the sensor values to publish
                    //This is where the hubs will push their values so the app can consume with a subscription handle
                    #region Dynamic Streams for the Sensor
                    string streamAddress = hubID + "." + s.Group + "." + s.Name;
                    string streamAddressSettings = hubID + "." + s.SettingsGroup + "." + s.SettingsName;
                    logger.LogInfo("[PULSE] Setting up proxy for stream: " + streamAddress);
                    InitializeProxy(streamAddress, addedStream);
                    logger.LogInfo("[PULSE] Setting up proxy for settings: " + streamAddressSettings);
                    InitializeProxy(streamAddressSettings, addedSettingsStream);

                    //Create the sensor data to be used by the broker
                    logger.LogInfo("[PULSE] Searching for Sensor GUID for Hub " + pulseHub.Name + ", Sensor Type " + s.UserType);
                    // Preset so that if the lookup fails a new id is used; the branch below
                    // replaces it with a fresh one anyway.
                    Guid sensorGuid = Guid.NewGuid();
                    if (!getSensorGUID(pulseHub.Name, s.UserType, ref sensorGuid))
                    {
                        logger.LogInfo("[PULSE] Sensor GUID not found.");
                        //If we can't find the guid, create a new one
                        sensorGuid = Guid.NewGuid();
                    }
                    else
                    {
                        logger.LogInfo("[PULSE] Sensor GUID found.");
                    }
                    MMSPulseSensor mmsPulseSensor = new MMSPulseSensor(EdgeClientManager, hubID, s.Name, s.UserType, sensorGuid.ToString(), streamAddress, streamAddressSettings, PulseData);
                    mmsPulseSensor.Initialize(stream, sensorSettings);
                    pulseHub.Sensors.Add(mmsPulseSensor);


                    #endregion

                }

                //Create Event Streams for the hub
                #region Dynamic Streams for the Event
                string streamName = "pulse_events";
                string streamEventAddress = hubID + ".PULSE_DATA." + streamName;
                Stream pulseEvent = new Stream(streamTypeRepo.Get("PulseEvent").GetLatest(), 10);
                Stream eventStream = streamGroup.AddStream(streamName, pulseEvent);

                logger.LogInfo("[PULSE] Setting up proxy for: " + streamEventAddress);
                InitializeProxy(streamEventAddress, eventStream);
                Guid hubGuid;
                // The guid parse comes after all sensor streams and proxies exist, so a non-guid
                // id throws with those already made and the hub never added.
                if (!Guid.TryParse(hubID, out hubGuid))
                    throw new Exception("Unable to create GUID for Hub: " + hubID);
                pulseHub.EventStream = new MMSEventStream(EdgeClientManager, streamName, streamEventAddress, hubGuid);
                pulseHub.EventStream.Initialize(pulseHub.Sensors, PulseData);
                #endregion

                // The hub becomes visible to processData only after its event stream is
                // initialized.
                AvailableHubs.Add(pulseHub);

                //Call the new SensorStream once the Hub has been successfully added and Handlers are attached to the streams via Initialize
                foreach (MMSPulseSensor sensor in pulseHub.Sensors)
                {
                    //Force it to get the data for the first time.
                    logger.LogInfo("[PULSE SETTING] Getting settings for " + sensor.Type + " sensor.");
                    // Run after the handlers are attached in Initialize, so the first settings
                    // response is not missed.
                    sensor.UpdateSettings();
                }


                this.logger.LogInfo("[PULSE] Adding a new Hub End");
                this.logger.LogExit(apiName);
            }
            catch (Exception)
            {
                this.logger.LogExit(apiName);
                throw;
            }

        }

    }
}
