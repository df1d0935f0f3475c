/*
 * Tests of MMSDataServerWorker, which takes Pulse readings from a shared queue and saves them as
 * measurements on a hosted DataServerService. The first test runs it beside a live PulseRig, so a
 * reading sent over UDP ends at the DataServer with a saved status. The other two pass Enabled
 * false and call processData and sendToDataServerBatch themselves. One sends a batch holding a bad
 * sensor id. The other hosts no DataServer, so the queue is emptied and nothing is saved.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using DataServer;
using SQPulseBrokerHostService.HostService;
using SQPulseBrokerHostService.Pulse;
using SQPulseBrokerHostService.Pulse.Data;
using Xunit;

namespace SQPulseBrokerTests
{
    public class DataServerWorkerTests
    {
        [Fact]
        public void HubsAndReadingsReachTheDataServer()
        {
            using (PulseRig rig = new PulseRig())
            {
                MMSDataServerWorker worker = new MMSDataServerWorker();
                // The worker gets the rig's hub bag and reading queue, the same objects the rig's
                // MMSPulseWorker fills. Readings pass between the two workers only through them.
                // Note the order here is hubs then queue, the reverse of
                // MMSPulseWorker.Initialize.
                worker.Initialize(Rig.Settings(worker.RunService), rig.Hubs, rig.Queue, Rig.Config());
                try
                {
                    rig.AddHub();
                    Rig.Send(Rig.HubId + ".PULSE_DATA.temp_sensor_1 {\"value\":21.5,\"time\":\"2026-12-14T10:00:00\",\"status\":0}");

                    Rig.Until(() => rig.DataServer.Measurements.Count == 1, "the reading at the DataServer");
                    Assert.Equal(rig.Sensor("Temperature").UID, rig.DataServer.Measurements[0].sensorGuid.ToString());
                    Assert.Equal(21.5, rig.DataServer.Measurements[0].measuredValue);
                    // Six is the sensor count every Pulse hub is set up with, so the whole hub,
                    // not just the sensor that reported, reached the DataServer.
                    Assert.Equal(6, rig.DataServer.getHubs().Single(h => h.hubGuid.ToString() == Rig.HubId).sensorData.Count);
                    // "1 of 1" is one item in the batch and one item saved.
                    Rig.Until(() => worker.Status.LastKnownStatus == "[OK] Saved 1 of 1 items in DataServer", "the saved status");
                }
                finally
                {
                    worker.Close();
                }
            }
        }

        [Fact]
        public void AnUnparseableSensorIdIsLeftOutOfTheBatch()
        {
            using (PulseRig rig = new PulseRig())
            {
                MMSDataServerWorker worker = new MMSDataServerWorker();
                worker.Initialize(Rig.Settings(worker.RunService, false), rig.Hubs, rig.Queue, Rig.Config());
                rig.AddHub();
                // processData runs before the enqueues because it empties the working queue
                // (asserted in the last test). The two entries put straight into CurrentPulseData
                // are then the batch sendToDataServerBatch sends.
                worker.processData();
                worker.CurrentPulseData.Enqueue(new MMSPulseData { SensorID = rig.Sensor("Light").UID, Value = 1, TimeStamp = "2026-12-14T10:00:00", Status = 0 });
                worker.CurrentPulseData.Enqueue(new MMSPulseData { SensorID = "not a guid", Value = 2, TimeStamp = "2026-12-14T10:00:00", Status = 0 });

                // Two entries go in. The "not a guid" one is dropped, so the count is 1 and the
                // only measurement is the Light value 1.0.
                Assert.Equal(1, worker.sendToDataServerBatch());
                Assert.Equal(1.0, rig.DataServer.Measurements.Single().measuredValue);
                worker.Close();
            }
        }

        [Fact]
        public void AnUnreachableDataServerEmptiesTheWorkingQueueSetsTheErrorStatusAndSavesNothing()
        {
            ConcurrentQueue<MMSPulseData> queue = new ConcurrentQueue<MMSPulseData>();
            queue.Enqueue(new MMSPulseData { SensorID = System.Guid.NewGuid().ToString(), Value = 1, TimeStamp = "2026-12-14T10:00:00", Status = 0 });
            MMSDataServerWorker worker = new MMSDataServerWorker();
            // No PulseRig is built here, so nothing is hosted on the DataServer address and every
            // call to it fails.
            worker.Initialize(Rig.Settings(worker.RunService, false), new ConcurrentBag<MMSPulseHub>(), queue, Rig.Config());

            worker.processData();

            Assert.Empty(queue);
            Assert.Empty(worker.CurrentPulseData);
            Assert.Equal("[ERROR] Unable to update Hubs with DataServer", worker.Status.LastKnownStatus);
            worker.CurrentPulseData.Enqueue(new MMSPulseData { SensorID = System.Guid.NewGuid().ToString(), Value = 1, TimeStamp = "2026-12-14T10:00:00", Status = 0 });
            // A fresh entry still gives 0, as the batch cannot reach the DataServer.
            Assert.Equal(0, worker.sendToDataServerBatch());
            worker.Close();
        }
    }
}
