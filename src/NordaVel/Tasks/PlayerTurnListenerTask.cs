/*
 * Listens for turn broadcasts that arrive as iq stanzas holding a turn query, and raises each one
 * as a turn struct through OnPlayerTurnReceived. HandleStanza claims every iq that carries the
 * query, queues it, parses it and fires the event right away. ProcessStart then takes the queued
 * stanzas one at a time and acknowledges each with an iq result. The task never reaches a done
 * state by itself: after each acknowledgement it restarts, and it blocks again when the queue is
 * empty.
 */
using System;
using System.Linq;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Helpers;

namespace NordaVel.Tasks
{
	public class PlayerTurnListenerTask : XmppTask
	{
		public event EventHandler<GenericEventArgs1<Structs.NordaVelPlayerTurnStruct>> OnPlayerTurnReceived; 
		
		protected static readonly string NS_MELVIZO_PLAYERTURN = "cryl:iq:broadcast:turn";
		protected static readonly QName QN_MELVIZO_PLAYERTURN_QUERY = new QName (true, NS_MELVIZO_PLAYERTURN, "query");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_PLAYER = new QName (true, NS_MELVIZO_PLAYERTURN, "player");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_INDEX = new QName (true, NS_MELVIZO_PLAYERTURN, "playerindex");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_TIMEOUT = new QName(true, NS_MELVIZO_PLAYERTURN, "timeout");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_CHAALMIN = new QName(true, NS_MELVIZO_PLAYERTURN, "chaalmin");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_CHAALMAX = new QName(true, NS_MELVIZO_PLAYERTURN, "chaalmax");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_CHAALINC = new QName(true, NS_MELVIZO_PLAYERTURN, "chaalinc");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_SHOW = new QName(true, NS_MELVIZO_PLAYERTURN, "show"); 
		protected static readonly QName QN_MELVIZO_PLAYER_TURN_PREVIOUS_PLAYER = new QName(true, NS_MELVIZO_PLAYERTURN, "previousplayer");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_SIDE_SHOW = new QName(true, NS_MELVIZO_PLAYERTURN, "sideshow");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_NEED_CHIPS = new QName(true, NS_MELVIZO_PLAYERTURN, "needchips");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_GET_CHIPS = new QName(true, NS_MELVIZO_PLAYERTURN, "getchips");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_MSG = new QName(true, NS_MELVIZO_PLAYERTURN, "message");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_MSGSTR = new QName(true, NS_MELVIZO_PLAYERTURN, "messagestr");
		protected static readonly QName QN_MELVIZO_PLAYER_TURN_SHOW_NOT_YOUR_TURN_MESSAGE = new QName(true, NS_MELVIZO_PLAYERTURN, "show_not_your_turn_message");
		protected static readonly QName QN_MELVIZO_PLAYERTURN_DEFAULT_MSG = new QName(true, NS_MELVIZO_PLAYERTURN, "default");
		protected static readonly QName QN_MELVIZO_PLAYER_TURN_FORCED_BET_SHOW = new QName(true, NS_MELVIZO_PLAYERTURN, "betshow");
		protected static readonly QName QN_MELVIZO_PLAYER_TURN_DEALER_MONEY = new QName(true, NS_MELVIZO_PLAYERTURN, "dealermoney");
		
		public PlayerTurnListenerTask (Task parent) : base(parent, HandlerLevel.HL_TYPE)
		{
		}
		
		protected override TaskState ProcessStart ()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
				return TaskState.STATE_BLOCKED;
			SendResponseToServer(stanza);
			
			// Returning the start state sends the task back here for the next queued broadcast
			// instead of finishing.
			return TaskState.STATE_START;
		}

