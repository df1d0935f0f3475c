// STAND-IN for the edge client library's services (Core.Services): named services whose methods
// run on streams. Only the members SQPulseBroker calls.
using System;
using System.Collections.Generic;
using Core.TypeSystem;

namespace Core.Services
{
    public class ServiceRepository
    {
        private readonly Dictionary<string, Service> services = new Dictionary<string, Service>();

        internal void Add(string name, Service service)
        {
            services.Add(name, service);
        }

        public Service Get(string name)
        {
            return services[name];
        }
    }

    public class Service
    {
        private readonly Dictionary<string, ServiceMethod> methods = new Dictionary<string, ServiceMethod>();
        private readonly StreamGroup stateGroup;

        internal Service(StreamGroup stateGroup)
        {
            this.stateGroup = stateGroup;
        }

        internal void AddMethod(string name, Action<StreamGroup, List<Stream>, List<Stream>> body)
        {
            methods.Add(name, new ServiceMethod(body));
        }

        public ServiceMethod GetMethod(string name)
        {
            return methods[name];
        }

        public StreamGroup GetStateStreamGroup()
        {
            return stateGroup;
        }
    }

    public class ServiceMethod
    {
        private readonly Action<StreamGroup, List<Stream>, List<Stream>> body;

        internal ServiceMethod(Action<StreamGroup, List<Stream>, List<Stream>> body)
        {
            this.body = body;
        }

        public void Execute(StreamGroup state, List<Stream> inputs, List<Stream> outputs)
        {
            body(state, inputs, outputs);
        }
    }
}
