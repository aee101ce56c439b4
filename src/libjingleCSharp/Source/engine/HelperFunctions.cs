/*
 * Groups small engine helpers: a generator of random codes drawn from a character set, a display
 * formatter for epoch timestamps, and EmptyStringTask, a repeating ping task. Once started, the
 * ping task loops: ProcessStart builds and sends a new ping with a fresh id, HandleStanza queues
 * only a reply that matches that id, and ProcessResponse returns to STATE_START so that the next
 * ping follows.
 */
using System;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using Application = UnityEngine.Application;

namespace libjingleCSharp.Source.engine
{
  public sealed class HelperFunctions
  {
    public HelperFunctions()
    {
    }
    #region For Random Number
    /// <summary>
    /// Each character comes from one cryptographic random byte (0 to 255) taken modulo the set
    /// length; with a ten-character set, byte 237 picks index 7. A length of 0 gives an empty
    /// string, and an empty characterSet makes the modulo throw DivideByZeroException.
    /// </summary>
    public static string GetRandomNumber(int length, string characterSet)
    {
      string sRandomCode = string.Empty;

      int iRandomValue = 0;

      byte[] randomData = new byte[length];
      int iCharactersSetLength = characterSet.Length;

      using (var random = new System.Security.Cryptography.RNGCryptoServiceProvider())
      {
        random.GetBytes(randomData);
      }

      for (int index = 0; index < length; index++)
      {
        iRandomValue = randomData[index];
        iRandomValue %= iCharactersSetLength;
        sRandomCode += characterSet.Substring(iRandomValue, 1);
      }

      return sRandomCode;
    }
    #endregion

    public static string GetTimeFormat(double totalSeconds)
    {
      // totalSeconds counts from the Unix epoch; this DateTime has unspecified kind, so
      // ToLocalTime treats it as UTC and converts it to local time.
      DateTime epzero = new DateTime(1970, 1, 1, 0, 0, 0, 0);
      DateTime ep = epzero.AddSeconds(totalSeconds);
      ep = ep.ToLocalTime();
      DateTime cur = DateTime.Now;

      // Future timestamps are clamped to now, so they show as today.
      if (ep > cur)
        ep = cur;

      DateTime now = DateTime.Now;
      // Only timestamps in the current year get the compact forms; one from 30 December viewed on
      // 2 January falls through to the short date even though it is three days old.
      if (ep.Year == now.Year)
      {
        if (ep.DayOfYear == now.DayOfYear)
        {
          return ep.ToShortTimeString();
        }
        // One to six days earlier gives a two-letter weekday plus the time: Monday becomes Mo,
        // followed by the short time.
        if (now.DayOfYear - ep.DayOfYear < 7)
        {
          return ep.DayOfWeek.ToString().Substring(0, 2) +
            " " + ep.ToShortTimeString();
        }
        // Older dates from this year show the day and a hardcoded English month abbreviation, such
        // as 5 Mar followed by the time.
        switch (ep.Month)
        {
          case 1:
            return ep.Day.ToString() + " Jan " + ep.ToShortTimeString();
          case 2:
            return ep.Day.ToString() + " Feb " + ep.ToShortTimeString();
          case 3:
            return ep.Day.ToString() + " Mar " + ep.ToShortTimeString();
          case 4:
            return ep.Day.ToString() + " Apr " + ep.ToShortTimeString();
          case 5:
            return ep.Day.ToString() + " May " + ep.ToShortTimeString();
          case 6:
            return ep.Day.ToString() + " Jun " + ep.ToShortTimeString();
          case 7:
            return ep.Day.ToString() + " Jul " + ep.ToShortTimeString();
          case 8:
            return ep.Day.ToString() + " Aug " + ep.ToShortTimeString();
          case 9:
            return ep.Day.ToString() + " Sep " + ep.ToShortTimeString();
          case 10:
            return ep.Day.ToString() + " Oct " + ep.ToShortTimeString();
          case 11:
            return ep.Day.ToString() + " Nov " + ep.ToShortTimeString();
          case 12:
            return ep.Day.ToString() + " Dec " + ep.ToShortTimeString();
          default:
            return ep.ToShortDateString();
        }
      }
      return ep.ToShortDateString();
    }
  }

