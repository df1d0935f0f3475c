/*
 * Keeps one sensor's latest reading and its warning, critical and swing limits, fed by an edge
 * client data stream and a paired settings stream. Initialize wraps each stream in a subscription
 * whose callback passes samples to UpdateValues or UpdateSettingsValues, then sets IsPersisted
 * true, which subscribes both; Close, or setting IsPersisted false, unsubscribes them. Status-0
 * readings overwrite the shared Data object and mark it dirty, readings with any other status are
 * copied into the PulseData queue, and GetCurrentData hands out a copy of Data while clearing the
 * flag. The tolerance objects exist only after Initialize runs.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Core.TypeSystem;
using EdgeClient;
using SQPulseBrokerCommon;
using SQPulseBrokerResources.Properties;
using SQPulseBrokerHostService.Pulse.Data;

namespace SQPulseBrokerHostService.Pulse
{
    public class MMSPulseSensor
    {
        #region Private Members

        /// <summary>
        /// One logger per sensor, created in the constructor before anything that logs.
        /// </summary>
        protected readonly SQPulseBrokerLogger logger;

        // Is this sensor data persisted
        private bool persisted; 

        #endregion


        #region Public Properties

        /// <summary>
        /// Stored for the sensor's lifetime; the methods here reach streams only through the
        /// handles Initialize receives.
        /// </summary>
        protected Core.EdgeClient EdgeClientManager { get; set; }
        /// <summary>
        /// These stream and subscription handles stay null until Initialize sets them, so
        /// subscribing and unsubscribing are skipped before then.
        /// </summary>
        protected Stream StreamHandle { get; set; }
        protected StreamSubscription StreamSubscriptionHandle { get; set; }
        protected Stream SettingsStreamHandle { get; set; }
        protected StreamSubscription SettingsStreamSubscriptionHandle { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Address { get; set; }
        public string SettingsAddress { get; set; }
        public string UID { get; set; }
        public string HubName { get; set; }
        /// <summary>
        /// Latest status-0 reading, also the lock object shared by UpdateValues and GetCurrentData;
        /// its identity fields, filled in the constructor, are copied into every queued reading.
        /// </summary>
        public MMSPulseData Data { get; set; }
        /// <summary>
        /// Queue supplied by the caller; each reading with a non-zero status is enqueued here as a
        /// separate object.
        /// </summary>
        public ConcurrentQueue<MMSPulseData> PulseData { get; set; }
        public SensorTolerance CriticalTolerance { get; set; }
        public SensorTolerance WarningTolerance { get; set; }
        public SensorTolerance SwingTolerance { get; set; }
        /// <summary>
        /// Counts every data callback, including those whose event or sample is null or whose
        /// processing fails.
        /// </summary>
        public int DataCount { get; set; }
        /// <summary>
        /// True once both streams were subscribed without an exception; keeps the IsPersisted
        /// setter from subscribing twice and is cleared by Close.
        /// </summary>
        public bool Subscribed { get; set; }

        #endregion
            

        #region Constructor

        public MMSPulseSensor(Core.EdgeClient manager, string hubName, string name, string type, string guid, string address, string settingsAddress, ConcurrentQueue<MMSPulseData> data)
        {
            EdgeClientManager = manager;
            Name = name; 
            Type = type;
            Address = address;
            SettingsAddress = settingsAddress;
            UID = guid;
            HubName = hubName;
            PulseData = data;
            // Pre-filled with the sensor's identity so every copy from GetCurrentData carries it
            // without UpdateValues having to set it.
            Data = new MMSPulseData()
            {
                HubName = hubName,
                SensorName = name,
                SensorType = type,
                SensorID = guid
            };
            // Null until Initialize creates them; UpdateSettingsValues and the UpdateSettings
            // callbacks need them set.
            CriticalTolerance = null;
            WarningTolerance = null;
            SwingTolerance = null;
            logger = new SQPulseBrokerLogger();
            // Runs the setter, which with false calls Close; logger must already be assigned on
            // the line above, and with no stream handles yet Close only clears Subscribed.
            IsPersisted = false;
            DataCount = 0;
            Subscribed = false;
        }

        /// <summary>
        /// Setting true subscribes both streams once, but only when UID is set and Initialize has
        /// supplied the data handles; with handles missing it does nothing. Setting false, or true
        /// while UID is null, falls to Close and unsubscribes.
        /// </summary>
        public bool IsPersisted
        {
            get { return persisted; }
            set
            {
                persisted = value;
                if (persisted && UID != null)
                {
                    if (StreamHandle != null && StreamSubscriptionHandle != null)
                    {
                        // A failed Subscribe is logged, not thrown, and leaves Subscribed false.
                        try 
                        {
                            if (!Subscribed)
                            {
                                StreamHandle.Subscribe(StreamSubscriptionHandle);
                                SettingsStreamHandle.Subscribe(SettingsStreamSubscriptionHandle);
                                Subscribed = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.LogError("[SUBSCRIBE] Unable to subscribe to Stream: " + Name, ex);
                        }
                    }
                }
                else
                {
                    Close();
                }
            }
        }


        #endregion


        #region Public Methods

        /// <summary>
        /// Returns a new object rather than Data itself, so callers are not affected by later
        /// updates. IsDirty in the copy tells whether a status-0 reading arrived since the previous
        /// call: after one reading, the first call returns true and the second false.
        /// </summary>
        public MMSPulseData GetCurrentData()
        {
            // methodName combines the reflected class name (empty if none) and the method name
            // through LogStrings.SQPulseBrokerAPIBaseFormat and is used only for the enter and
            // exit log lines; the same preamble opens each method below.
            var method = MethodBase.GetCurrentMethod();
            var className = method.ReflectedType != null ? method.ReflectedType.FullName : string.Empty;
            var methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, className, method.Name);
            try
            {
                logger.LogEnter(methodName);
                var outData = new MMSPulseData();
                // Locked against UpdateValues, so no reading lands between the copy and the clear.
                lock (Data)
                {
                    outData.Value = Data.Value;
                    outData.TimeStamp = Data.TimeStamp;
                    outData.Status = Data.Status;
                    outData.HubName = Data.HubName;
                    outData.SensorName = Data.SensorName;
                    outData.SensorType = Data.SensorType;
                    outData.SensorID = Data.SensorID;
                    outData.IsDirty = Data.IsDirty;
                    if (Data.IsDirty)
                    {
                        Data.IsDirty = false;
                    }
                }

                logger.LogExit(methodName);
                return outData;
            }
            catch (Exception)
            {
                // Unlike the reading and settings handlers, this method logs its exit and
                // rethrows.
                logger.LogExit(methodName);
                throw;
            }
        }

        /// <summary>
        /// Unsubscribes both streams when the data handles exist and then clears Subscribed, so a
        /// later IsPersisted true subscribes again; an exception from Unsubscribe is rethrown after
        /// the exit log, leaving Subscribed unchanged.
        /// </summary>
        public void Close()
        {
            var method = MethodBase.GetCurrentMethod();
            var className = method.ReflectedType != null ? method.ReflectedType.FullName : string.Empty;
            var methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, className, method.Name);
            try
            {
                logger.LogEnter(methodName);
                if (StreamHandle != null && StreamSubscriptionHandle != null)
                {
                    StreamHandle.Unsubscribe(StreamSubscriptionHandle);
                    SettingsStreamHandle.Unsubscribe(SettingsStreamSubscriptionHandle);
                }
                Subscribed = false;
                logger.LogExit(methodName);
            }
            catch (Exception)
            {
                logger.LogExit(methodName);
                throw;
            }
        }

        /// <summary>
        /// Creates fresh tolerance objects, stores both streams, builds one subscription per
        /// stream, then sets IsPersisted true so the subscriptions are attached. Any failure is
        /// logged and swallowed; Subscribed shows whether attaching worked.
        /// </summary>
        public void Initialize(Stream stream, Stream settingStream)
        {
            var method = MethodBase.GetCurrentMethod();
            var className = method.ReflectedType != null ? method.ReflectedType.FullName : string.Empty;
            var methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, className, method.Name);
            try
            {
                logger.LogEnter(methodName);
                // Replaces any earlier tolerances, so limits loaded before a second Initialize are
                // gone until settings are read again.
                CriticalTolerance = new SensorTolerance();
                WarningTolerance = new SensorTolerance();
                SwingTolerance = new SensorTolerance();
                StreamHandle = stream;
                SettingsStreamHandle = settingStream;
                Action<SubscriptionArgs> callbackFunc = (eventData) =>
                    {
                        // Incremented before the null checks, without a lock, for every event the
                        // stream delivers.
                        DataCount++;
                        // Errors are logged here so none escape the callback.
                        try
                        {
                            if (eventData == null)
                            {
                                logger.LogError("[PULSE] [ERROR] Error in Edge Client eventData for " + Type + " Sensor " + Name, null);
                            }
                            else if (eventData.sample == null)
                            {
                                logger.LogError("[PULSE] [ERROR] Error in Edge Client eventDat.sample for " + Type + " Sensor " + Name, null);
                            }
                            else
                            {
                                UpdateValues(eventData.sample);
                            }
                        }
                        catch (Exception e)
                        {
                            logger.LogError("[PULSE] [ERROR] Error in Edge Client for " + Type + " Sensor " + Name + ": " + e, null);
                        }
                    };
                // Both subscriptions are only built here; attaching them is left to the
                // IsPersisted setter.
                StreamSubscriptionHandle = new StreamSubscription(SubscriptionRules.Always(), callbackFunc);

                Action<SubscriptionArgs> settingsCallbackFunc = (eventData) =>
                {
                    try
                    {
                        if (eventData == null)
                        {
                            logger.LogError("[PULSE] [ERROR] Error in Edge Client settings eventData for " + Type + " Sensor " + Name, null);
                        }
                        else if (eventData.sample == null)
                        {
                            logger.LogError("[PULSE] [ERROR] Error in Edge Client settings eventDat.sample for " + Type + " Sensor " + Name, null);
                        }
                        else
                        {
                            UpdateSettingsValues(eventData.sample);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.LogError("[PULSE] [ERROR] Error in Edge Client settings for " + Type + " Sensor " + Name + ": " + e, null);
                    }
                };
                SettingsStreamSubscriptionHandle = new StreamSubscription(SubscriptionRules.Always(), settingsCallbackFunc);

                // Comes last because the setter subscribes only once both subscription handles
                // exist; with UID null this unsubscribes instead.
                IsPersisted = true;
                logger.LogExit(methodName);
            }
            catch (Exception e)
            {
                logger.LogError("[PULSE] [ERROR] Error in Sensor Init: " + e, null);
                logger.LogExit(methodName);
            }
        }

        /// <summary>
        /// Settings count as loaded when any of the six limits is not zero; all zero means nothing
        /// was read. Negative limits count too, e.g. warning low -10 and high 10.
        /// </summary>
        public bool SettingsValid()
        {
            var method = MethodBase.GetCurrentMethod();
            var className = method.ReflectedType != null ? method.ReflectedType.FullName : string.Empty;
            var methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, className, method.Name);
            try
            {
                logger.LogEnter(methodName);
                // If Initialize has not run, a tolerance is null, the exception is caught below
                // and the result is false. Example: a Vibration sensor with warning high 5 and
                // critical high 0 sums to 5 and is valid.
                var count = Math.Abs(WarningTolerance.LowValue) + Math.Abs(WarningTolerance.HighValue) + Math.Abs(CriticalTolerance.LowValue) +
                            Math.Abs(CriticalTolerance.HighValue) + Math.Abs(SwingTolerance.LowValue) + Math.Abs(SwingTolerance.HighValue);
                logger.LogExit(methodName);
                return (count > 0);
            }
            catch (Exception e)
            {
                logger.LogError("[PULSE] [ERROR] " + e, null);
                logger.LogExit(methodName);
            }

            return false;
        }
        #endregion

        #region Protected Methods

        protected void UpdateValues(Sample reader)
        {
            var method = MethodBase.GetCurrentMethod();
            var className = method.ReflectedType != null ? method.ReflectedType.FullName : string.Empty;
            var methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, className, method.Name);
            try
            {
                logger.LogEnter(methodName);
                // Checked on every reading, so until a non-zero limit loads each sample triggers a
                // settings fetch; the reading is still processed afterwards.
                if (!SettingsValid())
                {
                    logger.LogInfo("[PULSE] [SETTINGS NOT VALID] Hub - " + HubName + " - Sensor - " + Name + " - Type - " + Type + ". Updating settings.");
                    UpdateSettings();
                }
                // Checked only after the settings step, so a null sample can still trigger a
                // settings fetch.
                if (reader == null)
                {
                    logger.LogError("[PULSE] [ERROR] Sample object is null", null);
                    logger.LogExit(methodName);
                    return;
                }

                // Vibration and Crash samples put the value at field 3, timestamp at 4 and status
                // at 5; other types use fields 0, 1 and 2.
                ushort i = 0;
                if (Type == "Vibration" || Type == "Crash")
                    i = 3;
                var tempData = new MMSPulseData();
                // Value, timestamp and status are read from consecutive fields starting at i.
                tempData.Value = reader.GetFloat(i, 0);
                i += 1;
                tempData.TimeStamp = reader.GetString(i);
                i += 1;
                tempData.Status = reader.GetInt32(i, 0);

                // A non-zero status is kept as its own queued record with the sensor's identity;
                // on Data only Status changes, so Value, TimeStamp and IsDirty keep the last
                // status-0 reading. Example: 21.5 with status 0, then 40 with status 2, leaves
                // Data at 21.5 with status 2 and queues the 40.
                if (tempData.Status != 0)
                {
                    tempData.HubName = Data.HubName;
                    tempData.SensorName = Data.SensorName;
                    tempData.SensorType = Data.SensorType;
                    tempData.SensorID = Data.SensorID;
                    Data.Status = tempData.Status;
                    PulseData.Enqueue(tempData);
                }
                else
                {
                    // Value, timestamp, status and dirty flag change together, so a copy in
                    // GetCurrentData never mixes two readings.
                    lock (Data)
                    {
                        Data.Value = tempData.Value;
                        Data.TimeStamp = tempData.TimeStamp;
                        Data.Status = tempData.Status;
                        Data.IsDirty = true;
                    }
                }
                // Logged for both branches, after the reading has been stored or queued.
                logger.LogPulseInfo("[PULSE-DATA] " + Type + " Value (" + Name + "): " + tempData.Value + ", TimeStamp: " + tempData.TimeStamp +
                                            ", Status: " + tempData.Status);
                logger.LogExit(methodName);
            }
            catch (Exception e)
            {
                // Failures are logged, not rethrown, so nothing reaches the data callback.
                logger.LogError("[PULSE] [ERROR] Error reading Pulse values: " + e, null);
                logger.LogExit(methodName);
            }
        }

        /// <summary>
        /// Applies a settings sample pushed by the settings stream, using the same field layout per
        /// type as the callbacks in UpdateSettings; the two must change together.
        /// </summary>
        protected void UpdateSettingsValues(Sample settings)
        {
            var method = MethodBase.GetCurrentMethod();
            var className = method.ReflectedType != null ? method.ReflectedType.FullName : string.Empty;
            var methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, className, method.Name);
            try
            {
                logger.LogEnter(methodName);
                if (settings == null)
                {
                    logger.LogError("[PULSE] [ERROR] Settings Sample object is null", null);
                    logger.LogExit(methodName);
                    return;
                }

                logger.LogInfo("[PULSE] [SETTINGS EVENT] Hub - " + HubName + " - Sensor - " + Name + " - Type - " + Type);

                switch (Type)
                {
                    // Fields 0 to 5 are warning low and high, critical low and high, swing low and
                    // high.
                    case "Temperature":
                        WarningTolerance.LowValue = settings.GetFloat(0, 0);
                        WarningTolerance.HighValue = settings.GetFloat(1, 0);
                        CriticalTolerance.LowValue = settings.GetFloat(2, 0);
                        CriticalTolerance.HighValue = settings.GetFloat(3, 0);
                        SwingTolerance.LowValue = settings.GetFloat(4, 0);
                        SwingTolerance.HighValue = settings.GetFloat(5, 0);

                        logger.LogPulseInfo("[PULSE] [SETTING] WarningLow: " + WarningTolerance.LowValue);
                        logger.LogPulseInfo("[PULSE] [SETTING] WarningHigh: " + WarningTolerance.HighValue);
                        logger.LogPulseInfo("[PULSE] [SETTING] CriticalLow: " + CriticalTolerance.LowValue);
                        logger.LogPulseInfo("[PULSE] [SETTING] CriticalHigh: " + CriticalTolerance.HighValue);
                        logger.LogPulseInfo("[PULSE] [SETTING] SwingLow: " + SwingTolerance.LowValue);
                        logger.LogPulseInfo("[PULSE] [SETTING] SwingHigh: " + SwingTolerance.HighValue);
                        break;
                    // Fields 0 to 3 as for Temperature; these types have no swing limits, so both
                    // are zeroed.
                    case "Humidity":
                    case "Light":
                    case "Pressure":
                        WarningTolerance.LowValue = settings.GetFloat(0, 0);
                        WarningTolerance.HighValue = settings.GetFloat(1, 0);
                        CriticalTolerance.LowValue = settings.GetFloat(2, 0);
                        CriticalTolerance.HighValue = settings.GetFloat(3, 0);
                        SwingTolerance.HighValue = 0;
                        SwingTolerance.LowValue = 0;

                        logger.LogPulseInfo("[PULSE] [SETTING] WarningLow: " + WarningTolerance.LowValue);
                        logger.LogPulseInfo("[PULSE] [SETTING] WarningHigh: " + WarningTolerance.HighValue);
                        logger.LogPulseInfo("[PULSE] [SETTING] CriticalLow: " + CriticalTolerance.LowValue);
                        logger.LogPulseInfo("[PULSE] [SETTING] CriticalHigh: " + CriticalTolerance.HighValue);
                        break;
                    // Only upper limits: field 0 is warning high, field 1 critical high; all other
                    // limits are zeroed, so SettingsValid needs one of these two non-zero.
                    case "Crash":
                    case "Vibration":
                        WarningTolerance.HighValue = settings.GetFloat(0, 0);
                        CriticalTolerance.HighValue = settings.GetFloat(1, 0);
                        CriticalTolerance.LowValue = 0;
                        WarningTolerance.LowValue = 0;
                        SwingTolerance.HighValue = 0;
                        SwingTolerance.LowValue = 0;

                        logger.LogPulseInfo("[PULSE] [SETTING] WarningHigh: " + WarningTolerance.HighValue);
                        logger.LogPulseInfo("[PULSE] [SETTING] CriticalHigh: " + CriticalTolerance.HighValue);
                        break;
                    // Tolerances are left unchanged for any other type.
                    default:
                        logger.LogError("[PULSE] [ERROR] Unknown sensor type " + Type, null);
                        break; 
                }
                logger.LogExit(methodName);
            }
            catch (Exception e)
            {
                logger.LogError("[PULSE] [ERROR] Error reading Pulse values: " + e, null);
                logger.LogExit(methodName);
            }
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Pulls the latest settings sample on demand, as UpdateValues does while limits are still
        /// all zero. Each type gets its own callback with the same field layout as
        /// UpdateSettingsValues, which also logs whether the result passes SettingsValid; an
        /// unknown type requests nothing.
        /// </summary>
        public void UpdateSettings()
        {
            var method = MethodBase.GetCurrentMethod();
            var className = method.ReflectedType != null ? method.ReflectedType.FullName : string.Empty;
            var methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, className, method.Name);
            try
            {
                logger.LogEnter(methodName);
                if (Type == "Temperature")
                {
                    Action<Sample> callbackFunc = (settings) =>
                    {
                        WarningTolerance.LowValue = settings.GetFloat(0, 0);
                        WarningTolerance.HighValue = settings.GetFloat(1, 0);
                        CriticalTolerance.LowValue = settings.GetFloat(2, 0);
                        CriticalTolerance.HighValue = settings.GetFloat(3, 0);
                        SwingTolerance.LowValue = settings.GetFloat(4, 0);
                        SwingTolerance.HighValue = settings.GetFloat(5, 0);
                        // An all-zero sample still overwrites the limits; the check only chooses
                        // which log line follows.
                        if (SettingsValid())
                        {
                            logger.LogInfo("[PULSE] [SETTINGS READ] Hub " + HubName + " - Sensor " + Name + " - Type " + Type);
                            logger.LogInfo("[PULSE] [SETTING] WarningLow: " + WarningTolerance.LowValue);
                            logger.LogInfo("[PULSE] [SETTING] WarningHigh: " + WarningTolerance.HighValue);
                            logger.LogInfo("[PULSE] [SETTING] CriticalLow: " + CriticalTolerance.LowValue);
                            logger.LogInfo("[PULSE] [SETTING] CriticalHigh: " + CriticalTolerance.HighValue);
                            logger.LogInfo("[PULSE] [SETTING] SwingLow: " + SwingTolerance.LowValue);
                            logger.LogInfo("[PULSE] [SETTING] SwingHigh: " + SwingTolerance.HighValue);
                        }
                        else
                        {
                            logger.LogInfo("[PULSE] [SETTINGS NOT VALID] Unable to update settings.");
                        }
                    };
                    // The Type tests in this method are exact, case-sensitive string matches, as
                    // in UpdateValues and UpdateSettingsValues.
                    SettingsStreamHandle.GetLatest(callbackFunc);
                }
                else if (Type == "Humidity" || Type == "Light" || Type == "Pressure")
                {
                    Action<Sample> callbackFunc = settings =>
                    {
                        WarningTolerance.LowValue = settings.GetFloat(0, 0);
                        WarningTolerance.HighValue = settings.GetFloat(1, 0);
                        CriticalTolerance.LowValue = settings.GetFloat(2, 0);
                        CriticalTolerance.HighValue = settings.GetFloat(3, 0);
                        SwingTolerance.HighValue = 0;
                        SwingTolerance.LowValue = 0;
                        if (SettingsValid())
                        {
                            logger.LogInfo("[PULSE] [SETTINGS READ] Hub " + HubName + " - Sensor " + Name + " - Type " + Type);
                            logger.LogInfo("[PULSE] [SETTING] WarningLow: " + WarningTolerance.LowValue);
                            logger.LogInfo("[PULSE] [SETTING] WarningHigh: " + WarningTolerance.HighValue);
                            logger.LogInfo("[PULSE] [SETTING] CriticalLow: " + CriticalTolerance.LowValue);
                            logger.LogInfo("[PULSE] [SETTING] CriticalHigh: " + CriticalTolerance.HighValue);
                        }
                        else
                        {
                            logger.LogInfo("[PULSE] [SETTINGS NOT VALID] Unable to update settings.");
                        }
                    };
                    SettingsStreamHandle.GetLatest(callbackFunc);
                }
                else if (Type == "Vibration" || Type == "Crash")
                {
                    Action<Sample> callbackFunc = settings =>
                    {
                        WarningTolerance.HighValue = settings.GetFloat(0, 0);
                        CriticalTolerance.HighValue = settings.GetFloat(1, 0);
                        CriticalTolerance.LowValue = 0;
                        WarningTolerance.LowValue = 0;
                        SwingTolerance.HighValue = 0;
                        SwingTolerance.LowValue = 0;

                        if (SettingsValid())
                        {
                            logger.LogInfo("[PULSE] [SETTINGS READ] Hub " + HubName + " - Sensor " + Name + " - Type " + Type);
                            logger.LogInfo("[PULSE] [SETTING] WarningHigh: " + WarningTolerance.HighValue);
                            logger.LogInfo("[PULSE] [SETTING] CriticalHigh: " + CriticalTolerance.HighValue);
                        }
                        else
                        {
                            logger.LogInfo("[PULSE] [SETTINGS NOT VALID] Unable to update settings.");
                        }
                    };
                    SettingsStreamHandle.GetLatest(callbackFunc);
                }

                logger.LogExit(methodName);
            }
            catch (StreamNotFoundException)
            {
                // A missing settings stream is logged as information rather than as an error.
                logger.LogInfo("[PULSE] [SETTINGS NOT FOUND] Sensor settings data not found.");
                logger.LogExit(methodName);
            }
            catch (Exception e)
            {
                logger.LogError("[PULSE] [ERROR] Unable to read Sensor settings." + e, null);
                logger.LogExit(methodName);
            }
        }

        #endregion
    }
}
