/*
 * Tests drive MMSPulseWorker through a PulseRig by sending hub datagrams over UDP. A heartbeat
 * plus ClientInfo sets up a hub, PULSE_DATA topics carry readings and events, and PULSE_SETTINGS
 * topics carry tolerances. The tests then check the shared hub bag, the reading queue, the sensor
 * tolerances and the DataServerService. Each test builds its own rig and disposes it, which closes
 * the worker and any DataServer host. Waits go through Rig.Until, so a datagram that is never
 * handled fails the test after 15 s rather than hanging it.
 */
using System.Collections.Generic;
using System.Linq;
using SQPulseBrokerHostService;
using SQPulseBrokerHostService.DataServerWCFService;
using SQPulseBrokerHostService.Pulse;
using Xunit;

namespace SQPulseBrokerTests
{
    public class PulseTests
    {
        /// <summary>
        /// Builds a topic, a space and a JSON object. For example, Reading("temp_sensor_1",
        /// "\"value\":1") gives HubId + ".PULSE_DATA.temp_sensor_1 {\"value\":1}".
        /// </summary>
        private static string Reading(string sensor, string entries)
        {
            return Rig.HubId + ".PULSE_DATA." + sensor + " {" + entries + "}";
        }

        /// <summary>
        /// Same form under PULSE_SETTINGS, with the sensor name prefixed by sensor_settings_.
        /// </summary>
        private static string SettingsOf(string sensor, string entries)
        {
            return Rig.HubId + ".PULSE_SETTINGS.sensor_settings_" + sensor + " {" + entries + "}";
        }

        [Fact]
        public void HeartbeatAndClientInfoSetUpAHubWithSixSensorsAndItsEventStream()
        {
            using (PulseRig rig = new PulseRig())
            {
                MMSPulseHub hub = rig.AddHub();

                // Sorting the types keeps the check independent of the order of the sensors in the
                // hub.
                Assert.Equal(new[] { "Crash", "Humidity", "Light", "Pressure", "Temperature", "Vibration" }, hub.Sensors.Select(s => s.Type).OrderBy(t => t));
                Assert.All(hub.Sensors, s => Assert.True(s.Subscribed));
                // The event stream carries the hub's own id.
                Assert.Equal(Rig.HubId, hub.EventStream.ID.ToString());
            }
        }

        [Fact]
        public void AReadingReachesTheQueueAndSettingsSetTheTolerances()
        {
            using (PulseRig rig = new PulseRig())
            {
                rig.AddHub();
                // wl/wh, cl/ch and sl/sh are the warning, critical and swing low/high pairs, in
                // the order checked below.
                Rig.Send(SettingsOf("temp_sensor_1", "\"wl\":15,\"wh\":30,\"cl\":10,\"ch\":35,\"sl\":1,\"sh\":2"));
                Rig.Send(Reading("temp_sensor_1", "\"value\":21.5,\"time\":\"2026-12-14T10:00:00\",\"status\":0"));

                // 21.5 is exact as a float, so comparing the queued Value with 21.5f holds.
                Rig.Until(() => rig.Queue.Any(d => d.Value == 21.5f && d.SensorType == "Temperature" && d.Status == 0), "the reading");
                MMSPulseSensor sensor = rig.Sensor("Temperature");
                Assert.Equal(new[] { 15f, 30f, 10f, 35f, 1f, 2f }, new[] { sensor.WarningTolerance.LowValue, sensor.WarningTolerance.HighValue, sensor.CriticalTolerance.LowValue, sensor.CriticalTolerance.HighValue, sensor.SwingTolerance.LowValue, sensor.SwingTolerance.HighValue });
                Assert.True(sensor.SettingsValid());
            }
        }

