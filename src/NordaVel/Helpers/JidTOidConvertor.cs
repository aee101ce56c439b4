/*
 * Detects and strips the "fb_" prefix on the node part of a Jid: "fb_123" counts as a Facebook ID
 * and yields "123". A null Jid gives false or null, and nodes without the prefix come back
 * unchanged.
 */
using System;
using libjingleCSharp.Source.XMPP;

namespace NordaVel.Helpers
{
	public class JidTOidConvertor
	{
		static readonly string FACEBOOK_ID_PREFIX = "fb_";
		
		public JidTOidConvertor()
		{
		}
		
		public static bool isFacebookId(Jid jid)
		{
			if(jid == null)
				return false;
			
			String id = jid.Node;
			return isFacebookId(id);
		}
		
		public static bool isFacebookId(String node)
		{
			return (!string.IsNullOrEmpty(node)) && node.StartsWith(FACEBOOK_ID_PREFIX);
		}
		
		public static String getIdFromJabberId(Jid jid)
		{
			if(jid == null)
				return null;
			
			return getIdFromNode(jid.Node);
		}
		
		public static String getIdFromNode(String node)
		{
			if((!string.IsNullOrEmpty(node)) && node.Contains(FACEBOOK_ID_PREFIX))
			{
				node = node.Substring(FACEBOOK_ID_PREFIX.Length);
			}
			return node;
		}
	}
}
