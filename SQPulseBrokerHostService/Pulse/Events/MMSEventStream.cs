/*
 * Subscribes to the hub stream at Address and turns each sample into a pulse event. The flow is
 * callback, then ProcessEventData, then saveEventData, then the in-memory queue. Each sample is
 * read into the shared eventData field, copied, sent to the data server under this stream's ID,
 * and appended to eventList. Initialize must run before Close, because Close unsubscribes the
 * handles that Initialize stores.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.ServiceModel;
using Core.TypeSystem;
using EdgeClient;
using SQPulseBrokerCommon;
using SQPulseBrokerHostService.DataServerWCFService;
using SQPulseBrokerHostService.Pulse.Data;
using SQPulseBrokerUtilities;
using LogLevel = EdgeClient.LogLevel;
using MMSPulseEvent = SQPulseBrokerCommon.MMSPulseEvent;
using SQPulseBrokerResources.Properties;

namespace SQPulseBrokerHostService.Pulse.Events
{
    /// <summary>
    /// Subscribes to a hub's event stream, sends each event to the data server, and keeps the last
    /// ten events in memory.
    /// </summary>
    public class MMSEventStream
    {
        #region Private Members
        protected readonly SQPulseBrokerLogger logger;
        #endregion


        #region Public Members
        /// <summary>
        /// Overwritten by every event; the copy in tempEvent is what gets saved and queued so later
        /// events do not change stored ones.
        /// </summary>
        public MMSPulseEvent eventData;
        #endregion


        #region Public Properties
        protected Core.EdgeClient EdgeClientManager { get; set; }
        protected Stream StreamHandle { get; set; }
        protected StreamSubscription StreamSubscriptionHandle { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Capped at ten by ProcessEventData. The oldest event sits at the head and is the one
        /// removed when a new event arrives at full capacity.
        /// </summary>
        public ConcurrentQueue<MMSPulseEvent> eventList { get; set; }
        public ConcurrentQueue<MMSPulseEvent> persistedEventList { get; set; }
        /// <summary>
        /// Incremented on every callback, including ones whose args or sample are null, so it
        /// counts deliveries, not stored events.
        /// </summary>
        public int DataCount { get; set; }
        /// <summary>
        /// Passed to addPulseEvents with each saved event, so the data server files events under
        /// this ID.
        /// </summary>
        public Guid ID { get; set; }
        #endregion


        #region Constructors
        /// <summary>
        /// Only stores state. Nothing subscribes until Initialize, and StreamHandle stays null
        /// until then.
        /// </summary>
        public MMSEventStream(Core.EdgeClient manager, string name, string address, Guid id)
        {
            EdgeClientManager = manager;
            Name = name;
            Address = address;
            eventData = new MMSPulseEvent();
            logger = new SQPulseBrokerLogger();
            eventList = new ConcurrentQueue<MMSPulseEvent>();
            persistedEventList = new ConcurrentQueue<MMSPulseEvent>();
            DataCount = 0;
            ID = id;
        }
        #endregion


        #region Public Methods
        /// <summary>
        /// The sensors and data arguments are not used here. Unlike the sensor class, the subscribe
        /// happens directly and exceptions are rethrown.
        /// </summary>
        public void Initialize(ConcurrentBag<MMSPulseSensor> sensors, ConcurrentQueue<MMSPulseData> data)
        {
            // Builds the label for LogEnter and LogExit by passing the reflected class name and
            // method name through a resource format string. An empty class name is used when
            // ReflectedType is null.
            var method = MethodBase.GetCurrentMethod();
            var className = method.ReflectedType != null ? method.ReflectedType.FullName : string.Empty;
            var methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, className, method.Name);
            try
            {
                logger.LogEnter(methodName);
                // The stream is looked up by address. If the lookup throws, no subscription is
                // made and the exception reaches the caller through the rethrow below.
                StreamHandle = EdgeClientManager.GetStreamRepo().GetStream(Address);

                // Inside this lambda the parameter hides the eventData field, so eventData here is
                // the SubscriptionArgs, not the stored event.
                Action<SubscriptionArgs> callbackFunc = (eventData) =>
                {
                    DataCount++;
                    try
                    {
                        if (eventData == null)
                        {
                            logger.LogError("[ERROR] Error in EventStream eventData for Sensor " + Name, null);
                        }
                        else if (eventData.sample == null)
                        {
                            logger.LogError("[ERROR] Error in EventStream eventDat.sample for Sensor " + Name, null);
                        }
                        else
                        {
                            // Only a non-null sample reaches ProcessEventData. Null args or
                            // samples are logged and counted but produce no event.
                            ProcessEventData(eventData.sample);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.LogError("[ERROR] Error in EventStream GetLatest for Sensor " + Name + ": " + e, null);
                    }
                };

                // The subscription object is kept in a property so Close can unsubscribe the same
                // instance later.
                StreamSubscriptionHandle = new StreamSubscription(SubscriptionRules.Always(), callbackFunc);
                StreamHandle.Subscribe(StreamSubscriptionHandle);
                logger.LogExit(methodName);
            }
            catch (Exception)
            {
                // Exit is logged even on failure, then the original exception is rethrown with its
                // stack trace intact.
                logger.LogExit(methodName);
                throw;
            }
        }

        public void Close()
        {
            var method = MethodBase.GetCurrentMethod();
            var className = method.ReflectedType != null ? method.ReflectedType.FullName : string.Empty;
            var methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, className, method.Name);
            try
            {
                logger.LogEnter(methodName);
                // Relies on the StreamHandle and StreamSubscriptionHandle that Initialize set.
                StreamHandle.Unsubscribe(StreamSubscriptionHandle);
                logger.LogExit(methodName);
            }
            catch (Exception)
            {
                logger.LogExit(methodName);
                throw;
            }
        }

        /// <summary>
        /// Sends one event per call over a new client on the "wsHttp" endpoint. On failure the
        /// client is aborted rather than closed, since closing a faulted channel throws, and the
        /// event is dropped after logging.
        /// </summary>
        private void saveEventData(MMSPulseEvent data)
        {
            var method = MethodBase.GetCurrentMethod();
            var className = method.ReflectedType != null ? method.ReflectedType.FullName : string.Empty;
            var methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, className, method.Name);
            DataServerWCFServiceClient client = null;
            try
            {
                logger.LogEnter(methodName);
                // The client is created per call from the endpoint configuration named "wsHttp"
                // and is closed or aborted before the method returns. No client outlives one
                // event.
                client = new DataServerWCFServiceClient("wsHttp");
                List<DataServerWCFService.MMSPulseEvent> dataList = new List<DataServerWCFService.MMSPulseEvent>();
                // Maps the broker's event type to the service's own MMSPulseEvent type. The string
                // timestamp is parsed with the invariant culture, so a timestamp that does not
                // parse throws and lands in the general catch.
                DataServerWCFService.MMSPulseEvent aEvent = new DataServerWCFService.MMSPulseEvent()
                                                       {
                                                           TimeStamp = DateTime.Parse(data.TimeStamp, CultureInfo.InvariantCulture),
                                                           EventDescription = data.EventDescription,
                                                           EventID = data.EventID,
                                                           Param0 = data.Param0,
                                                           Param1 = data.Param1,
                                                           Param2 = data.Param2,
                                                           Param3 = data.Param3
                                                       };
                dataList.Add(aEvent);
                // The service takes a list, but each call sends a single event.
                client.addPulseEvents(ID, dataList);
                client.Close();
                logger.LogExit(methodName);
            }
            catch (FaultException<DataServerFault> e)
            {
                if (client != null)
                    client.Abort();
                // A service-side fault carries a DataServerFault detail, and only its message is
                // logged. Any other exception is logged in full.
                logger.LogError("[ERROR] [DATASERVER] DataServer Error: Unable to send Event data to DataServer - " + e.Detail.Message, null);
            }
            catch (Exception e)
            {
                if (client != null)
                    client.Abort();
                logger.LogError("[ERROR] [DATASERVER] DataServer Error: " + e, null);
                logger.LogExit(methodName);
            }
        }
        
        /// <summary>
        /// Column layout: 0 event ID, 1 timestamp, 2 description, 3 to 6 the four parameters.
        /// </summary>
        public void ProcessEventData(Sample data)
        {
            var method = MethodBase.GetCurrentMethod();
            var className = method.ReflectedType != null ? method.ReflectedType.FullName : string.Empty;
            var methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat, className, method.Name);            
            try
            {
                logger.LogEnter(methodName);
                if (data == null)
                {
                    logger.LogError("[ERROR] Error - EventStream data was null", null);
                    logger.LogExit(methodName);
                    return;
                }
                // Columns are written into the shared eventData first; the copy below is taken
                // from it. A read failure partway through leaves eventData holding a mix of old
                // and new fields.
                eventData.EventID = data.GetInt32(0, 0);
                eventData.TimeStamp = data.GetString(1);
                eventData.EventDescription = data.GetString(2);
                eventData.Param0 = data.GetString(3);
                eventData.Param1 = data.GetString(4);
                eventData.Param2 = data.GetString(5);
                eventData.Param3 = data.GetString(6);

                // The copy is built before anything is stored, so the saved event and the queued
                // event are the same instance, and later samples cannot alter it.
                MMSPulseEvent tempEvent = new MMSPulseEvent()
                {
                    EventID = eventData.EventID,
                    TimeStamp = eventData.TimeStamp,
                    EventDescription = eventData.EventDescription,
                    Param0 = eventData.Param0,
                    Param1 = eventData.Param1,
                    Param2 = eventData.Param2,
                    Param3 = eventData.Param3
                };
                // Start: Save data in DataServer
                saveEventData(tempEvent);
                // End: Save data in DataServer

                // Start: Save last 10 Pulse Events in memory.
                if (eventList.Count == 10)
                {
                    // Placeholder only; TryDequeue overwrites it with the removed event.
                    MMSPulseEvent dummyEvent = new MMSPulseEvent();
                    // At exactly ten items, one is dequeued before the new one is enqueued, so the
                    // count stays at ten. For example, the eleventh event removes the first. If
                    // the dequeue fails, the new event is logged as an error and not queued.
                    if (eventList.TryDequeue(out dummyEvent))
                    {
                        eventList.Enqueue(tempEvent);
                    }
                    else
                    {
                        logger.LogError("[ERROR] [PULSE-EVENT] Unable to remove Event from list", null);
                    }
                }
                else
                {
                    // Below ten items the event is simply appended.
                    eventList.Enqueue(tempEvent);
                }
                // End: Save last 10 Pulse Events in memory. 
                logger.LogPulseEventInfo("[PULSE-EVENT] [" + eventData.EventID + "] " + eventData.EventDescription + " [" + eventData.TimeStamp + "] [" +
                                         eventData.Param0 + ", " +
                                         eventData.Param1 + ", " +
                                         eventData.Param2 + ", " +
                                         eventData.Param3 + "]");
                // Logged after the enqueue, so the count includes this event.
                logger.LogPulseEventInfo("[PULSE-EVENT] Total Events in the queue: " + eventList.Count);
                logger.LogExit(methodName);
            }
            catch (Exception e)
            {
                // Errors from reading the columns skip both the data-server save and the queue.
                // saveEventData handles its own errors, so a failed save does not reach this
                // catch.
                logger.LogError("[ERROR] Error - EventStream data could not be read: " + e, null);
                logger.LogExit(methodName);
            }
        }
        #endregion
    }
}