        [Fact]
        public void AnEventIsSavedToTheDataServerAndKeptInMemory()
        {
            HubData known = new HubData { hubGuid = new System.Guid(Rig.HubId), sensorData = new List<SensorSettings>() };
            // The known hub is given with no sensors, so the DataServer knows the hub and takes
            // its event.
            using (PulseRig rig = new PulseRig(true, known))
            {
                MMSPulseHub hub = rig.AddHub();
                // p0 to p3 become Param0 to Param3, as the "d" in Param3 shows.
                Rig.Send(Reading("pulse_events", "\"id\":7,\"time\":\"2026-12-14T10:00:01\",\"desc\":\"Crash\",\"p0\":\"a\",\"p1\":\"b\",\"p2\":\"c\",\"p3\":\"d\""));

                Rig.Until(() => rig.DataServer.Events.Count == 1, "the event at the DataServer");
                Assert.Equal("Crash", rig.DataServer.Events[0].EventDescription);
                Assert.Equal("d", rig.DataServer.Events[0].Param3);
                // The event is also kept in the hub's EventStream, not only sent to the
                // DataServer.
                Rig.Until(() => hub.EventStream.eventList.Count == 1, "the event in memory");
                Assert.Equal(7, hub.EventStream.eventList.Single().EventID);
            }
        }

        [Fact]
        public void VibrationAndCrashReadTheirValueThreeEntriesLater()
        {
            using (PulseRig rig = new PulseRig())
            {
                rig.AddHub();
                // accel_sensor_2 feeds the Vibration sensor. Its value comes after x, y and z,
                // three entries later than in other readings.
                Rig.Send(Reading("accel_sensor_2", "\"x\":1,\"y\":2,\"z\":3,\"value\":0.7,\"time\":\"2026-12-14T10:00:00\",\"status\":0"));

                Rig.Until(() => rig.Sensor("Vibration").Data.Value == 0.7f, "the vibration value");
                Assert.Equal("2026-12-14T10:00:00", rig.Sensor("Vibration").Data.TimeStamp);
            }
        }

        [Fact]
        public void AnAbnormalReadingIsQueuedAtOnceAndANormalOneOnceWhileDirty()
        {
            using (PulseRig rig = new PulseRig())
            {
                rig.AddHub();
                // Status 2 is abnormal and is queued for the Humidity sensor's UID.
                Rig.Send(Reading("humidity_sensor_1", "\"value\":99,\"time\":\"2026-12-14T10:00:00\",\"status\":2"));
                Rig.Until(() => rig.Queue.Any(d => d.Status == 2 && d.SensorType == "Humidity" && d.SensorID == rig.Sensor("Humidity").UID), "the abnormal reading");

                Rig.Send(Reading("light_sensor_1", "\"value\":300,\"time\":\"2026-12-14T10:00:00\",\"status\":0"));
                // Cycles waits 800 ms, about four 0.2 s Pulse intervals. A single Light entry
                // shows a normal reading is queued once and not again on each cycle.
                rig.Cycles();
                Assert.Single(rig.Queue, d => d.SensorType == "Light");
            }
        }

        [Fact]
        public void SettingsFollowTheSensorTypeAndCountOnceAnyLimitIsSet()
        {
            using (PulseRig rig = new PulseRig())
            {
                rig.AddHub();
                // Four limits without sl/sh leave the swing pair at 0.
                Rig.Send(SettingsOf("humidity_sensor_1", "\"wl\":20,\"wh\":80,\"cl\":10,\"ch\":90"));
                // accel_sensor_1 feeds Crash. Only the highs are sent, the lows stay 0, and one
                // set limit is enough for SettingsValid.
                Rig.Send(SettingsOf("accel_sensor_1", "\"wh\":2,\"ch\":4"));
                // Zero critical and swing limits still count as valid once the warning limits are
                // set.
                Rig.Send(SettingsOf("temp_sensor_1", "\"wl\":-10,\"wh\":10,\"cl\":0,\"ch\":0,\"sl\":0,\"sh\":0"));

                Rig.Until(() => rig.Sensor("Crash").CriticalTolerance.HighValue == 4f, "the crash settings");
                MMSPulseSensor humidity = rig.Sensor("Humidity"), crash = rig.Sensor("Crash");
                Assert.Equal(new[] { 20f, 80f, 10f, 90f, 0f, 0f }, new[] { humidity.WarningTolerance.LowValue, humidity.WarningTolerance.HighValue, humidity.CriticalTolerance.LowValue, humidity.CriticalTolerance.HighValue, humidity.SwingTolerance.LowValue, humidity.SwingTolerance.HighValue });
                Assert.Equal(new[] { 0f, 2f, 0f, 4f }, new[] { crash.WarningTolerance.LowValue, crash.WarningTolerance.HighValue, crash.CriticalTolerance.LowValue, crash.CriticalTolerance.HighValue });
                Assert.True(crash.SettingsValid());
                Rig.Until(() => rig.Sensor("Temperature").WarningTolerance.LowValue == -10f, "the temperature settings");
                Assert.True(rig.Sensor("Temperature").SettingsValid());
                // Pressure got no settings message, so it is not valid.
                Assert.False(rig.Sensor("Pressure").SettingsValid());
            }
        }

