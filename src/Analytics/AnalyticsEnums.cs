/*
 * Analytics enums: outcomes of recording an event, log verbosity levels and user gender.
 */
namespace Analytics
{
	public enum EventRecordStatus
	{
		Failed,
		Recorded,
		UniqueCountExceeded,
		ParamsCountExceeded,
		LogCountExceeded,
		LoggingDelayed
	}

	public enum LogLevel
	{
		None,
		CriticalOnly,
		Debug,
		All
	}

	public enum UserGender
	{
		None,
		Male,
		Female
	}
}
