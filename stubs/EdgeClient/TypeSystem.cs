// STAND-IN for the edge client library's type system (Core.TypeSystem): streams of samples kept
// in memory, their groups and repository, and subscriptions. Only the members SQPulseBroker calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core.TypeSystem
{
    public class StreamNotFoundException : Exception
    {
        public StreamNotFoundException(string address) : base("Stream not found: " + address)
        {
        }
    }

    /// <summary>
    /// A named stream type. The library keeps versions of a type; here each has one, the latest.
    /// </summary>
    public class StreamType
    {
        public StreamType GetLatest()
        {
            return this;
        }
    }

    public class StreamTypeRepository
    {
        private readonly ConcurrentDictionary<string, StreamType> types = new ConcurrentDictionary<string, StreamType>();

        public StreamType Get(string name)
        {
            return types.GetOrAdd(name, n => new StreamType());
        }
    }

    /// <summary>
    /// Streams by address ("group.stream"), each with the group it was added to.
    /// </summary>
    public class StreamRepository
    {
        private readonly ConcurrentDictionary<string, KeyValuePair<string, Stream>> streams = new ConcurrentDictionary<string, KeyValuePair<string, Stream>>();

        public StreamGroup AddGroup(string name)
        {
            return new StreamGroup(name, this);
        }

        public Stream GetStream(string address)
        {
            KeyValuePair<string, Stream> entry;
            if (!streams.TryGetValue(address, out entry))
            {
                throw new StreamNotFoundException(address);
            }
            return entry.Value;
        }

        /// <summary>
        /// Drops the group and its streams.
        /// </summary>
        public void Remove(string groupName)
        {
            KeyValuePair<string, Stream> removed;
            foreach (string address in streams.Where(s => s.Value.Key == groupName).Select(s => s.Key).ToList())
            {
                streams.TryRemove(address, out removed);
            }
        }

        internal void Register(string group, string name, Stream stream)
        {
            streams[group + "." + name] = new KeyValuePair<string, Stream>(group, stream);
        }
    }

    public class StreamGroup
    {
        private readonly string name;
        private readonly StreamRepository repository;

        internal StreamGroup(string name, StreamRepository repository)
        {
            this.name = name;
            this.repository = repository;
        }

        /// <summary>
        /// Registers the stream under the address "group.name" and returns that same stream.
        /// </summary>
        public Stream AddStream(string streamName, Stream stream)
        {
            repository.Register(name, streamName, stream);
            return stream;
        }
    }

    /// <summary>
    /// Keeps its latest samples, up to its capacity, and calls each subscriber with a new sample.
    /// Entries are not checked against the stream type.
    /// </summary>
    public class Stream
    {
        private readonly object sync = new object();
        private readonly Queue<Sample> samples = new Queue<Sample>();
        private readonly List<StreamSubscription> subscriptions = new List<StreamSubscription>();
        private readonly int capacity;

        public Stream(StreamType type, int capacity)
        {
            this.capacity = capacity;
        }

        public void Subscribe(StreamSubscription subscription)
        {
            lock (sync)
            {
                subscriptions.Add(subscription);
            }
        }

        public void Unsubscribe(StreamSubscription subscription)
        {
            lock (sync)
            {
                subscriptions.Remove(subscription);
            }
        }

        /// <summary>
        /// Calls the callback at once with the latest sample; not at all when there is none.
        /// </summary>
        public void GetLatest(Action<Sample> callback)
        {
            Sample latest;
            lock (sync)
            {
                latest = samples.LastOrDefault();
            }
            if (latest != null)
            {
                callback(latest);
            }
        }

        /// <summary>
        /// Makes a sample, lets the callback fill it, then adds it.
        /// </summary>
        public void PushNew(Action<Sample> fill)
        {
            Sample sample = new Sample();
            fill(sample);
            Add(sample);
        }

        internal void Add(Sample sample)
        {
            sample.Filled = true;
            List<StreamSubscription> current;
            lock (sync)
            {
                samples.Enqueue(sample);
                while (samples.Count > capacity)
                {
                    samples.Dequeue();
                }
                current = subscriptions.ToList();
            }
            foreach (StreamSubscription subscription in current.Where(s => s.Rule.Matches(sample)))
            {
                subscription.Callback(new SubscriptionArgs { sample = sample });
            }
        }
    }

    /// <summary>
    /// Ordered named entries. An entry's id is its index; entries hold one element each, so the
    /// element index that the getters and setters take is always 0.
    /// </summary>
    public class Sample
    {
        private readonly List<string> names = new List<string>();
        private readonly List<object> values = new List<object>();

        internal bool Filled { get; set; }

        /// <summary>
        /// The entry's index. While the sample is being filled an unknown name becomes a new entry.
        /// </summary>
        public ushort EntryId(string name)
        {
            int id = names.IndexOf(name);
            if (id < 0)
            {
                if (Filled)
                {
                    throw new ArgumentException("No entry named " + name);
                }
                names.Add(name);
                values.Add(null);
                id = names.Count - 1;
            }
            return (ushort)id;
        }

        public void Set(ushort id, string value)
        {
            values[id] = value;
        }

        public void Set(ushort id, uint element, int value)
        {
            values[id] = value;
        }

        public void Set(ushort id, uint element, bool value)
        {
            values[id] = value;
        }

        public string GetString(ushort id)
        {
            return Convert.ToString(values[id], CultureInfo.InvariantCulture);
        }

        public int GetInt32(ushort id, uint element)
        {
            return Convert.ToInt32(values[id], CultureInfo.InvariantCulture);
        }

        public float GetFloat(ushort id, uint element)
        {
            return Convert.ToSingle(values[id], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A sample whose entries are the JSON object's, in order; null when the text is not a JSON
        /// object of plain values.
        /// </summary>
        internal static Sample FromJson(string json)
        {
            try
            {
                JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
                Sample sample = new Sample();
                foreach (JProperty entry in JObject.Load(reader).Properties())
                {
                    sample.names.Add(entry.Name);
                    sample.values.Add(((JValue)entry.Value).Value);
                }
                return sample;
            }
            catch (Exception e) when (e is JsonException || e is InvalidCastException)
            {
                return null;
            }
        }
    }

    public class SubscriptionRule
    {
        internal Func<Sample, bool> Matches { get; set; }
    }

    public static class SubscriptionRules
    {
        public static SubscriptionRule Always()
        {
            return new SubscriptionRule { Matches = sample => true };
        }
    }

    public class StreamSubscription
    {
        internal SubscriptionRule Rule { get; private set; }
        internal Action<SubscriptionArgs> Callback { get; private set; }

        public StreamSubscription(SubscriptionRule rule, Action<SubscriptionArgs> callback)
        {
            Rule = rule;
            Callback = callback;
        }
    }

    public class SubscriptionArgs
    {
        public Sample sample;
    }
}
