/*
 * Callbacks for a streaming XML parser: each start, end, text and error call carries a context
 * that resolves qualified names and holds a settable error.
 */
using System.Collections.Generic;
using libjingleCSharp.Source.XMLLite;

namespace libjingleCSharp.Interfaces.XMLLite
{
	public interface XmlParseContext
	{
		QName ResolveQName(string qname, bool isAttr);
		XML_Error RaiseError { get; set; }
	}

	public interface XmlParseHandler
	{
		void StartElement(XmlParseContext pctx, string name, Dictionary<string, string> atts);
		void EndElement(XmlParseContext pctx, string name);
		void CharacterData(XmlParseContext pctx, string text, int len);
		void Error(XmlParseContext pctx, XML_Error errorCode);
	}
}