        [Fact]
        public void TheLastTenEventsAreKeptAndReturnedNewestFirst()
        {
            using (PulseRig rig = new PulseRig())
            {
                MMSPulseHub hub = rig.AddHub();
                // Eleven events, ids 1 to 11, one more than the ten the hub keeps.
                for (int id = 1; id <= 11; id++)
                {
                    Rig.Send(Reading("pulse_events", "\"id\":" + id + ",\"time\":\"2026-12-14T10:00:01\",\"desc\":\"Crash\",\"p0\":\"a\",\"p1\":\"b\",\"p2\":\"c\",\"p3\":\"d\""));
                }
                Rig.Until(() => hub.EventStream.eventList.Any(e => e.EventID == 11), "the last event");

                // The broker gets only AvailableHubs and is never initialized. getEventData reads
                // the events from the bag.
                SQPulseBrokerWorker broker = new SQPulseBrokerWorker { AvailableHubs = rig.Hubs };
                // Range(2, 10) reversed is 11 down to 2: id 1 was dropped and the newest comes
                // first. The upper-cased id shows the hub lookup ignores case.
                Assert.Equal(Enumerable.Range(2, 10).Reverse(), broker.getEventData(Rig.HubId.ToUpper()).Select(e => e.EventID));
                Assert.Null(broker.getEventData("no such hub"));
            }
        }

        [Fact]
        public void ANonPulseClientIsDroppedAndNotSetUpAgain()
        {
            using (PulseRig rig = new PulseRig())
            {
                // A client named OTHER_CLIENT is not set up. A later EC_PULSE_PUBLISHER
                // announcement for the same id still adds no hub.
                rig.Announce("OTHER_CLIENT");
                rig.Cycles();
                rig.Announce("EC_PULSE_PUBLISHER");
                rig.Cycles();

                Assert.Empty(rig.Hubs);
            }
        }

        [Fact]
        public void HeartbeatsAreIgnoredWhileTheDataServerIsOffline()
        {
            // false hosts no DataServer, so the heartbeat sets up no hub.
            using (PulseRig rig = new PulseRig(false))
            {
                rig.Announce("EC_PULSE_PUBLISHER");
                rig.Cycles();

                Assert.Empty(rig.Hubs);
            }
        }

        [Fact]
        public void SensorGuidsKnownToTheDataServerAreReused()
        {
            System.Guid temperature = System.Guid.NewGuid();
            HubData known = new HubData
            {
                hubGuid = new System.Guid(Rig.HubId),
                sensorData = new List<SensorSettings> { new SensorSettings { sensorType = "Temperature", sensorGuid = temperature } }
            };
            // The DataServer already holds a Temperature sensor GUID for this hub.
            using (PulseRig rig = new PulseRig(true, known))
            {
                rig.AddHub();

                Assert.Equal(temperature.ToString(), rig.Sensor("Temperature").UID);
                // The reused GUID does not collide with the five new ones.
                Assert.Equal(6, rig.Hubs.Single().Sensors.Select(s => s.UID).Distinct().Count());
            }
        }
    }
}
