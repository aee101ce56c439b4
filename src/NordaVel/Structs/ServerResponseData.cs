
/*
 * Holds the result of one server call together with the request that produced it, so handlers can
 * read the URL, type and retries from originalRequestData.
 */
using UnityEngine;

namespace NordaVel.Structs
{
	public class ServerResponseData
	{
		public  object responseData;
		public  object responseData2;
		public  ServerRequestdata originalRequestData;
		public  int responseCode;
		public  double netTime;
		public  string responseMsg;
		public  int previousmsgno;
		
		public ServerResponseData ()
		{
		}

		public override string ToString ()
		{
			// netTime uses the ".00" format, so 12.345 prints as "12.35" and 0.5 as ".50"; the
			// request's own ToString follows.
			return string.Format ("[ServerResponseData] "
			                      + responseCode  + " "
			                      + netTime.ToString (".00")   + " ms " + this.originalRequestData);
		}
	}
}
