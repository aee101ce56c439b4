/*
 * Describes one queued HTTP call: URL, form body, success and error callbacks, priority and retry
 * budget. The constructor derives the retry budget and the connection-error flag from call type
 * and priority, and stamps the creation time. SetAvoidBlock returns the same object so it can be
 * chained onto construction.
 */
using System;
using NordaVel.Helpers;
using UnityEngine;

namespace NordaVel.Structs
{
	/// <summary>
	/// structure for server call
	/// </summary>
	public class ServerRequestdata
	{
		public string requestUrl;
		public WWWForm requestFrom;
		public Action<ServerResponseData> callback;
		public Action<ServerResponseData> errorCallBack;
		public int retryCountRemaining;
		public int retryCountDone;
		public bool showConnectionError;
		public ServerCallPriority priority;
		public ServerCallType requestType;
		public bool isSynchronous;
		public int connectionId;
		public string timeStamp;
		public bool avoidBlock;
		/// <summary>
		/// Indexed by the integer value of ServerCallType, so each call type must map into its ten
		/// entries or the constructor throws IndexOutOfRangeException.
		/// </summary>
		public static readonly int[] RetryCountValues = { 0, int.MaxValue, int.MaxValue, 5, 5, int.MaxValue, 3, 5, int.MaxValue, 5};
		public static readonly int[] NetworkErrorDelays = { -1, 60, 90, 180, 90, 90, int.MaxValue, 90, 90, 135};
        public ServerRequestdata (ServerCallType callType, string url, WWWForm requestFrom, Action<ServerResponseData> responseCallBack, bool showConnectionError = false, ServerCallPriority requestPriority = ServerCallPriority.Normal, Action<ServerResponseData> errorCallBack = null)
		{
			requestUrl = url;
			this.requestFrom = requestFrom;
			callback = responseCallBack;
			this.errorCallBack = errorCallBack;
			requestType = callType;
			this.showConnectionError = showConnectionError;
			priority = requestPriority;
			// High priority skips the table and gets int.MaxValue retries; for example, a Normal
			// call whose type has value 3 gets 5.
			retryCountRemaining = requestPriority == ServerCallPriority.High ? int.MaxValue : RetryCountValues [(int)callType];
			isSynchronous = false;
			connectionId = 0;
			retryCountDone = -1;
			timeStamp = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss:fff");
			// Overrides the assignment above: High priority always shows the error, Chat calls
			// never do, and other calls keep the caller's flag.
			if (priority == ServerCallPriority.High) {
				this.showConnectionError = true;
			} else if (requestType == ServerCallType.Chat) {
				this.showConnectionError = false;
			} else {
				this.showConnectionError = showConnectionError;
			}
			this.avoidBlock = false;
		}

		public ServerRequestdata SetAvoidBlock (bool avoid)
		{
			this.avoidBlock = avoid;
			return this;
		}
	
		public override string ToString ()
		{
			return string.Format ("[ServerRequestData] " + timeStamp
			                      + " id: " + this.connectionId
			                      + " " + this.requestUrl + " priority:"
			                      + this.priority + " isSync:" + this.isSynchronous
			                      + " type:" + this.requestType
			                      + " showErr:" + this.showConnectionError
			                      + " retries:" + this.retryCountRemaining);
		}
	}
}
