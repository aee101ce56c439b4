/*
 * Parses an address string into node, domain and resource once, in the constructor; the parts
 * never change afterwards. Printing, hashing and equality all rebuild the text from those three
 * parts.
 */
namespace libjingleCSharp.Source.XMPP
{
	/// <summary>
	/// An XMPP address node@domain/resource; any part may be empty.
	/// </summary>
	public class Jid
	{
		private readonly string node_ = string.Empty;
		private readonly string domain_ = string.Empty;
		private readonly string resource_ = string.Empty;

		public Jid(string jid)
		{
			jid = jid ?? string.Empty;
			// The resource is split off at the first slash before the @ is looked for, so
			// "a@b/c@d" gives resource "c@d", node "a" and domain "b".
			int slash = jid.IndexOf('/');
			if (slash >= 0)
			{
				resource_ = jid.Substring(slash + 1);
				jid = jid.Substring(0, slash);
			}
			int at = jid.IndexOf('@');
			if (at >= 0)
			{
				node_ = jid.Substring(0, at);
				jid = jid.Substring(at + 1);
			}
			domain_ = jid;
		}

		public string Node
		{
			get { return node_; }
		}

		public string Domain
		{
			get { return domain_; }
		}

		public Jid BareJid
		{
			get { return new Jid(node_.Length > 0 ? node_ + "@" + domain_ : domain_); }
		}

		public string Str()
		{
			string s = node_.Length > 0 ? node_ + "@" + domain_ : domain_;
			return resource_.Length > 0 ? s + "/" + resource_ : s;
		}

		/// <summary>
		/// Compares node and domain by exact string equality and ignores the resources.
		/// </summary>
		public bool BareEquals(Jid other)
		{
			return other != null && node_ == other.node_ && domain_ == other.domain_;
		}

		public override bool Equals(object o)
		{
			Jid other = o as Jid;
			return other != null && Str() == other.Str();
		}

		public override int GetHashCode()
		{
			return Str().GetHashCode();
		}

		public override string ToString()
		{
			return Str();
		}
	}
}
