/*
 * Turns notifications from the networking layer into queued work for the app: every handler here
 * builds an object array with a CallbackMessages constant as its first element and the event's
 * payload after it. That array is then passed to this.Dispatcher.BeginInvoke. Handlers do nothing
 * else, so whatever unpacks these arrays decides the real behaviour, and it can only tell messages
 * apart by the tag and payload fields apart by their position. VcardFromTable builds the same
 * friend-vCard message without any incoming event. UnSubscribeTutorialJabberEvent detaches the
 * tutorial manager's events, some of which feed the same spawn and spell handlers that carry live
 * battle data. The shared state used is the Dispatcher and m_tutorialManager.
 */
using libjingleCSharp.Source.engine;
using NordaVel.Data;
using libjingleCSharp.Source.talk_base;
using UnityEngine.SceneManagement;
using NordaVel.Structs;
using UnityEngine;
using UnityEngine.UI;
using System;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using System.Collections.Generic;
using libjingleCSharp.Source.XMPP;
using NordaVel;


using System.Net.Sockets;

using System.Xml.Serialization;



using System.ComponentModel;



namespace NordaVel.NetworkInterface
{
    public sealed partial class MainApp : MonoBehaviour, INotifyPropertyChanged
    {
        /// <summary>
        /// Detaches every tutorial-manager event this class listens to. Removing a delegate that
        /// was never added leaves a C# event unchanged, so calling this more than once is harmless.
        /// m_tutorialManager must be non-null, or the first removal throws a NullReferenceException
        /// before any handler is detached.
        /// </summary>
        public void UnSubscribeTutorialJabberEvent()
        {
            m_tutorialManager.OnTableInformationReceivedTutorial -= OnTableInformationReceived;
            m_tutorialManager.OnShowWelcomeNoteTutorial -= ShowWelcomeNoteTutorial;
			m_tutorialManager.OnShowGameAimTutorial -= ShowGameAimTutorial;
			m_tutorialManager.OnShowOpenCardTutorial -= ShowTutorialOpenCard;
			m_tutorialManager.OnShowSelectCardTutorial -= ShowTutorialSelectCard;
			m_tutorialManager.OnShowSpellDeployementTutorial -= ShowSpellDeployementTutorial;
            m_tutorialManager.OnEndTutorial -= EndTutorial;
    		// These two tutorial events are wired to the same handlers that carry live battle
    		// data. After this line, tutorial-driven spawns and spells stop producing
    		// MSG_PLAYER_SPAWN_RECEIVED and MSG_PLAYER_SPELL_RECEIVED messages, while live
    		// subscriptions to those handlers are untouched.
    		m_tutorialManager.OnCharacterSpawnedTutorial -= OnPlayerSpawnReceived;
			m_tutorialManager.OnCharacterSpellReceivedTutorial -= OnPlayerSpellReceived;
		}

		/// <summary>
		/// Forwards the Jid carried by the login event as the message's only payload.
		/// </summary>
		private void OnLoggedIn(object sender, GenericEventArgs<Jid> e)
		{
			// Each message follows this shape: the tag at index 0, then the payload values in a
			// fixed order. The array is untyped, so the receiver must cast each element by its
			// index.
			object[] args = new object[] { CallbackMessages.MSG_LOGGEDIN, e.data_ };
			// The tagged array is wrapped as the single element of a new outer array. BeginInvoke
			// therefore receives the whole message as one item rather than as separate values.
			this.Dispatcher.BeginInvoke(new object[] { args });
		}
		private void OnLoggedOut(object sender, LoggedOutEventArgs e)
		{

			// Three logout details follow the tag in this order: error, subcode, then the
			// maintenance flag. Since only position identifies them, reordering them here would
			// misread them wherever MSG_LOGGEDOUT is unpacked.
			object[] args = new object[] { CallbackMessages.MSG_LOGGEDOUT, e.error, e.subcode, e.checkMaintainance };

			this.Dispatcher.BeginInvoke(new object[] { args });


		}
		/// <summary>
		/// No payload is sent. The EventArgs value is ignored, so the tag alone signals that the
		/// state changed.
		/// </summary>
		public void OnStateChange(object sender, EventArgs e)
		{
			object[] args = new object[] { CallbackMessages.MSG_STATE_CHANGE };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}
        public void OnMessageRecieved(object sender, MessageEventArgs e)
        {
            // Unlike most handlers, this passes the whole MessageEventArgs object rather than
            // unpacking its fields. The receiver therefore gets every property the event carried.
            object[] args = new object[] { CallbackMessages.MSG_MESSAGE_RECEIVED, e };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }
		private void OnFriendsList(object sender, GenericEventArgs<List<FriendInfo>, bool> e)
		{
			// Both generic values are forwarded in the order data1_, data2_, matching the two type
			// arguments of the event.
			object[] args = new object[] { CallbackMessages.MSG_FRIEND_LIST, e.data1_, e.data2_ };
			this.Dispatcher.BeginInvoke(new object[] { args });

		}

