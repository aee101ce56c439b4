namespace libjingleCSharp.Source.XMLLite
{
	/// <summary>
	/// This structure stores the information resulting from a resolving a qname.
	/// </summary>
	public struct QName
	{
		/// <summary>
		/// The other fields are meaningful only when valid is true.
		/// </summary>
		public bool valid;
		public string prefix, ns, local;

		public QName(bool add, string ns, string local)
		{
			valid = true;
			prefix = null;
			this.ns = ns ?? string.Empty;
			this.local = local;
		}

		/// <summary>
		/// Two names are equal when namespace and local name are; valid and prefix are ignored.
		/// </summary>
		public bool Equals(QName other) { return (ns ?? string.Empty) == (other.ns ?? string.Empty) && local == other.local; }
		public override bool Equals(object o) { return o is QName && Equals((QName)o); }
		public override int GetHashCode() { return (ns ?? string.Empty).GetHashCode() ^ (local ?? string.Empty).GetHashCode(); }
		public static bool operator ==(QName a, QName b) { return a.Equals(b); }
		public static bool operator !=(QName a, QName b) { return !a.Equals(b); }
	}

	public static class XmlConstants
	{
		public static readonly string STR_EMPTY = string.Empty;
	}
}