  /// <summary>
  /// Keepalive ping: an iq "get" with a melvizo:ping query sent to an empty jid. Each ProcessStart
  /// flips actual. On one pass the reply is awaited for 15 seconds; on the next a ping is sent with
  /// a 30-second timeout and its reply is ignored.
  /// </summary>
  public class EmptyStringTask : XmppTask
  {
    /// <summary>
    /// Id of the latest ping; HandleStanza accepts only a reply that carries this id.
    /// </summary>
    private string last_id;
    private XmlElement stanza_;
    /// <summary>
    /// Starts as false, so the first ProcessStart pass sets it to true and waits 15 seconds for the
    /// reply.
    /// </summary>
    private bool actual;

    public EmptyStringTask(XmppClient parent)
      : base(parent, HandlerLevel.HL_SINGLE)
    {
        actual = false;
      set_timeout_seconds(15);
    }

    /// <summary>
    /// Static counter shared by all instances, giving "melvizo_ping0", "melvizo_ping1" and so on.
    /// </summary>
    public string NextId()
    {
      System.Text.StringBuilder buf = new
          System.Text.StringBuilder("melvizo_ping");
      buf.Append(m_nextId++);
      return buf.ToString();
    }

    public XmppReturnStatus SendEmptyString()
    {
      if (GetState() != TaskState.STATE_INIT)
      {
        // Valid only while the task is still in STATE_INIT.
        return XmppReturnStatus.XMPP_RETURN_BADSTATE;
      }

      Jid bstJid = new Jid(XmlConstants.STR_EMPTY);
      last_id = NextId();

      XmlElement iq = MakeIq("get", bstJid, last_id);
      // Insert Query element.
      iq.AddElement(new XmlElement(QN_MELVIZO_PING, true));
      // ProcessStart rebuilds stanza_ with a new id on each pass, so this stanza and its id are
      // replaced once the task runs.
      stanza_ = iq;

      return XmppReturnStatus.XMPP_RETURN_OK;
    }
    override protected TaskState ProcessStart()
    {
        actual = !actual;
        if (!actual)
        {
            set_timeout_seconds(30);
        }
        else
        {
            set_timeout_seconds(15);
        }

        Jid bstJid = new Jid(XmlConstants.STR_EMPTY);
        // A new id for each ping means that a late reply to an earlier ping no longer matches
        // last_id.
        last_id = NextId();

        XmlElement iq = MakeIq("get", bstJid, last_id);
        // Insert Query element.
        iq.AddElement(new XmlElement(QN_MELVIZO_PING, true));
        stanza_ = iq;

        if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
    {
      return TaskState.STATE_ERROR;

    }
    return TaskState.STATE_RESPONSE;
}
    override protected TaskState ProcessResponse()
    {
      XmlElement stanza = NextStanza();
      if (stanza == null)
      {
        return TaskState.STATE_BLOCKED;
      }
      // Returning to STATE_START sends the next ping instead of finishing the task.
      return TaskState.STATE_START;
    }
    public override bool HandleStanza(XmlElement stanza)
    {
        // On a pass where actual is false, every stanza is refused, so nothing is queued for
        // ProcessResponse.
        if (!actual)
            return false;
      Jid bstJid = new Jid(XmlConstants.STR_EMPTY);
      if (!MatchResponseIq(stanza, bstJid, last_id))
      {
        return false;
      }

      QueueStanza(stanza);
      return true;
    }
    public virtual TaskState OnTimeOut()
    {
        // On the non-awaiting pass the ping starts over; on the awaiting pass, a missed reply
        // raises Error and ends the task.
        if (!actual)
            return TaskState.STATE_START;
      SignalError(EventArgs.Empty);
      return TaskState.STATE_DONE;
    }

    public event EventHandler Error;

    protected virtual void SignalError(EventArgs e)
    {
      if (Error != null)
      {
        Error(this, e);
      }
    }
    /// <summary>
    /// Declared above QN_MELVIZO_PING because static initializers run in textual order; placed
    /// after it, the QName would be built with a null namespace.
    /// </summary>
    private static string ns_melvizo_ping = "melvizo:ping";
    public static QName QN_MELVIZO_PING =
      new QName(true, ns_melvizo_ping, "query");

    static int m_nextId = 0;

  }

  public class InsecurePasswordImpl
  {
      public InsecurePasswordImpl()
      {
      }
  }
}
