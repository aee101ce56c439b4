using System.Collections.Generic;
using System.Net;

namespace libjingleCSharp.Source.talk_base
{
	/// <summary>
	/// A host name resolved earlier and the address it gave.
	/// </summary>
	public class DNSCache
	{
		public string host;
		public string ip;
	}

	/// <summary>
	/// A host name (or IP text) and port; the socket resolves it when it connects and records the
	/// result in a process-wide cache.
	/// </summary>
	public class TalkSocketAddress
	{
		private static readonly List<DNSCache> cache_ = new List<DNSCache>();

		private string host_;
		private ushort port_;
		private IPAddress ip_;

		public static TalkSocketAddress CreateTalkSocketAddress(string host, ushort port)
		{
			return new TalkSocketAddress { host_ = host, port_ = port };
		}

		public string hostname()
		{
			return host_;
		}

		public ushort port()
		{
			return port_;
		}

		/// <summary>
		/// The address the last connect reached, or null.
		/// </summary>
		public IPAddress ip()
		{
			return ip_;
		}

		/// <summary>
		/// The cached address of host, or null.
		/// </summary>
		public static DNSCache next(string host)
		{
			lock (cache_)
				return cache_.Find(c => c.host == host);
		}

		/// <summary>
		/// Drops the cache entries for ip (of any host when host is empty).
		/// </summary>
		public static void RemoveCachedHost(string host, IPAddress ip)
		{
			lock (cache_)
				cache_.RemoveAll(c => (string.IsNullOrEmpty(host) || c.host == host) && ip != null && c.ip == ip.ToString());
		}

		public static int DnsCacheSize()
		{
			lock (cache_)
				return cache_.Count;
		}

		internal void Resolved(IPAddress ip)
		{
			ip_ = ip;
			IPAddress literal;
			lock (cache_)
				if (!IPAddress.TryParse(host_, out literal) && next(host_) == null)
					cache_.Add(new DNSCache { host = host_, ip = ip.ToString() });
		}
	}
}
