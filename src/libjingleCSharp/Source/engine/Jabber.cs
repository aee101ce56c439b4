using System;
using System.Collections.Generic;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using System.Net;
using libjingleCSharp.Source.GameCommonTasks;
using libjingleCSharp.Interfaces.talk_base;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Tasks;
using NordaVel.Structs;

#if !UNITY
using libjingleCSharp.Source.GameCommonTasks;
#endif

namespace libjingleCSharp.Source.engine
{
	public class Jabber : MessageHandler
	{
		#region Fields

		public bool dologout_ = false;

		public bool pingMeBackFail_ = false;

		public bool actuallogout_ = true;

		public bool registerNew_ = false;

		private XmppPump iPump_;

		protected XmppClient iXmppClient_;

		private XmppClientSettings iSettings_;

		protected TalkThread iMainThread_;

		private PhysicalSocketServer iSocketServer_;

		private XmppLoginTask logintask_ = null;

		private string jabberStateString_ = "Offline";

		private XmppState jabberState_;

		private Status jabberStatus_;

		private TalkSocketAddress address_;

		private string register_error_code_;

		private string register_error_type_;

		private string register_error_name_;

		private string register_error_text_;

		#endregion //Fields

		#region Events

		public event EventHandler<GenericEventArgs1<Jid>> LoggedIn;

		public event EventHandler<LoggedOutEventArgs> LoggedOut;

		public event EventHandler StateChange;

		public event EventHandler RosterError;

		public event EventHandler RosterAddError;

		public event EventHandler<RosterUpdateEventArgs> RosterUpdate;

		public event EventHandler EndBuddyList;

		public event EventHandler<TypedEventArgs<Status>> StatusUpdate;

		public event EventHandler<MessageEventArgs> MessageRecieved;

		public event EventHandler<NormalMessageEventArgs> NormalMessageRecieved;

		public event EventHandler<TypedEventArgs<string>> GatewatError;

		public event EventHandler<OnInfoGetUpdateEventArgs> OnInfoGetUpdate;

		public event EventHandler<OnInfoExpiredEventArgs> OnInfoExpired;

		public event EventHandler<OnInfoSetUpdateEventArgs> OnInfoSetUpdate;

		public event EventHandler<OnInfoGetUpdateEventArgs> OnInfoError;

		public event EventHandler<GenericEventArgs2<string, string>> OnLicenceInfoGetUpdate;

		public event EventHandler<GenericEventArgs3<string, string, string>> OnLicenceInfoExpired;

		public event EventHandler<GenericEventArgs2<string, string>> OnLicenceInfoError;

		public event EventHandler<GenericEventArgs5<string, string, string, string, bool>> OnLicenceInfoSetUpdate;

		public event EventHandler<GenericEventArgs2<List<FriendInfo>, bool>> FriendsList;

		public event EventHandler<FriendVCardEventArgs> VCardUpdated;

		public event EventHandler<FriendVCardEventArgs> VCardError;

		public event EventHandler<GenericEventArgs1<string>> SendFacebookPost;
		
		public event EventHandler<GenericEventArgs1<Jid>> OnActiveTableRetrieved;

		public event EventHandler<GenericEventArgs1<string>> OnActiveTableRetrieveError;

		public event EventHandler<GenericEventArgs2<Jid, bool>> OnRejoinTableSuccess;

		public event EventHandler<GenericEventArgs3<Jid, bool, string>> OnRejoinTableError;

		public event EventHandler<GenericEventArgs1<VCardInfoStrt>> VCardSet;

		public event EventHandler<GenericEventArgs1<string>> OnPaymentReceiptSuccess;

		public event EventHandler<GenericEventArgs3<string, string, string>> OnPaymentReceiptError;

		public event EventHandler<GenericEventArgs1<List<PromotionalGame>>> OnPromotionalGamesSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnPromotionalGamesError;

		public event EventHandler<GenericEventArgs1<List<GetPdmDataStruct>>> OnGetPdmsListSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnGetPdmsListError;

		public event EventHandler<GenericEventArgs1<string>> OnGetTournamentError;
		public event EventHandler<GenericEventArgs1<TournamentStruct>> OnGetTournamentSuccess;

		#endregion //Events

		#region Public Methods

		public void SetServer(TalkSocketAddress server)
		{
			address_ = server;
		}

		protected virtual Jid getGameServer()
		{
			return (iSettings_ != null) ? new Jid(iSettings_.Host) : null;
		}

		public XmppState GetJabberState()
		{
			return jabberState_;
		}

		public Status GetJabberStatus()
		{
			return jabberStatus_;
		}

		public String GetJabberStateString()
		{
			return jabberStateString_;
		}

		public XmppClientSettings GetSettings()
		{
			return iSettings_;
		}

