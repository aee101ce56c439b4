/*
 * Internal contracts for a Google Play Games client. IClientImpl builds the platform configuration
 * and token clients, and it fetches player stats and sets popup gravity through a native API
 * client pointer. TokenClient pairs setters that choose what to request (auth code, email, ID
 * token, scopes, account, hidden popups) with getters for the results and a FetchTokens call that
 * reports an int.
 */
using System;

namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(GooglePlayGames.BasicApi.PlayGamesClientConfiguration clientConfig);
		TokenClient CreateTokenClient(bool reset);
		void GetPlayerStats(IntPtr apiClientPtr, Action<GooglePlayGames.BasicApi.CommonStatusCodes, GooglePlayGames.BasicApi.PlayerStats> callback);
		void SetGravityForPopups(IntPtr apiClient, GooglePlayGames.BasicApi.Gravity gravity);
	}

	/// <summary>
	/// Delegate type taking an achievement-style id, a double progress value and a callback that
	/// receives a bool.
	/// </summary>
	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);

	internal interface TokenClient
	{
		string GetEmail();
		string GetAuthCode();
		string GetIdToken();
		void GetAnotherServerAuthCode(bool reAuthenticateIfNeeded, Action<string> callback);
		void Signout();
		void SetRequestAuthCode(bool flag, bool forceRefresh);
		void SetRequestEmail(bool flag);
		void SetRequestIdToken(bool flag);
		void SetWebClientId(string webClientId);
		void SetAccountName(string accountName);
		void AddOauthScopes(string[] scopes);
		void SetHidePopups(bool flag);
		bool NeedsToRun();
		void FetchTokens(Action<int> callback);
	}
}
