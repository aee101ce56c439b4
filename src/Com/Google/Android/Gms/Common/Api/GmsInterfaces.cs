/*
 * C# interfaces matching Google Play services types: a Result that exposes a Status, a typed
 * callback that receives one, and player-statistics types where loading stats through an API
 * client returns a pending result whose payload exposes PlayerStats.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Status getStatus();
	}

	/// <summary>
	/// The constraint means a callback can only be typed with a Result, so getStatus is always
	/// available on what it receives.
	/// </summary>
	public interface ResultCallback<R> where R : Result
	{
		void onResult(R result);
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface PlayerStats
	{
		float getAverageSessionLength();
		float getChurnProbability();
		int getDaysSinceLastPlayed();
		int getNumberOfPurchases();
		int getNumberOfSessions();
		float getSessionPercentile();
		float getSpendPercentile();
		float getSpendProbability();
		float getHighSpenderProbability();
		float getTotalSpendNext28Days();
	}

	public interface Stats
	{
		Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient apiClient, bool forceReload);
	}

	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
	{
		PlayerStats getPlayerStats();
	}
}
