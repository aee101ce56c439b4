/*
 * Represents one game invitation keyed by its table Jid, with sender, sender name, table type,
 * time and boot value as properties that raise PropertyChanged on each set. Invitations order by
 * Time with the newest first. Two invitations count as equal when their table Jids match through
 * BareEquals, so a list can be sorted by recency and searched by table.
 */
using System;
using System.ComponentModel;
using libjingleCSharp.Source.XMPP;

namespace NordaVel.Structs
{
    public class GameInvitationData : INotifyPropertyChanged, IComparable<GameInvitationData>
    {
        Jid tableId_;
        Jid sender_;
        string senderName_;
        string tableType_;
        long time_;
        long bootValue_;

        /// <summary>
        /// Assigning through the TableId property raises PropertyChanged, but no handler can be
        /// attached yet during construction, so nobody is notified.
        /// </summary>
        public GameInvitationData(Jid tableId)
        {
            this.TableId = tableId;
        }

        public Jid TableId
        {
            get
            {
                return tableId_;
            }
            set
            {
                tableId_ = value;
                this.NotifyPropertyChanged("TableId");
            }
        }

        public Jid Sender
        {
            get
            {
                return sender_;
            }
            set
            {
                sender_ = value;
                this.NotifyPropertyChanged("Sender");
            }
        }

        public string SenderName
        {
            get
            {
                return senderName_;
            }
            set
            {
                senderName_ = value;
                this.NotifyPropertyChanged("SenderName");
            }
        }

        public String TableType
        {
            get
            {
                return tableType_;
            }
            set
            {
                tableType_ = value;
                NotifyPropertyChanged("TableType");
            }
        }


        public long Time
        {
            get
            {
                return time_;
            }
            set
            {
                time_ = value;
                NotifyPropertyChanged("Time");
            }
        }

        public long BootValue
        {
            get
            {
                return bootValue_;
            }

            set
            {
                bootValue_ = value;
                NotifyPropertyChanged("BootValue");
            }
        }
        /// <summary>
        /// Orders by descending time, so List.Sort puts later invitations first. With this Time at
        /// 200 and the other at 100 the result is -1, which places this one ahead. A null argument
        /// throws NullReferenceException when its Time is read.
        /// </summary>
        public int CompareTo(GameInvitationData data)
        {
            long time1 = this.time_;
            long time2 = data.Time;
            if (time1 > time2)
            {
                return -1;
            }
            else if (time1 < time2)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            // Equality depends only on the bare table Jid, not on sender or time. If this table id
            // is null the result is false, and a non-null obj of another type makes the cast throw
            // InvalidCastException.
            if (this.tableId_ != null)
            {
                if (this.tableId_.BareEquals(((GameInvitationData)obj).tableId_))
                {
                    return true;
                }
            }

            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        // Raises the PropertyChanged event
        protected void NotifyPropertyChanged(string propertyName)
        {
            // Copies the delegate before the null check so the list that was checked is the one
            // invoked.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