		private void OnVCardSet(object sender, GenericEventArgs<VCardInfoStrt> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_SET_VCARD, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnVCardUpdated(object sender, FriendVCardEventArgs e)
		{
			// The array is declared as object rather than object[], but it is still an array. It
			// is wrapped the same way, and its five payload fields (FBId, Hash, FileName, image,
			// Url) set the layout that VcardFromTable copies.
			object args = new object[] { CallbackMessages.MSG_FRIEND_VCARD, e.FBId, e.Hash, e.FileName, e.image, e.Url };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		/// <summary>
		/// Queues a MSG_FRIEND_VCARD message with the same six-element layout that OnVCardUpdated
		/// produces. A vCard taken from table data can therefore go through the same handling path
		/// as one received from the network.
		/// </summary>
		public void VcardFromTable(string FBId, string Url)
		{
			// The avatar path is built by plain concatenation. For example, FBId "42" gives
			// AVATAR_DIRECTORY + "//42.png", and FBId is not checked, so an empty or null id
			// yields a file name of just ".png".
			string FileName = AppData.AVATAR_DIRECTORY + "//" + FBId + ".png";

			// No hash or image bytes exist here, so an empty hash and a null image fill those
			// slots. Keeping the slots preserves the positions that Url and FileName hold in the
			// message.
			string Hash = string.Empty;
			byte[] image = null;

			object[] args = new object[] { CallbackMessages.MSG_FRIEND_VCARD, FBId, Hash, FileName, image, Url };

			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnVCardError(object sender, FriendVCardEventArgs e)
		{
			// The error message carries only the id, hash and file name; it has no image or Url
			// slots, unlike the success layout.
			object[] args = new object[] { CallbackMessages.MSG_FRIEND_VCARD_ERROR, e.FBId, e.Hash, e.FileName };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}


        private void OnIncomingServerNotification(object sender, GenericEventArgs<AdminMessageStruct> e)
        {
            // Forwards the admin message struct unchanged as the only payload.
            object[] args = new object[] { CallbackMessages.MSG_ADMIN_MESSAGE, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

		private void OnActiveTableRetrieved(object sender, GenericEventArgs<Jid> e)
		{
            // The payload is a single Jid from the retrieval event.
            object[] args = new object[] { CallbackMessages.MSG_ACTIVE_TABLES,  e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void RejoinTableSuccess(object sender, GenericEventArgs<Jid, bool> e)
		{
			// Forwards the Jid and its accompanying flag in event order.
			object[] args = new object[] { CallbackMessages.MSG_REJOIN_TABLE_SUCCESS, e.data1_, e.data2_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}
		private void RejoinTableError(object sender, GenericEventArgs<Jid, bool, string> e)
		{
			// The event carries three values, but only data1_ and data2_ are copied, so its third
			// value, a string, never reaches the MSG_REJOIN_TABLE_ERROR message.
			object[] args = new object[] { CallbackMessages.MSG_REJOIN_TABLE_ERROR, e.data1_, e.data2_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnActiveTableRetrievError(object sender, GenericEventArgs<string> e)
		{
			// The error text from the event is the only payload.
			object[] args = new object[] { CallbackMessages.MSG_ACTIVE_TABLES_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}
		private void OnPromotionalGamesSuccess(object sender, GenericEventArgs<List<PromotionalGame>> e)
		{
			// The list is passed by reference inside the array, so the receiver sees the same List
			// instance the event raised.
			object[] args = new object[] { CallbackMessages.MSG_PROMOTIONAL_GAMES_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}
		private void OnPromotionalGamesError(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_PROMOTIONAL_GAMES_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnGetPdmsListSuccess(object sender, GenericEventArgs<List<GetPdmDataStruct>> e)
		{
			// As with the other list payloads, the event's list instance itself is placed in the
			// message.
			object[] args = new object[] { CallbackMessages.MSG_GET_PDMS_LIST_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnGetPdmsListError(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_GET_PDMS_LIST_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnCreatePriveteTableSuccess(object sender, GenericEventArgs<TableData> e)
		{
			// The created table's TableData is forwarded as one element.
			object[] args = new object[] { CallbackMessages.MSG_CREATE_TABLE_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnCreatePriveteTableError(object sender, GenericEventArgs<string, bool, bool> e)
		{
			// All three event values follow the tag, so this error message has four elements in
			// total.
			object[] args = new object[] { CallbackMessages.MSG_CREATE_TABLE_ERROR, e.data1_, e.data2_,e.data3_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}


		private void OnJoinTournamentSuccess(object sender, GenericEventArgs<string, string> e)
		{
			// Both string values from the join event are forwarded in their event order.
			object[] args = new object[] { CallbackMessages.MSG_JOIN_TOURNAMENT_SUCCESS, e.data1_, e.data2_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnJoinTournamentError(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_JOIN_TOURNAMENT_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

        private void OnRematchCancellReceived(object sender, GenericEventArgs<string> e) 
        {
            // The single string from the cancellation event follows the REMATCH_CANCELLED tag.
            object[] args = new object[] { CallbackMessages.REMATCH_CANCELLED, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }
        private void OnPlayAgain(object sender, GenericEventArgs<Jid, string> e)
		{
			// The Jid and the string travel together, in that order, after the tag.
			object[] args = new object[] { CallbackMessages.MSG_PLAY_AGAIN, e.data1_, e.data2_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnPlayAgainSuccess(object sender, GenericEventArgs<Jid> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_PLAY_AGAIN_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnPlayAgainError(object sender, GenericEventArgs<Jid, string> e)
		{
			// The error layout matches OnPlayAgain's: a Jid then a string, distinguished only by
			// the tag.
			object[] args = new object[] { CallbackMessages.MSG_PLAY_AGAIN_ERROR, e.data1_, e.data2_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnSyncGoogleSuccess(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_GOOGLE_ACCOUNT_SYNC_SUCCESS, e.data_ };
			// The Google sync result is a single string.
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnSyncGoogleError(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_GOOGLE_ACCOUNT_SYNC_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnSyncGameCenterSuccess(object sender, GenericEventArgs<GameCenterResponseData> e)
		{
			// Game Center sync success carries a GameCenterResponseData struct, whereas the Google
			// success message carries only a string.
			object[] args = new object[] { CallbackMessages.MSG_GAMECENTER_ACCOUNT_SYNC_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnSyncGameCenterError(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_GAMECENTER_ACCOUNT_SYNC_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnAssoFBSuccess(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_ASSO_FB_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnAssoFBError(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_ASSO_FB_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnPlayerSpawnError(object sender, GenericEventArgs<PlayerSpawnErrorInfo> e)
		{
			// The spawn error and the save error further down carry the same PlayerSpawnErrorInfo
			// type, so only their tags tell the two apart.
			object[] args = new object[] { CallbackMessages.MSG_GET_PLAYER_SPAWN_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnPlayerSpawnSuccess(object sender, GenericEventArgs<PlayerSpawnInfo> e)
		{
			// The PlayerSpawnInfo from the spawn request's success event is forwarded as-is.
			object[] args = new object[] { CallbackMessages.MSG_GET_PLAYER_SPAWN_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnCharacterSetToDefaultError(object sender, GenericEventArgs<string, string> e)
		{
			// Two values follow the tag, so this message has three elements.
			object[] args = new object[] { CallbackMessages.MSG_SET_CHARACTER_DEFAULT_ERROR, e.data1_, e.data2_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnCharacterSetToDefaultSuccess(object sender, GenericEventArgs<string> e)
		{
			// The default-character success carries one string.
			object[] args = new object[] { CallbackMessages.MSG_SET_CHARACTER_DEFAULT_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnPlayerSaveError(object sender, GenericEventArgs<PlayerSpawnErrorInfo> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_GET_PLAYER_SAVE_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnPlayerSaveSuccess(object sender, GenericEventArgs<SaveCharacterStruct> e)
		{
			// Forwards the SaveCharacterStruct describing the saved character.
			object[] args = new object[] { CallbackMessages.MSG_GET_PLAYER_SAVE_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnCharacterDestroyError(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_GET_CHARACTER_DESTROYED_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnCharacterDestroySuccess(object sender, GenericEventArgs<CharacterDestroyedInfo> e)
		{
			// Forwards the CharacterDestroyedInfo as the only payload.
			object[] args = new object[] { CallbackMessages.MSG_GET_CHARACTER_DESTROYED_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnTimeSyncError(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_GET_TIME_SYNC_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnTimeSyncSuccess(object sender, GenericEventArgs<string> e)
		{
			// The time-sync reply arrives as a string here. OnTimeSyncReceived further down
			// carries an int under a different tag.
			object[] args = new object[] { CallbackMessages.MSG_GET_TIME_SYNC_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

       
		/// <summary>
		/// Fed both by live battle events and, while subscribed, by the tutorial manager's spawn
		/// event. The receiver gets identical messages from either source.
		/// </summary>
		private void OnPlayerSpawnReceived(object sender, GenericEventArgs<PlayerSpawnInfo> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_PLAYER_SPAWN_RECEIVED, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnPlayerSpellReceived(object sender, GenericEventArgs<SpellReceivedInfoStruct> e)
		{
			// Like the spawn handler, this serves both live spell events and the tutorial
			// manager's spell event.
			object[] args = new object[] { CallbackMessages.MSG_PLAYER_SPELL_RECEIVED, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

        private void PlayerArenaChangedReceived(object sender, GenericEventArgs<ArenaChangedStruct> e)
        {
            // The arena-change struct is the sole payload.
            object[] args = new object[] { CallbackMessages.MSG_PLAYER_ARENA_CHANGED_RECEIVED, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

		private void TournamentSuccessReceived(object sender, GenericEventArgs<TournamentStruct> e)
		{
			// Forwards the TournamentStruct from a successful tournament fetch.
			object[] args = new object[] { CallbackMessages.MSG_GET_TOURNAMENT_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void TournamentErrorReceived(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_GET_TOURNAMENT_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

        private void OnGameStartStruct(object sender, GenericEventArgs<GameStartStruct> e)
        {
            // The game-start struct is forwarded unchanged under MSG_START_GAME_RECEIVED.
            object[] args = new object[] { CallbackMessages.MSG_START_GAME_RECEIVED, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }


		private void OnTimeSyncReceived(object sender, GenericEventArgs<int> e)
		{
			// The int from the event is boxed into the object array, so the receiver must unbox it
			// as an int.
			object[] args = new object[] { CallbackMessages.MSG_TIME_SYNC_RECEIVED, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnUpgradeCardReceived(object sender, GenericEventArgs<UpgradeCardInfoStruct> e)
		{
			// Received and successful upgrades share UpgradeCardInfoStruct, so only the tags
			// distinguish the two messages.
			object[] args = new object[] { CallbackMessages.MSG_CARD_UPGRADE_RECEIVED, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnUpgradeCardSuccess(object sender, GenericEventArgs<UpgradeCardInfoStruct> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_CARD_UPGRADE_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnUpgradeCardError(object sender, GenericEventArgs<string, bool> e)
		{
			// An error string and a flag follow the tag, in event order.
			object[] args = new object[] { CallbackMessages.MSG_CARD_UPGRADE_ERROR, e.data1_,e.data2_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

        private void OnBuySaveCharSlotSuccess(object sender, GenericEventArgs<int> e)
        {
            // The int payload is boxed into the array, and the receiver must unbox it as int.
            object[] args = new object[] { CallbackMessages.MSG_BUY_SAVE_CHAR_SLOT_SUCCESS, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void OnBuySaveCharSlotError(object sender, GenericEventArgs<string> e)
        {
            object[] args = new object[] { CallbackMessages.MSG_BUY_SAVE_CHAR_SLOT_ERROR, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

		private void OnBuySpellSuccess(object sender, GenericEventArgs<int> e)
		{
			// Spell purchase success carries a boxed int in the same way as the slot purchase
			// above.
			object[] args = new object[] { CallbackMessages.MSG_BUY_SPELL_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnBuySpellError(object sender, GenericEventArgs<string> e)
		{
			// The failure text is the only payload.
			object[] args = new object[] { CallbackMessages.MSG_BUY_SPELL_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

        private void GetCharacterSuccess(object sender, GenericEventArgs<List<NordaVelCharacterDetailsStruct>,string> e)
        {
            // The character list and a string follow the tag, in that order.
            object[] args = new object[] { CallbackMessages.MSG_GET_CHAR_SUCCESS, e.data1_,e.data2_};
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void GetCharacterError(object sender, GenericEventArgs<string> e)
        {
            object[] args = new object[] { CallbackMessages.MSG_GET_CHAR_ERROR, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void GetArenaDetailSuccess(object sender, GenericEventArgs<List<GetArenaDetailStruct>> e)
        {
            // Forwards the arena detail list instance from the event.
            object[] args = new object[] { CallbackMessages.MSG_GET_ARENA_SUCCESS, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void GetArenaDetailError(object sender, GenericEventArgs<string> e)
        {
            object[] args = new object[] { CallbackMessages.MSG_GET_ARENA_ERROR, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void GetTutorialEndSuccess(object sender, GenericEventArgs<string> e)
        {
            // The tutorial-end outcome is a single string.
            object[] args = new object[] { CallbackMessages.MSG_GET_TUTORIAL_END_SUCCESS, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void GetTutorialEndError(object sender, GenericEventArgs<string> e)
        {
            object[] args = new object[] { CallbackMessages.MSG_GET_TUTORIAL_END_ERROR, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void GetGameStuffSuccess(object sender, GenericEventArgs<GameStuffData> e)
        {
            // Forwards the GameStuffData struct unchanged.
            object[] args = new object[] { CallbackMessages.MSG_GET_GAME_STUFF_SUCCESS, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void GetGameStuffError(object sender, GenericEventArgs<string> e)
        {
            object[] args = new object[] { CallbackMessages.MSG_GET_GAME_STUFF_ERROR, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

		private void GetGameMessageSuccess(object sender, GenericEventArgs<GetGameMessageStruct> e)
		{
			// The game message struct is the sole payload.
			object[] args = new object[] { CallbackMessages.MSG_GET_GAME_MESSAGE_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}
        
        private void GetGameMessageError(object sender, GenericEventArgs<string> e)
        {
            object[] args = new object[] { CallbackMessages.MSG_GET_GAME_MESSAGE_ERROR, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

		private void GetCancelRematchSuccess(object sender, GenericEventArgs<string> e)
		{
			// The cancel-rematch result is one string.
			object[] args = new object[] { CallbackMessages.MSG_GET_CANCEL_REMATCH_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void GetCancelRematchError(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_GET_CANCEL_REMATCH_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}
        
        private void GetPurchaseCoinSuccess(object sender, GenericEventArgs<PurchaseCoinFromGemsStruct> e)
        {
            // Success and error both carry PurchaseCoinFromGemsStruct, so the receiver must branch
            // on the tag before reading it.
            object[] args = new object[] { CallbackMessages.MSG_PURCHASE_COIN_SUCCESS, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void GetPurchaseCoinError(object sender, GenericEventArgs<PurchaseCoinFromGemsStruct> e)
        {
            // Same payload type as the success message; only MSG_PURCHASE_COIN_ERROR marks it as a
            // failure.
            object[] args = new object[] { CallbackMessages.MSG_PURCHASE_COIN_ERROR, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }
        private void GetWatchVedioSuccess(object sender, GenericEventArgs<string, string> e)
        {
            // Two strings follow the tag, in event order.
            object[] args = new object[] { CallbackMessages.MSG_WATCH_VEDIO_SUCCESS, e.data1_, e.data2_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void GetWatchVedioError(object sender, GenericEventArgs<string> e)
        {
            object[] args = new object[] { CallbackMessages.MSG_WATCH_VEDIO_ERROR, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        
		private void GetPurchaseCharacterSuccess(object sender, GenericEventArgs<ConsumeCharacterProductStruct> e)
        {
			// Forwards the consumed-character struct from a successful purchase.
			object[] args = new object[] { CallbackMessages.MSG_PURCHASE_CHARACTER_SUCCESS, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

		private void GetPurchaseCharacterError(object sender, GenericEventArgs<PurchaseCharacterErrorStruct> e)
        {
            // Failure carries its own PurchaseCharacterErrorStruct instead of a plain string.
            object[] args = new object[] { CallbackMessages.MSG_PURCHASE_CHARACTER_ERROR, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void GetPurchaseChestSuccess(object sender, GenericEventArgs<ConsumeChestProductStruct> e)
        {
            // Forwards the consumed-chest struct from a successful purchase.
            object[] args = new object[] { CallbackMessages.MSG_PURCHASE_CHEST_SUCCESS, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }

        private void GetPurchaseChestError(object sender, GenericEventArgs<string, bool> e)
        {
            // The error string and a flag follow the tag, so the message has three elements.
            object[] args = new object[] { CallbackMessages.MSG_PURCHASE_CHEST_ERROR, e.data1_, e.data2_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }
       
        private void OnGameStuffReceived(object sender, GenericEventArgs<GameStuffInfo> e)
        {
            // The GameStuffInfo pushed by the server is forwarded as the only payload.
            object[] args = new object[] { CallbackMessages.MSG_GAME_STUFF_RECEIVED, e.data_ };
            this.Dispatcher.BeginInvoke(new object[] { args });
        }


		private void OnTournamentInfoReceived(object sender, GenericEventArgs<TournamentInfoStruct> e)
		{
			// Forwards the TournamentInfoStruct unchanged.
			object[] args = new object[] { CallbackMessages.MSG_TOURNAMENT_INFO, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnGetVariationModeSuccess(object sender, GenericEventArgs<List<Variation>> e)
		{
			// Forwards the list of Variation entries from the event.
			object[] args = new object[] { CallbackMessages.MSG_GET_VARIATION_MODES_SUCCESS, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnGetVariationModeError(object sender, GenericEventArgs<string> e)
		{
			object[] args = new object[] { CallbackMessages.MSG_GET_VARIATION_MODES_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnGetButtonsIndexReceived(object sender, GenericEventArgs<List<NordaVelButtonsOrderStruct>> e)
		{
			// The button-order list from the event is the sole payload.
			object[] args = new object[] { CallbackMessages.MSG_BUTTON_ORDER_RECEIVED, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnVariationModeSelectionReceived(object sender, GenericEventArgs<SelectedVariation> e)
		{
			// The selected variation struct is forwarded as one element.
			object[] args = new object[] { CallbackMessages.MSG_VARIATION_SELECTION_RECEIVED, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnJoinVariationTableSuccess(object sender, EventArgs e)
		{
			// Carries no payload, so the message array holds only the tag, and the EventArgs is
			// ignored.
			object[] args = new object[] { CallbackMessages.MSG_JOIN_VARIATION_SUCCESS};
			this.Dispatcher.BeginInvoke(new object[] { args });
		}

		private void OnJoinVariationTableError(object sender, GenericEventArgs<string> e)
		{
			// The join failure text is the only payload.
			object[] args = new object[] { CallbackMessages.MSG_JOIN_VARIATION_ERROR, e.data_ };
			this.Dispatcher.BeginInvoke(new object[] { args });
		}
    }	
}
