/*
 * Listens for broadcast play-again iq stanzas and raises OnPlayAgain with the sender's Jid and the
 * id of the requesting player. HandleStanza accepts any iq with the playagain query child, queues
 * it and fires the event right away. ProcessStart later acknowledges each queued stanza with an iq
 * result, whatever its type. It loops until the queue is empty.
 */
using System;
using libjingleCSharp;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

public class PlayAgainListenerTask : XmppTask
{
    #region Constructors
    public PlayAgainListenerTask(Task parent)
        : base(parent, HandlerLevel.HL_TYPE)
    {
    }
    #endregion

    #region Event Definition
    public event
        EventHandler<GenericEventArgs2<Jid, string>> OnPlayAgain;
    // the given player is requesting to play again
    #endregion

    #region Protected Static members
    protected static readonly string NS_PLAY_AGAIN = "cryl:iq:broadcast:playagain";
    protected static readonly QName QN_PLAY_AGAIN_QUERY = new QName(true, NS_PLAY_AGAIN, "query");
    protected static readonly QName QN_PLAY_AGAIN_PLAYER_ID = new QName(true, NS_PLAY_AGAIN, "playerid");
    #endregion

    #region XmppTask Overrides
    /// <summary>
    /// STATE_START makes the task run again for the next queued stanza; STATE_BLOCKED waits for
    /// more to arrive.
    /// </summary>
    protected override TaskState ProcessStart()
    {
        XmlElement stanza = NextStanza();
        if (stanza == null)
        {
            return TaskState.STATE_BLOCKED;
        }
        // confirm the play again request to server
        SendResponseToServer(stanza);
        return TaskState.STATE_START;
    }

    public void SendResponseToServer(XmlElement stanza)
    {
        XmlElement iqMsg = MakeIqResult(stanza);
        SendStanza(iqMsg);
    }

    public override bool HandleStanza(XmlElement stanza)
    {
        if (stanza != null)
        {
            XmlElement query = stanza.FirstNamed(QN_PLAY_AGAIN_QUERY);
            // Requires both an iq element and a playagain query child; anything else returns false
            // and is not queued.
            if (stanza.Name().Equals(XmppConstants.QN_IQ) && query != null)
            {
                QueueStanza(stanza);
                parseResponse(stanza);
                return true;
            }
            return false;
        }
        return false;
    }

    protected void parseResponse(XmlElement stanza)
    {
        XmlElement queryParent = stanza.FirstNamed(QN_PLAY_AGAIN_QUERY);
        if (queryParent == null) return;
        Jid from;
        // The from attribute is passed to the event as the table Jid.
        from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
        XmlElement comingPlayerId = queryParent.FirstNamed(QN_PLAY_AGAIN_PLAYER_ID);
        string player = null;   // set null if no player is there in message, so its received from table
        if (comingPlayerId != null)
        {
            player = comingPlayerId.BodyText();   // get the player if different from table
        }

        FirePlayAgainEvent(from, player);
    }
    #endregion

        #region events definition
        protected virtual void FirePlayAgainEvent(Jid tableId, string player)
        {
            // Copying the delegate to a local avoids a race with a subscriber leaving between the
            // check and the call.
            EventHandler<GenericEventArgs2<Jid, string>> oldEvent = OnPlayAgain;
            if (oldEvent != null)
            {
                oldEvent(this, new GenericEventArgs2<Jid, string>(tableId, player));
            }
        }
        #endregion
}
