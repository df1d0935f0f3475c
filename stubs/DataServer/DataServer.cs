// STAND-IN for the DataServer, a WCF server of another system that cannot be had here. It hosts
// the DataServer contract of the host's generated reference (IDataServerWCFService) on loopback
// with wsHttpBinding (security None) and keeps everything in memory. Each call prints one line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using SQPulseBrokerHostService.DataServerWCFService;

namespace DataServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DataServerService : IDataServerWCFService
    {
        private readonly object sync = new object();
        private readonly Dictionary<Guid, HubData> hubs = new Dictionary<Guid, HubData>();
        private readonly HashSet<Tuple<Guid, DateTime>> measurementKeys = new HashSet<Tuple<Guid, DateTime>>();

        public List<PulseMeasurement> Measurements { get; } = new List<PulseMeasurement>();
        public List<MMSPulseEvent> Events { get; } = new List<MMSPulseEvent>();

        /// <summary>
        /// Hosts a new DataServer at the address until the returned host is closed.
        /// </summary>
        public static ServiceHost Start(DataServerService dataServer, string address)
        {
            ServiceHost host = new ServiceHost(dataServer, new Uri(address));
            host.AddServiceEndpoint(typeof(IDataServerWCFService), new WSHttpBinding(SecurityMode.None), "");
            host.Open();
            return host;
        }

        public List<HubData> getHubs()
        {
            lock (sync)
            {
                Console.WriteLine("getHubs: {0} hubs", hubs.Count);
                return hubs.Values.ToList();
            }
        }

        public void loadHubs(List<HubData> loaded)
        {
            lock (sync)
            {
                foreach (HubData hub in loaded)
                {
                    hubs[hub.hubGuid] = hub;
                }
                Console.WriteLine("loadHubs: {0} hubs loaded [{1}], {2} stored", loaded.Count,
                    string.Join(", ", loaded.Select(h => h.hubGuid + " with " + h.sensorData.Count + " sensors")), hubs.Count);
            }
        }

        /// <summary>
        /// Stores the readings of known sensors not stored before for the same sensor and time;
        /// returns how many it did not store.
        /// </summary>
        public int addPulseMeasurementBatch(List<PulseMeasurement> measurements)
        {
            lock (sync)
            {
                HashSet<Guid> sensors = new HashSet<Guid>(hubs.Values.SelectMany(h => h.sensorData).Select(s => s.sensorGuid));
                List<PulseMeasurement> saved = measurements
                    .Where(m => sensors.Contains(m.sensorGuid) && measurementKeys.Add(Tuple.Create(m.sensorGuid, m.measurementTime))).ToList();
                Measurements.AddRange(saved);
                Console.WriteLine("addPulseMeasurementBatch: {0} received, {1} not saved, {2} stored [{3}]", measurements.Count, measurements.Count - saved.Count, Measurements.Count,
                    string.Join(", ", saved.Select(m => string.Format("sensor {0} at {1:s}: {2} state {3}", m.sensorGuid, m.measurementTime, m.measuredValue, m.sensorState))));
                return measurements.Count - saved.Count;
            }
        }

        public void addPulseEvents(Guid hubGuid, List<MMSPulseEvent> events)
        {
            lock (sync)
            {
                if (!hubs.ContainsKey(hubGuid))
                {
                    Console.WriteLine("addPulseEvents: unknown hub {0}", hubGuid);
                    throw new FaultException<DataServerFault>(new DataServerFault { Message = "Unknown hub " + hubGuid }, "Unknown hub");
                }
                Events.AddRange(events);
                Console.WriteLine("addPulseEvents: hub {0}, {1} events, {2} stored", hubGuid, events.Count, Events.Count);
            }
        }
    }

    public static class Program
    {
        /// <summary>
        /// Usage: DataServer.exe [address]; the default address is the one in the host's App.config.
        /// </summary>
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://localhost:8732/DataServer";
            DataServerService.Start(new DataServerService(), address);
            Console.WriteLine("DataServer stand-in listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
