using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.Globalization;
using System.Threading;

using SQPulseBrokerCommon.Models;
using SQPulseBrokerHostService.Pulse;
using SQPulseBrokerHostService.Pulse.Data;
using SQPulseBrokerResources.Properties;
using SQPulseBrokerUtilities;

namespace SQPulseBrokerHostService.HostService
{
	public class MMSDataServerWorker : SQPulseBroker
	{
		#region Private Member Variables

		// Main Timer Interval in Milliseconds
		private int timerIntervalInMilliseconds;

		// Available PulseHub(s)
		private ConcurrentBag<MMSPulseHub> AvailableHubs;

		#endregion //Private Member Variables

		#region Public Properties

		// Collection of PulseData items, which represent samples of data coming from the Environmental Monitoring instruments
		public ConcurrentQueue<MMSPulseData> PulseData { get; set; }

		// Temporary working queue to hold the contents of PulseData for saving to Data Server.
		public Queue<MMSPulseData> CurrentPulseData { get; set; }

		// Service Configuration
		public PulseConfig MMSECConfiguration { get; set; }

		#endregion //Public Properties

		#region Constructor(s)

		public MMSDataServerWorker()
		{
			timerIntervalInMilliseconds = 1000;
			this.Status.Name = "DataServer";
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Initialize all components of the DataServerWorker, prior to starting the Windows Service thread
		/// </summary>
		/// <param name="settings">General Settings for the worker</param>
		/// <param name="availableHubs">List of available PulseHubs to be monitored</param>
		/// <param name="data">Collection of PulseHub sensor measurements that need to be sent to Data Server</param>
		/// <param name="configuration">Service Configuration contains the Data Server processing interval</param>
		public void Initialize(SQPulseBrokerSettings settings, ConcurrentBag<MMSPulseHub> availableHubs, ConcurrentQueue<MMSPulseData> data, PulseConfig configuration)
		{
			string methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat,
				MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : string.Empty,
				MethodBase.GetCurrentMethod().Name);

			try
			{
				logger.LogEnter(methodName);

				// Seconds to milliseconds; for example, 2.5 becomes 2500. processData replaces
				// this after the first cycle.
				timerIntervalInMilliseconds = (Int32)(settings.TimerIntervalInSeconds * 1000);
				AvailableHubs = availableHubs;
				PulseData = data;
				MMSECConfiguration = configuration;

				CurrentPulseData = new Queue<MMSPulseData>();

				//Initialize the base settings
				base.Initialize(settings);

				this.Status.LastKnownStatus = "[OK] Initialize success";

				logger.LogExit(methodName);
			}

			catch (Exception)
			{
				// Status is set before rethrowing so the operator display shows the failure.
				this.Status.LastKnownStatus = "[ERROR] Initialize Error";
				logger.LogExit(methodName);
				throw;
			}
		}
		#endregion

		#region Overrides

		//Loop until service stops, performing desired actions at the specified intervals
		//When queried, report the worker's status.
		public void RunService()
		{
			string methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat,
				MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : string.Empty,
				MethodBase.GetCurrentMethod().Name);

