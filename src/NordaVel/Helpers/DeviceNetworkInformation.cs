/*
 * A process-wide network flag that is true from first use until some caller sets it.
 */
namespace NordaVel.Helpers
{
	public class DeviceNetworkInformation
	{
		
		public static bool IsNetworkAvailable{get;set;}
		static DeviceNetworkInformation ()
		{

			IsNetworkAvailable=true;
		}
	}

}