		public Jid GetMyJid()
		{
			return jabberStatus_.jid;
		}

		public string GetMyUserName()
		{
			return iSettings_.User;
		}

		#endregion //Public Methods

		public Jabber(XmppClientSettings settings)
		{
			iSettings_ = settings;
			iSocketServer_ = null;
			iMainThread_ = null;
			iPump_ = null;
			address_ = settings.Server;
			jabberState_ = XmppState.STATE_NONE;
			dologout_ = false;
			pingMeBackFail_ = false;
			registerNew_ = false;
			actuallogout_ = true;
			jabberStateString_ = "Offline";
			logintask_ = null;

			jabberStatus_ = new Status();
		}
		private void InitJabber()
		{
			iSocketServer_ = new PhysicalSocketServer();
			TalkSocketServer socketServer = (TalkSocketServer)iSocketServer_;
			iPump_ = new XmppPump(null);
			iMainThread_ = new TalkThread(socketServer, string.Empty);

			iXmppClient_ = iPump_.client();
			iXmppClient_.StateChange += OnStateChange;
			iXmppClient_.LogInput += iXmppClient_LogInput;
			iXmppClient_.LogOutput += iXmppClient_LogOutput;
			jabberState_ = XmppState.STATE_NONE;
		}

		protected virtual void InitListeners()
		{
			FriendsInfoTask friendstask = new FriendsInfoTask(iXmppClient_);
			friendstask.FriendsList += OnFriendsList;
			friendstask.Start();

			MessagePushTask mptask = new MessagePushTask(iXmppClient_);
			mptask.Message += OnMessageReceived;
			mptask.Start();

			FacebookPostListenerTask fententask = new FacebookPostListenerTask(iXmppClient_);
			fententask.OnFbPostRequest += OnFbPostRequestReceived;
			fententask.Start();
		}

		private void InitPresence()
		{
			jabberStatus_.jid = iXmppClient_.jid();
			jabberStatus_.Available = true;
			jabberStatus_.Priority = 0;
			jabberStatus_.know_capabilities = true;
			jabberStatus_.phone_capability = true;
			jabberStatus_.fileshare_capability = false;
			jabberStatus_.video_capability = true;
			jabberStatus_.is_google_client = true;
			jabberStatus_.Version = "1.0.0.01";
			jabberStatus_.show = Status.Show.SHOW_ONLINE;

			PresenceOutTask pot = new PresenceOutTask(iXmppClient_);
			pot.Send(jabberStatus_);
			pot.Start();

			PeriodicPingOutTask ppot = new PeriodicPingOutTask(iXmppClient_);
			ppot.Error += OnPingmeBackFailed;
			ppot.Send();
			ppot.Start();
		}

		public void ClearJabber(bool reconnect)
		{
			TalkThread mt = iMainThread_; 

			iMainThread_ = null;

			if (mt != null)
			{
				mt.Clear(this);

				mt.Send(this, (int)JabberMessageType.MSG_CLEAR);

				mt.Stop();
			}
			
			iSocketServer_ = null;

			jabberState_ = XmppState.STATE_NONE;

			if (reconnect) DoLogin();
		}

