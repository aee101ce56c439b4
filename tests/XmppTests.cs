// The XMPP client (libjingleCSharp) against the stand-in server started in the test process,
// driven through Jabber as MainApp drives it (settings of InitNetworkConfiguration and
// doLoginAsGuest, DoLogin, the LoggedIn/LoggedOut events).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.engine;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using NordaVel.Structs;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so each test has its own server and client list;
/// Dispose logs out every client and then stops the server.
/// </summary>
public class XmppTests : IDisposable
{
	static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
	readonly GameServer.Server server = new GameServer.Server();
	readonly List<Client> clients = new List<Client>();

	public XmppTests()
	{
		// Port 0 lets the system pick a free port; Guest reads the chosen port back from
		// server.Port.
		server.Start(0);
	}

	public void Dispose()
	{
		foreach (Client c in clients)
		{
			c.DoLogout(true);
			// The result of this wait is not checked, so a client that never closes only delays
			// disposal by up to ten seconds.
			c.closed.Wait(Wait);
			c.ClearJabber(false);
		}
		server.Stop();
	}

	/// <summary>
	/// Jabber plus what its events reported; Run executes an action on its messaging thread.
	/// </summary>
	class Client : Jabber
	{
		public Jid jid;
		public libjingleCSharp.Source.talk_base.TalkEventArgs.LoggedOutEventArgs loggedOut;
		public readonly ManualResetEventSlim opened = new ManualResetEventSlim(), closed = new ManualResetEventSlim();
		Action<XmppClient> run;

		public Client(XmppClientSettings settings) : base(settings)
		{
			// jid is stored before opened is set, so a test that waited on opened can read it.
			LoggedIn += (s, e) => { jid = e.data_; opened.Set(); };
			LoggedOut += (s, e) => { loggedOut = e; closed.Set(); };
			// Login starts inside the constructor, so both handlers are attached before DoLogin.
			DoLogin();
		}

		public void Run(Action<XmppClient> action)
		{
			// Only one action is held at a time; a second Run posted before the first one executes
			// replaces it.
			run = action;
			// The message ID -1 marks the post, and OnMessage runs the action on the messaging
			// thread. Any other ID goes to Jabber's own handling.
			iMainThread_.Post(this, -1);
		}

		public override void OnMessage(Message msg)
		{
			if (msg.messageID == -1)
				run(iXmppClient_);
			else
				base.OnMessage(msg);
		}
	}

	/// <summary>
	/// A request that waits for its answer for one second.
	/// </summary>
	class Probe : XmppTask
	{
		readonly Jid to;
		public readonly ManualResetEventSlim timedOut = new ManualResetEventSlim();

		public Probe(XmppClient client, Jid to) : base(client, HandlerLevel.HL_SINGLE)
		{
			this.to = to;
			// Timeout fires after one second without an answer, which is what
			// UnansweredRequestTimesOut waits for.
			set_timeout_seconds(1);
			Timeout += (s, e) => timedOut.Set();
		}

		protected override TaskState ProcessStart()
		{
			XmlElement iq = MakeIq(XmppConstants.STR_GET, to, "probe1");
			iq.AddElement(new XmlElement(new libjingleCSharp.Source.XMLLite.QName(true, "test:probe", "query"), true));
			return SendStanza(iq) == XmppReturnStatus.XMPP_RETURN_OK ? TaskState.STATE_RESPONSE : TaskState.STATE_ERROR;
		}

		public override bool HandleStanza(XmlElement stanza)
		{
			// Only a response iq from the target with the id "probe1" is claimed; any other stanza
			// is left for other handlers.
			if (!MatchResponseIqFromArbitrary(stanza, to, "probe1"))
				return false;
			QueueStanza(stanza);
			return true;
		}

		protected override TaskState ProcessResponse()
		{
			// The task stays blocked until a reply is queued; the silent client never answers, so
			// the timeout ends it.
			return NextStanza() == null ? TaskState.STATE_BLOCKED : TaskState.STATE_DONE;
		}
	}

