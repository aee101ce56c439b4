/*
 * Listens for IQ stanzas whose query is in the "cryl:iq:updateseat" namespace, acknowledges each
 * with an IQ result, and turns the payload into one of two events. If the query holds a leave
 * element, OnTableLeaveReceived is raised with the table and the leaving player. Otherwise any
 * seat element is read into a SeatInfoStruct, a kill element adds a message and sets a flag, and
 * OnTableSeatUpdateReceived is raised. HandleStanza queues the stanza and fires the event at once.
 * ProcessStart drains the queue on later runs and sends one acknowledgement per pass.
 */
using System;
using System.Linq;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class TableUpdateListenerTask : XmppTask
    {
        protected static readonly String NS_MELVIZO_TABLEUPDATE = "cryl:iq:updateseat";
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_QUERY = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "query");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_SEAT = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "seat");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_LEAVE = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "leave");
        /// <summary>
        /// The index and event QNames use an empty namespace because they name unqualified
        /// attributes of the seat element, unlike the namespaced child elements around them.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_INDEX = new QName(true, String.Empty, "index");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_EVENT = new QName(true, String.Empty, "event");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_PLAYER = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "player");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_PLAYER_NAME = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "name");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_MONEY = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "money");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_GEMS = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "gems");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_RANK = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "rank");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_LEVEL = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "level");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_TOTALCHIPS = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "totalchips");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_KILL = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "kill");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_KILL_TABLE_MSG = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "table_kill_msg");
        protected static readonly QName QN_MELVIZO_TABLEUPDATE_TIMEDOUT = new QName(true, TableUpdateListenerTask.NS_MELVIZO_TABLEUPDATE, "timedout");

        public TableUpdateListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }

        /// <summary>
        /// Args are the table id and the body text of the leave element.
        /// </summary>
        public event EventHandler<GenericEventArgs2<String, String>> OnTableLeaveReceived;
        /// <summary>
        /// Args are the table id, the seat details as parsed, and whether the query carried a kill
        /// element.
        /// </summary>
        public event EventHandler<GenericEventArgs3<String, SeatInfoStruct, bool>> OnTableSeatUpdateReceived;

        protected override Task.TaskState ProcessStart()
        {
            // Each run handles one queued stanza. None blocks the task; otherwise the stanza is
            // acknowledged and STATE_START schedules another pass.
            XmlElement next = NextStanza();
            if (next == null)
            {
                return Task.TaskState.STATE_BLOCKED;
            }
            SendResponseToServer(next);
            return Task.TaskState.STATE_START;
        }

        protected void SendResponseToServer(XmlElement stanza)
        {
            XmlElement response = MakeIqResult(stanza);
            SendStanza(response);
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement query = stanza.FirstNamed(QN_MELVIZO_TABLEUPDATE_QUERY);
                // Rejects anything that is not an iq or lacks the query, returning false so other
                // handlers may claim it.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null) { return false; }
                // Queued before parsing, so the acknowledgement goes out whichever event is
                // raised, and even when no one subscribes.
                QueueStanza(stanza);
                Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                // Bare JID of the sender: "room7@tables/x" gives the table id "room7@tables".
                String tableId = from.BareJid.Str();
                bool killtable = false;
                if (query != null)
                {
                    // A leave element takes precedence. When it is present, seat and kill content
                    // in the same query is not read.
                    XmlElement leave = query.FirstNamed(QN_MELVIZO_TABLEUPDATE_LEAVE);
                    if (leave != null)
                    {
                        String player = leave.BodyText();
                        FireTableLeaveReceived(tableId, player);
                    }
                    else
                    {
                        XmlElement seatIndex = query.FirstNamed(QN_MELVIZO_TABLEUPDATE_SEAT);
                        // The item starts with default values, and only fields with a matching
                        // attribute or child element are set. A query with neither seat nor kill
                        // still fires an update, carrying the defaults and false.
                        SeatInfoStruct item = new SeatInfoStruct();
                        if (seatIndex != null)
                        {
                            if (seatIndex.HasAttr(QN_MELVIZO_TABLEUPDATE_INDEX))
                            {
                                // Convert.ToInt32 parses the attribute text. Non-integer text
                                // throws out of HandleStanza after the stanza is queued but before
                                // any event is raised.
                                item.m_index = Convert.ToInt32(seatIndex.Attr(QN_MELVIZO_TABLEUPDATE_INDEX));
                            }
                            if (seatIndex.HasAttr(QN_MELVIZO_TABLEUPDATE_EVENT))
                            {
                                item.m_event = seatIndex.Attr(QN_MELVIZO_TABLEUPDATE_EVENT);
                            }
                            // Player, name, money, gems, level and rank are children of the seat
                            // element, each copied as raw body text with no parsing.
                            XmlElement jid = seatIndex.FirstNamed(QN_MELVIZO_TABLEUPDATE_PLAYER);
                            if (jid != null)
                            {
                                item.m_playerJid = jid.BodyText();
                            }

                            XmlElement name = seatIndex.FirstNamed(QN_MELVIZO_TABLEUPDATE_PLAYER_NAME);
                            if (name != null)
                            {
                                item.m_playerName = name.BodyText();
                            }

                            XmlElement money = seatIndex.FirstNamed(QN_MELVIZO_TABLEUPDATE_MONEY);
                            if (money != null)
                            {
                                item.m_money = money.BodyText();
                            }

                            XmlElement gems = seatIndex.FirstNamed(QN_MELVIZO_TABLEUPDATE_GEMS);
                            if (gems != null)
                            {
                                item.m_gems = gems.BodyText();
                            }

                            XmlElement level = seatIndex.FirstNamed(QN_MELVIZO_TABLEUPDATE_LEVEL);
                            if (level != null)
                            {
                                item.m_level = level.BodyText();
                            }

                            XmlElement rank = seatIndex.FirstNamed(QN_MELVIZO_TABLEUPDATE_RANK);
                            if (rank != null)
                            {
                                item.m_rank = rank.BodyText();
                            }
                        }
                        // The kill element is looked up on the query, not on the seat, so it is
                        // honoured whether or not a seat element exists.
                        XmlElement killNode = query.FirstNamed(QN_MELVIZO_TABLEUPDATE_KILL);
                        if (killNode != null)
                        {
                            item.m_killMessage = killNode.BodyText();
                            killtable = true;
                        }
                        FireTableUpdateReceived(tableId, item, killtable);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Virtual, so a subclass can intercept leave notifications. The local copy keeps the null
        /// check and the invoke on the same delegate.
        /// </summary>
        protected virtual void FireTableLeaveReceived(String tableId, String player)
        {
            EventHandler<GenericEventArgs2<String, String>> h = this.OnTableLeaveReceived;
            if (h != null)
            {
                h(this, new GenericEventArgs2<String, String>(tableId, player));
            }
        }

        /// <summary>
        /// Raises the seat update with the item as built above; the same local-copy pattern guards
        /// against handlers changing between check and call.
        /// </summary>
        protected virtual void FireTableUpdateReceived(String tableId, SeatInfoStruct item, bool killtable)
        {
            EventHandler<GenericEventArgs3<String, SeatInfoStruct, bool>> h = this.OnTableSeatUpdateReceived;
            if (h != null)
            {
                h(this, new GenericEventArgs3<String, SeatInfoStruct, bool>(tableId, item, killtable));
            }
        }
    }
}
