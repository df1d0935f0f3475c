/*
 * Polls on a fixed interval and, on each pass, turns the caller's shared bag of hubs into a flat
 * list of web hubs and sensors, posts it as JSON to the MMS Web address, and reads back the same
 * hubs with each sensor's IsPersisted flag. Initialize has to run before RunService, because it
 * supplies the hub bag, the interval and the address. RunService blocks its thread, calling
 * processData once per interval. processData catches its own errors and records them in Status, so
 * one failed pass does not end the loop. The only state written back into the shared bag is the
 * IsPersisted flag on matching sensors.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using Newtonsoft.Json;

using SQPulseBrokerCommon.Models;
using SQPulseBrokerResources.Properties;
using SQPulseBrokerUtilities;
using SQPulseBrokerHostService.Pulse;

namespace SQPulseBrokerHostService.MMSWeb
{
	public class MMSWebWorker : SQPulseBroker
	{


		/// <summary>
		/// Pause between passes: 1000 ms until Initialize replaces it with the configured seconds
		/// times 1000.
		/// </summary>
		private int timerIntervalInMilliseconds;
		private readonly RestfulHelper restfullAPIHelper;

		public PulseConfig MMSECConfiguration { get; set; }

		/// <summary>
		/// Hub bag owned by the caller and passed in by Initialize. processData reads it and
		/// UpdateAssignedHubs writes IsPersisted onto its sensors, so it stays null until
		/// Initialize runs.
		/// </summary>
		private ConcurrentBag<MMSPulseHub> AvailableHubs;

		public string MMSWebAddress { get; set; }

		/// <summary>
		/// Create an instance of the Broker
		/// </summary>
		public MMSWebWorker()
		{
			timerIntervalInMilliseconds = 1 * 1000;
			MMSWebAddress = null;
			restfullAPIHelper = new RestfulHelper();
			Status.Name = "MMS Web";
		}

		public void Initialize(SQPulseBrokerSettings settings, ConcurrentBag<MMSPulseHub> availableHubs, PulseConfig configuration, String webAddress)
		{
			var me = MethodBase.GetCurrentMethod().ReflectedType;
			var methodName = String.Format(LogStrings.SQPulseBrokerAPIBaseFormat, (me != null) ? (me.FullName) : String.Empty, MethodBase.GetCurrentMethod().Name);
			try
			{
				logger.LogEnter(methodName);
				AvailableHubs = availableHubs;
				MMSECConfiguration = configuration;
				// The cast truncates toward zero: 2.5 seconds gives 2500 ms, while 0.0004 seconds
				// gives 0, which leaves RunService looping with no real pause.
				timerIntervalInMilliseconds = (int)(settings.TimerIntervalInSeconds * 1000);
				MMSWebAddress = webAddress;

				logger.LogInfo("[WEB] Current MMS Web address: " + MMSWebAddress);

				base.Initialize(settings);
				Status.LastKnownStatus = "[OK] Initialize success";
				logger.LogExit(methodName);
			}
			catch (Exception)
			{
				// Status records the failure before the exception is rethrown, so a caller that
				// catches it can still read why Initialize failed.
				Status.LastKnownStatus = "[ERROR] Initialize error";
				logger.LogExit(methodName);
				throw;
			}
		}

		/// <summary>
		/// Process data received from MMS EC
		/// </summary>
		public void RunService()
		{
			var me = MethodBase.GetCurrentMethod().ReflectedType;
			var methodName = String.Format(LogStrings.SQPulseBrokerAPIBaseFormat, (me != null) ? (me.FullName) : String.Empty, MethodBase.GetCurrentMethod().Name);
			try
			{
				logger.LogEnter(methodName);

				// The sleep runs whether or not the worker is Enabled, so a disabled worker still
				// wakes once per interval to check ExitRequested. Stopping can take up to one full
				// interval.
				while (!ExitRequested)
				{
					if (Enabled)
					{
						processData();
					}
					// Wait for the pre-configured timer interval before processing data again.
					Thread.Sleep(timerIntervalInMilliseconds);
				}
				logger.LogExit(methodName);
			}
			catch (Exception)
			{
				logger.LogExit(methodName);
				throw;
			}
		}

		/////////////////////////////////////////////////////
		// Helper Methods
		/////////////////////////////////////////////////////

		#region Helpers

		/// <summary>
		/// Processes the Data
		/// </summary>
		public void processData()
		{
			var me = MethodBase.GetCurrentMethod().ReflectedType;
			var methodName = String.Format(LogStrings.SQPulseBrokerAPIBaseFormat, (me != null) ? (me.FullName) : String.Empty, MethodBase.GetCurrentMethod().Name);
			try
			{
				logger.LogEnter(methodName);

				logger.LogInfo("[WEB] MMS Web data processing");

				// A null bag, as before Initialize, yields null and takes the else branch. An
				// empty bag yields an empty list that is still posted.
				var webHubsToSend = ConvertECHubsToMMSHubs(AvailableHubs);

				// If there is valid MMS Web data
				if (webHubsToSend != null)
				{
					logger.LogMMSWebInfo("[WEB] Sending available Hubs to MMS Web");
					// Send the AvailableHubs to MMS Web
					var jsonToSend = JsonConvert.SerializeObject(webHubsToSend);

                    var webRequestUrl = MMSWebAddress + "api/breeze/SetAvailablePulseHubs";
                    logger.LogMMSWebInfo("[WEB] Post: " + webRequestUrl);

                    string postFetchResponse;
                    // Fetch returns false for any status outside 200–299 or when no response
                    // arrived. The pass then stops early, so Status keeps the error instead of
                    // being reset to [OK].
                    if (!restfullAPIHelper.Fetch(webRequestUrl, out postFetchResponse, "POST", jsonToSend))
                    {
                        var errorDescription = "[ERROR] POST of avaialble Hubs failed.";
                        Status.LastKnownStatus = errorDescription;
                        logger.LogError(errorDescription);
                        logger.LogExit(methodName);
                        return;
                    }
                    // A JSON null reply deserializes to a null list, which UpdateAssignedHubs logs
                    // and ignores.
                    UpdateAssignedHubs(JsonConvert.DeserializeObject<List<PulseHub>>(postFetchResponse));
				}
				else
				{
					logger.LogError("[ERROR] [WEB] No HUB data found to send to MMS Web");
				}

				Status.LastKnownStatus = "[OK]";
				logger.LogExit(methodName);
			}
			catch (UriFormatException)
			{
				// A null address leaves only the relative path, so new Uri inside Fetch throws
				// here. The address is reset so later passes post to the local host.
				Status.LastKnownStatus = "[ERROR] URL Error";
				logger.LogError("[ERROR] [WEB] Changing current MMSWebAddress from " + MMSWebAddress + " to http://localhost/");
				MMSWebAddress = "http://localhost/";
				logger.LogExit(methodName);
			}
			catch (Exception ex)
			{
				Status.LastKnownStatus = "[ERROR] General Error";
				logger.LogError("[ERROR] [WEB] MMSWebWorker Error: ", ex);
				logger.LogExit(methodName);
			}
		}

		public List<PulseHub> ConvertECHubsToMMSHubs(ConcurrentBag<MMSPulseHub> ecHubs)
		{
			var me = MethodBase.GetCurrentMethod().ReflectedType;
			var methodName = String.Format(LogStrings.SQPulseBrokerAPIBaseFormat, (me != null) ? (me.FullName) : String.Empty, MethodBase.GetCurrentMethod().Name);
			try
			{
				logger.LogEnter(methodName);
				if (ecHubs == null)
				{
					return null;
				}
				var mmsWebHubs = new List<PulseHub>();
				// Counts only sensors without a UID, across all hubs: UIDs null, "x", null in the
				// first hub become "0", "x", "1", and a null in the next hub becomes "2".
				var sensorNumber = 0;	// unique number based on the order the sensor is found in the collection of hubs.
				foreach (var ecHub in ecHubs)
				{
					// UID is filled with the hub name so UpdateAssignedHubs can match returned
					// hubs back by Name.
					var mmsWebHub = new PulseHub()
					                	{
					                		Name = ecHub.Name,
					                		UID = ecHub.Name,
					                		PulseSensors = new List<PulseSensor>()
					                	};
					foreach (var ecSensor in ecHub.Sensors)
					{
						var mmsWebSensor = new PulseSensor()
						                   	{
						                   		Name = ecSensor.Name,
						                   		SensorType = ecSensor.Type,
						                   		UID = ecSensor.UID == null ? Convert.ToString(sensorNumber++) : ecSensor.UID
						                   	};
                        mmsWebHub.PulseSensors.Add(mmsWebSensor);
					}
					mmsWebHubs.Add(mmsWebHub);
				}
				logger.LogExit(methodName);
				return mmsWebHubs;
			}
			catch (Exception)
			{
				logger.LogExit(methodName);
				throw;
			}
		}

		/// <summary>
		/// Matches returned hubs to local hubs by hub name against UID, then sensors by Name.
		/// Sensors the server did not return keep their current IsPersisted.
		/// </summary>
		private void UpdateAssignedHubs(List<PulseHub> mmsWebHubs)
		{
			var me = MethodBase.GetCurrentMethod().ReflectedType;
			var methodName = String.Format(LogStrings.SQPulseBrokerAPIBaseFormat, (me != null) ? (me.FullName) : String.Empty, MethodBase.GetCurrentMethod().Name);
			try
			{
				logger.LogEnter(methodName);

				if (mmsWebHubs == null)
				{
					logger.LogError("[ERROR] [WEB] mmsWebHubs is null");
					logger.LogExit(methodName);
					return;
				}

				// Update the subscriptions of the Available ECHubs with the information returned from MMS Web
				foreach (var mmsWebHub in mmsWebHubs)
				{
					foreach (var ecHub in AvailableHubs)
					{
						if (ecHub.Name.Equals(mmsWebHub.UID))
						{
							foreach (var mmsWebSensor in mmsWebHub.PulseSensors)
							{
								foreach (var ecSensor in ecHub.Sensors)
								{
									if (ecSensor.Name != mmsWebSensor.Name) continue;
									// A sensor is updated only when its own data names this hub,
									// so a sensor with a matching name that belongs to another hub
									// is skipped.
									if (ecSensor.Data.HubName == ecHub.Name)
									{
										ecSensor.IsPersisted = mmsWebSensor.IsPersisted;
									}
								}
							}
						}
					}
				}
				logger.LogExit(methodName);
			}
			catch (Exception)
			{
				logger.LogExit(methodName);
				throw;
			}
		}

		#endregion Helpers

	}
}
