/*
 * Each public method fixes one EEvent and hands Log its details as alternating names and values.
 * Log turns them into a string dictionary for the event logger singleton. Several methods share
 * one event and differ only in the Click value they send. So the deck screen, card detail popup
 * and tournament popup each report all their buttons under a single event. The chest unlock and
 * diamond actions go through LogChest to send the same four parameters. The class keeps no fields
 * of its own, so its methods may be called in any order.
 */
using System.Collections.Generic;
using Analytics;
using NordaVel.Helpers;
using NordaVel.Structs;

namespace NordaVel.ThirdPartyHandler
{
	/// <summary>
	/// One method per player action; each becomes an EEvent with its details as parameters and is
	/// sent through MelvizoEventLogger, which routes it to the frameworks registered for it.
	/// </summary>
	public class AnalyticsLogWriter : MonoSingleton<AnalyticsLogWriter>
	{
		/// <summary>
		/// keysAndValues alternate: name, value, name, value...
		/// </summary>
		void Log (EEvent eventId, params object[] keysAndValues)
		{
			// With no pairs this stays null, so a plain event reaches LogEvent with null
			// parameters rather than an empty dictionary.
			Dictionary<string, string> parameters = null;
			if (keysAndValues.Length > 0) {
				parameters = new Dictionary<string, string> ();
				// The condition i + 1 < Length stops before an unpaired last key, so Log(e, "A",
				// 1, "B") sends only A. Each key must be a string, or the cast throws
				// InvalidCastException.
				for (int i = 0; i + 1 < keysAndValues.Length; i += 2) {
					// Appending "" turns each value into text and null into the empty string: true
					// becomes "True", an EChestType its member name and 250L "250". A repeated key
					// keeps its last value.
					parameters [(string)keysAndValues [i]] = keysAndValues [i + 1] + "";
				}
			}
			// Each public method reaches this call exactly once.
			MonoSingleton<MelvizoEventLogger>.Instance.LogEvent (eventId, parameters);
		}

		// Launch and login
		public void LogMainMenuStart (EEvent eventId) { Log (eventId); }
		/// <summary>
		/// This method, and every method below that passes only an EEvent, sends its event with
		/// null parameters.
		/// </summary>
		public void LogAppLaunchEvent () { Log (EEvent.app_launch); }
		public void LogFirstLaunchEvent () { Log (EEvent.app_first_launch); }
		public void LogGuestLoginEvent () { Log (EEvent.guest_login); }
		public void LogGoogleLoginEvent () { Log (EEvent.google_login); }
		public void LogCheckNetworkBeforeLoginEvent () { Log (EEvent.check_network_before_login); }
		public void LogNetworkAvailableBeforeLoginEvent () { Log (EEvent.network_available_before_login); }
		public void LogCheckFunctionAvailBeforeLoginEvent () { Log (EEvent.check_function_before_login); }
		public void LogFunctionAvailBeforeLoginEvent () { Log (EEvent.function_available_before_login); }
		public void LogGoogleAuthTriggerEvent () { Log (EEvent.google_auth_trigger); }
		public void LogGoogleAuthTriggerManualEvent () { Log (EEvent.google_auth_trigger_manual); }
		public void LogGoogleAuthSuccessEvent () { Log (EEvent.google_auth_success); }
		public void LogGoogleAuthCancelEvent () { Log (EEvent.google_auth_cancel); }

		// Battles and challenges
		public void LogStartBattle (long money, string arena) { Log (EEvent.start_battle, "Money", money, "Arena", arena); }
		public void LogStartChallenge (long money) { Log (EEvent.start_challenge, "Money", money); }
		public void LogCancelChallenge () { Log (EEvent.cancel_challenge); }
		public void LogWhatsappChallenge () { Log (EEvent.whatsapp_challenge); }
		public void LogFbChallenge () { Log (EEvent.fb_challenge); }
		public void LogCardNotSelected () { Log (EEvent.cards_not_selected); }
		public void LogLaneNotTouched () { Log (EEvent.lane_not_touched); }
		public void LogAddCard (bool isLocked) { Log (EEvent.add_character_in_slot, "Locked", isLocked); }
		public void LogPurchaseSpell (int price) { Log (EEvent.purchase_spell, "Price", price); }
		public void LogPurchaseSaveCharSlot (int price) { Log (EEvent.purchase_save_char_slot, "Price", price); }
		public void LogWinnerRematchClicked () { Log (EEvent.winner_rematch_clicked); }
		public void LogWinnerMainmenuClicked () { Log (EEvent.winner_mainmenu_clicked); }

