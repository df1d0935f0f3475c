namespace SQPulseBrokerHostService.DataServerWCFService {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Status of a measurement cycle
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CycleStatus", Namespace="http://schemas.datacontract.org/2004/07/Legacy.CoreView")]
    public enum CycleStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Trending = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OK = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OutOfTolerance = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Rejected = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedToMeasure = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NextCycle = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Uncalculated = 6,
    }
    
    /// <summary>
    /// Faults returns by the Data Server are of only these types
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DataServerFaultStatus", Namespace="http://schemas.datacontract.org/2004/07/DataServerDataContracts")]
    public enum DataServerFaultStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidParameter = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ItemNotFound = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ItemExists = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RuntimeError = 3,
    }
    
    /// <summary>
    /// Data types accepted by the API
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DataType", Namespace="http://schemas.datacontract.org/2004/07/Legacy.CoreView")]
    public enum DataType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BMP = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CTO = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Excel = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GIF = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        JPEG = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PDF = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PNG = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PowerPoint = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RAW = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        JSON_VOD = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ZIP_VOD = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Word = 13,
    }
    
    /// <summary>
    /// Historical mode to use when pulling back statistics.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HistoricalStatisticsMode", Namespace="http://schemas.datacontract.org/2004/07/Legacy.CoreView")]
    public enum HistoricalStatisticsMode : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cycle = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Feature = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Dimension = 2,
    }
    
    /// <summary>
    /// A hub and its sensors as the DataServer keeps them
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HubData", Namespace="http://schemas.datacontract.org/2004/07/DataServerDataContracts")]
    [System.SerializableAttribute()]
    public partial class HubData : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string briefDescriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string descriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid hubGuidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<SQPulseBrokerHostService.DataServerWCFService.SensorSettings> sensorDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string briefDescription {
            get {
                return this.briefDescriptionField;
            }
            set {
                this.briefDescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid hubGuid {
            get {
                return this.hubGuidField;
            }
            set {
                this.hubGuidField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<SQPulseBrokerHostService.DataServerWCFService.SensorSettings> sensorData {
            get {
                return this.sensorDataField;
            }
            set {
                this.sensorDataField = value;
            }
        }
    }
    
    /// <summary>
    /// A sensor of a hub with its tolerances
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SensorSettings", Namespace="http://schemas.datacontract.org/2004/07/DataServerDataContracts")]
    [System.SerializableAttribute()]
    public partial class SensorSettings : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private SQPulseBrokerHostService.DataServerWCFService.PulseTolerance criticalToleranceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid sensorGuidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string sensorIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string sensorTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private SQPulseBrokerHostService.DataServerWCFService.PulseTolerance swingToleranceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private SQPulseBrokerHostService.DataServerWCFService.PulseTolerance warningToleranceField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SQPulseBrokerHostService.DataServerWCFService.PulseTolerance criticalTolerance {
            get {
                return this.criticalToleranceField;
            }
            set {
                this.criticalToleranceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid sensorGuid {
            get {
                return this.sensorGuidField;
            }
            set {
                this.sensorGuidField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sensorId {
            get {
                return this.sensorIdField;
            }
            set {
                this.sensorIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sensorType {
            get {
                return this.sensorTypeField;
            }
            set {
                this.sensorTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SQPulseBrokerHostService.DataServerWCFService.PulseTolerance swingTolerance {
            get {
                return this.swingToleranceField;
            }
            set {
                this.swingToleranceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SQPulseBrokerHostService.DataServerWCFService.PulseTolerance warningTolerance {
            get {
                return this.warningToleranceField;
            }
            set {
                this.warningToleranceField = value;
            }
        }
    }
    
    /// <summary>
    /// Low and high limits of a sensor's readings
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PulseTolerance", Namespace="http://schemas.datacontract.org/2004/07/DataServerDataContracts")]
    [System.SerializableAttribute()]
    public partial class PulseTolerance : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private float HighValueField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private float LowValueField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float HighValue {
            get {
                return this.HighValueField;
            }
            set {
                this.HighValueField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float LowValue {
            get {
                return this.LowValueField;
            }
            set {
                this.LowValueField = value;
            }
        }
    }
    
    /// <summary>
    /// One reading of a sensor
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PulseMeasurement", Namespace="http://schemas.datacontract.org/2004/07/DataServerDataContracts")]
    [System.SerializableAttribute()]
    public partial class PulseMeasurement : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double measuredValueField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime measurementTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid sensorGuidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int sensorStateField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double measuredValue {
            get {
                return this.measuredValueField;
            }
            set {
                this.measuredValueField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime measurementTime {
            get {
                return this.measurementTimeField;
            }
            set {
                this.measurementTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid sensorGuid {
            get {
                return this.sensorGuidField;
            }
            set {
                this.sensorGuidField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int sensorState {
            get {
                return this.sensorStateField;
            }
            set {
                this.sensorStateField = value;
            }
        }
    }
    
    /// <summary>
    /// One event of a hub
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MMSPulseEvent", Namespace="http://schemas.datacontract.org/2004/07/DataServerDataContracts")]
    [System.SerializableAttribute()]
    public partial class MMSPulseEvent : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EventDescriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int EventIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Param0Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Param1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Param2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Param3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime TimeStampField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EventDescription {
            get {
                return this.EventDescriptionField;
            }
            set {
                this.EventDescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int EventID {
            get {
                return this.EventIDField;
            }
            set {
                this.EventIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Param0 {
            get {
                return this.Param0Field;
            }
            set {
                this.Param0Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Param1 {
            get {
                return this.Param1Field;
            }
            set {
                this.Param1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Param2 {
            get {
                return this.Param2Field;
            }
            set {
                this.Param2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Param3 {
            get {
                return this.Param3Field;
            }
            set {
                this.Param3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime TimeStamp {
            get {
                return this.TimeStampField;
            }
            set {
                this.TimeStampField = value;
            }
        }
    }
    
    /// <summary>
    /// The fault the DataServer returns
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DataServerFault", Namespace="http://schemas.datacontract.org/2004/07/DataServerDataContracts")]
    [System.SerializableAttribute()]
    public partial class DataServerFault : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                this.MessageField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="DataServerWCFService.IDataServerWCFService")]
    public interface IDataServerWCFService {
        /// <summary>
        /// The hubs the DataServer knows
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDataServerWCFService/getHubs", ReplyAction="http://tempuri.org/IDataServerWCFService/getHubsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SQPulseBrokerHostService.DataServerWCFService.DataServerFault), Action="http://tempuri.org/IDataServerWCFService/getHubsDataServerFaultFault", Name="DataServerFault", Namespace="http://schemas.datacontract.org/2004/07/DataServerDataContracts")]
        System.Collections.Generic.List<SQPulseBrokerHostService.DataServerWCFService.HubData> getHubs();
        
        /// <summary>
        /// Stores the hubs, replacing those with the same hubGuid
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDataServerWCFService/loadHubs", ReplyAction="http://tempuri.org/IDataServerWCFService/loadHubsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SQPulseBrokerHostService.DataServerWCFService.DataServerFault), Action="http://tempuri.org/IDataServerWCFService/loadHubsDataServerFaultFault", Name="DataServerFault", Namespace="http://schemas.datacontract.org/2004/07/DataServerDataContracts")]
        void loadHubs(System.Collections.Generic.List<SQPulseBrokerHostService.DataServerWCFService.HubData> hubs);
        
        /// <summary>
        /// Stores the readings; returns how many were NOT saved
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDataServerWCFService/addPulseMeasurementBatch", ReplyAction="http://tempuri.org/IDataServerWCFService/addPulseMeasurementBatchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SQPulseBrokerHostService.DataServerWCFService.DataServerFault), Action="http://tempuri.org/IDataServerWCFService/addPulseMeasurementBatchDataServerFaultFault", Name="DataServerFault", Namespace="http://schemas.datacontract.org/2004/07/DataServerDataContracts")]
        int addPulseMeasurementBatch(System.Collections.Generic.List<SQPulseBrokerHostService.DataServerWCFService.PulseMeasurement> measurements);
        
        /// <summary>
        /// Stores the events of a known hub
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDataServerWCFService/addPulseEvents", ReplyAction="http://tempuri.org/IDataServerWCFService/addPulseEventsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SQPulseBrokerHostService.DataServerWCFService.DataServerFault), Action="http://tempuri.org/IDataServerWCFService/addPulseEventsDataServerFaultFault", Name="DataServerFault", Namespace="http://schemas.datacontract.org/2004/07/DataServerDataContracts")]
        void addPulseEvents(System.Guid hubGuid, System.Collections.Generic.List<SQPulseBrokerHostService.DataServerWCFService.MMSPulseEvent> events);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class DataServerWCFServiceClient : System.ServiceModel.ClientBase<SQPulseBrokerHostService.DataServerWCFService.IDataServerWCFService>, SQPulseBrokerHostService.DataServerWCFService.IDataServerWCFService {
        
        public DataServerWCFServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public System.Collections.Generic.List<SQPulseBrokerHostService.DataServerWCFService.HubData> getHubs() {
            return base.Channel.getHubs();
        }
        
        public void loadHubs(System.Collections.Generic.List<SQPulseBrokerHostService.DataServerWCFService.HubData> hubs) {
            base.Channel.loadHubs(hubs);
        }
        
        public int addPulseMeasurementBatch(System.Collections.Generic.List<SQPulseBrokerHostService.DataServerWCFService.PulseMeasurement> measurements) {
            return base.Channel.addPulseMeasurementBatch(measurements);
        }
        
        public void addPulseEvents(System.Guid hubGuid, System.Collections.Generic.List<SQPulseBrokerHostService.DataServerWCFService.MMSPulseEvent> events) {
            base.Channel.addPulseEvents(hubGuid, events);
        }
    }
}
