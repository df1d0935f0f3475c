/*
 * Holds the service's settings and saves them to, and loads them from, an XML file using
 * DataContractSerializer. Saving writes the whole current instance. Loading reads a separate
 * instance from the file and then copies each data member onto the existing object, so references
 * already held to it see the new values. Any exception is logged as a method exit and rethrown
 * unchanged.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using SQPulseBrokerUtilities;
using SQPulseBrokerCommon;
using System.Reflection;

namespace SQPulseBrokerUtilities
{
    /// <summary>
    /// The contract name sets the XML root element name, which ReadObject checks on load.
    /// </summary>
    [DataContract(Name = "SQPulseBrokerFileSettings")]
    public class SQPulseBrokerFileSettings
    {
        /// <summary>
        /// Not a DataMember, so it is never written. DataContractSerializer does not run the
        /// constructor, so a deserialized instance has this field null.
        /// </summary>
        protected readonly SQPulseBrokerLogger logger;

        /// <summary>
        /// The Order values fix the element order in the written XML, from Enabled at 1 to
        /// ValidateMosquitto at 7.
        /// </summary>
        [DataMember(Name = "Enabled", Order = 1)]
        public bool Enabled { get; set; }

        [DataMember(Name = "ProcessingIntervalInSeconds", Order = 2)]
        public double ProcessingIntervalInSeconds { get; set; }

        [DataMember(Name = "DataServerProcessingIntervalInSeconds", Order = 3)]
        public double DataServerProcessingIntervalInSeconds { get; set; }

        [DataMember(Name = "PulseProcessingIntervalInSeconds", Order = 4)]
        public double PulseProcessingIntervalInSeconds { get; set; }

        [DataMember(Name = "MMSWebProcessingIntervalInSeconds", Order = 5)]
        public double MMSWebProcessingIntervalInSeconds { get; set; }

        [DataMember(Name = "MMSWebAddress", Order = 6)]
        public string MMSWebAddress { get; set; }

        [DataMember(Name = "ValidateMosquitto", Order = 7)]
        public bool ValidateMosquitto { get; set; }

        public SQPulseBrokerFileSettings()
        {
            logger = new SQPulseBrokerLogger();
        }

        public void SerializeToDisk(string filePath)
        {
            string functionName = string.Format(SQPulseBrokerResources.Properties.LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(functionName);

                // FileMode.Create truncates an existing file, so a failure inside WriteObject can
                // leave a partial or empty settings file. The stream is closed on every path.
                using (FileStream writer = new FileStream(filePath, FileMode.Create))
                {
                    // Built for this exact type, so members added to a subclass would not be
                    // written.
                    DataContractSerializer ser = new DataContractSerializer(typeof(SQPulseBrokerFileSettings));
                    ser.WriteObject(writer, this);
                }

                logger.LogExit(functionName);
            }
            catch (Exception)
            {
                logger.LogExit(functionName);
                throw;
            }
        }

        public void DeSerializeFromDisk(string filePath)
        {
            string functionName = string.Format(SQPulseBrokerResources.Properties.LogStrings.SQPulseBrokerAPIBaseFormat, MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : string.Empty, MethodBase.GetCurrentMethod().Name);

            try
            {
                logger.LogEnter(functionName);

                SQPulseBrokerFileSettings temp;
                // The stream is closed on every path, a file that fails to read included.
                using (FileStream reader = new FileStream(filePath, FileMode.Open))
                {
                    // A new XmlDictionaryReaderQuotas has the default reader limits, which cap
                    // things like string length and element depth in the file.
                    XmlDictionaryReader xdr = XmlDictionaryReader.CreateTextReader(reader, new XmlDictionaryReaderQuotas());
                    DataContractSerializer ser = new DataContractSerializer(typeof(SQPulseBrokerFileSettings));
                    // The true argument makes ReadObject check that the root element matches the
                    // contract name and namespace, and throw if it does not.
                    temp = (SQPulseBrokerFileSettings)ser.ReadObject(xdr, true);
                }

                // The members are copied one by one because a method cannot replace its own
                // instance. The copy also leaves this object's logger in place, since temp has
                // none.
                Enabled = temp.Enabled;
                ProcessingIntervalInSeconds = temp.ProcessingIntervalInSeconds;
                DataServerProcessingIntervalInSeconds = temp.DataServerProcessingIntervalInSeconds;
                PulseProcessingIntervalInSeconds = temp.PulseProcessingIntervalInSeconds;
                MMSWebProcessingIntervalInSeconds = temp.MMSWebProcessingIntervalInSeconds;
                MMSWebAddress = temp.MMSWebAddress;
                ValidateMosquitto = temp.ValidateMosquitto;

                logger.LogExit(functionName);
            }
            catch (Exception)
            {
                // Any field already assigned before a failure keeps its new value, so the object
                // can be left partly updated.
                logger.LogExit(functionName);
                throw;
            }
        }
    }
}
