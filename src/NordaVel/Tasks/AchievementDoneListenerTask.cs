/*
 * Listens for server-pushed iq stanzas carrying a query in the compachieve namespace, reports the
 * completed achievements they list, and acknowledges each stanza. HandleStanza claims matching
 * stanzas, queues them and parses them at once, so OnPlayerAchievementCompReceived fires before
 * the acknowledgement goes out. ProcessStart later takes queued stanzas one at a time and answers
 * each with an iq result. Stanzas whose type is not set are still acknowledged but raise no event.
 */
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using System;
using System.Collections.Generic;
using UnityEngine;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Tasks
{
    public class AchievementDoneListenerTask : XmppTask
    {
        protected static readonly String NS_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE = "cryl:iq:compachieve";
        protected static readonly QName QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_QUERY = new QName(true, NS_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE, "query");
        protected static readonly QName QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_ACHIEVEMENT = new QName(true, NS_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE, "achievement");
        protected static readonly QName QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_HASH = new QName(true, NS_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE, "googlehash");
        protected static readonly QName QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_ID = new QName(true, NS_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE, "id");
        protected static readonly QName QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_STATUS = new QName(true, NS_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE, "status");

        public AchievementDoneListenerTask(Task parent)
            : base(parent, HandlerLevel.HL_TYPE)
        {
        }

        public event EventHandler<GenericEventArgs1<List<CompleteAchievementInfoStruct>>> OnPlayerAchievementCompReceived;

        /// <summary>
        /// Returning STATE_START instead of finishing keeps the task alive for the next queued
        /// stanza; an empty queue blocks it until HandleStanza queues more.
        /// </summary>
        protected override Task.TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            
          
            SendResponseToServer(stanza);

            return TaskState.STATE_START;
        }

        protected void SendResponseToServer(XmlElement stanza)
        {
            // The result that MakeIqResult builds from the request is sent as the acknowledgement;
            // none of the parsed achievement data goes into it.
            XmlElement response = MakeIqResult(stanza);
            SendStanza(response);
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                var queryTag = stanza.FirstNamed(QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_QUERY);

                // Anything that is not an iq, or has no namespaced query, is declined by returning
                // false so other handlers can take it.
                if ((!stanza.Name().Equals(XmppConstants.QN_IQ) || queryTag == null))
                {   
                    return false;
                }
                // received message
                QueueStanza(stanza);
                ParseResponse(stanza);

                return true;
            }

            return false;
        }


        protected void ParseResponse(XmlElement stanza)
        {
            Debug.LogError("****** Achievement Complete received"); 
            // Only set requests carry achievement data; result or error stanzas routed here
            // produce no event.
            if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
            {
                var query = stanza.FirstNamed(QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_QUERY);

                if (query != null)
                {

                    List<CompleteAchievementInfoStruct> achievementCompleteList = new List<CompleteAchievementInfoStruct>();
                    var achievementTag = query.FirstNamed(QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_ACHIEVEMENT);

                    // Walks the sibling achievement elements in document order; a query with none
                    // of them still fires the event, with an empty list.
                    while (achievementTag !=null)
                    {
                        CompleteAchievementInfoStruct newInfo = new CompleteAchievementInfoStruct();
                        // The googlehash, id and status children are each optional; a missing one
                        // leaves that field as the new struct had it.
                        var hashTag = achievementTag.FirstNamed(QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_HASH);
                        if(hashTag != null)
                        {
                            newInfo.googleHash = hashTag.BodyText();
                            Debug.LogError("****** Achievement Complete received : newInfo.googleHash  : " + newInfo.googleHash);
                        }

                        var idTag = achievementTag.FirstNamed(QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_ID);
						if(idTag != null)
						{
                            newInfo.id = idTag.BodyText();
                            Debug.LogError("****** Achievement Complete received : newInfo.id  : " + newInfo.id);
						}

                        var statusTag = achievementTag.FirstNamed(QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_STATUS);
                        
						if(statusTag != null)
						{
                            newInfo.status = statusTag.BodyText();
						}

                        achievementCompleteList.Add(newInfo);
                        achievementTag = achievementTag.NextNamed(QN_MELVIZO_CARDROYALE_ACHIEVEMENTS_DONE_ACHIEVEMENT);
                    }
                    FireAchievemntCompleteReceived(achievementCompleteList);
                }


            }
           
        }


        protected virtual void FireAchievemntCompleteReceived(List<CompleteAchievementInfoStruct> infoData)
        {
            // Copying the delegate first means a handler that unsubscribes between the null check
            // and the call cannot cause a null invocation.
            EventHandler<GenericEventArgs1<List<CompleteAchievementInfoStruct>>> handler = OnPlayerAchievementCompReceived;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<List<CompleteAchievementInfoStruct>>(infoData));
            }
        }
    }
}
