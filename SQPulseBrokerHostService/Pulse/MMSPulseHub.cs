/*
 * Holds one hub's identity strings, its sensor collection and its event stream. The constructor
 * leaves the strings and EventStream null, so callers must set them after construction.
 */
using SQPulseBrokerCommon;
using SQPulseBrokerHostService.Pulse.Events;
using System.Collections.Concurrent;

namespace SQPulseBrokerHostService.Pulse
{
    public class MMSPulseHub
    {
        protected readonly SQPulseBrokerLogger logger;
        public string Name { get; set; }
        public string ClientName { get; set; }
        public string Vendor { get; set; }

        public ConcurrentBag<MMSPulseSensor> Sensors { get; set; }

        public MMSEventStream EventStream { get; set; }

        public MMSPulseHub()
        {
            Name = null;
            ClientName = null;
            Vendor = null;
            // The bag starts empty rather than null, so sensors can be added or enumerated at once
            // without external locking.
            Sensors = new ConcurrentBag<MMSPulseSensor>();
            this.logger = new SQPulseBrokerLogger();


        }
    }
    
}