		public void RejoinActiveTable(Jid tableId, bool join, String platform)
		{
			GenericMessage3<Jid, bool, string> msgdata = new GenericMessage3<Jid, bool, string>(tableId, join, platform);
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_REJOIN_TABLE, msgdata);
			}
		}

		public void GetActiveTable()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_ACTIVE_TABLE, null);
			}
		}

		public void SendPaymentReceiptToServer(string deviceId, String platform, string productId, string receipt, string version, string signature)
		{
			GenericMessage6<string, string, string, string, string, string> msgdata = new GenericMessage6<string, string, string, string, string, string>(deviceId, platform, productId, receipt, version, signature);
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_PAYMENT_RECEIPT, msgdata);
			}
		}

		public void DoLogin()
		{
			Debug.LogError("jabber do login  ");

			dologout_ = false;
			pingMeBackFail_ = false;

			InitJabber();

			if (iMainThread_ != null)
			{
				iMainThread_.Start();

				iMainThread_.Post(this, (int)JabberMessageType.MSG_POLL, null);

				iMainThread_.Post(this, (int)JabberMessageType.MSG_LOGIN, null);
			}
		}

		public void ForceSetPushToken(string token)
		{
			TypedMessageData<string> msgdata = new TypedMessageData<string>(token);

			if (iMainThread_ != null)
			{
				//force sends this message since we want it do finish
				iMainThread_.Send(this, (int)JabberMessageType.MSG_SETDEVICETOKEN, msgdata);
			}
		}

		public void SetPushToken(string token)
		{
			TypedMessageData<string> msgdata = new TypedMessageData<string>(token);

			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_SETDEVICETOKEN, msgdata);
			}
		}

		public void DoLogout(bool actualLogout, bool pingMeBackFail = false)
		{
			dologout_ = actualLogout;
			pingMeBackFail_ = pingMeBackFail;
			actuallogout_ = true;

			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_LOGOUT, null);
			}
		}

		public void SendContacts (List<BasicContactInfo> added, List<BasicContactInfo> removed, bool fresh)
		{
			var data = new TypedMessageData<GenericStrt>(new GenericStrt {m_vec1 = added, m_vec2 = removed, m_bool = fresh});

			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_UPDATE_ROSTER, data);
			}
		}

		public void GetPlayerStats(string gameName, string playerId)
		{
			if (iMainThread_ != null)
			{
				MessageSend data = new MessageSend();
				data.jid = null;
				data.nick = playerId;
				data.str = gameName;
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_STATS, new TypedMessageData<MessageSend>(data));
			}
		}

		public void SendMessage(Jid jid, string msg)
		{
			MessageSend data = new MessageSend();
			data.jid = jid;
			data.nick = string.Empty;
			data.str = msg;
		
			if (iMainThread_ != null)
			{
				TypedMessageData<MessageSend> mdata = new TypedMessageData<MessageSend>(data);

				iMainThread_.Post(this, (int)JabberMessageType.MSG_SEND_MESSAGE, mdata);
			}
		}

		public void SetDoLogout (bool logout)
		{
			dologout_ = logout;
		}

		public void StartSinglePing()
		{
			 if (iMainThread_ != null)
			 {  
			   iMainThread_.Post(this, (int)JabberMessageType.MSG_STARTPING);
			 }
		}

		public void SetVCard(VCardInfoStrt pVCardInfo)
		{
			var data = new TypedMessageData<VCardInfoStrt>(pVCardInfo);
			
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_SET_VCARD, data);
			}
		}
		
		public void SetLicenseInfo(MessageLicenceInfo strt)
		{
			var data = new TypedMessageData<MessageLicenceInfo>(strt);
			
			if (iMainThread_ != null)
			{
			} 	
		}
		
		public void GetLicenceInfo(MessageLicenceInfo strt)
		{
			var data = new TypedMessageData<MessageLicenceInfo>(strt);
			
			if (iMainThread_ != null)
			{
			} 
		}

		public void GetPromotionalGames(string platform)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<string> data = new GenericMessage1<string>(platform);

				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_PROMOTIONAL_GAMES, data);
			}
		}
		public void GetPdmsList()
		{
			if (iMainThread_ != null)
			{

				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_PDMS, null);
			}
		}

		public void GetTournamentData()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_TOURNAMENT, null);
			}
		}
		#region New Code from 1296 Revision

		public String strerror(XmppError err)
		{
			switch (err)
			{
				case  XmppError.ERROR_NONE:
					return string.Empty;
				case XmppError.ERROR_XML:
					return "Malformed XML or encoding error";
				case XmppError.ERROR_STREAM:
					String ret = "XMPP stream error";
					XmlElement streamError = iXmppClient_.GetStreamError();
					if (streamError != null)
					{
						XmlElement text = streamError.FirstNamed(XmppConstants.QN_XSTREAM_TEXT);
						if (text != null)
							ret = text.BodyText();
					}
					return ret;
				case XmppError.ERROR_VERSION:
					return "XMPP version error";
				case XmppError.ERROR_UNAUTHORIZED:
					return "User is not authorized (Check your username and password)";
				case XmppError.ERROR_TLS:
					return "TLS could not be negotiated";
				case XmppError.ERROR_AUTH:
					return "Authentication could not be negotiated";
				case XmppError.ERROR_BIND:
					return "Resource or session binding could not be negotiated";
				case XmppError.ERROR_CONNECTION_CLOSED:
					return "Connection closed by output handler.";
				case XmppError.ERROR_DOCUMENT_CLOSED:
					return "Closed by </stream:stream>";
				case XmppError.ERROR_SOCKET:
					return "Socket error";
				case XmppError.ERROR_REGISTERATION_CONFLICT:
					return "This username is already in use please try another username";
				default:
					return "Unknown error";
			}
		}
		public void TrySynchronization(Jid jid, bool sync)
		{
			MessageSyncronize data = new MessageSyncronize();
			data.jid = jid;
			data.sync = sync;

			var msgdata = new TypedMessageData<MessageSyncronize>(data);

			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_SYNC, msgdata);
			}
		}

		public void GetMessagingResource(string str, bool video)
		{
			var data = new TypedMessageData<GenericStrt>(new GenericStrt { m_str1 = str, m_bool = video });

			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_MESSAGING_RESOURCE, data);
			}
		}

		public void GetRegisterErrorStrings(out string code, out string type, out string name, out string text)
		{
			code = register_error_code_;
			type = register_error_type_;
			name = register_error_name_;
			text = register_error_text_;
		}

		public void GetVCard(string fbid, string filepath, string hash, string domain)
		{
			var data = new TypedMessageData<GenericStrt>(new GenericStrt { m_str1 = fbid, m_str2 = filepath, m_str3 = hash, m_str4 = domain });

			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_VCARD, data);
			}
		}
		#endregion //New Code 1296 Revision

		protected virtual void FireActiveTableRetrieveSuccessEvent(GenericEventArgs1<Jid> e)
		{
			EventHandler<GenericEventArgs1<Jid>> evt = OnActiveTableRetrieved;
			if (evt != null)
			{
				evt(this, e);
			}
		}

		protected virtual void FireActiveTableRetrieveErrorEvent(GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> evt = OnActiveTableRetrieveError;
			if (evt != null)
			{
				evt(this, e);
			}
		}

		private void FireRejoinTableSuccessEvent(GenericEventArgs2<Jid, bool> e)
		{
			EventHandler<GenericEventArgs2<Jid, bool>> evt = OnRejoinTableSuccess;
			if (evt != null)
			{
				evt(this, e);
			}
		} 
		private void FireGetTournamentSuccessEvent(GenericEventArgs1<TournamentStruct> e)
		{
			EventHandler<GenericEventArgs1<TournamentStruct>> evt = OnGetTournamentSuccess;
			if (evt != null)
			{
				evt(this, e);
			}
		}
		private void FireGetTournamentErrorEvent(GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> evt = OnGetTournamentError;
			if (evt != null)
			{
				evt(this, e);
			}
		}

		private void FireRejoinTableErrorEvent(GenericEventArgs3<Jid, bool, string> e)
		{
			EventHandler<GenericEventArgs3<Jid, bool, string>> evt = OnRejoinTableError;
			if (evt != null)
			{
				evt(this, e);
			}
		}

		private void FirePromotionalGameSuccessEvent(GenericEventArgs1<List<PromotionalGame>> e)
		{
			EventHandler<GenericEventArgs1<List<PromotionalGame>>> evt = OnPromotionalGamesSuccess;
			if (evt != null)
			{
				evt(this, e);
			}
		}

		private void FirePromotionalGameErrorEvent(GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> evt = OnPromotionalGamesError;
			if (evt != null)
			{
				evt(this, e);
			}
		}
		private void FireGetPdmsSuccessEvent(GenericEventArgs1<List<GetPdmDataStruct>> e)
		{
			EventHandler<GenericEventArgs1<List<GetPdmDataStruct>>> evt = OnGetPdmsListSuccess;
			if (evt != null)
			{
				evt(this, e);
			}
		}
		private void FireGetPdmsErrorEvent(GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> evt = OnGetPdmsListError;
			if (evt != null)
			{
				evt(this, e);
			}
		}
		#region Signaling Methods
		protected virtual void SignalVCardUpdated (FriendVCardEventArgs e)
		{
			if (VCardUpdated != null)
				VCardUpdated(this, e);
		}

		protected virtual void SignalVCardError(FriendVCardEventArgs e)
		{
			if (VCardError != null)
				VCardError(this, e);
		}
		protected virtual void SignalFriendsList(GenericEventArgs2<List<FriendInfo>, bool> args)
		{
			if (FriendsList != null)
				FriendsList(this, args);
		}

		void SignalLoggedIn(Jid jidObj)
		{
      if (LoggedIn != null)
        LoggedIn(this, new GenericEventArgs1<Jid>(jidObj));
		}

		void SignalStateChange(EventArgs e)
		{
			if (StateChange != null)
				StateChange(this, e);
		}

		// callback

		protected virtual void SignalOnVCardSet(GenericEventArgs1<VCardInfoStrt> e)
		{
			if (VCardSet != null)
				VCardSet(this, e);
		}
		
		protected virtual void SignalStatusUpdate(TypedEventArgs<Status> e)
		{
			if (StatusUpdate != null)
				StatusUpdate(this, e);
		}

		protected virtual void SignalMessageRecieved(MessageEventArgs e)
		{
			if (MessageRecieved != null)
				MessageRecieved(this, e);
		}

		protected virtual void SignalNormalMessageRecieved(NormalMessageEventArgs e)
		{
			if (NormalMessageRecieved != null)
				NormalMessageRecieved(this, e);
		}

		protected virtual void SignalRosterError(EventArgs e)
		{
			if (RosterError != null)
				RosterError(this, e);
		}

		protected virtual void SignalRosterUpdate(RosterUpdateEventArgs e)
		{
			if (RosterUpdate != null)
				RosterUpdate(this, e);
		}

		protected virtual void SignalRosterAddError(TypedEventArgs<RosterOutType> e)
		{
			if (RosterAddError != null)
				RosterAddError(this, e);
		}

		protected virtual void SignalEndBuddyList(EventArgs e)
		{
			if (EndBuddyList != null)
				EndBuddyList(this, e);
		}

		protected virtual void SignalLoggedOut(LoggedOutEventArgs e)
		{
			if (LoggedOut != null)
				LoggedOut(this, e);
		}

		protected virtual void SignalGatewatError(TypedEventArgs<string> e)
		{
			if (GatewatError != null)
				GatewatError(this, e);
		}
		protected virtual void SignalOnInfoGetUpdate(OnInfoGetUpdateEventArgs e)
		{
			if (OnInfoGetUpdate != null)
				OnInfoGetUpdate(this, e);
		}

		protected virtual void SignalOnInfoExpired(OnInfoExpiredEventArgs e)
		{
			if (OnInfoExpired != null)
				OnInfoExpired(this, e);
		}

		protected virtual void SignalOnInfoSetUpdate(OnInfoSetUpdateEventArgs e)
		{
			if (OnInfoSetUpdate != null)
				OnInfoSetUpdate(this, e);
		}

		protected virtual void SignalOnInfoError(OnInfoGetUpdateEventArgs e)
		{
			if (OnInfoError != null)
				OnInfoError(this, e);
		}

		#endregion //Signaling Methods


		public virtual void OnMessage(Message pmsg)
		{
			switch ((JabberMessageType)pmsg.messageID)
			{
				case JabberMessageType.MSG_CLEAR:
					iPump_ = null;
					break;
				case JabberMessageType.MSG_LOGIN:
					// Find an IP from the cache (Don't resolve it again)
					string host = iSettings_.Server.hostname();

					DNSCache c = TalkSocketAddress.next(host);
					TalkSocketAddress real_address = null;
					if (c != null)
						real_address = TalkSocketAddress.CreateTalkSocketAddress(c.ip, iSettings_.Server.port());
					else
						real_address = address_;

					iSettings_.Server = real_address;
					iPump_.DoLogin(iSettings_, new XmppSocket(iSettings_), null, false);

					break;

				case JabberMessageType.MSG_LOGOUT:
					if (iPump_ != null)
						iPump_.DoDisconnect();
					break;

				case JabberMessageType.MSG_CONNECTING_TIMER:
				case JabberMessageType.MSG_LOGGINGIN_TIMER:
					OnPingmeBackFailed(this, EventArgs.Empty);
					break;

				case JabberMessageType.MSG_GET_ACTIVE_TABLE:
					{
						Jid discoveryJid = getGameServer();
						ActiveTableGetTask task = new ActiveTableGetTask(iXmppClient_);
						task.Timeout += onTimeout;
						task.OnActiveTableRetrieved += ActiveTableRetrieved;
						task.OnActiveTableRetrieveError += ActiveTableRetrieveError;
						task.GetActiveTables(discoveryJid);

						task.Start();
					}
					break;
				case JabberMessageType.MSG_REJOIN_TABLE:
					{
						GenericMessage3<Jid, bool, string> data = (GenericMessage3<Jid, bool, string>)pmsg.pdata;

						Jid table = data.Data;
						bool join = data.Data2;
						string platform = data.Data3;
						RejoinActiveTableTask task = new RejoinActiveTableTask(iXmppClient_);
						task.Timeout += onTimeout;

						task.OnRejoinTableSuccess += RejoinTableSuccess;
						task.OnRejoinTableError += RejoinTableError;

						task.RejoinActiveTables(table, join, platform);
						task.Start();
					}
					break;
				case JabberMessageType.MSG_GET_TOURNAMENT:
					{
						Jid reportingJid = getGameServer();
						GetTournamentTask task = new GetTournamentTask(iXmppClient_);
						task.Timeout += onTimeout;
						task.OnGetTournamentSuccess += GetTournamentSuccess;
						task.OnGetTournamentError += GetTournamentError;
						task.getTournamentInfo(reportingJid);
						task.Start();
					}
					break;
				case JabberMessageType.MSG_PAYMENT_RECEIPT:
					{
						GenericMessage6<string, string, string, string, string, string> data = (GenericMessage6<string, string, string, string, string, string>)pmsg.pdata;

						Jid reportingJid = XmppConstants.JID_EMPTY;
						string deviceid = data.Data;
						string platform = data.Data2;
						String productid = data.Data3;
						String receipt = data.Data4;
						string version = data.Data5;
						string signature = data.Data6;

						PaymentReceiptTask task = new PaymentReceiptTask(iXmppClient_);
						task.Timeout += onTimeout;
						task.OnPaymentReceiptSuccess += PaymentReceiptSuccess;
						task.OnPaymentReceiptError += PaymentReceiptError;
						task.SendPaymentReceipt(reportingJid, deviceid, platform, productid, receipt, version, signature);
						task.Start();
					}
					break;
				case JabberMessageType.MSG_STARTPING:
					PingOutTask ptask = new PingOutTask(iXmppClient_);
					ptask.Error += OnPingmeBackFailed;
					ptask.Send();
					ptask.Start();
					break;
				case JabberMessageType.MSG_POLL:
					if (iPump_ != null)
					{
                        iPump_.PollTasks();
					}
					if (iMainThread_ != null)
					{
						iMainThread_.PostDelayed(5000, this, (int)JabberMessageType.MSG_POLL, null);
					}
					break;
				case JabberMessageType.MSG_SETDEVICETOKEN:

					TypedMessageData<string> data1 = (TypedMessageData<string>)pmsg.pdata;
					DeviceTokenTask dttask = new DeviceTokenTask(iXmppClient_);
					dttask.DeviceTokenSuccess += OnDeviceTokenSuccess;
					dttask.DeviceTokenError += OnDeviceTokenError;

					dttask.SendDeviceToken(data1.data());
					dttask.Start();
					break;
				case JabberMessageType.MSG_GET_VCARD:

					TypedMessageData<GenericStrt> data6 = (TypedMessageData<GenericStrt>)pmsg.pdata;
				        Debug.LogError("===================== case JabberMessageType.MSG_GET_VCARD  ==================== filename : " + data6.data().m_str2);
				        FriendsVcardTask vt = new FriendsVcardTask(iXmppClient_);
					vt.VCardUpdated += vtask_VCardUpdated;
					vt.VCardError += vtask_VCardError;

					vt.SendGet(getGameServer(), data6.data().m_str1, data6.data().m_str2, data6.data().m_str3, data6.data().m_str4);
					vt.Start();
					break;
				case JabberMessageType.MSG_SET_VCARD:
					TypedMessageData<VCardInfoStrt> data8 = (TypedMessageData<VCardInfoStrt>)pmsg.pdata;
					FriendsVcardTask vsettask = new FriendsVcardTask(iXmppClient_);
					vsettask.VCardSet += OnVCardSet;
					vsettask.SetVcard(getGameServer(), data8.data());
					vsettask.Start();
					break;

				case JabberMessageType.MSG_SEND_MESSAGE:
					TypedMessageData<MessageSend> data9 = (TypedMessageData<MessageSend>)pmsg.pdata;
					Jid calling_jid = data9.data().jid;
					string msg = data9.data().str;

					MessageOutTask motask = new MessageOutTask(iXmppClient_);
					motask.Timeout += OnPingmeBackFailed;
					motask.Send(calling_jid, msg);
					motask.Start();
					break;

				case JabberMessageType.MSG_GET_PROMOTIONAL_GAMES:
					{
						GenericMessage1<string> data = (GenericMessage1<string>)pmsg.pdata;
						Jid jidReportingServer = new Jid(iSettings_.Host);
						string platform = data.Data;
						GamePromotionsTask task = new GamePromotionsTask (iXmppClient_);
						task.GetPromotionalGames(jidReportingServer, platform);
						task.OnPromotionalGamesSuccess += PromotionalGamesSuccess;
						task.OnPromotionalGamesError += PromotionalGamesError;
						task.Timeout += OnPingmeBackFailed;

						task.Start();
						break;
					}

				case JabberMessageType.MSG_GET_PDMS: 
				{
					GetPdmsTask task = new GetPdmsTask(iXmppClient_);
					Jid dicoveryServer = getGameServer();
	
						task.GetPdms(dicoveryServer);
						task.OnGetPdmsSuccess += GetPdmsSuccess;
						task.OnGetPdmsError += GetPdmsError;
						task.Timeout += OnPingmeBackFailed;

						task.Start();
						break;
				}
			}
		}

		#region Event Handlers
		private void OnFbPostRequestReceived(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> evt = SendFacebookPost;
			if (evt != null)
			{
				evt(this, e);
			}
		}

		private void ActiveTableRetrieveError(object sender, GenericEventArgs1<string> e)
		{
			this.FireActiveTableRetrieveErrorEvent(e);
		}

		private void ActiveTableRetrieved(object sender, GenericEventArgs1<Jid> e)
		{
			this.FireActiveTableRetrieveSuccessEvent(e);
		}

		private void RejoinTableError(object sender, GenericEventArgs3<Jid, bool, string> e)
		{
			this.FireRejoinTableErrorEvent(e);
		}

		private void RejoinTableSuccess(object sender, GenericEventArgs2<Jid, bool> e)
		{
			this.FireRejoinTableSuccessEvent(e);
		} 
		private void GetTournamentSuccess(object sender, GenericEventArgs1<TournamentStruct> e)
		{
			this.FireGetTournamentSuccessEvent(e);
		}
		private void GetTournamentError(object sender, GenericEventArgs1<string> e)
		{
			this.FireGetTournamentErrorEvent(e);
		}

		private void PromotionalGamesSuccess(object sender, GenericEventArgs1<List<PromotionalGame>> e)
		{
			this.FirePromotionalGameSuccessEvent(e);
		}

		private void PromotionalGamesError(object sender, GenericEventArgs1<string> e)
		{
			this.FirePromotionalGameErrorEvent(e);
		}
		private void GetPdmsSuccess(object sender, GenericEventArgs1<List<GetPdmDataStruct>> e)
		{
			this.FireGetPdmsSuccessEvent(e);
		}
		private void GetPdmsError(object sender, GenericEventArgs1<string> e)
		{
			this.FireGetPdmsErrorEvent(e);
		}
		private void PaymentReceiptSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> evt = this.OnPaymentReceiptSuccess;
			if (evt != null)
			{
				evt(this, e);
			}
		}

		private void PaymentReceiptError(object sender, GenericEventArgs3<string, string, string> e)
		{
			EventHandler<GenericEventArgs3<string, string, string>> evt = this.OnPaymentReceiptError;
			if (evt != null)
			{
				evt(this, e);
			}
		}

		private void OnDeviceTokenError(object sender, EventArgs e)
		{
		}

		private void OnDeviceTokenSuccess(object sender, EventArgs e)
		{
		}

		private void OnFriendsList(object sender, GenericEventArgs2<List<FriendInfo>, bool> e)
		{
			SignalFriendsList(e);
		}

		private void vtask_VCardUpdated(object sender, FriendVCardEventArgs e)
		{
			SignalVCardUpdated(e);
		}

		private void vtask_VCardError(object sender, FriendVCardEventArgs e)
		{
			SignalVCardError(e);
		}

		private void iXmppClient_LogOutput(object sender, LogEventArgs e)
		{
			DebugLog.Output(e.bytes, e.size);
		}

        private void iXmppClient_LogInput(object sender, LogEventArgs e)
		{
			DebugLog.Input(e.bytes, e.size);
		}

		protected void onTimeout(object sender, EventArgs e)
		{
			OnPingmeBackFailed(sender, e);
		}

		private void OnVCardSet(object sender, GenericEventArgs1<VCardInfoStrt> e)
		{
		  	SignalOnVCardSet(e);
		}

		private void OnPingmeBackFailed(object sender, EventArgs e)
		{
			if (jabberState_ != XmppState.STATE_CLOSED)
      DoLogout(false, true);
		}

		private void OnStateChange(object sender, TypedEventArgs<XmppState> e)
		{
			XmppState newstate = e.data;
			XmppState oldstate = jabberState_;
			jabberState_ = newstate;

			switch (newstate)
			{
				case XmppState.STATE_START:
					jabberStateString_ = "Connecting...";
					if (iMainThread_ != null)
					{
            iMainThread_.PostDelayed(15000, this, (int)JabberMessageType.MSG_CONNECTING_TIMER, null);
					}
					// Don't check if we should logout when we are in here.  Who cares if we are bound to be logged out
					SignalStateChange(EventArgs.Empty);
					break;

				case XmppState.STATE_OPENING:
					if (iMainThread_ != null)
					{
						iMainThread_.Clear(this, (int)JabberMessageType.MSG_CONNECTING_TIMER);
					}

					if (registerNew_)
						jabberStateString_ = "Waiting For Credentials";
					else 
					{
						jabberStateString_ = "Logging In...";
						if (iMainThread_ != null)
						{
							iMainThread_.PostDelayed(30000, this, (int)JabberMessageType.MSG_LOGGINGIN_TIMER, null);
						}
					}

					// Don't check if we should logout when we are in here.  Who cares if we are bound to be logged out
          SignalStateChange(EventArgs.Empty);
					break;

				case XmppState.STATE_OPEN:
					if (iMainThread_ != null)
					{
						iMainThread_.Clear(this, (int)JabberMessageType.MSG_CONNECTING_TIMER);
					}
					if (registerNew_)
						jabberStateString_ = "Credentials Recieved..";
					else
					{
						jabberStateString_ = "Logged In...";
						if (iMainThread_ != null)
						{
							iMainThread_.Clear(this, (int)JabberMessageType.MSG_LOGGINGIN_TIMER);
						}
					}

          Jid jidObj = iXmppClient_.jid();
					SignalStateChange(EventArgs.Empty);
					SignalLoggedIn(jidObj);
					InitListeners();
					InitPresence();

					actuallogout_ = true;

					break;

				case XmppState.STATE_CLOSED:
					if (oldstate == XmppState.STATE_CLOSED)
					{
						return;
					}

					if (iMainThread_ != null)
					{
						iMainThread_.Clear(this, (int)JabberMessageType.MSG_CONNECTING_TIMER);
						iMainThread_.Clear(this, (int)JabberMessageType.MSG_LOGGINGIN_TIMER);
					}

					SocketError err = SocketError.Success;
					XmppError xe = iXmppClient_.GetError(ref err);
					int showerr = (int)err; // Hmm almost 0 weird right

					iXmppClient_.GetRegisterErrorStrings(out register_error_code_, out register_error_type_, out register_error_name_, out register_error_text_);

					string str = strerror(xe);
					jabberStateString_ = "Logged Out...";

					try
					{
					}
					catch (Exception) { }

					jabberStatus_.Available = false;
					bool realloginfail = false;

					if (!dologout_)
					{
						if ((xe == XmppError.ERROR_STREAM && (str.CompareTo("Replaced by new connection") == 0))
							|| xe == XmppError.ERROR_UNAUTHORIZED
							|| xe == XmppError.ERROR_TLS
							|| (oldstate != XmppState.STATE_OPEN
								&& (xe == XmppError.ERROR_STREAM || xe == XmppError.ERROR_VERSION)))
						{
							if (xe == XmppError.ERROR_STREAM && (str.CompareTo("Replaced by new connection") == 0))
							{
								showerr = 100;
							}
							dologout_ = true;
						}
						else
						{
							actuallogout_ = false;
							jabberStateString_ += "(will retry)";

							//We want to get the resolved address
							IPAddress addr = iSettings_.Server.ip();
							TalkSocketAddress.RemoveCachedHost(string.Empty, addr);
							if (TalkSocketAddress.DnsCacheSize() < 1)
							{
								realloginfail = true;
							}
						}
					}
					SignalStateChange(EventArgs.Empty);
					SignalLoggedOut(new LoggedOutEventArgs(xe, showerr, realloginfail));
					break;
			}
		}

		private void est_Error(object sender, EventArgs e)
		{
			OnPingmeBackFailed(sender, e);
		}

		private void OnEndBuddyList(object sender, EventArgs e)
		{
			SignalEndBuddyList(EventArgs.Empty);

			PresenceOutTask pot = new PresenceOutTask(iXmppClient_);
			pot.Send(jabberStatus_);
			pot.Start();
		}

		private void OnRosterError(object sender, EventArgs e)
		{
			SignalRosterError(EventArgs.Empty);
		}

		private void OnRosterUpdate(object sender, RosterUpdateEventArgs e)
		{
			SignalRosterUpdate(e);
		}
		private void OnNormalMessageReceived(object sender, NormalMessageEventArgs e)
		{
			SignalNormalMessageRecieved(e);
		}

		private void OnMessageReceived(object sender, MessageEventArgs e)
		{
			SignalMessageRecieved(e);
		}

		private void OnStatusUpdate(object sender, TypedEventArgs<Status> e)
		{
			SignalStatusUpdate(e);
		}

		private void DoSubscription(object sender, SubscriptionEventArgs e)
		{
			PresenceOutTask pot = new PresenceOutTask(iXmppClient_);
			pot.SendSubscribe(e.jid.BareJid, e.iAdd);
			pot.Start();
		}
		private void OnRosterAddError(object sender, TypedEventArgs<RosterOutType> e)
		{
			SignalRosterAddError(e);
		}
		private void OnGatewayError(object sender, TypedEventArgs<string> e)
		{
			SignalGatewatError(e);
		}

		private void OnDeviceIDError(object sender, EventArgs e)
		{
			
		}

		private void OnDeviceIDSuccess(object sender, EventArgs e)
		{
			
		}
		#endregion

		#region talkinterfaces

		private void licenceInfo_OnInfoGetUpdate(string user, string pass)
		{
			if (OnLicenceInfoGetUpdate != null)
			{
			}
		}

		private void licenceInfo_OnInfoExpired(string user, string error, string licenceType)
		{
			if (OnLicenceInfoExpired != null)
			{
			}
		}

		private void licenceInfo_OnInfoError(string error, string errorString)
		{
			if (OnLicenceInfoError != null)
			{
			}
		}

		private void licenceInfo_OnInfoSetUpdate(string lic, string exp, string ver, string userId, bool upgrade)
		{
			if (OnLicenceInfoSetUpdate != null)
			{
			}
		}

		
		#endregion 
	}
}
