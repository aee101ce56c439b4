using System.Collections.Generic;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Interfaces.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;

namespace libjingleCSharp.Source.XMPP
{
	/// <summary>
	/// A task of an XmppClient. Built with a handler level, it is offered incoming stanzas at
	/// that level (HL_NONE: none) until it ends; what it takes it queues for itself.
	/// </summary>
	public class XmppTask : Task, XmppStanzaHandler
	{
		public static class Constants
		{
			public static readonly string STR_QUERY = "query";
			public static readonly string STR_SET = "set";
		}

		private readonly XmppClient client_;
		private readonly Queue<XmlElement> stanza_queue_ = new Queue<XmlElement>();

		public XmppTask(Task parent) : this(parent, HandlerLevel.HL_NONE)
		{
		}

		public XmppTask(Task parent, HandlerLevel level) : base(parent)
		{
			client_ = parent as XmppClient ?? ((XmppTask)parent).client_;
			if (level != HandlerLevel.HL_NONE)
				client_.AddXmppTask(this, level);
		}

		public virtual bool HandleStanza(XmlElement stanza)
		{
			return false;
		}

		protected XmppReturnStatus SendStanza(XmlElement stanza)
		{
			return client_.SendStanza(stanza);
		}

		protected void QueueStanza(XmlElement stanza)
		{
			stanza_queue_.Enqueue(stanza);
			Wake();
		}

		protected XmlElement NextStanza()
		{
			return stanza_queue_.Count > 0 ? stanza_queue_.Dequeue() : null;
		}

		internal override void OnStopped()
		{
			client_.RemoveXmppTask(this);
			stanza_queue_.Clear();
		}

		/// <summary>
		/// An iq of the given type and id, addressed to "to" unless that is empty.
		/// </summary>
		public static XmlElement MakeIq(string type, Jid to, string id)
		{
			XmlElement iq = new XmlElement(XmppConstants.QN_IQ);
			if (to != null && to.Str().Length > 0)
				iq.AddAttr(XmppConstants.QN_TO, to.Str());
			iq.AddAttr(XmppConstants.QN_TYPE, type);
			iq.AddAttr(XmppConstants.QN_ID, id);
			return iq;
		}

		/// <summary>
		/// An empty result to the iq query, addressed to its sender.
		/// </summary>
		public static XmlElement MakeIqResult(XmlElement query)
		{
			XmlElement result = new XmlElement(XmppConstants.QN_IQ);
			result.AddAttr(XmppConstants.QN_TYPE, XmppConstants.STR_RESULT);
			if (query.HasAttr(XmppConstants.QN_FROM))
				result.AddAttr(XmppConstants.QN_TO, query.Attr(XmppConstants.QN_FROM));
			result.AddAttr(XmppConstants.QN_ID, query.Attr(XmppConstants.QN_ID));
			return result;
		}

		/// <summary>
		/// A result or error iq with this id from "to"; for an empty "to" also one from nobody, the
		/// domain or the user's bare jid (the server speaking).
		/// </summary>
		protected bool MatchResponseIq(XmlElement stanza, Jid to, string id)
		{
			if (!MatchResponseIqFromArbitrary(stanza, to, id))
				return false;
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			if (from.Equals(to))
				return true;
			if (to.Str().Length > 0)
				return false;
			Jid me = client_.jid();
			return from.Equals(new Jid(me.Domain)) || from.Equals(me.BareJid);
		}

		/// <summary>
		/// A result or error iq with this id, whoever sent it.
		/// </summary>
		protected bool MatchResponseIqFromArbitrary(XmlElement stanza, Jid to, string id)
		{
			string type = stanza.Attr(XmppConstants.QN_TYPE);
			return stanza.Name() == XmppConstants.QN_IQ && stanza.Attr(XmppConstants.QN_ID) == id
				&& (type == XmppConstants.STR_RESULT || type == "error");
		}

		/// <summary>
		/// An iq of this type carrying a child named query.
		/// </summary>
		protected bool MatchRequestIq(XmlElement stanza, string type, QName query)
		{
			return stanza.Name() == XmppConstants.QN_IQ && stanza.Attr(XmppConstants.QN_TYPE) == type
				&& stanza.FirstNamed(query) != null;
		}
	}
}
