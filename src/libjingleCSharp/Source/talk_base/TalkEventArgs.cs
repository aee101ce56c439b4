/*
 * Event-argument classes that carry one to seven values, or the fields of a chat message, a plain
 * message, a logout, a stream log entry or a subscription change, to the handlers of .NET events.
 * Each class only stores what its constructor is given, or what the raiser assigns to its public
 * fields, and checks nothing. GenericEventArgs1 to GenericEventArgs4 only forward to the
 * unnumbered class of the same arity. GenericEventArgs5 and GenericEventArgs7 derive straight from
 * EventArgs and hold their own fields.
 */
using System;
using libjingleCSharp.Source.engine;
using libjingleCSharp.Source.XMPP;

namespace libjingleCSharp.Source.talk_base.TalkEventArgs
{
	// The numbered classes derive from the unnumbered ones, so a handler written for
	// GenericEventArgs<T> can be attached to an event of GenericEventArgs1<T>.
	public class GenericEventArgs<T> : EventArgs
	{
		/// <summary>
		/// Public and writable: every handler of one raise gets the same instance, so a handler
		/// that assigns it changes what the handlers after it read.
		/// </summary>
		public T data_;
		public GenericEventArgs(T data) { data_ = data; }
	}

	public class GenericEventArgs1<T> : GenericEventArgs<T>
	{
		public GenericEventArgs1(T data) : base(data) { }
	}

	/// <summary>
	/// Not related by inheritance to the one-value class, so a handler must be typed for this exact
	/// arity.
	/// </summary>
	public class GenericEventArgs<T1, T2> : EventArgs
	{
		public T1 data1_;
		public T2 data2_;
		public GenericEventArgs(T1 data1, T2 data2) { data1_ = data1; data2_ = data2; }
	}

	public class GenericEventArgs2<T1, T2> : GenericEventArgs<T1, T2>
	{
		public GenericEventArgs2(T1 data1, T2 data2) : base(data1, data2) { }
	}

	public class GenericEventArgs<T1, T2, T3> : EventArgs
	{
		public T1 data1_;
		public T2 data2_;
		public T3 data3_;
		public GenericEventArgs(T1 data1, T2 data2, T3 data3) { data1_ = data1; data2_ = data2; data3_ = data3; }
	}

	public class GenericEventArgs3<T1, T2, T3> : GenericEventArgs<T1, T2, T3>
	{
		public GenericEventArgs3(T1 data1, T2 data2, T3 data3) : base(data1, data2, data3) { }
	}

	public class GenericEventArgs<T1, T2, T3, T4> : EventArgs
	{
		public T1 data1_;
		public T2 data2_;
		public T3 data3_;
		public T4 data4_;
		public GenericEventArgs(T1 data1, T2 data2, T3 data3, T4 data4) { data1_ = data1; data2_ = data2; data3_ = data3; data4_ = data4; }
	}

	public class GenericEventArgs4<T1, T2, T3, T4> : GenericEventArgs<T1, T2, T3, T4>
	{
		public GenericEventArgs4(T1 data1, T2 data2, T3 data3, T4 data4) : base(data1, data2, data3, data4) { }
	}

	/// <summary>
	/// No unnumbered five-value class exists, so a handler for this event must name
	/// GenericEventArgs5 itself.
	/// </summary>
	public class GenericEventArgs5<T1, T2, T3, T4, T5> : EventArgs
	{
		public T1 data1_;
		public T2 data2_;
		public T3 data3_;
		public T4 data4_;
		public T5 data5_;
		public GenericEventArgs5(T1 data1, T2 data2, T3 data3, T4 data4, T5 data5) { data1_ = data1; data2_ = data2; data3_ = data3; data4_ = data4; data5_ = data5; }
	}

	/// <summary>
	/// There is no six-value class; this one and GenericEventArgs5 share no base but EventArgs.
	/// </summary>
	public class GenericEventArgs7<T1, T2, T3, T4, T5, T6, T7> : EventArgs
	{
		public T1 data1_;
		public T2 data2_;
		public T3 data3_;
		public T4 data4_;
		public T5 data5_;
		public T6 data6_;
		public T7 data7_;
		public GenericEventArgs7(T1 data1, T2 data2, T3 data3, T4 data4, T5 data5, T6 data6, T7 data7)
		{
			data1_ = data1; data2_ = data2; data3_ = data3; data4_ = data4; data5_ = data5; data6_ = data6; data7_ = data7;
		}
	}

	/// <summary>
	/// Holds one value like GenericEventArgs&lt;T&gt;, but the two are separate types, so a handler
	/// for one cannot be attached to an event of the other.
	/// </summary>
	public class TypedEventArgs<T> : EventArgs
	{
		public T data;
		public TypedEventArgs(T data) { this.data = data; }
	}

	public class MessageEventArgs : EventArgs
	{
		public Jid jid;
		public string text;
		public MessageReceivedType type;
		/// <summary>
		/// Set independently of delay: the four-argument constructor leaves delay null even when
		/// delayed is true, so a reader must check delay for null.
		/// </summary>
		public bool delayed;
		/// <summary>
		/// The delay stamp, or null.
		/// </summary>
		public string delay;

		public MessageEventArgs(Jid jid, string text, MessageReceivedType type, bool delayed) : this(jid, text, type, delayed, null) { }

		public MessageEventArgs(Jid jid, string text, MessageReceivedType type, bool delayed, string delay)
		{
			this.jid = jid; this.text = text; this.type = type; this.delayed = delayed; this.delay = delay;
		}
	}

	public class NormalMessageEventArgs : EventArgs
	{
		public Jid from;
		public string body;
		public string subject;
		public NormalMessageEventArgs(Jid from, string body, string subject) { this.from = from; this.body = body; this.subject = subject; }
	}

	public class LoggedOutEventArgs : EventArgs
	{
		public XmppError error;
		public int subcode;
		public bool checkMaintainance;
		public LoggedOutEventArgs(XmppError error, int subcode, bool checkMaintainance) { this.error = error; this.subcode = subcode; this.checkMaintainance = checkMaintainance; }
	}

	/// <summary>
	/// Bytes written to or read from the stream.
	/// </summary>
	public class LogEventArgs : EventArgs
	{
		public byte[] bytes;
		/// <summary>
		/// Assigned apart from bytes; nothing here makes it equal bytes.Length, so only the first
		/// size bytes need hold data.
		/// </summary>
		public int size;
	}

	public class SubscriptionEventArgs : EventArgs
	{
		public Jid jid;
		/// <summary>
		/// There is no constructor; the raiser assigns both fields, which start as null and false.
		/// </summary>
		public bool iAdd;
	}

	// Named by events that nothing raises.
	public class RosterUpdateEventArgs : EventArgs { }
	public class OnInfoGetUpdateEventArgs : EventArgs { }
	public class OnInfoExpiredEventArgs : EventArgs { }
	public class OnInfoSetUpdateEventArgs : EventArgs { }
	public class CaptchaRegisterListEventArgs : EventArgs { }
}