	static string Md5(string s)
	{
		// Lowercase hex of the MD5 of the UTF-8 bytes. It serves both as the guest user name and
		// as the expected JID node.
		return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
	}

	/// <summary>
	/// A guest of this device id (user = MD5 of the id, password = the id) with the password given.
	/// </summary>
	Client Guest(string deviceId, string pass = null)
	{
		XmppClientSettings settings = new XmppClientSettings();
		settings.Server = TalkSocketAddress.CreateTalkSocketAddress("chat.example", (ushort)server.Port);
		settings.Host = "chat.example";
		settings.IgnoreBadCert = false;
		settings.UseTLS = true;
		settings.Resource = "CardRoyale";
		settings.Platform = "cardroyaleandroid";
		settings.User = Md5(deviceId);
		// The password defaults to the device ID, which the server accepts for guests; passing any
		// other value causes the refusal tested below.
		settings.Pass = pass ?? deviceId;
		settings.AuthType = "guest";
		Client c = new Client(settings);
		clients.Add(c);
		return c;
	}

	[Fact]
	public void GuestLoginOpensWithTheBoundJid()
	{
		Client c = Guest("device-open");
		Assert.True(c.opened.Wait(Wait));
		Assert.Equal(XmppState.STATE_OPEN, c.GetJabberState());
		// The bound JID is the MD5 node at the settings' Host, with their Resource.
		Assert.Equal(Md5("device-open") + "@chat.example/CardRoyale", c.jid.Str());
	}

	[Fact]
	public void WrongPasswordClosesUnauthorized()
	{
		Client c = Guest("device-wrong", "not-the-device-id");
		Assert.True(c.closed.Wait(Wait));
		Assert.Equal(XmppState.STATE_CLOSED, c.GetJabberState());
		Assert.Equal(XmppError.ERROR_UNAUTHORIZED, c.loggedOut.error);
		Assert.False(c.opened.IsSet);
	}

	[Fact]
	public void RequestTaskGetsItsResult()
	{
		Client c = Guest("device-request");
		Assert.True(c.opened.Wait(Wait));
		List<GetPdmDataStruct> pdms = null;
		ManualResetEventSlim done = new ManualResetEventSlim();
		c.OnGetPdmsListSuccess += (s, e) => { pdms = e.data_; done.Set(); };
		c.GetPdmsList();
		Assert.True(done.Wait(Wait));
		Assert.Equal(4, pdms.Count);
		Assert.Equal("Good luck!", pdms[0].msg);
	}

	[Fact]
	public void UnansweredRequestTimesOut()
	{
		Client asker = Guest("device-asker"), silent = Guest("device-silent");
		Assert.True(asker.opened.Wait(Wait) && silent.opened.Wait(Wait));
		Probe probe = null;
		asker.Run(client => { probe = new Probe(client, silent.jid); probe.Start(); });
		// The probe is assigned on the messaging thread, so the test first spins until it exists
		// and then waits on its timeout.
		Assert.True(SpinWait.SpinUntil(() => probe != null, Wait) && probe.timedOut.Wait(Wait));
		Assert.Equal(Task.TaskState.STATE_DONE, probe.GetState());
	}

	[Fact]
	public void SecondLoginEndsTheFirstAsReplaced()
	{
		Client first = Guest("device-twice");
		Assert.True(first.opened.Wait(Wait));
		// The same device ID gives the same user, so the second login closes the first with a
		// stream error, subcode 100.
		Client second = Guest("device-twice");
		Assert.True(second.opened.Wait(Wait));
		Assert.True(first.closed.Wait(Wait));
		Assert.Equal(XmppError.ERROR_STREAM, first.loggedOut.error);
		Assert.Equal(100, first.loggedOut.subcode);
		Assert.Equal(XmppState.STATE_OPEN, second.GetJabberState());
	}
}
