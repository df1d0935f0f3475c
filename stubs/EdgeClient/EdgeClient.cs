// STAND-IN for the vendor's edge client library (Core.EdgeClient) and for the Pulse hubs that
// publish through it, neither of which can be had here. Only the members that SQPulseBroker calls.
// The hubs' messages arrive as UDP datagrams on the loopback port that the config file names, one
// datagram a sample: "<stream address> <JSON object>". A datagram goes to the stream bound to its
// address by MQTTService.AddProxy, or to a broker stream named in the config file; others are
// dropped.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Core.Services;
using Core.TypeSystem;

namespace Core
{
    public class EdgeClient : IDisposable
    {
        private readonly StreamRepository streamRepo = new StreamRepository();
        private readonly StreamTypeRepository streamTypeRepo = new StreamTypeRepository();
        private readonly ServiceRepository serviceRepo;
        // Stream address -> stream that the feed delivers to.
        private readonly ConcurrentDictionary<string, Stream> routes = new ConcurrentDictionary<string, Stream>();
        private UdpClient feed;
        private Thread listener;

        public EdgeClient()
        {
            Service mqtt = new Service(streamRepo.AddGroup("MQTTService"));
            // AddProxy: inputs[0] holds the parameters (stream_name), inputs[1] the target stream.
            mqtt.AddMethod("AddProxy", (state, inputs, outputs) =>
            {
                string address = null;
                inputs[0].GetLatest(sample => address = sample.GetString(sample.EntryId("stream_name")));
                routes[address] = inputs[1];
            });
            serviceRepo = new ServiceRepository();
            serviceRepo.Add("MQTTService", mqtt);
        }

        /// <summary>
        /// Reads the config file ("key = value" lines; ';' starts a comment): feed_port, the UDP port
        /// of the hub feed on 127.0.0.1, and one broker_stream line per broker stream address. Then
        /// starts the listener thread.
        /// </summary>
        public void Init(string configPath)
        {
            int port = 0;
            foreach (string line in System.IO.File.ReadAllLines(configPath))
            {
                string[] pair = line.Split(';')[0].Split(new[] { '=' }, 2);
                if (pair.Length != 2)
                {
                    continue;
                }
                string key = pair[0].Trim(), value = pair[1].Trim();
                if (key == "feed_port")
                {
                    port = int.Parse(value);
                }
                else if (key == "broker_stream")
                {
                    int dot = value.LastIndexOf('.');
                    routes[value] = streamRepo.AddGroup(value.Substring(0, dot))
                        .AddStream(value.Substring(dot + 1), new Stream(streamTypeRepo.Get(value).GetLatest(), 10));
                }
            }
            feed = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            listener = new Thread(Listen) { IsBackground = true, Name = "EdgeClient feed" };
            listener.Start();
        }

        public StreamRepository GetStreamRepo()
        {
            return streamRepo;
        }

        public StreamTypeRepository GetStreamTypeRepo()
        {
            return streamTypeRepo;
        }

        public ServiceRepository GetServiceRepo()
        {
            return serviceRepo;
        }

        public void Shutdown()
        {
            if (feed != null)
            {
                feed.Close();
                listener.Join();
                feed = null;
            }
        }

        public void Dispose()
        {
            Shutdown();
        }

        private void Listen()
        {
            while (true)
            {
                byte[] datagram;
                try
                {
                    IPEndPoint from = null;
                    datagram = feed.Receive(ref from);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }
                string text = Encoding.UTF8.GetString(datagram).Trim();
                int space = text.IndexOf(' ');
                Stream target;
                if (space < 0 || !routes.TryGetValue(text.Substring(0, space), out target))
                {
                    continue;
                }
                Sample sample = Sample.FromJson(text.Substring(space + 1));
                if (sample != null)
                {
                    target.Add(sample);
                }
            }
        }
    }
}

namespace EdgeClient
{
    /// <summary>
    /// The library's log levels; SQPulseBroker names the type but none of its values.
    /// </summary>
    public enum LogLevel
    {
    }
}