			try
			{
				logger.LogEnter(methodName);

				//Loop to process the stored data at the specified intervals
				while (!ExitRequested)
				{
					if (Enabled)
					{
						// An exception here escapes RunService and ends the loop.
						processData();
					}
					// The sleep runs even when disabled, so ExitRequested is seen at most once per
					// interval plus processing time.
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


		/// <summary>
		/// Attempt to add Pulse Measurement data to Data Server via wcf service
		/// </summary>
		/// <returns></returns>
		public int sendToDataServerBatch()
		{
			string methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat,
				MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : string.Empty,
				MethodBase.GetCurrentMethod().Name);

			//Create the Data Server Client proxy 
			SQPulseBrokerHostService.DataServerWCFService.DataServerWCFServiceClient wcfProxy = null;

			// What every failure path returns: the number of items saved, none.
			int dataServerErrorCount = 0;

			try
			{
				logger.LogEnter(methodName);

				// Each call builds a fresh proxy from the "wsHttp" endpoint configuration. It is
				// closed on success and aborted on error.
				wcfProxy = new SQPulseBrokerHostService.DataServerWCFService.DataServerWCFServiceClient("wsHttp");

				// Convert all queued data to a form suitable for Data Server WCF consumption
				var pulseData = new List<SQPulseBrokerHostService.DataServerWCFService.PulseMeasurement>();
				int queuedCount = CurrentPulseData.Count;
				for (int i = 0; i < queuedCount; i++)
				{
					var inSample = CurrentPulseData.Dequeue();
					// A timestamp that fails invariant-culture parsing throws, which lands in the
					// general catch and abandons the batch.
					var timeStamp = DateTime.Parse(inSample.TimeStamp, CultureInfo.InvariantCulture);
					var outSample = new SQPulseBrokerHostService.DataServerWCFService.PulseMeasurement
					{
						measuredValue = Convert.ToDouble(inSample.Value),
						measurementTime = timeStamp,
						sensorState = inSample.Status
					};

					// Add sensor guid
					Guid sensorGuid;
					// A sample with an unparseable sensor id is left out; the rest of the batch is
					// still sent.
					if (Guid.TryParse(inSample.SensorID, out sensorGuid))
					{
						outSample.sensorGuid = sensorGuid;
					}
					else
					{
						logger.LogError("[ERROR] [DATASERVER] Unable to convert Sensor GUID to DataServer GUID: " + inSample.SensorID);
						continue;
					}

					pulseData.Add(outSample);
				}
				var t1 = DateTime.Now;
				var numberOfSamples = wcfProxy.addPulseMeasurementBatch(pulseData);
				var t2 = DateTime.Now;
				var t = t2 - t1;
				logger.LogInfo("[DATASERVER] Time to send " + (pulseData.Count-numberOfSamples) + " of " + pulseData.Count + " measurements to DataServer: " + t);

				// The batch call's return value is treated as the count the server did not save.
				// For example, 100 sent with 3 returned gives 97 saved; the log line above uses
				// the same subtraction.
				var savedItems = pulseData.Count - numberOfSamples;
				if (savedItems != queuedCount)
				{
					logger.LogError("[ERROR] [DATASERVER] Unable to save " + (queuedCount - savedItems) + " out of " + queuedCount + " items. See DataServer log for details.");

					// Debug how many duplicate datetime entries there are in the call
					int duplicateData = 0;
					// The key is the timestamp alone, so readings from different sensors at the
					// same instant also count as duplicates.
					var SensorDateTimeTable = new Dictionary<string, string>();
					foreach (var sample in pulseData)
					{
						var dt = sample.measurementTime.ToString(CultureInfo.InvariantCulture);
						var sid = sample.sensorGuid.ToString();
						try
						{
							// Dictionary.Add throws on an existing key; that exception is the
							// duplicate counter.
							SensorDateTimeTable.Add(dt, sid);
						}
						catch (Exception)
						{
							duplicateData++;
						}
					}
					logger.LogError("[ERROR] [DATASERVER] Duplicate data count: " + duplicateData);
					// This is the number of distinct timestamps, not the number of samples.
					logger.LogError("[ERROR] [DATASERVER] Total items in data list: " + SensorDateTimeTable.Count);
				}

				// Close the proxy
				wcfProxy.Close();
				logger.LogExit(methodName);
				return savedItems;
			}
			catch (FaultException<SQPulseBrokerHostService.DataServerWCFService.DataServerFault> e)
			{
				if (wcfProxy != null)
				{
					// Abort rather than Close, because Close on a faulted channel throws.
					wcfProxy.Abort();
				}
				
				logger.LogError("[ERROR] [DATASERVER] DataServer Error: Unable to send data to DataServer - " + e.Detail.Message);
				logger.LogExit(methodName);
				return dataServerErrorCount;
			}
			catch (Exception e)
			{
				if (wcfProxy != null)
				{
					wcfProxy.Abort();
				}
				
				logger.LogError("[ERROR] [DATASERVER] DataServer Error adding Pulse data. " + e.Message);
				logger.LogExit(methodName);
				return dataServerErrorCount;
			}
		}

		/// <summary>
		/// Attempt to update all hub data on the Data Server via wcf service
		/// </summary>
		/// <returns></returns>
		public bool updateHubData()
		{
			string methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat,
				MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : string.Empty,
				MethodBase.GetCurrentMethod().Name);

			//Create the Data Server Client proxy 
			SQPulseBrokerHostService.DataServerWCFService.DataServerWCFServiceClient wcfProxy = null;

			try
			{
				logger.LogEnter(methodName);

				// Convert all known hubs to a form suitable for Data Server WCF consumption
				wcfProxy = new SQPulseBrokerHostService.DataServerWCFService.DataServerWCFServiceClient("wsHttp");
				// Never changed after this line; false comes only from the catch blocks.
				bool result = true;
				var outHubDataList = new List<SQPulseBrokerHostService.DataServerWCFService.HubData>();

				// foreach through all of the available hubs
				foreach (var currentHub in AvailableHubs)
				{
					// Create the outHubData
					var outHubData = new SQPulseBrokerHostService.DataServerWCFService.HubData
					{
						description = "Pulse Hub: " + currentHub.Name,
						briefDescription = "Pulse Hub",
						sensorData = new List<SQPulseBrokerHostService.DataServerWCFService.SensorSettings>()
					};

					// Check to see if the hub has a Guid that we can use.
					Guid hubGuid;
					// When the name is not a GUID, hubGuid is left unset.
					if (Guid.TryParse(currentHub.Name, out hubGuid))
					{
						outHubData.hubGuid = hubGuid;
					}

					// foreach through all of the sensors and add to the collection of sensors
					foreach (var sensor in currentHub.Sensors)
					{
						var outSensor = new SQPulseBrokerHostService.DataServerWCFService.SensorSettings
						{
							sensorId = sensor.Name,
							sensorType = sensor.Type
						};

						// Check to see if the sensor guid is valid before entering Data Server
						// Let the DataServer know the sensor guid
						var currentSensorID = sensor.UID;
						Guid sensorGuid;
						// Sensors with an invalid UID are left out while their hub is still sent.
						// Readings for them then fail the GUID check in sendToDataServerBatch.
						if (Guid.TryParse(currentSensorID, out sensorGuid))
						{
							outSensor.sensorGuid = sensorGuid;
						}
						else
						{
							logger.LogError("[ERROR] [DATASERVER] Invalid GUID found for sensor: " + currentSensorID);
							continue;
						}

						// All three tolerance objects must be non-null. A null one throws, and the
						// hub update returns false.
						outSensor.criticalTolerance = new SQPulseBrokerHostService.DataServerWCFService.PulseTolerance
						{
							HighValue = sensor.CriticalTolerance.HighValue,
							LowValue = sensor.CriticalTolerance.LowValue
						};
						outSensor.warningTolerance = new SQPulseBrokerHostService.DataServerWCFService.PulseTolerance
						{
							HighValue = sensor.WarningTolerance.HighValue,
							LowValue = sensor.WarningTolerance.LowValue
						};

						outSensor.swingTolerance = new SQPulseBrokerHostService.DataServerWCFService.PulseTolerance
						{
							HighValue = sensor.SwingTolerance.HighValue,
							LowValue = sensor.SwingTolerance.LowValue,
						};

						// Add the out sensor to the sensor data collection
						outHubData.sensorData.Add(outSensor);
					}

					// Add the outHubData to the outHubDataList
					outHubDataList.Add(outHubData);
				}

				// Send the on-hand hub information to the Data Server as a list
				logger.LogInfo("[DATASERVER UPDATE HUBS] Total Count: " + outHubDataList.Count);
				wcfProxy.loadHubs(outHubDataList);
				wcfProxy.Close();
				logger.LogExit(methodName);
				return result;
			}
			catch (FaultException<SQPulseBrokerHostService.DataServerWCFService.DataServerFault> e)
			{
				if (wcfProxy != null)
				{
					wcfProxy.Abort();
				}

				logger.LogError("[ERROR] [DATASERVER] DataServer Error: Unable to send data to DataServer - " + e.Detail.Message);
				return false;
			}
			
			catch (Exception e)
			{
				if (wcfProxy != null)
				{
					wcfProxy.Abort();
				}

				logger.LogError("[ERROR] [DATASERVER] DataServer Error: " + e);
				logger.LogExit(methodName);
				return false;
			}
		}

