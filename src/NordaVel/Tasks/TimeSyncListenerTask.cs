namespace NordaVel.Tasks
{
    using libjingleCSharp.Source.talk_base;
    using libjingleCSharp.Source.talk_base.TalkEventArgs;
    using libjingleCSharp.Source.XMLLite;
    using libjingleCSharp.Source.XMPP;
    using System;
    using libjingleCSharp.Interfaces.XMLLite;

    public class TimeSyncListenerTask : XmppTask
    {
        public TimeSyncListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE)
        {

        }
        /// <summary>
        /// This differs from SyncTimeTask's sync2 namespace, so replies to that task's requests
        /// don't match the query checked here.
        /// </summary>
        protected static readonly String NS_NORDAVEL_START = "cryl:iq:time:sync";
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_QUERY = new QName(true, NS_NORDAVEL_START, "query");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ERROR = new QName(true, NS_NORDAVEL_START, "error");
        protected static readonly QName QN_MELVIZO_PLAYER_SERVER_SYNC_TIME = new QName(true, NS_NORDAVEL_START, "serverdt");
        public event EventHandler<GenericEventArgs1<int>> OnTimeSyncReceived;


        public void SendResponseToServer(XmlElement stanza)
        {
            XmlElement response = MakeIqResult(stanza);
            // The result carries the request's id so the server can pair the acknowledgement with
            // what it sent.
            response.SetAttr(XmppConstants.QN_ID, stanza.Attr(XmppConstants.QN_ID));
            SendStanza(response);}

        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                var query = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);
                // Non-iq stanzas and iqs without a query in this namespace are declined. Any iq
                // type passes, not only set.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null)
                {
                    return false;
                }
                QueueStanza(stanza);

                Jid jFrom = new Jid(stanza.Attr(XmppConstants.QN_FROM));

                string strBareJid = jFrom.BareJid.Str();
                
                if (query != null )
                {
                    // An absent or empty serverdt leaves time at 0, and 0 also means no event, so
                    // "1500" fires with 1500 while "0" fires nothing. A non-numeric or
                    // out-of-range value makes int.Parse throw after the stanza is queued.
                    int time = 0;
                    string spawnData = getValueFromPacket(QN_MELVIZO_PLAYER_SERVER_SYNC_TIME, query);
                    if (!string.IsNullOrEmpty(spawnData))
                    {
                        time = int.Parse(spawnData);
                    }
                    
                    if (time != 0)
                        FireTimeSyncReceived(time);
                }
                return true;
            }
            return false;
        }

		private  string getValueFromPacket(QName tagName, XmlElement parent)
		{
		    XmlElement element = parent.FirstNamed(tagName);
		    if (element != null)
		    {
		        return element.BodyText();
		    }
		    return string.Empty;
		}

        protected override TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
                return TaskState.STATE_BLOCKED;
            if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
            {
                SendResponseToServer(stanza);
            }
            // Returning STATE_START re-enters this method for the next queued stanza, and an empty
            // queue blocks until HandleStanza adds one.
            return TaskState.STATE_START;
        }

        protected virtual void FireTimeSyncReceived(int time)
        {
            EventHandler<GenericEventArgs1<int>> handler = OnTimeSyncReceived;

            if (handler != null)
            {
                handler(this, new GenericEventArgs1<int>(time));
            }
        }
    }
}
