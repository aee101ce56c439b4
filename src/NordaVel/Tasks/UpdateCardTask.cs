/*
 * Requests an upgrade of one card from an XMPP server and turns the reply into an
 * UpgradeCardInfoStruct. A caller first builds the iq "get" query with sendUpgradeCharacter while
 * the task is still in its initial state. ProcessStart then sends that stored stanza, and
 * ProcessResponse waits until HandleStanza has queued a matching reply. HandleStanza parses the
 * reply as soon as it arrives, so listeners hear through OnUpgradeCardSuccess or
 * OnUpgradeCardError before the task reaches its done state. A timeout raises the error event with
 * the buy-gems flag false.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using System.Text;
using NordaVel.Structs;
using libjingleCSharp.Source.XMLLite;
using Facebook.Unity;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Tasks
{
	/// <summary>
	/// Single-handler XMPP task: one instance carries one request and its one reply, matched
	/// through id_.
	/// </summary>
	public class UpdateCardTask : XmppTask
	{
		/// <summary>
		/// Raised with the parsed card data once a "result" reply that contains a query element has
		/// been read without an exception.
		/// </summary>
		public event EventHandler<GenericEventArgs1<UpgradeCardInfoStruct>> OnUpgradeCardSuccess;
		/// <summary>
		/// Arguments are the error text and whether the error reply's query element carried a
		/// buygems child.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string,bool>> OnUpgradeCardError;

		/// <summary>
		/// Namespace shared by every element name below except the inc attribute.
		/// </summary>
		protected static readonly string NS_MELVIZO_UPGRADE_CARD = "cryl:iq:update:character";
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_QUERY = new QName(true, NS_MELVIZO_UPGRADE_CARD, "query");
	    protected static readonly QName QN_MELVIZO_UPGRADE_CARD_ERROR= new QName(true, NS_MELVIZO_UPGRADE_CARD, "error");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_CHARACTER= new QName(true, NS_MELVIZO_UPGRADE_CARD, "character");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_ID= new QName(true, NS_MELVIZO_UPGRADE_CARD, "id");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_NAME= new QName(true, NS_MELVIZO_UPGRADE_CARD, "name");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_TYPE= new QName(true, NS_MELVIZO_UPGRADE_CARD, "type");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_CURRENTXP= new QName(true, NS_MELVIZO_UPGRADE_CARD, "currentxp");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_TARGETXP= new QName(true, NS_MELVIZO_UPGRADE_CARD, "targetxp");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_LEVEL= new QName(true, NS_MELVIZO_UPGRADE_CARD, "level");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_HEALTH= new QName(true, NS_MELVIZO_UPGRADE_CARD, "health");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_ATTACK= new QName(true, NS_MELVIZO_UPGRADE_CARD, "attack");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_SPEED= new QName(true, NS_MELVIZO_UPGRADE_CARD, "speed");
		/// <summary>
		/// inc is read as an attribute on the stat elements, so it uses the empty namespace rather
		/// than the query namespace.
		/// </summary>
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_INC= new QName(true, string.Empty, "inc");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_INFOTEXT= new QName(true, NS_MELVIZO_UPGRADE_CARD, "infotext");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_LOCKSTATE= new QName(true, NS_MELVIZO_UPGRADE_CARD, "lockstate");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_UPGRADEVALUE= new QName(true, NS_MELVIZO_UPGRADE_CARD, "upgradevalue");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_GEMS= new QName(true, NS_MELVIZO_UPGRADE_CARD, "gems");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_ELEMENT_TYPE= new QName(true, NS_MELVIZO_UPGRADE_CARD, "element_type");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_SPELL_FACTOR= new QName(true, NS_MELVIZO_UPGRADE_CARD, "factor");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_SPELL_DURATION= new QName(true, NS_MELVIZO_UPGRADE_CARD, "duration");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_SPELL_RANGE= new QName(true, NS_MELVIZO_UPGRADE_CARD, "range");
		protected static readonly QName QN_MELVIZO_UPGRADE_CARD_SPELL_FACTOR_NAME= new QName(true, NS_MELVIZO_UPGRADE_CARD, "factorname");

		/// <summary>
		/// Only the presence of this element inside an error reply's query matters; it sets the
		/// second error argument to true and its content is never read.
		/// </summary>
		protected static readonly QName QN_BUY_CHARACTER_BUY_GEMS = new QName(true, NS_MELVIZO_UPGRADE_CARD, "buygems");
	   
		/// <summary>
		/// Static, so ids stay distinct across all tasks of this type created in one process.
		/// </summary>
		protected static int next_id ;
		/// <summary>
		/// Id of the sent iq; HandleStanza accepts only replies that carry it.
		/// </summary>
		private string id_;
		private string cardId;
		/// <summary>
		/// Built by sendUpgradeCharacter and sent later by ProcessStart, so it must be set before
		/// the task starts.
		/// </summary>
		private XmlElement stanza_;

		static UpdateCardTask()
		{
			next_id = 0;
			next_id = 0;
		}

		/// <summary>
		/// Waits at most 30 seconds for the reply, after which OnTimeout runs.
		/// </summary>
		public UpdateCardTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}
		/// <summary>
		/// Only builds the request; nothing is sent until the task starts and ProcessStart runs.
		/// Returns XMPP_RETURN_BADSTATE and changes nothing once the task has left STATE_INIT.
		/// </summary>
		public XmppReturnStatus sendUpgradeCharacter(Jid server, string cardId_)
		{
			if (GetState() != TaskState.STATE_INIT) 
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			id_ = NextId();
			// The card id travels as the body text of an id element inside the query; for example,
			// cardId_ "12" gives <query><id>12</id></query>.
			XmlElement stanza = MakeIq("get", server, id_);
			XmlElement query = new XmlElement(QN_MELVIZO_UPGRADE_CARD_QUERY, true);

			XmlElement card_element = null;

			card_element = new XmlElement(QN_MELVIZO_UPGRADE_CARD_ID);
			cardId = cardId_;
			card_element.AddText(cardId);
			query.AddElement(card_element);

			stanza.AddElement(query);
			stanza_ = stanza;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		/// <summary>
		/// Clears both events after base cleanup so that subscribers are released along with the
		/// task.
		/// </summary>
		public override void Destructor()
		{
			base.Destructor();

			OnUpgradeCardSuccess = null;
			OnUpgradeCardError = null;
		}

		/// <summary>
		/// Notifies error listeners before the base timeout handling decides the next state.
		/// </summary>
		protected override TaskState OnTimeout()
		{
			FireUpgradeCardError("Error occured while updating player", false);
			return base.OnTimeout();
		}
		/// <summary>
		/// Appends the shared counter to a fixed prefix, with post-increment, so the first call
		/// gives "UpdateCardNotifier0" and the next gives "UpdateCardNotifier1".
		/// </summary>
		protected string NextId()
		{
			StringBuilder id = new StringBuilder("UpdateCardNotifier");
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
		/// Parsing has already happened in HandleStanza; this step only stays blocked until a
		/// queued reply exists and then finishes.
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
		/// Accepts only an iq reply whose id equals id_, passing the empty JID as the expected
		/// sender; returning false leaves the stanza for other handlers.
		/// </summary>
		public override bool HandleStanza(XmlElement stanza)
		{
			Jid jidToCheck = XmppConstants.JID_EMPTY;
			if (!MatchResponseIqFromArbitrary(stanza, jidToCheck, id_)) {
				return false;
			}

			// Queuing lets ProcessResponse finish, while parsing here means the events fire during
			// stanza handling.
			QueueStanza(stanza);
			ParseResponse(stanza);
			return true;
		}
		protected void ParseResponse(XmlElement stanza)
		{
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			string jid = from.BareJid.Str();
			// Any type other than "result" takes the error path.
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) 
			{
				// Error response.
				string error_string ;
				bool isBuyGems = false ;

				// If the reply has no error element, a fixed generic message is used instead.
				XmlElement error_element = stanza.FirstNamed(QN_MELVIZO_UPGRADE_CARD_ERROR);
				if(error_element != null)
				{
					error_string = error_element.BodyText() ;
				}
				else
				{
					error_string = "Error occured while updating player";
				}

				// buygems is looked up under the query element, not under the error element.
				XmlElement query_element = stanza.FirstNamed(QN_MELVIZO_UPGRADE_CARD_QUERY);
				if(query_element != null)
				{
					XmlElement buygems_element = query_element.FirstNamed(QN_BUY_CHARACTER_BUY_GEMS);
					if(buygems_element != null)
					{
						isBuyGems = true;
					}
				}

				FireUpgradeCardError (error_string, isBuyGems);

			} 
			else 
			{
				// Any parse failure in this branch, such as non-numeric text or a missing
				// character element, is logged and reported as an error event with buy-gems false,
				// instead of escaping HandleStanza.
				try
				{
					// Query Element.
					XmlElement query_element = stanza.FirstNamed(QN_MELVIZO_UPGRADE_CARD_QUERY);
					// A result reply with no query element raises neither event, although the task
					// still completes.
					if (query_element != null)
					{
						// Card Info.
						UpgradeCardInfoStruct cardInfo = new UpgradeCardInfoStruct ();

						// Character Element.
						XmlElement character_element = query_element.FirstNamed (QN_MELVIZO_UPGRADE_CARD_CHARACTER);

						// Id
						string id_ = character_element.FirstNamedBodyText (QN_MELVIZO_UPGRADE_CARD_ID);
						// Missing or empty numeric fields leave the struct's default values in
						// place.
						if (!string.IsNullOrEmpty (id_)) {
							cardInfo.m_charID = int.Parse (id_);
						}

						cardInfo.factorName = getValueFromPacket(QN_MELVIZO_UPGRADE_CARD_SPELL_FACTOR_NAME , character_element) ;

						// Gems
						string gems = query_element.FirstNamedBodyText (QN_MELVIZO_UPGRADE_CARD_GEMS);

						// Gems is read from the query element rather than the character element,
						// and is parsed as a 64-bit value.
						if (!string.IsNullOrEmpty (gems)) {
							cardInfo.m_gems = Int64.Parse(gems);
						} 
						// Level
						string level_ = character_element.FirstNamedBodyText (QN_MELVIZO_UPGRADE_CARD_LEVEL);

						if (!string.IsNullOrEmpty (level_)) {
							cardInfo.m_level = int.Parse (level_);
						}

						// Name
						cardInfo.m_name = character_element.FirstNamedBodyText (QN_MELVIZO_UPGRADE_CARD_NAME);

						// Card Type
						cardInfo.m_type = character_element.FirstNamedBodyText (QN_MELVIZO_UPGRADE_CARD_TYPE);

						// CurrentXP
						string currentxp_ = character_element.FirstNamedBodyText (QN_MELVIZO_UPGRADE_CARD_CURRENTXP);

						if (!string.IsNullOrEmpty (currentxp_)) {
							cardInfo.m_currentXP = int.Parse (currentxp_);
						}

						// TargetXP
						string targetxp_ = character_element.FirstNamedBodyText (QN_MELVIZO_UPGRADE_CARD_TARGETXP);

						if (!string.IsNullOrEmpty (targetxp_)) {
							cardInfo.m_targetXP = int.Parse (targetxp_);
						}

						// Upgrade Value
						string upgradevalue = character_element.FirstNamedBodyText (QN_MELVIZO_UPGRADE_CARD_UPGRADEVALUE) ;

						if (!string.IsNullOrEmpty (upgradevalue)) {
							cardInfo.m_upgradevalue = upgradevalue;
						}

						// Health
						XmlElement health_element = character_element.FirstNamed (QN_MELVIZO_UPGRADE_CARD_HEALTH);

						// When present, a stat element must have numeric body text; its inc
						// attribute is optional.
						if (health_element != null) {
							cardInfo.m_health = int.Parse (health_element.BodyText ());
							string inc_string = health_element.Attr(QN_MELVIZO_UPGRADE_CARD_INC);

							if (!string.IsNullOrEmpty (inc_string)) {
								cardInfo.m_incHealth = int.Parse (inc_string);
							}

						}

						// Attack
						XmlElement attack_element = character_element.FirstNamed (QN_MELVIZO_UPGRADE_CARD_ATTACK);
						if (attack_element != null) {
							cardInfo.m_attack = int.Parse (attack_element.BodyText ());

							string attack_inc_string = attack_element.Attr(QN_MELVIZO_UPGRADE_CARD_INC);

							if (!string.IsNullOrEmpty (attack_inc_string)) {
								cardInfo.m_incattack = int.Parse (attack_inc_string);
							}
						}

						// Speed
						XmlElement speed_element = character_element.FirstNamed (QN_MELVIZO_UPGRADE_CARD_SPEED);
						if (speed_element != null) {
							cardInfo.m_speed = int.Parse (speed_element.BodyText ());

							string speed_inc_string = speed_element.Attr(QN_MELVIZO_UPGRADE_CARD_INC);

							if (!string.IsNullOrEmpty (speed_inc_string)) {
								cardInfo.m_incSpeed = int.Parse (speed_inc_string);
							}
						}

						// Spell Factor
						XmlElement spell_factor_element = character_element.FirstNamed (QN_MELVIZO_UPGRADE_CARD_SPELL_FACTOR);
						if (spell_factor_element != null) {
							cardInfo.spell_factor = int.Parse (spell_factor_element.BodyText ());

							string spell_factor_inc_string = spell_factor_element.Attr(QN_MELVIZO_UPGRADE_CARD_INC);

							if (!string.IsNullOrEmpty (spell_factor_inc_string)) {
								cardInfo.spell_incFactor = int.Parse (spell_factor_inc_string);
							}
						}

						// Info Text
						cardInfo.m_infoText = character_element.FirstNamedBodyText (QN_MELVIZO_UPGRADE_CARD_INFOTEXT);

						// Element Type.
						string typeString  = getValueFromPacket(QN_MELVIZO_UPGRADE_CARD_ELEMENT_TYPE , character_element) ;

						// Duration.
						string spellDurationString  = getValueFromPacket(QN_MELVIZO_UPGRADE_CARD_SPELL_DURATION , character_element) ;

						// Range
						string spellRangeString  = getValueFromPacket(QN_MELVIZO_UPGRADE_CARD_SPELL_RANGE , character_element) ;

						// Duration and range use TryParse, so unparsable text leaves 0 instead of
						// reaching the catch block.
						if(!string.IsNullOrEmpty (spellDurationString))
						{
							int.TryParse (spellDurationString , out cardInfo.spell_duration );
						}

						if(!string.IsNullOrEmpty (spellRangeString))
						{
							int.TryParse (spellRangeString , out cardInfo.spell_Range );
						}

						string log = "FireUpgradeCardSuccess----- " ;
						UnityEngine.Debug.LogError(log) ;
						FireUpgradeCardSuccess (cardInfo);
					}
				}
				catch(Exception e)
				{
					UnityEngine.Debug.LogError(" exception caught "+e) ;
				
					FireUpgradeCardError("Some error occured " , false);
				}
			}
		}

		/// <summary>
		/// Returns the child's body text, or an empty string when the child is absent, so a missing
		/// tag never yields null here.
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
		/// Copies the delegate to a local before the null check so that an unsubscribe between the
		/// check and the call cannot null it.
		/// </summary>
		protected virtual void FireUpgradeCardSuccess (UpgradeCardInfoStruct cardInfo_)
		{
			string log = "FireUpgradeCardSuccess " ;

			UnityEngine.Debug.LogError(log) ;

			var v = OnUpgradeCardSuccess;
			if (v != null) 
			{
				v (this, new GenericEventArgs1<UpgradeCardInfoStruct>(cardInfo_));
			}
		}

		/// <summary>
		/// Uses the same local-copy pattern as the success path before invoking the handlers.
		/// </summary>
		protected virtual void FireUpgradeCardError (string error , bool isBuyGems)
		{
			var v = OnUpgradeCardError;
			if (v != null) 
			{
				v (this, new GenericEventArgs2<string , bool>(error , isBuyGems));
			}
		}
	}
}
