using System;
using System.Collections.Generic;
using System.ServiceModel;
using SQPulseBrokerCommon;
using System.ServiceModel.Channels;
using SQPulseBrokerFaults;

namespace SQPulseBrokerUtilities
{
    /// <summary>
    /// Each operation may return UnknownDSFault as a typed SOAP fault instead of a generic failure.
    /// </summary>
    [ServiceContract]
    public interface ISQPulseBrokerService
    {
        [OperationContract]
        [FaultContract(typeof(UnknownDSFault))]
        List<SensorSettings> getSensorSettings(List<Guid> sensorGuids);

        [OperationContract]
        [FaultContract(typeof(UnknownDSFault))]
        List<SensorState> getSensorStates(List<Guid> sensorGuids);

        /// <summary>
        /// Events are selected by hub identifier rather than by sensor GUID.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(UnknownDSFault))]
        List<MMSPulseEvent> getEventData(string hubID);

        [OperationContract]
        [FaultContract(typeof(UnknownDSFault))]
        MMSPulseVersion getVersion();
    }
}
