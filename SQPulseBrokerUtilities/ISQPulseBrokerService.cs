/*
 * Declares a WCF service contract whose seven operations return sensor settings and sensor states
 * for a list of sensor GUIDs, pulse events for a hub, a version, status entries, available hubs,
 * and a boolean data server check.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using SQPulseBrokerCommon;
using SQPulseBrokerCommon.Models;
using System.ServiceModel.Channels;
using SQPulseBrokerFaults;

namespace SQPulseBrokerUtilities
{
    /// <summary>
    /// Each operation may return UnknownDSFault or UnknownPulseBrokerFault as a typed SOAP fault
    /// instead of a generic failure.
    /// </summary>
    [ServiceContract]
    public interface ISQPulseBrokerService
    {
        /// <summary>
        /// The GUID list and the returned SensorSettings list both cross the wire through WCF
        /// serialization.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(UnknownDSFault))]
        [FaultContract(typeof(UnknownPulseBrokerFault))]
        List<SensorSettings> getSensorSettings(List<Guid> sensorGuids);

        /// <summary>
        /// Takes the same GUID list input as getSensorSettings but returns SensorState objects.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(UnknownDSFault))]
        [FaultContract(typeof(UnknownPulseBrokerFault))]
        List<SensorState> getSensorStates(List<Guid> sensorGuids);

        /// <summary>
        /// Events are selected by hub identifier rather than by sensor GUID.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(UnknownDSFault))]
        [FaultContract(typeof(UnknownPulseBrokerFault))]
        List<MMSPulseEvent> getEventData(string hubID);

        /// <summary>
        /// Takes no arguments and returns a single MMSPulseVersion rather than a list.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(UnknownDSFault))]
        [FaultContract(typeof(UnknownPulseBrokerFault))]
        MMSPulseVersion getVersion();

        [OperationContract]
        [FaultContract(typeof(UnknownDSFault))]
        [FaultContract(typeof(UnknownPulseBrokerFault))]
        List<MMSStatus> getStatus();

        [OperationContract]
        [FaultContract(typeof(UnknownDSFault))]
        [FaultContract(typeof(UnknownPulseBrokerFault))]
        List<PulseHub> getAvailableHubs();

        /// <summary>
        /// The reply is only a boolean, so any detail beyond true or false comes through the
        /// declared faults.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(UnknownDSFault))]
        [FaultContract(typeof(UnknownPulseBrokerFault))]
        bool verifyDataServer();
    }
}
