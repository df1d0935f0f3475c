/*
 * Tests of MMSWebWorker and SQPulseBrokerWorker against an MMSWebServer on Rig.MMSWebAddress. The
 * hubs are posted and the assignments it answers are applied to the sensors. A failed POST and a
 * malformed address each set an error status. The three worker statuses are posted in one list.
 * After stopService, each worker reports that its module has exited.
 */
using System.Linq;
using MMSWeb;
using SQPulseBrokerHostService;
using SQPulseBrokerHostService.MMSWeb;
using Xunit;

namespace SQPulseBrokerTests
{
    public class MMSWebTests
    {
        [Fact]
        public void HubsArePostedAndTheAnsweredAssignmentsApplied()
        {
            // No assigned hubs, so every sensor is answered with IsPersisted false.
            MMSWebServer mmsWeb = new MMSWebServer(Rig.MMSWebAddress, new string[0]);
            mmsWeb.Start();
            using (PulseRig rig = new PulseRig())
            {
                rig.AddHub();
                MMSWebWorker worker = new MMSWebWorker();
                worker.Initialize(Rig.Settings(worker.RunService), rig.Hubs, Rig.Config(), Rig.MMSWebAddress);
                try
                {
                    Rig.Until(() => mmsWeb.Hubs.Any(h => h.UID == Rig.HubId && h.PulseSensors.Count == 6), "the hub at MMS Web");
                    // The answered IsPersisted false leaves every sensor of the hub unsubscribed.
                    // A new hub starts with all sensors subscribed, as the Pulse tests check.
                    Rig.Until(() => rig.Hubs.Single().Sensors.All(s => !s.IsPersisted && !s.Subscribed), "the unassigned sensors unsubscribed");
                    Assert.Equal("[OK]", worker.Status.LastKnownStatus);
                }
                finally
                {
                    // The worker is closed before the server, so no later POST hits a closed
                    // listener mid-test.
                    worker.Close();
                    mmsWeb.Stop();
                }
            }
        }

        [Fact]
        public void AFailedPostAndAMalformedAddressSetTheirStatuses()
        {
            MMSWebWorker worker = new MMSWebWorker();
            // No MMSWebServer is started in this test, so the POST to Rig.MMSWebAddress fails.
            worker.Initialize(Rig.Settings(worker.RunService, false), new System.Collections.Concurrent.ConcurrentBag<SQPulseBrokerHostService.Pulse.MMSPulseHub>(), Rig.Config(), Rig.MMSWebAddress);

            worker.processData();
            Assert.Equal("[ERROR] POST of avaialble Hubs failed.", worker.Status.LastKnownStatus);

            // An address with no scheme makes the next processData report a URL error.
            worker.MMSWebAddress = "not an address/";
            worker.processData();
            Assert.Equal("[ERROR] URL Error", worker.Status.LastKnownStatus);
            Assert.Equal("http://localhost/", worker.MMSWebAddress);
            worker.Close();
        }

        [Fact]
        public void TheThreeWorkersStatusesReachMMSWeb()
        {
            MMSWebServer mmsWeb = new MMSWebServer(Rig.MMSWebAddress, new string[0]);
            mmsWeb.Start();
            SQPulseBrokerWorker broker = new SQPulseBrokerWorker { MMSWebAddress = Rig.MMSWebAddress, MMSECConfiguration = Rig.Config() };
            broker.Initialize(Rig.Settings(broker.RunService));
            try
            {
                // MMSWebServer replaces Statuses with the list of each POST, so a count of 3 means
                // one POST carried all three workers.
                Rig.Until(() => mmsWeb.Statuses.Count == 3, "the statuses at MMS Web");
                Assert.Equal(new[] { "Pulse", "DataServer", "MMS Web" }, mmsWeb.Statuses.Select(s => s.Name));
                Assert.All(mmsWeb.Statuses, s => Assert.False(string.IsNullOrEmpty(s.LastKnownStatus)));
            }
            finally
            {
                broker.stopService();
                mmsWeb.Stop();
            }
        }

        [Fact]
        public void AnExitedWorkerThreadGetsItsHasExitedStatus()
        {
            SQPulseBrokerWorker broker = new SQPulseBrokerWorker { MMSWebAddress = Rig.MMSWebAddress, MMSECConfiguration = Rig.Config() };
            broker.Initialize(Rig.Settings(broker.RunService));
            Rig.Until(() => broker.getStatus() != null, "the workers");
            broker.stopService();
            // The wait is three 0.2 s intervals. It lets the worker threads ended by stopService
            // finish before processData checks them.
            System.Threading.Thread.Sleep(600);

            broker.processData();

            // The exited statuses come in the same Pulse, DataServer, MMS Web order as the posted
            // statuses.
            Assert.Equal(new[] { "[ERROR: Pulse module has exited]", "[ERROR: DataServer module has exited]", "[ERROR: MMS Web module has exited]" }, broker.getStatus().Select(s => s.LastKnownStatus));
        }
    }
}
