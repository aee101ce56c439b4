/*
 * Defines the plain data carriers the engine passes between tasks and signals. They include a
 * general struct of a Jid, strings, flags and lists; contact, friend and gender helpers; message,
 * SMS, gateway and call-log records; an ordered key-value list; a UDP read result; and a chain of
 * MessageData classes carrying one to eight typed values. Most types only hold fields set by their
 * constructors. The few with behaviour are GenderParser, which maps text to Gender;
 * MessagingContactInfo, whose equality and hash both use its two numbers; FriendInfo's money
 * parsing; and MelvizoMap's lazily created list with linear lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using libjingleCSharp.Source.XMPP;
namespace libjingleCSharp.Source.engine
{
    public struct GenericStrt
    {
        public Jid m_jid;
        public string m_str1;
        public string m_str2;
        public string m_str3;
        public string m_str4;
        public string m_str5;
        public string m_str6;
        public string m_str7;
        public bool m_bool;
        public double timestamp;
        public int m_int;
        public List<BasicContactInfo> m_vec1;
        public List<BasicContactInfo> m_vec2;
        public List<string> m_vecMsgIds;
        /// <summary>
        /// Assigns every field because a struct constructor must assign all fields before it
        /// returns, and the lists start empty so callers can add to them at once. A
        /// default(GenericStrt) skips this constructor and leaves the lists null.
        /// </summary>
        public GenericStrt(Jid jid, string str1, string str2)
        {
            m_jid = jid;
            m_str1 = str1;
            m_str2 = str2;
            m_str3 = null;
            m_str4 = null;
            m_str5 = null;
            m_str6 = null;
            m_str7 = null;
            m_bool = false;
            timestamp = 0;
            m_int = 0;
            m_vec1 = new List<BasicContactInfo>();
            m_vec2 = new List<BasicContactInfo>();
            m_vecMsgIds = new List<string>();
        }
    }
    public struct BasicContactInfo
    {
        /// <summary>
        /// Leaves name as an empty string, not null, when only the item is known.
        /// </summary>
        public BasicContactInfo(string it)
        {
            item = it;
            name = string.Empty;
        }

        public BasicContactInfo(string it, string name)
        {
            item = it;
            this.name = name;
        }

        public string item;
        public string name;
    }

    public class FriendInfo
    {
        public FriendInfo(string name, string fbId, string jabberId, string hash, string status, Gender gender)
        {
            name_ = name;
            fbId_ = fbId;
            Status = status;
            jabberId_ = jabberId;
            vcardhash_ = hash;
            Gender = gender;
        }

        /// <summary>
        /// Same as the constructor above, except that gender arrives as text and goes through
        /// GenderParser. So "F" gives Gender.Female and an unrecognised value gives Gender.Unknown.
        /// </summary>
        public FriendInfo(string name, string fbId, string jabberId, string hash, string status, string gender)
        {
            name_ = name;
            fbId_ = fbId;
            Status = status;
            jabberId_ = jabberId;
            vcardhash_ = hash;
            Gender = GenderParser.GetGenderFromString(gender);
        }


        public Gender Gender { get; set; }

        /// <summary>
        /// Neither constructor sets Money, so it starts at 0 until SetMoney runs.
        /// </summary>
        public long Money { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// long.TryParse writes 0 to money when parsing fails, so "1500" stores 1500 while "abc",
        /// an empty string or null store 0. The value then passes through the long overload, so a
        /// subclass overriding that overload sees both paths.
        /// </summary>
        public virtual void SetMoney(string moneyStr)
        {
            long money = 0;
            long.TryParse(moneyStr, out money);
            SetMoney(money);
        }

        public virtual void SetMoney(long money)
        {
            this.Money = money;
        }

        public string name_;
        public string fbId_;
        /// <summary>
        /// Not set by either constructor, so it stays null until assigned directly.
        /// </summary>
        public string facebookId_;
        public string jabberId_;
        public string vcardhash_;
    }

    public static class GenderParser
    {
        public static Gender GetGenderFromString(string value)
        {
            Gender gender = Gender.Unknown;
            if (string.IsNullOrEmpty(value))
                return gender;

            // Lower-casing first makes the match case-insensitive, so "Male", "M" and "male" all
            // map to Male. ToLower uses the current culture.
            value = value.ToLower();
            switch (value)
            {
                case "male":
                case "m":
                    {
                        gender = Gender.Male;
                        break;
                    }
                case "female":
                case "f":
                    {
                        gender = Gender.Female;
                        break;
                    }

            }

            // Values outside the four accepted spellings, such as "x" or "woman", fall through the
            // switch and return Unknown.
            return gender;
        }
    }
    public class MessagingContactInfo : IEquatable<MessagingContactInfo>
    {
        public MessagingContactInfo(string no, string origNo)
        {
            MNumber = no;
            OrigNumber = origNo;
        }

        public string MNumber { get; set; }
        public string OrigNumber { get; set; }

        /// <summary>
        /// Equality needs both numbers to match. GetHashCode combines the same two numbers, so
        /// equal instances hash alike.
        /// </summary>
        public bool Equals(MessagingContactInfo other)
        {
            return this.MNumber == other.MNumber && this.OrigNumber == other.OrigNumber;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // The type check comes before the cast, so the cast below never yields null and
            // Equals(MessagingContactInfo) always receives an instance.
            if (!(obj is MessagingContactInfo))
            {
                return false;
            }
            return this.Equals(obj as MessagingContactInfo);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap instead of throwing on overflow. A null
            // number contributes 0, so with both numbers null the hash is (17 × 31 + 0) × 31 + 0 =
            // 16337.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (MNumber == null ? 0 : MNumber.GetHashCode());
                hash = hash * 31 + (OrigNumber == null ? 0 : OrigNumber.GetHashCode());
                return hash;
            }
        }
    }


    public struct GroupItemStruct
    {
        public GroupItemStruct(string group, string item, string itemLabel)
        {
            m_group = group;
            m_item = item;
            m_itemLabel = itemLabel;
        }

        public string m_group;
        public string m_item;
        public string m_itemLabel;
    }

    public struct MessagingMessageStruct
    {
        /// <summary>
        /// Single-recipient form: toId goes to iId and iStrtList starts empty. The three times
        /// arrive in the order pending, sending, delivery.
        /// </summary>
        public MessagingMessageStruct(string toId, string clientMessageId, string serverMessageId, MESSAGE_DELIVERY_STATUS messageStatus, string messageContent, MESSAGE_DIRECTION messageType, double messagePendingTime, double messageSendingTime, double messageDeliveryTime)
        {
            iId = toId;
            iClientMessageId = clientMessageId;
            iServerMessageId = serverMessageId;
            iMessageStatus = messageStatus;
            iMessageContent = messageContent;
            iMessageType = messageType;
            iMessageSendingTime = messageSendingTime;
            iMessagePendingTime = messagePendingTime;
            iMessageDeliveryTime = messageDeliveryTime;
            iStrtList = new List<BasicContactInfo>();
        }


        /// <summary>
        /// Multi-recipient form: the caller's list reference is stored as given, and iId is empty.
        /// </summary>
        public MessagingMessageStruct(List<BasicContactInfo> iStrtList, string clientMessageId, string serverMessageId, MESSAGE_DELIVERY_STATUS messageStatus, string messageContent, MESSAGE_DIRECTION messageType, double messagePendingTime, double messageSendingTime, double messageDeliveryTime)
        {
            iId = string.Empty;
            iClientMessageId = clientMessageId;
            iServerMessageId = serverMessageId;
            iMessageStatus = messageStatus;
            iMessageContent = messageContent;
            iMessageType = messageType;
            iMessageSendingTime = messageSendingTime;
            iMessagePendingTime = messagePendingTime;
            iMessageDeliveryTime = messageDeliveryTime;
            this.iStrtList = iStrtList;
        }


        public string iId;
        public string iMessageContent;
        public MESSAGE_DIRECTION iMessageType;
        public MESSAGE_DELIVERY_STATUS iMessageStatus;
        public string iClientMessageId;
        public string iServerMessageId;
        public double iMessagePendingTime;
        public double iMessageSendingTime;
        public double iMessageDeliveryTime;
        public List<BasicContactInfo> iStrtList;

        /// <summary>
        /// Only "to" maps to RECEIVED_MESSAGE; "from" and every other value, including null, map to
        /// SENT_MESSAGE.
        /// </summary>
        public static MESSAGE_DIRECTION GetMessageType(string type)
        {
            if (type == "to")
                return MESSAGE_DIRECTION.RECEIVED_MESSAGE;
            else if (type == "from")
                return MESSAGE_DIRECTION.SENT_MESSAGE;
            else
                return MESSAGE_DIRECTION.SENT_MESSAGE;
        }
    }

    public class SipLogStruct
    {
        /// <summary>
        /// The duration argument comes before the number, although the fields list the number
        /// before the duration.
        /// </summary>
        public SipLogStruct(string stTime, string dur, string num, bool in_)
        {
            m_stTimeStr = stTime;
            m_numberStr = num;
            m_durationStr = dur;
            m_in = in_;
        }

        string m_stTimeStr;
        string m_numberStr;
        string m_durationStr;
        bool m_in;

    }
    public class FormEleInfo
    {
        public FormEleInfo()
        {
            
        }
        public string iType;
        public string iVar;
        public string iLabel;
        public string iValue;
    }
    public struct MelvizoPairStrt
    {
        public MelvizoPairStrt(string key, string val)
        {
            m_Key = key;
            m_Val = val;
        }

        public string m_Key;
        public string m_Val;
    }

    public struct MelvizoMap
    {
        /// <summary>
        /// Created on the first push_back. Because this is a struct, a copy made after that shares
        /// the same list, while a copy made before it gets its own list on its first push_back.
        /// </summary>
        List<MelvizoPairStrt> m_settings;

        public int size()
        {
            if (m_settings == null)
                return 0;
            return m_settings.Count;
        }

        /// <summary>
        /// Indexes the list directly, so i must be in 0..size()-1 and the map must already have an
        /// entry.
        /// </summary>
        public string GetKey(int i)
        {
            return m_settings[i].m_Key;
        }

        public string GetVal(int i)
        {
            return m_settings[i].m_Val;
        }

        public void GetAt(int i, out string key, out string val)
        {
            key = m_settings[i].m_Key;
            val = m_settings[i].m_Val;
        }

        /// <summary>
        /// Appends without checking for an existing key, so duplicate keys can be stored.
        /// </summary>
        public void push_back(string key, string val)
        {
            if (m_settings == null)
                m_settings = new List<MelvizoPairStrt>();
            m_settings.Add(new MelvizoPairStrt(key, val));
        }

        /// <summary>
        /// A linear scan returns the index of the first entry with an equal key, or -1 when the map
        /// is empty or has no such key. With duplicate keys, later entries are never found: after
        /// push_back("a","1") and push_back("a","2"), find("a") returns 0.
        /// </summary>
        public int find(string key)
        {
            if (m_settings == null)
                return -1;
            for (int index = m_settings.Count, i = 0; i < index; ++i)
            {
                if (m_settings[i].m_Key == key)
                    return i;
            }
            return -1;
        }
    }

    public struct SipGatewayItemStruct
    {
        public SipGatewayItemStruct(string name, string jid)
        {
            m_jid = jid;
            m_name = name;
        }

        /// <summary>
        /// Copies both fields, giving the same result as plain struct assignment.
        /// </summary>
        public SipGatewayItemStruct(SipGatewayItemStruct strt)
        {
            m_jid = strt.m_jid;
            m_name = strt.m_name;
        }

        public string m_jid;
        public string m_name;
    }

    public struct SmsMessageStruct
    {
        public SmsMessageStruct(Jid inJid, string inTo, string inMessage)
        {
            iJid = inJid;
            iTo = inTo;
            iMessage = inMessage;
        }

        public Jid iJid;
        public string iTo;
        public string iMessage;
    };

    public class UdpSocketReadEvent
    {
        private byte[] data_;
        private ushort port_;
        private int ip_;
        private string host_;

        /// <summary>
        /// Leaves every field at its default; callers fill in the event through the internal
        /// setters.
        /// </summary>
        public UdpSocketReadEvent() { }

        private UdpSocketReadEvent(byte[] data, int ip, ushort port, string host)
        {
            data_ = data;
            port_ = port;
            ip_ = ip;
            host_ = host;
        }

        /// <summary>
        /// Returns and stores the array reference itself, so later changes to the array are visible
        /// through the event.
        /// </summary>
        internal byte[] Data
        {
            get { return data_; }
            set { data_ = value; }
        }

        internal int IP
        {
            get { return ip_; }
            set { ip_ = value; }
        }

        internal ushort Port
        {
            get { return port_; }
            set { port_ = value; }
        }

        internal string Host
        {
            get { return host_; }
            set { host_ = value; }
        }
    }

    

    /// <summary>
    /// Each GenericMessageN adds one typed value to the class before it. Its constructor passes the
    /// earlier values to the base and stores its own, so GenericMessage3&lt;int, string, bool&gt;
    /// exposes Data, Data2 and Data3.
    /// </summary>
    public class GenericMessage1<T> : MessageData
    {
        public GenericMessage1(T data)
        {
            Data = data;
        }

        /// <summary>
        /// The protected setter keeps the values fixed for outside code once constructed; only
        /// subclasses can change them.
        /// </summary>
        public T Data { get; protected set; }
    }

    public class GenericMessage2<T1, T2> : GenericMessage1<T1>
    {
        public GenericMessage2(T1 data1, T2 data2) : base(data1)
        {
            Data2 = data2;
        }

        public T2 Data2 { get; protected set; }
    }

    public class GenericMessage3<T1, T2, T3> : GenericMessage2<T1, T2>
    {
        public GenericMessage3(T1 data1, T2 data2, T3 data3) : base(data1, data2)
        {
            Data3 = data3;
        }

        public T3 Data3 { get; protected set; }
    }

    public class GenericMessage4<T1, T2, T3, T4> : GenericMessage3<T1, T2, T3>
    {

        public GenericMessage4(T1 data1, T2 data2, T3 data3, T4 data4) : base(data1, data2, data3)
        {
            Data4 = data4;
        }

        public T4 Data4 { get; protected set; }
    }

    public class GenericMessage5<T1, T2, T3, T4, T5> : GenericMessage4<T1, T2, T3, T4>
    {
        public GenericMessage5(T1 data1, T2 data2, T3 data3, T4 data4, T5 data5) : base(data1, data2, data3, data4)
        {
            Data5 = data5;
        }

        public T5 Data5 { get; protected set; }
    }

    public class GenericMessage6<T1, T2, T3, T4, T5, T6> : GenericMessage5<T1, T2, T3, T4, T5>
    {
        public GenericMessage6(T1 data1, T2 data2, T3 data3, T4 data4, T5 data5, T6 data6) : base(data1, data2, data3, data4, data5)
        {
            Data6 = data6;
        }
        public T6 Data6 { get; protected set; }
    }

    public class GenericMessage7<T1, T2, T3, T4, T5, T6, T7> : GenericMessage6<T1, T2, T3, T4, T5, T6>
    {

        public GenericMessage7(T1 data1, T2 data2, T3 data3, T4 data4, T5 data5, T6 data6, T7 data7) : base(data1, data2, data3, data4, data5, data6)
        {
            Data7 = data7;
        }

        public T7 Data7 { get; protected set; }
    }

    public class GenericMessage8<T1, T2, T3, T4, T5, T6, T7, T8> : GenericMessage7<T1, T2, T3, T4, T5, T6, T7>
    {

        public GenericMessage8(T1 data1, T2 data2, T3 data3, T4 data4, T5 data5, T6 data6, T7 data7, T8 data8) : base(data1, data2, data3, data4, data5, data6, data7)
        {
            Data8 = data8;
        }

        /// <summary>
        /// Eighth and last value in the chain, so GenericMessage8 exposes Data through Data8.
        /// </summary>
        public T8 Data8 { get; protected set; }
    }
}