		protected void SendResponseToServer(XmlElement stanza)
		{
			// Answers the broadcast with an iq result built from the stanza itself.
			XmlElement result = MakeIqResult(stanza);
			SendStanza(result);
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			if (stanza != null) {
				XmlElement playerTurn = stanza.FirstNamed (QN_MELVIZO_PLAYERTURN_QUERY);
				
				// Stanzas that are not iq, or that lack the turn query, are declined by returning
				// false.
				if (!stanza.Name ().Equals (XmppConstants.QN_IQ) || playerTurn == null) {
					return false;
				}
				
				QueueStanza (stanza);
				Jid from = new Jid (stanza.Attr (XmppConstants.QN_FROM));
				Structs.NordaVelPlayerTurnStruct strt = new Structs.NordaVelPlayerTurnStruct ();
				// Defaults to no chips prompt. The button state below likewise starts as no
				// button, unless the matching children appear.
				strt.m_chipsState = Structs.ChipsState.NO_CHIPS;
				if (playerTurn != null) {
					strt.m_tableId = from.BareJid.Str ();

					XmlElement playerEle = playerTurn.FirstNamed (QN_MELVIZO_PLAYERTURN_PLAYER);
					if (playerEle != null) {
						strt.m_player = playerEle.BodyText ();
					}
				
					XmlElement indeleX = playerTurn.FirstNamed (QN_MELVIZO_PLAYERTURN_INDEX);
                    if (indeleX != null) {
						strt.m_index = indeleX.BodyText();
					}
				
					XmlElement timeoutEle = playerTurn.FirstNamed (QN_MELVIZO_PLAYERTURN_TIMEOUT);
					if (timeoutEle != null) {
					
						// An empty timeout body leaves both times unset. Otherwise the end time is
						// now plus the given number, in the units of TimeParser.getCurrentTime:
						// now 1000 and body 15 give 1015. Convert.ToInt64 throws FormatException
						// for non-numeric text.
						if (timeoutEle.BodyText ().Length != 0) {

							string timeouts = (string)timeoutEle.BodyText ();

							strt.m_timeoutStartTime = TimeParser.getCurrentTime();
							

							strt.m_timeoutEndTime = strt.m_timeoutStartTime+System.Convert.ToInt64(timeouts);
							
						}
					
					}
					// The chaal limits, like dealermoney below, use Convert.ToInt32, which throws
					// FormatException for non-numeric text. Absent children leave these fields at
					// their defaults.
					XmlElement minChalEle = playerTurn.FirstNamed (QN_MELVIZO_PLAYERTURN_CHAALMIN);
					if (minChalEle != null) {

						strt.m_minChaal = System.Convert.ToInt32 ((string)minChalEle.BodyText ());
					}
				
					XmlElement maxChalEle = playerTurn.FirstNamed (QN_MELVIZO_PLAYERTURN_CHAALMAX);
					if (maxChalEle != null) {
						strt.m_maxChaal = System.Convert.ToInt32 ((string)maxChalEle.BodyText ());
					}
				
					XmlElement incChalEle = playerTurn.FirstNamed (QN_MELVIZO_PLAYERTURN_CHAALINC);
					if (incChalEle != null) {
						strt.m_incChaal = System.Convert.ToInt32 ((string)incChalEle.BodyText ());
					}
				
				
					// The button checks run in the order show, sideshow, betshow, so the last one
					// present wins. Show plus sideshow gives SIDESHOW_BUTTON, and any betshow
					// gives BET_SHOW_BUTTON.
					strt.m_showSideShowState = Structs.ShowSideShowState.NO_BUTTON;

					XmlElement showEle = playerTurn.FirstNamed (QN_MELVIZO_PLAYERTURN_SHOW);
					if (showEle != null) {
						strt.m_showSideShowState = Structs.ShowSideShowState.SHOW_BUTTON;

					}
				
					XmlElement previousPlayer = playerTurn.FirstNamed (QN_MELVIZO_PLAYER_TURN_PREVIOUS_PLAYER);
					if (previousPlayer != null) {
						strt.m_previousPlayer = previousPlayer.BodyText();
					}
				
					XmlElement sideShowEle = playerTurn.FirstNamed (QN_MELVIZO_PLAYERTURN_SIDE_SHOW);
					if (sideShowEle != null) {
						strt.m_showSideShowState = Structs.ShowSideShowState.SIDESHOW_BUTTON;
						
					}

					XmlElement forcedBetShowEle = playerTurn.FirstNamed (QN_MELVIZO_PLAYER_TURN_FORCED_BET_SHOW);
					if (forcedBetShowEle != null) {
						strt.m_showSideShowState = Structs.ShowSideShowState.BET_SHOW_BUTTON;
						
					}
				
					XmlElement dealerMoneyEle = playerTurn.FirstNamed (QN_MELVIZO_PLAYER_TURN_DEALER_MONEY);
					if (dealerMoneyEle != null) {
						strt.m_dealerMoney = System.Convert.ToInt32 (dealerMoneyEle.BodyText ());
					}

					// getchips is checked after needchips, so when both are present the state is
					// GET_CHIPS and m_chipsInfo holds the getchips text.
					XmlElement needChipsEle = playerTurn.FirstNamed (QN_MELVIZO_PLAYERTURN_NEED_CHIPS);
					if (needChipsEle != null) {
						strt.m_chipsState = Structs.ChipsState.NEED_CHIPS;
						strt.m_chipsInfo = needChipsEle.BodyText ();
					} 

					XmlElement getChipsEle = playerTurn.FirstNamed (QN_MELVIZO_PLAYERTURN_GET_CHIPS);
					if (getChipsEle != null) {
						strt.m_chipsState = Structs.ChipsState.GET_CHIPS;
						strt.m_chipsInfo = getChipsEle.BodyText ();
					} 
					// The footer message is read only when the message child also holds
					// show_not_your_turn_message. isMsgDefault is then true exactly when a default
					// child exists. Without that marker, both fields stay unset.
					XmlElement nyt = playerTurn.FirstNamed (QN_MELVIZO_PLAYERTURN_MSG);
					if (nyt != null) {
						XmlElement snytEle = nyt.FirstNamed (QN_MELVIZO_PLAYER_TURN_SHOW_NOT_YOUR_TURN_MESSAGE);
						if (snytEle != null) {
							XmlElement msgStrEle = nyt.FirstNamed (QN_MELVIZO_PLAYERTURN_MSGSTR);
							XmlElement msgDefaultEle = nyt.FirstNamed (QN_MELVIZO_PLAYERTURN_DEFAULT_MSG);						
							if (msgStrEle != null) {
								strt.footerMsg = msgStrEle.BodyText ();
							}
							strt.isMsgDefault = ((msgDefaultEle == null) ? false : true);
						}
					}

					
					// The event fires synchronously here, before ProcessStart has sent the
					// acknowledgement.
					FirePlayerTurnReceived (strt);
					
				}
				return true;
			
			}
			return false;
			
			
		}

		protected virtual void FirePlayerTurnReceived (Structs.NordaVelPlayerTurnStruct strt)
		{
			// Copying the delegate first means a handler removed between the check and the call
			// cannot cause a null dereference.
			var tmp = OnPlayerTurnReceived; 
			if (tmp != null) {
				tmp (this, new GenericEventArgs1<Structs.NordaVelPlayerTurnStruct> (strt)); 
			}
		}
	}
}
