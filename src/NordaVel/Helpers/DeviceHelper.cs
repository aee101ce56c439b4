/*
 * Device and app information helpers. GetDeviceId and GetApplicationVersion call static Java
 * methods through Unity's AndroidJavaClass bridge, passing the activity from
 * Util.GetCurrentActivityObject, so they depend on running under Android. The remaining getters
 * return string.Empty, and preventFileFromCloudStorage has an empty body.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using NordaVel.Utils;
using System.Text;


namespace NordaVel.Helpers
{
	public class DeviceHelper
	{
		
		internal static string GetDeviceId ()
		{

			AndroidJavaObject act = Util.GetCurrentActivityObject ();
			AndroidJavaClass helpc = new AndroidJavaClass ("com.melvizo.framework.DeviceHelper");
				
			string deviceId = helpc.CallStatic<string> ("getDeviceId", act);

			// The id returned to callers is lowercased.
			return deviceId.ToLower ();
		}

		

		internal static string CalculateMD5Hash (string original)
		{
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
			byte[] hash = md5.ComputeHash (System.Text.Encoding.UTF8.GetBytes (original)); 
			string hex = string.Empty;
			for (int i=0; i < hash.Length; i++) {
				// Each byte becomes two lowercase hex digits; for example, 10 gives "0a". A
				// 16-byte MD5 hash therefore yields exactly 32 characters, and the final PadLeft
				// leaves it unchanged.
				hex += Convert.ToString (hash [i], 16).PadLeft (2, '0');
			}
			return hex.PadLeft (32, '0');	
		}
		internal static string GetApplicationVersion ()
		{

			AndroidJavaObject act = Util.GetCurrentActivityObject ();
			AndroidJavaClass helpc = new AndroidJavaClass ("com.melvizo.framework.DeviceHelper");
			
			string version = helpc.CallStatic<string> ("getAppVersionName", act);
			
			return version;

		}

		internal static string getOriginalDeviceId ()
		{
			
			return string.Empty;
		}


		internal static string getAppName ()
		{
		
			return string.Empty;
		}

		internal static string getPlatfrom ()
		{
			
			
			return string.Empty;
		}
		internal static string getiOSVersion ()
		{
			
			
			return string.Empty;
		}
		
		internal static string getDeviceModel ()
		{
		
			return string.Empty;
		}
		
		internal static string getCarrierName ()
		{
			
			
			return string.Empty;
		}
		
		internal static string getAppSource ()
		{
			
			
			return string.Empty;
		}
		
		internal static string getDeviceOEM ()
		{
	
			return string.Empty;
		}

		internal static string GetAdvertisingIdNew ()
		{
			
			
			return string.Empty;
		}

		internal static void preventFileFromCloudStorage ()
		{
		}

	}
}
