/*
 * Exposes a WCF endpoint whose operations each forward to the same-named method of the hosting
 * Windows service, which must also implement ISQPulseBrokerService. Every operation follows one
 * pattern: build a log name from the class and method, log entry and the delegated call around it,
 * then return the result unchanged. Any exception is logged with its message and replaced by a
 * FaultException carrying an UnknownPulseBrokerFault with fixed text, so clients never see the
 * inner exception. Because the behavior is single-instance, the one logger and service reference
 * are shared by all concurrent calls.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceProcess;
using System.Reflection;

using SQPulseBrokerUtilities;
using SQPulseBrokerCommon;
using SQPulseBrokerCommon.Models;

using SQPulseBrokerResources.Properties;

using SQPulseBrokerFaults;

namespace SQPulseBrokerWCFService
{
	#region Service Definition
	/// <summary>
	/// With a single instance context, WCF creates no per-call or per-session object, so the host
	/// must supply this instance and every request uses its fields at once.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public class SQPulseBrokerService : ISQPulseBrokerService
	{
		#region Members
		/// <summary>
		/// Created once in the constructor and reused for every call; readonly keeps it from being
		/// swapped while requests are running.
		/// </summary>
		protected readonly SQPulseBrokerLogger logger;
		/// <summary>
		/// Target of every operation; the public setter allows replacement after construction,
		/// which changes where all later calls are forwarded.
		/// </summary>
		public ISQPulseBrokerService windowsService { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// The given ServiceBase is cast to the contract interface, so a service that does not
		/// implement ISQPulseBrokerService throws InvalidCastException here rather than at the
		/// first request.
		/// </summary>
		public SQPulseBrokerService( ServiceBase service )
		{
			this.windowsService = (ISQPulseBrokerService)service;
			this.logger = new SQPulseBrokerLogger();
		}
		#endregion

		#region WWPPI wrapper
		/// <summary>
		/// External proxy to get the settings of the given sensors.
		/// </summary>
		/// <param name="sensorGuids">The sensor guids to get settings for.</param>
		/// <returns>The settings of the sensors.</returns>
		public List<SensorSettings> getSensorSettings( List<Guid> sensorGuids )
		{
			// The log name combines the declaring type's full name, e.g.
			// SQPulseBrokerWCFService.SQPulseBrokerService, with getSensorSettings through the
			// shared format; a null ReflectedType gives an empty type part instead of throwing.
			string methodName = string.Format( LogStrings.SQPulseBrokerAPIBaseFormat,
													MethodInfo.GetCurrentMethod().ReflectedType != null ? MethodInfo.GetCurrentMethod().ReflectedType.FullName : string.Empty,
													MethodInfo.GetCurrentMethod().Name );

			try
			{
				logger.LogEnter( methodName );

				// The inner enter/exit pair brackets only the call into the Windows service, so
				// its duration can be told apart from the outer method entry and exit.
				logger.LogServiceAPIEnter( methodName );
				List<SensorSettings> data = windowsService.getSensorSettings( sensorGuids );
				logger.LogServiceAPIExit( methodName );

				logger.LogExit( methodName );
				return data;
			}
			catch( Exception e )
			{
				string errorString = "[ERROR] Error getting Sensor settings data";
				logger.LogError( string.Format( "{0}: {1}", errorString, e.Message ), null );
				// Exit entries are also written on failure so each enter in the log has a matching
				// exit.
				logger.LogServiceAPIExit( methodName );
				logger.LogExit( methodName );
				// Only the fixed error text is sent to the client; e.Message stays in the local
				// log, and the original exception is not attached to the fault.
				throw new FaultException<UnknownPulseBrokerFault>( new UnknownPulseBrokerFault { Message = errorString } );
			}
		}
		/// <summary>
		/// Forwards the guid list unchanged, as getSensorSettings does; a null or empty list is
		/// passed on as is, so its handling is left to the Windows service.
		/// </summary>
		public List<SensorState> getSensorStates( List<Guid> sensorGuids )
		{
			string methodName = string.Format( LogStrings.SQPulseBrokerAPIBaseFormat,
													MethodInfo.GetCurrentMethod().ReflectedType != null ? MethodInfo.GetCurrentMethod().ReflectedType.FullName : string.Empty,
													MethodInfo.GetCurrentMethod().Name );

			try
			{
				logger.LogEnter( methodName );

				logger.LogServiceAPIEnter( methodName );
				List<SensorState> data = windowsService.getSensorStates( sensorGuids );
				logger.LogServiceAPIExit( methodName );

				logger.LogExit( methodName );
				return data;
			}
			catch( Exception e )
			{
				string errorString = "[ERROR] Error getting Sensor States data";
				logger.LogError( string.Format( "{0}: {1}", errorString, e.Message ), null );
				logger.LogServiceAPIExit( methodName );
				logger.LogExit( methodName );
				throw new FaultException<UnknownPulseBrokerFault>( new UnknownPulseBrokerFault { Message = errorString } );
			}
		}
		/// <summary>
		/// Returns the Windows service's status list without change; a failure reaches the client
		/// only as the fixed text set in the catch block.
		/// </summary>
		public List<MMSStatus> getStatus( )
		{
			string methodName = string.Format( LogStrings.SQPulseBrokerAPIBaseFormat,
													MethodInfo.GetCurrentMethod().ReflectedType != null ? MethodInfo.GetCurrentMethod().ReflectedType.FullName : string.Empty,
													MethodInfo.GetCurrentMethod().Name );

			try
			{
				logger.LogEnter( methodName );

				logger.LogServiceAPIEnter( methodName );
				List<MMSStatus> data = windowsService.getStatus( );
				logger.LogServiceAPIExit( methodName );

				logger.LogExit( methodName );
				return data;
			}
			catch( Exception e )
			{
				string errorString = "[ERROR] Error getting available Hub data";
				logger.LogError( string.Format( "{0}: {1}", errorString, e.Message ), null );
				logger.LogServiceAPIExit( methodName );
				logger.LogExit( methodName );
				throw new FaultException<UnknownPulseBrokerFault>( new UnknownPulseBrokerFault { Message = errorString } );
			}
		}
		/// <summary>
		/// External proxy to get the list of hubs that are currently available.
		/// </summary>
		/// <returns>The list of hubs that are currently available.</returns>
		public List<PulseHub> getAvailableHubs( )
		{
			string methodName = string.Format( LogStrings.SQPulseBrokerAPIBaseFormat,
													MethodInfo.GetCurrentMethod().ReflectedType != null ? MethodInfo.GetCurrentMethod().ReflectedType.FullName : string.Empty,
													MethodInfo.GetCurrentMethod().Name );

			try
			{
				logger.LogEnter( methodName );

				logger.LogServiceAPIEnter( methodName );
				// The same list reference returned by the Windows service goes back to WCF for
				// serialization, with no filtering of unavailable hubs here.
				List<PulseHub> data = windowsService.getAvailableHubs( );
				logger.LogServiceAPIExit( methodName );

				logger.LogExit( methodName );
				return data;
			}
			catch( Exception e )
			{
				string errorString = "[ERROR] Error getting available Hub data";
				logger.LogError( string.Format( "{0}: {1}", errorString, e.Message ), null );
				logger.LogServiceAPIExit( methodName );
				logger.LogExit( methodName );
				throw new FaultException<UnknownPulseBrokerFault>( new UnknownPulseBrokerFault { Message = errorString } );
			}
		}
		/// <summary>
		/// External proxy to get the event data for the current MMS event.
		/// </summary>
		/// <param name="hubID">The MMS Hub guid to get data for.</param>
		/// <returns>The event data for the MMS Hub.</returns>
		public List<MMSPulseEvent> getEventData( string hubID )
		{
			string methodName = string.Format( LogStrings.SQPulseBrokerAPIBaseFormat,
													MethodInfo.GetCurrentMethod().ReflectedType != null ? MethodInfo.GetCurrentMethod().ReflectedType.FullName : string.Empty,
													MethodInfo.GetCurrentMethod().Name );

			try
			{
				logger.LogEnter( methodName );

				logger.LogServiceAPIEnter( methodName );
				// hubID is passed as a raw string with no parsing or validation, so a malformed
				// value surfaces only through whatever the Windows service throws, which becomes
				// the generic event-data fault.
				List<MMSPulseEvent> data = windowsService.getEventData( hubID );
				logger.LogServiceAPIExit( methodName );

				logger.LogExit( methodName );
				return data;
			}
			catch( Exception e )
			{
				string errorString = "[ERROR] Error getting Event data";
				logger.LogError( string.Format( "{0}: {1}", errorString, e.Message ), null );
				logger.LogServiceAPIExit( methodName );
				logger.LogExit( methodName );
				throw new FaultException<UnknownPulseBrokerFault>( new UnknownPulseBrokerFault { Message = errorString } );
			}
		}
		/// <summary>
		/// External proxy to get the version.
		/// </summary>
		/// <returns>The version.</returns>
		public MMSPulseVersion getVersion( )
		{
			string methodName = string.Format( LogStrings.SQPulseBrokerAPIBaseFormat,
													MethodInfo.GetCurrentMethod().ReflectedType != null ? MethodInfo.GetCurrentMethod().ReflectedType.FullName : string.Empty,
													MethodInfo.GetCurrentMethod().Name );

			try
			{
				logger.LogEnter( methodName );

				logger.LogServiceAPIEnter( methodName );
				// The version object comes straight from the Windows service; this layer adds
				// nothing to it.
				MMSPulseVersion data = windowsService.getVersion( );
				logger.LogServiceAPIExit( methodName );

				logger.LogExit( methodName );
				return data;
			}
			catch( Exception e )
			{
				string errorString = "[ERROR] Error getting version";
				logger.LogError( string.Format( "{0}: {1}", errorString, e.Message ), null );
				logger.LogServiceAPIExit( methodName );
				logger.LogExit( methodName );
				throw new FaultException<UnknownPulseBrokerFault>( new UnknownPulseBrokerFault { Message = errorString } );
			}
		}
		public bool verifyDataServer( )
		{
			string methodName = string.Format( LogStrings.SQPulseBrokerAPIBaseFormat,
													MethodInfo.GetCurrentMethod().ReflectedType != null ? MethodInfo.GetCurrentMethod().ReflectedType.FullName : string.Empty,
													MethodInfo.GetCurrentMethod().Name );

			try
			{
				logger.LogEnter( methodName );

				logger.LogServiceAPIEnter( methodName );
				// A false result is returned normally and only an exception becomes a fault, so
				// callers tell a failed verification (false) from a failed call (fault).
				bool data = windowsService.verifyDataServer( );
				logger.LogServiceAPIExit( methodName );

				logger.LogExit( methodName );
				return data;
			}
			catch( Exception e )
			{
				string errorString = "[ERROR] Error verifying DataServer connection";
				logger.LogError( string.Format( "{0}: {1}", errorString, e.Message ), null );
				logger.LogServiceAPIExit( methodName );
				logger.LogExit( methodName );
				throw new FaultException<UnknownPulseBrokerFault>( new UnknownPulseBrokerFault { Message = errorString } );
			}
		}
		#endregion
	}
	#endregion
}
