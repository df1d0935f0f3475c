using System.ServiceProcess;

namespace HostService
{
	internal static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		private static void Main()
		{
			// Blocks until the service stops and must be launched by the Service Control Manager.
			ServiceBase.Run(new ServiceBase[] { new SQPulseBrokerHostService.MainService() });
		}
	}
}
