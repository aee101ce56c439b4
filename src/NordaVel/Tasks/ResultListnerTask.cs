/*
 * Claims incoming iq stanzas that carry a query in the broadcast-result namespace and turns each
 * one into a ResultInfo event. HandleStanza checks and queues a matching stanza, then raises
 * OnResultReceived at once with the playerid text. ProcessStart later takes the stanza off the
 * queue and, for type set, answers with an iq result that has the same id. The task keeps cycling,
 * so one instance serves every such stanza.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

using UnityEngine;

namespace NordaVel.Tasks
{
    public class ResultListnerTask : XmppTask
    {
        public event EventHandler<GenericEventArgs1<ResultInfo>> OnResultReceived;


        protected static readonly String NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:broadcast:result";


        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_QUERY = new QName(true,NS_MELVIZO_PLAYER_SPAWN, "query");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ERROR = new QName(true,NS_MELVIZO_PLAYER_SPAWN, "error");
        protected static readonly QName QN_MELVIZO_PLAYER_ID = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "playerid");

       public ResultListnerTask(Task parent) :
            base(parent, HandlerLevel.HL_TYPE)
        {
        }

       public void SendResponseToServer(XmlElement stanza)
       {
           XmlElement response = MakeIqResult(stanza);
           // The id is copied from the request so the server can pair this result with its set.
           response.SetAttr(XmppConstants.QN_ID, stanza.Attr(XmppConstants.QN_ID));
           this.SendStanza(response);
       }
       public override bool HandleStanza(XmlElement stanza)
    {
         try
        {
        if (stanza != null)
        {
            XmlElement pcTag = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);

            // Only iq stanzas with the query child are claimed; returning false leaves anything
            // else to other handlers.
            if (!stanza.Name().Equals(XmppConstants.QN_IQ) || pcTag == null)
            {
                return false;
            }

            // Queued for ProcessStart, which sends the acknowledgement, so the event below fires
            // before that reply goes out.
            this.QueueStanza(stanza);

            Jid jid_ = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            string fromJid = jid_.BareJid.Str();          
            
            if (pcTag != null)
            {
                ResultInfo resultData = new ResultInfo();
                // A missing playerid child gives an empty string, not null.
                resultData.playerIdWon = getValueFromPacket(QN_MELVIZO_PLAYER_ID, pcTag);

                FireDealerMessageReceived(resultData);
              }               
            return true;

        }
          }
            catch (Exception ex)
        {
            // Any exception is logged and the stanza is reported as not handled.
            Debug.LogError(" exceptio cuaght in ResultListnerTask " + ex);
        }

         return false;
    }

    /// <summary>
    /// This method gives the data from the packet
    /// </summary>
    /// <param name="tagName"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    private String getValueFromPacket(QName tagName, XmlElement parent)
    {
        XmlElement child = parent.FirstNamed(tagName);
        if (child != null)
            return child.BodyText();
        else
            return string.Empty;
    }


    protected override TaskState ProcessStart()
    {
        XmlElement stanza = this.NextStanza();
        if (stanza == null)
        {
            return TaskState.STATE_BLOCKED;
        }

        // Only set iqs are acknowledged; other types are taken off the queue without a reply.
        if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
        {
            SendResponseToServer(stanza);
        }
        // Returning STATE_START runs ProcessStart again, which drains the queue and blocks once it
        // is empty.
        return TaskState.STATE_START;
    }

    protected virtual void FireDealerMessageReceived(ResultInfo gds)
    {
        var handler = this.OnResultReceived;
        if (handler != null) handler(this, new GenericEventArgs1<ResultInfo>(gds));
    }


    }
}
