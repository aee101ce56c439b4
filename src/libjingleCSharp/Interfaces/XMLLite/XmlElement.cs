using System.Collections.Generic;
using System.Text;
using System.Xml;
using libjingleCSharp.Source.XMLLite;

namespace libjingleCSharp.Interfaces.XMLLite
{
	/// <summary>
	/// An element of a stanza: a qualified name, attributes in order, and child elements and text
	/// in order. Written as XML with each namespace declared where it differs from the parent's.
	/// </summary>
	public class XmlElement
	{
		private readonly QName name_;
		private readonly List<KeyValuePair<QName, string>> attrs_ = new List<KeyValuePair<QName, string>>();
		private readonly List<object> children_ = new List<object>();
		private XmlElement parent_;

		public XmlElement(QName name) : this(name, false) { }

		/// <summary>
		/// useDefaultNs asks for the namespace as the element's default xmlns; the writer declares
		/// it wherever it differs from the parent's, so both forms print the same.
		/// </summary>
		public XmlElement(QName name, bool useDefaultNs) { name_ = name; }

		public QName Name() { return name_; }

		/// <summary>
		/// Returns "" when the attribute is absent.
		/// </summary>
		public string Attr(QName attr)
		{
			foreach (KeyValuePair<QName, string> a in attrs_)
				if (a.Key.Equals(attr)) return a.Value;
			return string.Empty;
		}

		public bool HasAttr(QName attr) { return attrs_.Exists(a => a.Key.Equals(attr)); }

		public void AddAttr(QName attr, string value) { attrs_.Add(new KeyValuePair<QName, string>(attr, value ?? string.Empty)); }

		public void SetAttr(QName attr, string value)
		{
			int i = attrs_.FindIndex(a => a.Key.Equals(attr));
			if (i < 0) AddAttr(attr, value);
			else attrs_[i] = new KeyValuePair<QName, string>(attr, value ?? string.Empty);
		}

		public void AddElement(XmlElement child) { child.parent_ = this; children_.Add(child); }

		public void AddText(string text) { if (!string.IsNullOrEmpty(text)) children_.Add(text); }

		/// <summary>
		/// Replaces all children with the one text.
		/// </summary>
		public void SetBodyText(string text) { children_.Clear(); AddText(text); }

		/// <summary>
		/// The text children joined; "" when there are none.
		/// </summary>
		public string BodyText()
		{
			StringBuilder sb = new StringBuilder();
			foreach (object c in children_)
				if (c is string) sb.Append((string)c);
			return sb.ToString();
		}

		/// <summary>
		/// The first child element with this name, or null.
		/// </summary>
		public XmlElement FirstNamed(QName name) { return NextChild(0, name); }

		/// <summary>
		/// The next sibling after this one with the given name, or null.
		/// </summary>
		public XmlElement NextNamed(QName name) { return parent_ == null ? null : parent_.NextChild(parent_.children_.IndexOf(this) + 1, name); }

		public string FirstNamedBodyText(QName name)
		{
			XmlElement e = FirstNamed(name);
			return e == null ? string.Empty : e.BodyText();
		}

		private XmlElement NextChild(int from, QName name)
		{
			for (int i = from; i < children_.Count; i++)
			{
				XmlElement e = children_[i] as XmlElement;
				if (e != null && e.name_.Equals(name)) return e;
			}
			return null;
		}

		/// <summary>
		/// The element as XML, inside a parent whose default namespace is defaultNs.
		/// </summary>
		internal string ToXml(string defaultNs)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, defaultNs);
			return sb.ToString();
		}

		private void Write(StringBuilder sb, string defaultNs)
		{
			sb.Append('<').Append(name_.local);
			if (name_.ns != defaultNs) sb.Append(" xmlns=\"").Append(Escape(name_.ns)).Append('"');
			foreach (KeyValuePair<QName, string> a in attrs_)
				sb.Append(' ').Append(a.Key.local).Append("=\"").Append(Escape(a.Value)).Append('"');
			if (children_.Count == 0) { sb.Append("/>"); return; }
			sb.Append('>');
			foreach (object c in children_)
			{
				if (c is string) sb.Append(Escape((string)c));
				else ((XmlElement)c).Write(sb, name_.ns);
			}
			sb.Append("</").Append(name_.local).Append('>');
		}

		private static string Escape(string s) { return System.Security.SecurityElement.Escape(s); }

		/// <summary>
		/// Reads the element the reader stands on, with its attributes and content; leaves the
		/// reader on its end tag (or on the element itself when it is empty).
		/// </summary>
		internal static XmlElement Read(XmlReader r)
		{
			XmlElement e = new XmlElement(new QName(true, r.NamespaceURI, r.LocalName));
			bool empty = r.IsEmptyElement;
			for (bool more = r.MoveToFirstAttribute(); more; more = r.MoveToNextAttribute())
				if (r.NamespaceURI != "http://www.w3.org/2000/xmlns/")
					e.AddAttr(new QName(true, r.NamespaceURI, r.LocalName), r.Value);
			r.MoveToElement();
			if (empty) return e;
			while (r.Read())
			{
				switch (r.NodeType)
				{
					case XmlNodeType.Element: e.AddElement(Read(r)); break;
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.SignificantWhitespace: e.AddText(r.Value); break;
					case XmlNodeType.EndElement: return e;
				}
			}
			throw new System.IO.EndOfStreamException();
		}
	}
}
