/*
 * Tells the XMPP server about a video ad view by sending an iq "set" that carries platform and
 * version, and reports the outcome through two events. sendVedioAdd builds and stores the request
 * while the task is in its initial state, and ProcessStart sends it. HandleStanza accepts only the
 * reply with the matching id, queues it for ProcessResponse and parses it at once. A result reply
 * with a query element raises OnWatchVedioSuccess with two empty strings. Any non-result reply
 * raises OnWatchVedioError with the server's error text or a fixed message.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;
using libjingleCSharp.Source.XMLLite;
using System.Text;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
 
namespace NordaVel.Tasks
{
	/// <summary>
	/// Single-handler XMPP task: one instance carries one request and its one reply.
	/// </summary>
	public class VideoAdsNotifierTask : XmppTask
	{
		public event EventHandler<GenericEventArgs2<string , string >> OnWatchVedioSuccess;
		public event EventHandler<GenericEventArgs1<string>> OnWatchVedioError;

		protected static readonly string NS_VEDIO_ADD = "cryl:iq:videoinapp";
		protected static readonly QName QN_VEDIO_ADD_QUERY = new QName(true, NS_VEDIO_ADD, "query");
		protected static readonly QName QN_VEDIO_ADD_ERROR= new QName(true, NS_VEDIO_ADD, "error");
		protected static readonly QName QN_VEDIO_ADD_VERSION = new QName(true, NS_VEDIO_ADD, "version");
		protected static readonly QName QN_VEDIO_ADD_PLATEFORM = new QName(true, NS_VEDIO_ADD, "platform");
		/// <summary>
		/// Static, so the counter is shared by every instance of this task type.
		/// </summary>
		protected static int next_id ;
		private string id_;
		private XmlElement stanza_;

		static VideoAdsNotifierTask()
		{
			next_id = 0;
			next_id = 0;
		}
			
		public VideoAdsNotifierTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}
			
		/// <summary>
		/// Returns BADSTATE when the task has left STATE_INIT or when either argument is null. Both
		/// values become body text of children of the query; for example, "web" and "1.2" give
		/// &lt;query&gt;&lt;platform&gt;web&lt;/platform&gt;&lt;version&gt;1.2&lt;/version&gt;&lt;/query&gt;.
		/// </summary>
		public XmppReturnStatus sendVedioAdd(Jid server, string plateform , string version)
		{
			UnityEngine.Debug.LogError(" plateform   "+plateform + "    version   "+version) ;
			try
			{
				if (GetState() != TaskState.STATE_INIT || plateform == null || version == null) 
				{
					return XmppReturnStatus.XMPP_RETURN_BADSTATE;
				}
				id_ = NextId();
				XmlElement stanza = MakeIq(XmppConstants.STR_SET, server, id_);
				XmlElement query = new XmlElement(QN_VEDIO_ADD_QUERY, true);


				XmlElement plateform_element = new XmlElement(QN_VEDIO_ADD_PLATEFORM);
				plateform_element.SetBodyText (plateform);

				query.AddElement(plateform_element);


				XmlElement version_element = new XmlElement(QN_VEDIO_ADD_VERSION);

				version_element.SetBodyText (version);
				query.AddElement(version_element);

				stanza.AddElement(query);
				stanza_ = stanza;
			}

			catch(Exception e)
			{
				UnityEngine.Debug.LogError(" exception caught in VideoAdsNotifierTask "+e);
			}
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		public override void Destructor()
		{
			base.Destructor();

			OnWatchVedioSuccess = null;
			OnWatchVedioError = null;
		}

		/// <summary>
		/// Adds nothing to the base timeout handling, so a timeout raises neither event.
		/// </summary>
		protected override TaskState OnTimeout()
		{
			return base.OnTimeout();
		}

		/// <summary>
		/// Fixed prefix plus the shared counter, post-incremented, so the first id ends in 0.
		/// </summary>
		protected string NextId()
		{
			StringBuilder id = new StringBuilder("ConvertGemsToCoinsNotifierTask");
			id.Append(next_id++);
			return id.ToString();
		}

		/// <summary>
		/// A failed send ends the task in STATE_ERROR without raising either event.
		/// </summary>
		protected override TaskState ProcessStart()
		{
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK) 
			{
				return TaskState.STATE_ERROR;
			}

			return TaskState.STATE_RESPONSE;
		}

		/// <summary>
		/// Stays blocked until HandleStanza has queued a reply, then finishes; parsing has already
		/// happened by then.
		/// </summary>
		protected override TaskState ProcessResponse()
		{
			XmlElement next = NextStanza();
			if (next == null)
			{
				return TaskState.STATE_BLOCKED;
			}

			return TaskState.STATE_DONE;
		}
			
		/// <summary>
		/// Accepts only an iq reply whose id equals id_; returning false leaves other stanzas for
		/// other handlers.
		/// </summary>
		public override bool HandleStanza(XmlElement stanza)
		{
			Jid jidToCheck = XmppConstants.JID_EMPTY;
			if (!MatchResponseIqFromArbitrary(stanza, jidToCheck, id_)) 
			{
				return false;
			}

			QueueStanza(stanza);

		
			ParseResponse(stanza);

			return true;
		}


		protected void ParseResponse(XmlElement stanza)
		{
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			string jid = from.BareJid.Str();
			// Any reply type other than "result" is handled as an error.
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) 
			{
				// Error response.
				string error_string ;

				XmlElement error_element = stanza.FirstNamed(QN_VEDIO_ADD_ERROR);
				if(error_element != null)
				{
					error_string = error_element.BodyText() ;
				}
				else
				{
					error_string = "Error occured while converting gems";
				}
				FirePlayerSpawnError (error_string);
			} 
			else 
			{
				UpgradeCardInfoStruct player = new UpgradeCardInfoStruct ();

				// Query Element.
				XmlElement query_element = stanza.FirstNamed(QN_VEDIO_ADD_QUERY);
				// Only the presence of the query element is checked; the success arguments are
				// always empty strings.
				if (query_element != null)
				{
					PurchaseCoinFromGemsStruct coinGems = new PurchaseCoinFromGemsStruct ();
					coinGems.id_ = id_;
					FirePurchaesCoinSuccess (string.Empty , string.Empty);
				}
			}
		}

		/// <summary>
		/// Returns the child's body text, or an empty string when the child is absent.
		/// </summary>
		private string getValueFromPacket(QName tagName , XmlElement parent)
		{
			XmlElement elem = parent.FirstNamed (tagName);
			if(elem != null)
			{
				return  elem.BodyText ();
			}

			return string.Empty ;
		}
			
		/// <summary>
		/// Copies the delegate to a local before the null check so that a concurrent unsubscribe
		/// cannot null it between the check and the call.
		/// </summary>
		protected virtual void FirePurchaesCoinSuccess (string plateForm , string version)
		{

			var v = OnWatchVedioSuccess;
			if (v != null) 
			{
				v (this, new GenericEventArgs2<string, string>(plateForm , version));
			}
		}
			
		/// <summary>
		/// Raises OnWatchVedioError with the single error string, using the same local-copy
		/// pattern.
		/// </summary>
		protected virtual void FirePlayerSpawnError (string error_)
		{

			var v = OnWatchVedioError;
			if (v != null) 
			{
				v (this, new GenericEventArgs1<string>(error_));
			}
		}

	}
}
