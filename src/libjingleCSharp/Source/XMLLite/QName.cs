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
  }
}
