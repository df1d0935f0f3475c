using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using DataServer;
using SQPulseBrokerCommon.Models;
using SQPulseBrokerHostService;
using SQPulseBrokerHostService.DataServerWCFService;
using SQPulseBrokerHostService.Pulse;
using SQPulseBrokerHostService.Pulse.Data;
using SQPulseBrokerUtilities;
using Xunit;

// The tests share the loopback ports of App.config and ec_pulse_consumer.ini, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SQPulseBrokerTests
{
    /// <summary>
    /// What the tests share: the hub feed, waiting, short intervals, and the stand-ins on the
    /// addresses the program is configured with.
    /// </summary>
    public static class Rig
    {
        public const string HubId = "3f2c1e9a-7b4d-4c2e-9a1f-0d5e6b7c8a90";
        public const string DataServerAddress = "http://localhost:8732/DataServer";
        public const string MMSWebAddress = "http://localhost:8733/";

        /// <summary>
        /// Sends one hub datagram to the edge client's feed.
        /// </summary>
        public static void Send(string datagram)
        {
            using (UdpClient udp = new UdpClient())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(datagram);
                udp.Send(bytes, bytes.Length, "127.0.0.1", 8734);
            }
        }

        public static void Until(Func<bool> condition, string what, int milliseconds = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "Timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        public static SQPulseBrokerSettings Settings(ThreadStart worker, bool enabled = true)
        {
            return new SQPulseBrokerSettings { Enabled = enabled, TimerIntervalInSeconds = 0.2, ThreadWorkerFunction = worker };
        }

        public static PulseConfig Config()
        {
            return new PulseConfig { PulseProcessingIntervalInSeconds = 0.2, DataServerProcessingIntervalInSeconds = 0.2, MMSWebProcessingIntervalInSeconds = 0.2 };
        }

        public static ServiceHost StartDataServer(DataServerService dataServer)
        {
            return DataServerService.Start(dataServer, DataServerAddress);
        }

        /// <summary>
        /// Runs MainService.OnStart or OnStop, as the Service Control Manager would.
        /// </summary>
        public static void Control(MainService service, string method)
        {
            MethodInfo handler = typeof(MainService).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                handler.Invoke(service, handler.GetParameters().Length == 0 ? null : new object[] { new string[0] });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }

    /// <summary>
    /// A DataServer stand-in (unless offline) and a running MMSPulseWorker with its shared hub bag
    /// and reading queue.
    /// </summary>
    public sealed class PulseRig : IDisposable
    {
        private readonly ServiceHost dataServerHost;

        public DataServerService DataServer { get; } = new DataServerService();
        public ConcurrentQueue<MMSPulseData> Queue { get; } = new ConcurrentQueue<MMSPulseData>();
        public ConcurrentBag<MMSPulseHub> Hubs { get; } = new ConcurrentBag<MMSPulseHub>();
        public MMSPulseWorker Worker { get; } = new MMSPulseWorker();

        public PulseRig(bool dataServerOnline = true, params HubData[] knownHubs)
        {
            DataServer.loadHubs(knownHubs.ToList());
            if (dataServerOnline)
            {
                dataServerHost = Rig.StartDataServer(DataServer);
            }
            Worker.Initialize(Rig.Settings(Worker.RunService), Queue, Hubs, Rig.Config());
        }

        /// <summary>
        /// A client's heartbeat and ClientInfo, as a hub sends them.
        /// </summary>
        public void Announce(string clientName, string id = Rig.HubId)
        {
            Rig.Send("HeartBeatSrv.client_info {\"ClientId\":\"" + id + "\"}");
            Rig.Send(id + ".ClientInfo {\"ClientName\":\"" + clientName + "\"}");
        }

        public MMSPulseHub AddHub()
        {
            Announce("EC_PULSE_PUBLISHER");
            Rig.Until(() => Hubs.Any(h => h.Name == Rig.HubId), "the hub");
            return Hubs.Single();
        }

        public MMSPulseSensor Sensor(string type)
        {
            return Hubs.Single().Sensors.Single(s => s.Type == type);
        }

        /// <summary>
        /// Waits out a few Pulse cycles.
        /// </summary>
        public void Cycles()
        {
            Thread.Sleep(800);
        }

        public void Dispose()
        {
            Worker.Close();
            if (dataServerHost != null)
            {
                dataServerHost.Close();
            }
        }
    }
}