		// Chests
		public void LogOpenFreeChest (bool isAvailable) { Log (EEvent.open_free_chest, "Available", isAvailable); }
		public void LogOpenCrownChest (bool isWon) { Log (EEvent.open_crown_chest, "Won", isWon); }
		/// <summary>
		/// ChestType is logged by its enum member name, not its number.
		/// </summary>
		public void LogOpenWinChest (EChestType chestType) { Log (EEvent.open_win_chest, "ChestType", chestType); }
		/// <summary>
		/// The three chest actions share LogChest, so each reports ChestType, Arena, Gems and
		/// TimeRemaining under the same names.
		/// </summary>
		public void LogStartChestUnlock (EChestType chestType, string arena, int gems, string timeRemaining) { LogChest (EEvent.start_chest_unlock, chestType, arena, gems, timeRemaining); }
		public void LogOpenChestWithDiamond (EChestType chestType, string arena, int gems, string timeRemaining) { LogChest (EEvent.open_chest_with_diamond, chestType, arena, gems, timeRemaining); }
		public void LogOpenOtherChestWithDiamond (EChestType chestType, string arena, int gems, string timeRemaining) { LogChest (EEvent.open_other_chest_with_diamond, chestType, arena, gems, timeRemaining); }
		/// <summary>
		/// The timeRemaining value is logged as the caller formatted it, and a null arena or time
		/// becomes an empty string.
		/// </summary>
		void LogChest (EEvent eventId, EChestType chestType, string arena, int gems, string timeRemaining)
		{
			Log (eventId, "ChestType", chestType, "Arena", arena, "Gems", gems, "TimeRemaining", timeRemaining);
		}

		// Shop
		public void LogTreasureChestClicked (string name, long price) { Log (EEvent.treasure_chest_clicked, "Name", name, "Price", price); }
		public void LogTrasureChestBuy () { Log (EEvent.treasure_chest_buy); }
		/// <summary>
		/// Coins and Price arrive as strings and are logged unchanged; Gems and Money are longs
		/// written as decimal text.
		/// </summary>
		public void LogCoinsClicked (string coins, string price, long gems, long money) { Log (EEvent.coins_clicked, "Coins", coins, "Price", price, "Gems", gems, "Money", money); }
		public void LogCoinsConversionStarted (string productId, long gems, long money) { Log (EEvent.coin_conversion_started, "ProductId", productId, "Gems", gems, "Money", money); }
		public void LogCoinsEarnedSuccess (string productId, long gems, long money) { Log (EEvent.coins_earned_success, "ProductId", productId, "Gems", gems, "Money", money); }
		public void LogCoinsEarnedFail (string productId, long gems, long money) { Log (EEvent.coins_earned_fail, "ProductId", productId, "Gems", gems, "Money", money); }
		public void LogWatchVideoClicked () { Log (EEvent.watch_video_clicked); }
		public void LogWatchTapjoy () { Log (EEvent.watch_tapjoy); }
		public void LogOfferClicked () { Log (EEvent.offer_clicked); }
		public void LogOfferReceived () { Log (EEvent.offer_receieved); }

