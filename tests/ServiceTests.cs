using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using DataServer;
using MMSWeb;
using SQPulseBrokerCommon;
using SQPulseBrokerCommon.Models;
using SQPulseBrokerFaults;
using SQPulseBrokerHostService;
using SQPulseBrokerUtilities;
using Xunit;

namespace SQPulseBrokerTests
{
    public class ServiceTests
    {
        /// <summary>
        /// The service writes its defaults to this path when the file is missing, and the first
        /// test reads them back from here.
        /// </summary>
        private static readonly string SettingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQPulseBrokerSettings.xml");

        private static ISQPulseBrokerService Client()
        {
            // Each call makes a new channel factory and channel, and neither is closed.
            return new ChannelFactory<ISQPulseBrokerService>(new BasicHttpBinding(), "http://localhost:8731/SQPulseBrokerService").CreateChannel();
        }

        /// <summary>
        /// The 0.2 s intervals make the workers cycle quickly. Any earlier file is overwritten.
        /// </summary>
        private static void WriteSettings(string mmsWebAddress)
        {
            new SQPulseBrokerFileSettings
            {
                Enabled = true,
                ProcessingIntervalInSeconds = 0.2,
                DataServerProcessingIntervalInSeconds = 0.2,
                PulseProcessingIntervalInSeconds = 0.2,
                MMSWebProcessingIntervalInSeconds = 0.2,
                MMSWebAddress = mmsWebAddress
            }.SerializeToDisk(SettingsFile);
        }

        [Fact]
        public void WithoutASettingsFileTheServiceWritesTheDefaultsStartsAndStops()
        {
            // With no file, OnStart must write the defaults that the test then reads.
            File.Delete(SettingsFile);
            MainService service = new MainService();
            Rig.Control(service, "OnStart");
            ISQPulseBrokerService client = Client();
            try
            {
                SQPulseBrokerFileSettings written = new SQPulseBrokerFileSettings();
                written.DeSerializeFromDisk(SettingsFile);
                Assert.True(written.Enabled);
                Assert.Equal("http://localhost:8733/", written.MMSWebAddress);
                Assert.True(written.PulseProcessingIntervalInSeconds > 0);

                // The reported version is that of the assembly holding MMSPulseVersion.
                Assert.Equal(typeof(MMSPulseVersion).Assembly.GetName().Version.ToString(), client.getVersion().Version);
                Rig.Until(() => client.getStatus() != null, "the workers");
            }
            finally
            {
                Rig.Control(service, "OnStop");
            }
            // After OnStop, the endpoint no longer answers, so the call throws a
            // CommunicationException.
            Assert.ThrowsAny<CommunicationException>(() => client.getVersion());
        }

        [Fact]
        public void AnExistingSettingsFileIsRead()
        {
            // Port 8736 differs from the default 8733, so statuses arriving at 8736 prove the
            // address came from the file.
            WriteSettings("http://localhost:8736/");
            MMSWebServer mmsWeb = new MMSWebServer("http://localhost:8736/", new string[0]);
            mmsWeb.Start();
            MainService service = new MainService();
            Rig.Control(service, "OnStart");
            try
            {
                Rig.Until(() => mmsWeb.Statuses.Count == 3, "the statuses at the MMS Web address of the file");
            }
            finally
            {
                Rig.Control(service, "OnStop");
                mmsWeb.Stop();
            }
        }

