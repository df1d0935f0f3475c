// STAND-IN for the MMS Web application, a web application of another system that cannot be had
// here. An HttpListener on loopback, in memory, with the two calls the broker makes:
//   POST api/breeze/SetAvailablePulseHubs  stores the hubs and answers them back, with IsPersisted
//                                          true for the sensors of the assigned hubs
//   POST api/breeze/SetECServiceStatus     stores and prints the statuses
// Any other path is 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using SQPulseBrokerCommon;
using SQPulseBrokerCommon.Models;

namespace MMSWeb
{
    public class MMSWebServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> assignedHubs;

        public List<PulseHub> Hubs { get; private set; }
        public List<MMSStatus> Statuses { get; private set; }

        /// <param name="prefix">The address to listen on, ending with a slash.</param>
        /// <param name="assignedHubIds">The hubs assigned to a machine.</param>
        public MMSWebServer(string prefix, IEnumerable<string> assignedHubIds)
        {
            listener.Prefixes.Add(prefix);
            assignedHubs = new HashSet<string>(assignedHubIds);
            Hubs = new List<PulseHub>();
            Statuses = new List<MMSStatus>();
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string answer = string.Empty;
                switch (context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath)
                {
                    case "POST /api/breeze/SetAvailablePulseHubs":
                        List<PulseHub> hubs = JsonConvert.DeserializeObject<List<PulseHub>>(body);
                        foreach (PulseHub hub in hubs)
                        {
                            hub.PulseSensors.ForEach(sensor => sensor.IsPersisted = assignedHubs.Contains(hub.UID));
                            Console.WriteLine("SetAvailablePulseHubs: hub {0}, {1} sensors, {2}", hub.UID, hub.PulseSensors.Count, assignedHubs.Contains(hub.UID) ? "assigned" : "not assigned");
                        }
                        Hubs = hubs;
                        answer = JsonConvert.SerializeObject(hubs);
                        break;
                    case "POST /api/breeze/SetECServiceStatus":
                        List<MMSStatus> statuses = JsonConvert.DeserializeObject<List<MMSStatus>>(body);
                        foreach (MMSStatus status in statuses)
                        {
                            Console.WriteLine("SetECServiceStatus: {0}: {1} ({2})", status.Name, status.LastKnownStatus, status.Time);
                        }
                        Statuses = statuses;
                        break;
                    default:
                        context.Response.StatusCode = 404;
                        break;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }

    public static class Program
    {
        /// <summary>
        /// Usage: MMSWeb.exe [assigned hub id ...]; listens on http://localhost:8733/, the default
        /// MMSWebAddress of the broker's settings.
        /// </summary>
        public static void Main(string[] args)
        {
            new MMSWebServer("http://localhost:8733/", args).Start();
            Console.WriteLine("MMS Web stand-in listening on http://localhost:8733/, assigned hubs: " + string.Join(" ", args));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