		// Cards
		public void LogCharacterUpgradeDesired (int level, int currentXp, string upgradeGems, long gems) { Log (EEvent.character_upgrade_desired, "Level", level, "XP", currentXp, "UpgradeGems", upgradeGems, "Gems", gems); }
		public void LogCharacterUpgradeStarted (int level, int currentXp, string upgradeGems, long gems) { Log (EEvent.character_upgrade_started, "Level", level, "XP", currentXp, "UpgradeGems", upgradeGems, "Gems", gems); }
		public void LogCardDeckScreenOpen () { Log (EEvent.Card_Deck_Screen_Opens); }
		/// <summary>
		/// Close, Card, DefaultCard and the free action names all share Card_Deck_Screen_Clicks,
		/// and only the Click value tells them apart.
		/// </summary>
		public void LogCloseCardDeckScreen () { Log (EEvent.Card_Deck_Screen_Clicks, "Click", "Close"); }
		public void LogCardClicks () { Log (EEvent.Card_Deck_Screen_Clicks, "Click", "Card"); }
		/// <summary>
		/// Adds Comb beside Click, so this click carries two parameters where the other deck clicks
		/// carry one.
		/// </summary>
		public void LogDefaultCardClicks (string combName) { Log (EEvent.Card_Deck_Screen_Clicks, "Click", "DefaultCard", "Comb", combName); }
		/// <summary>
		/// The action text goes into Click unchanged, so an action named Close or Card cannot be
		/// told apart from those fixed clicks.
		/// </summary>
		public void LogCardActionClicks (string action) { Log (EEvent.Card_Deck_Screen_Clicks, "Click", action); }
		public void LogOpenCardDetailPopup (string combName) { Log (EEvent.Card_Class_Detail_Popup_Opens, "Comb", combName); }
		public void LogCardButtonClicked () { Log (EEvent.Card_Class_Detail_Popup_Clicks, "Click", "Card"); }
		/// <summary>
		/// As in LogCardActionClicks, the caller's action becomes the Click value of the popup's
		/// shared click event.
		/// </summary>
		public void LogActionButtonClicked (string action) { Log (EEvent.Card_Class_Detail_Popup_Clicks, "Click", action); }
		public void LogChangeButtonClicked () { Log (EEvent.Card_Class_Detail_Popup_Clicks, "Click", "Change"); }
		public void LogInfoButtonClicked () { Log (EEvent.Card_Class_Detail_Popup_Clicks, "Click", "Info"); }
		public void LogIButtonClicked () { Log (EEvent.Card_Class_Detail_Popup_Clicks, "Click", "I"); }
		public void LogCloseCardClassClicked () { Log (EEvent.Card_Class_Detail_Popup_Clicks, "Click", "Close"); }
		public void LogChangeDefaultCard (string combName, string from) { Log (EEvent.On_Default_Card_change, "Comb", combName, "From", from); }
		/// <summary>
		/// The comb value is a HandType and is logged by its member name.
		/// </summary>
		public void LogChangeDefaultCardName (HandType comb, string name) { Log (EEvent.Card_Prefered_As_Default, "Comb", comb, "Name", name); }

		// Tournaments
		public void LogTournamentPopupOpen (string arena) { Log (EEvent.Tournament_Popup_Open, "Arena", arena); }
		/// <summary>
		/// Close, Info, Join and Enter all go to Tournament_Popup_Clicks; only Join adds JoinFee,
		/// taken from the caller's text.
		/// </summary>
		public void LogOnCloseBtnClicked () { Log (EEvent.Tournament_Popup_Clicks, "Click", "Close"); }
		public void LogOnInfoBtnClicked () { Log (EEvent.Tournament_Popup_Clicks, "Click", "Info"); }
		public void LogOnJoinBtnClicked (string joinFee) { Log (EEvent.Tournament_Popup_Clicks, "Click", "Join", "JoinFee", joinFee); }
		public void LogOnEnterBtnClicked () { Log (EEvent.Tournament_Popup_Clicks, "Click", "Enter"); }
		public void LogOnTournamentChalangeOpen (string arena, string tournament) { Log (EEvent.Tournament_Challenge_Popup_Open, "Arena", arena, "Tournament", tournament); }
		/// <summary>
		/// Battle and claim send the same Arena and Tournament pair as the challenge popup, so the
		/// three events can be joined on those values.
		/// </summary>
		public void LogBattleButton (string arena, string tournament) { Log (EEvent.Start_Challenge_Battle, "Arena", arena, "Tournament", tournament); }
		public void LogTapClaimButton (string arena, string tournament) { Log (EEvent.Claimed_Challenge_Reward, "Arena", arena, "Tournament", tournament); }

		// Main menu pop-ups
		public void LogGameMsgClicked () { Log (EEvent.open_game_messages); }
		public void LogBattleReportClicked () { Log (EEvent.open_battle_report); }

		// Deck tutorial
		public void LogOkMsz () { Log (EEvent.deck_Tutorial_Msz_Ok); }
		/// <summary>
		/// Each deck tutorial step has its own event and sends no parameters.
		/// </summary>
		public void LogContinuePlayingMsz () { Log (EEvent.deck_Tutorial_Msz_Continue_Playing); }
		public void LogOnDeckClick () { Log (EEvent.Tutorial_Deck_ClickDMIcon); }
		public void LogOnDeckLaunch () { Log (EEvent.Tutorial_Deck_Launch); }
		public void LogTailBtnClick () { Log (EEvent.Tutorial_Deck_ClickSeqButton); }
		public void LogChangeBtnClick () { Log (EEvent.Tutorial_Deck_ClickChangeButton); }
		public void LogMakeDefaultCard () { Log (EEvent.Tutorial_Deck_SelectChar); }
		public void LogTutorialDeckFinish () { Log (EEvent.Tutorial_Deck_Finish); }
	}
}