        [Fact]
        public void EachAPIOperationAnswersAndAFailureReachesTheClientAsAFault()
        {
            WriteSettings(Rig.MMSWebAddress);
            // The hub is assigned, so its sensors are answered with IsPersisted true.
            MMSWebServer mmsWeb = new MMSWebServer(Rig.MMSWebAddress, new[] { Rig.HubId });
            mmsWeb.Start();
            ServiceHost dataServer = Rig.StartDataServer(new DataServerService());
            MainService service = new MainService();
            Rig.Control(service, "OnStart");
            ISQPulseBrokerService client = Client();
            try
            {
                Rig.Until(() => client.getStatus() != null, "the workers");
                // The same heartbeat and ClientInfo pair that PulseRig.Announce sends.
                Rig.Send("HeartBeatSrv.client_info {\"ClientId\":\"" + Rig.HubId + "\"}");
                Rig.Send(Rig.HubId + ".ClientInfo {\"ClientName\":\"EC_PULSE_PUBLISHER\"}");
                Rig.Until(() => client.getAvailableHubs().Count == 1, "the hub");
                PulseSensor temperature = client.getAvailableHubs()[0].PulseSensors.Single(s => s.SensorType == "Temperature");
                Guid guid = new Guid(temperature.UID);
                Rig.Send(Rig.HubId + ".PULSE_SETTINGS.sensor_settings_temp_sensor_1 {\"wl\":15,\"wh\":30,\"cl\":10,\"ch\":35,\"sl\":0,\"sh\":2}");
                Rig.Send(Rig.HubId + ".PULSE_DATA.temp_sensor_1 {\"value\":21.5,\"time\":\"2026-12-14T10:00:00\",\"status\":0}");
                Rig.Send(Rig.HubId + ".PULSE_DATA.pulse_events {\"id\":7,\"time\":\"2026-12-14T10:00:01\",\"desc\":\"Crash\",\"p0\":\"a\",\"p1\":\"b\",\"p2\":\"c\",\"p3\":\"d\"}");

                // The reading's status 0 shows up as sensorState 0.
                Rig.Until(() => client.getSensorStates(new List<Guid> { guid }).Single().sensorState == 0, "the reading's state");
                // Two GUIDs are asked for but one is unknown, so only one settings entry comes
                // back.
                SensorSettings settings = client.getSensorSettings(new List<Guid> { guid, Guid.NewGuid() }).Single();
                Assert.Equal(35f, settings.CriticalTolerance.HighValue);
                // The settings carry the sensor's name from the topic, temp_sensor_1.
                Assert.Equal("temp_sensor_1", settings.Name);
                Rig.Until(() => client.getEventData(Rig.HubId) != null, "the event");
                Assert.Equal(7, client.getEventData(Rig.HubId).Single().EventID);
                Assert.False(string.IsNullOrEmpty(client.getVersion().Version));
                Assert.Equal(new[] { "Pulse", "DataServer", "MMS Web" }, client.getStatus().Select(s => s.Name));
                Assert.True(client.verifyDataServer());

                // A null list fails inside the service and reaches the client as a typed fault
                // with this message.
                FaultException<UnknownPulseBrokerFault> fault = Assert.Throws<FaultException<UnknownPulseBrokerFault>>(() => client.getSensorSettings(null));
                Assert.Equal("[ERROR] Error getting Sensor settings data", fault.Detail.Message);

                dataServer.Close();
                // With the DataServer host closed, verifyDataServer turns false.
                Assert.False(client.verifyDataServer());
            }
            finally
            {
                Rig.Control(service, "OnStop");
                mmsWeb.Stop();
                // Closing again here covers a failure before the close in the try.
                dataServer.Close();
            }
        }

        [Fact]
        public void TheSettingsFileIsSavedAndReadBackAndOneOfAnotherRootRefused()
        {
            string file = Path.GetTempFileName();
            SQPulseBrokerFileSettings saved = new SQPulseBrokerFileSettings { Enabled = true, ProcessingIntervalInSeconds = 1.5, DataServerProcessingIntervalInSeconds = 2, PulseProcessingIntervalInSeconds = 3, MMSWebProcessingIntervalInSeconds = 4, MMSWebAddress = "http://localhost:8733/", ValidateMosquitto = true };
            saved.SerializeToDisk(file);
            SQPulseBrokerFileSettings read = new SQPulseBrokerFileSettings();
            read.DeSerializeFromDisk(file);
            Assert.Equal(new object[] { true, 1.5, 2.0, 3.0, 4.0, "http://localhost:8733/", true }, new object[] { read.Enabled, read.ProcessingIntervalInSeconds, read.DataServerProcessingIntervalInSeconds, read.PulseProcessingIntervalInSeconds, read.MMSWebProcessingIntervalInSeconds, read.MMSWebAddress, read.ValidateMosquitto });

            // Renaming the root element makes deserialization throw a SerializationException, so a
            // file of another root is refused.
            File.WriteAllText(file, File.ReadAllText(file).Replace("SQPulseBrokerFileSettings", "OtherSettings"));
            Assert.Throws<SerializationException>(() => new SQPulseBrokerFileSettings().DeSerializeFromDisk(file));
            File.Delete(file);
        }
    }
}