		/// <summary>
		/// Process stored data, forwarding along to external servers
		/// </summary>
		public void processData()
		{
			string methodName = string.Format(LogStrings.SQPulseBrokerAPIBaseFormat,
				MethodBase.GetCurrentMethod().ReflectedType != null ? MethodBase.GetCurrentMethod().ReflectedType.FullName : string.Empty,
				MethodBase.GetCurrentMethod().Name);

			try
			{
				logger.LogEnter(methodName);

				// Refresh the worker timer interval using the Data Server interval
				timerIntervalInMilliseconds = (Int32)(MMSECConfiguration.DataServerProcessingIntervalInSeconds * 1000);

				// Check to see if there any new items in the queue first. If so, then save to a working queue
				var queuedDataItems = PulseData.Count;
				var inData = new MMSPulseData();

				logger.LogInfo("[DATASERVER] PulseData Count before copy: " + PulseData.Count);

				// The loop is bounded by the earlier snapshot, so readings queued by producers
				// during the copy wait for the next cycle.
				for (int i = 0; i < queuedDataItems; i++)
				{
					if (PulseData.TryDequeue(out inData))
					{
						// Enqueue the working queue for processing in a transaction
						CurrentPulseData.Enqueue(inData);
					}
				}

				logger.LogInfo("[DATASERVER] PulseData Count after copy: " + PulseData.Count);
				logger.LogInfo("[DATASERVER] CurrentPulseData Count: " + CurrentPulseData.Count);


				//-- Update all hub records
				if (updateHubData() == false)
				{
					// Data Server doesn't accept the Hub - Empty queue and return
					// This means that none of the measurements are accepted by the Data Server					
					CurrentPulseData.Clear();

					// Append the status progress log for interactive GUI.
					Status.LastKnownStatus = "[ERROR] Unable to update Hubs with DataServer";
					logger.LogError("[ERROR] [DATASERVER] Unable to update Hubs with DataServer");
					logger.LogExit(methodName);
					return;
				}	

				// Save all of the new measurement records to the Data Server via WCF
				var numberOfSamples = 0;
				// This tests the snapshot count, not CurrentPulseData.Count. An empty snapshot
				// skips the send but still registers hubs.
				if (queuedDataItems > 0)
				{
					logger.LogInfo("[DATASERVER] Sending " + CurrentPulseData.Count + " samples of Pulse data to DataServer");
					numberOfSamples = sendToDataServerBatch();

					// Empty the queue after processing....
					CurrentPulseData.Clear();
				}

				// Set the status progress log for interactive GUI.
				if (queuedDataItems > 0)
				{
					Status.LastKnownStatus = "[OK] Saved " + numberOfSamples + " of " + queuedDataItems + " items in DataServer";
					logger.LogInfo("[DATASERVER] Saved " + numberOfSamples + " of " + queuedDataItems + " items in DataServer");
				}
				else
				{
					Status.LastKnownStatus = "[OK] No data to save in DataServer";
				}

				logger.LogExit(methodName);
			}
			catch (Exception)
			{
				// Append the status progress log for interactive GUI.
				Status.LastKnownStatus = "[ERROR] General Error";

				logger.LogExit(methodName);
				throw;
			}
		}

		#endregion
	}
}
