using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using libjingleCSharp.Interfaces.talk_base;

namespace libjingleCSharp.Source
{
	/// <summary>
	/// Payload of a posted message (base of TypedMessageData and the engine's GenericMessageN).
	/// </summary>
	public class MessageData
	{
	}
}

namespace libjingle.Source.talk_base
{
	/// <summary>
	/// Named by SocketFactory.CreateSocket; no socket of this kind is made.
	/// </summary>
	public class TalkSocket
	{
	}
}

namespace libjingleCSharp.Source.talk_base
{
	public interface MessageHandler
	{
		void OnMessage(Message msg);
	}

	public class Message
	{
		public MessageHandler phandler;
		public int messageID;
		public MessageData pdata;
	}

	public class TypedMessageData<T> : MessageData
	{
		private readonly T data_;

		public TypedMessageData(T data)
		{
			data_ = data;
		}

		public T data()
		{
			return data_;
		}
	}

	/// <summary>
	/// A thread with a queue of messages, each delivered to its handler's OnMessage on this thread
	/// in the order they fall due (posting order for equal times).
	/// </summary>
	public class TalkThread
	{
		[ThreadStatic]
		private static TalkThread current_;

		private class Pending
		{
			public DateTime due;
			public long seq;
			public Message msg;
			public ManualResetEventSlim done;
		}

		private readonly TalkSocketServer ss_;
		private readonly string name_;
		private readonly List<Pending> queue_ = new List<Pending>();
		private long seq_;
		private volatile bool stop_;
		private Thread thread_;

		public TalkThread(TalkSocketServer ss, string name)
		{
			ss_ = ss;
			name_ = name;
		}

		/// <summary>
		/// The TalkThread the caller runs on, or null.
		/// </summary>
		public static TalkThread Current
		{
			get { return current_; }
		}

		public void Start()
		{
			thread_ = new Thread(Run) { IsBackground = true, Name = name_ };
			thread_.Start();
		}

		public void Stop()
		{
			stop_ = true;
			ss_.WakeUp();
			if (thread_ != null && Thread.CurrentThread != thread_)
				thread_.Join();
		}

		public void Post(MessageHandler handler, int id, MessageData data = null)
		{
			PostDelayed(0, handler, id, data);
		}

		public void PostDelayed(int delayMs, MessageHandler handler, int id, MessageData data)
		{
			Add(delayMs, handler, id, data, null);
		}

		/// <summary>
		/// Delivers the message and returns once the handler has run.
		/// </summary>
		public void Send(MessageHandler handler, int id, MessageData data = null)
		{
			if (Thread.CurrentThread == thread_)
			{
				handler.OnMessage(new Message { phandler = handler, messageID = id, pdata = data });
				return;
			}
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				Add(0, handler, id, data, done);
				done.Wait();
			}
		}

		public void Clear(MessageHandler handler)
		{
			lock (queue_)
				queue_.RemoveAll(p => p.msg.phandler == handler && p.done == null);
		}

		public void Clear(MessageHandler handler, int id)
		{
			lock (queue_)
				queue_.RemoveAll(p => p.msg.phandler == handler && p.msg.messageID == id && p.done == null);
		}

		private void Add(int delayMs, MessageHandler handler, int id, MessageData data, ManualResetEventSlim done)
		{
			lock (queue_)
			{
				Pending p = new Pending { due = DateTime.UtcNow.AddMilliseconds(delayMs), seq = seq_++, done = done };
				p.msg = new Message { phandler = handler, messageID = id, pdata = data };
				int i = queue_.FindIndex(q => q.due > p.due);
				queue_.Insert(i < 0 ? queue_.Count : i, p);
			}
			ss_.WakeUp();
		}

		private void Run()
		{
			current_ = this;
			while (!stop_)
			{
				Pending next = null;
				int wait = -1;
				lock (queue_)
				{
					if (queue_.Count > 0)
					{
						TimeSpan left = queue_[0].due - DateTime.UtcNow;
						if (left <= TimeSpan.Zero)
						{
							next = queue_[0];
							queue_.RemoveAt(0);
						}
						else
							wait = (int)Math.Ceiling(left.TotalMilliseconds);
					}
				}
				if (next == null)
				{
					ss_.Wait(wait, true);
					continue;
				}
				next.msg.phandler.OnMessage(next.msg);
				if (next.done != null)
					next.done.Set();
			}
		}
	}

	/// <summary>
	/// Lets the TalkThread sleep until a message is posted or falls due. Socket I/O runs on the
	/// client's own reader thread, so Wait has no sockets to serve.
	/// </summary>
	public class PhysicalSocketServer : TalkSocketServer
	{
		private readonly AutoResetEvent wake_ = new AutoResetEvent(false);

		public bool Wait(int cms, bool process_io)
		{
			wake_.WaitOne(cms);
			return true;
		}

		public void WakeUp()
		{
			wake_.Set();
		}

		public global::libjingle.Source.talk_base.TalkSocket CreateSocket(SocketType type, AddressFamily family)
		{
			throw new NotSupportedException();
		}

		public AsyncSocket CreateAsyncSocket(SocketType type)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Named by the socket factory interfaces; no socket of these kinds is made.
	/// </summary>
	public class AsyncSocket
	{
	}

	public class AsyncPacketSocket
	{
	}

	public class ProxyInfo
	{
	}
}
