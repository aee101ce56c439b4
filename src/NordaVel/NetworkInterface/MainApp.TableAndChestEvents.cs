/*
 * Converts events raised by the networking layer into tagged messages and passes each one to
 * Dispatcher.BeginInvoke. Every handler builds an object array: element 0 is a CallbackMessages
 * constant, and the later elements are the event's payload fields in declared order. That array is
 * then wrapped in a one-element outer array for the dispatcher. The handlers keep no state of
 * their own, except the table-information handler, which records a timestamp in temp_time_table
 * before dispatching. The consumer must switch on the tag and read the other elements by position
 * and exact type, so the element order here is a contract with it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;

namespace NordaVel.NetworkInterface
{
public sealed partial class MainApp : MonoBehaviour, INotifyPropertyChanged
{
    /*** Event handlers for XMPP ***/
    private void OnSelectVariationSuccess(object sender, GenericEventArgs1<string> e)
    {
        // The message has two elements: the tag and the event's single string. Nothing here checks
        // e.data_, so a null payload reaches the consumer as a null msg[1].
        object[] msg = new object[] {
            CallbackMessages.MSG_SELECT_VARIATION_SUCCESS,
            e.data_
        };
        // The outer one-element array makes msg travel to the dispatcher as a single element
        // instead of being the argument list itself. Every handler in this class uses the same
        // double-array shape, so changing it in one handler alone would make that message unpack
        // differently from the rest.
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// This has the same shape as the success handler above, so the consumer can tell success from
    /// failure only by msg[0].
    /// </summary>
    private void OnSelectVariationError(object sender, GenericEventArgs1<string> e)
    {
        // The error text goes in msg[1], the same slot the success handler uses for its string, so
        // both cases can share one read of index 1 once the tag has been checked.
        object[] msg = new object[] {
            CallbackMessages.MSG_SELECT_VARIATION_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The ChooseVariationStruct payload is stored as object in msg[1]. If that type is a value
    /// type, it is boxed here and must be unboxed to exactly ChooseVariationStruct.
    /// </summary>
    private void OnChooseVariation(object sender, GenericEventArgs1<ChooseVariationStruct> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_CHOOSE_VARIATION_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// A successful payment carries one string, so the message is two elements long.
    /// </summary>
    private void OnPaymentReceiptSuccess(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_PAYMENT_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The payment error carries three strings, so its message has four elements: the tag plus
    /// data1_ to data3_ at indexes 1 to 3. A consumer must check the tag before assuming the length
    /// of the message.
    /// </summary>
    private void OnPaymentReceiptError(object sender, GenericEventArgs3<string, string, string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_PAYMENT_ERROR,
            e.data1_,
            e.data2_,
            e.data3_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /*** Events from XMPP ***/
    private void OnFriendInvitationCancelReceived(object sender, GenericEventArgs1<string> e)
    {
        // A cancel carries only one string, while the invitation handler below carries five
        // values. The tag is the only thing that tells the consumer which layout follows.
        object[] msg = new object[] {
            CallbackMessages.MSG_FRIEND_INVITATION_CANCEL_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// This builds a six-element message: the tag, four strings at indexes 1 to 4, and the bool at
    /// index 5.
    /// </summary>
    private void OnFriendInvitationReceived(object sender, GenericEventArgs5<string, string, string, string, bool> e)
    {
        // The bool is boxed when it is stored in the object array, so the consumer must unbox
        // msg[5] as bool. Casting it to string would throw InvalidCastException.
        object[] msg = new object[] {
            CallbackMessages.MSG_FRIEND_INVITATION_RECEIVED,
            e.data1_,
            e.data2_,
            e.data3_,
            e.data4_,
            e.data5_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The leader message is the tag plus two strings at indexes 1 and 2, in the order the event
    /// supplies them.
    /// </summary>
    private void OnLeaderPlayerReceived(object sender, GenericEventArgs2<string, string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_LEADER_PLAYER_RECEIVED,
            e.data1_,
            e.data2_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The bet info payload is forwarded whole as msg[1]; no field of it is read or checked here.
    /// </summary>
    private void OnPlayerBetReceived(object sender, GenericEventArgs1<NordaVelBetInfoStruct> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_PLAYER_BET_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// This tag marks a newly received turn. The turn-update handler further down forwards the same
    /// NordaVelPlayerTurnStruct type under a different tag.
    /// </summary>
    private void OnPlayerTurnReceived(object sender, GenericEventArgs1<NordaVelPlayerTurnStruct> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_PLAYER_TURN_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The leaderboard flag is a bool, so msg[1] holds a boxed bool, and reading it needs an unbox
    /// to bool rather than a reference cast.
    /// </summary>
    private void OnUpdateLBReceived(object sender, GenericEventArgs1<bool> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_UPDATE_LEADERBOARD_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The money distribution payload is passed through as msg[1] without inspection.
    /// </summary>
    private void OnMoneyDistributionReceived(object sender, GenericEventArgs1<MoneyDistributionStruct> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_MONEY_DISTRIBUTION_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    private void OnPlayerUpdateMoneyReceived(object sender, GenericEventArgs1<PlayerInfoData> e)
    {
        // This writes a fixed marker to Unity's log at error severity each time the event fires,
        // before the message is queued.
        Debug.LogError("       OnPlayerUpdateMoneyReceived        ");
        object[] msg = new object[] {
            CallbackMessages.MSG_PLAYER_MONEY_UPDATE_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    private void OnOfferReceived(object sender, GenericEventArgs1<OfferReceivedData> e)
    {
        // As in the money-update handler, the marker is logged at error severity before the offer
        // data is queued.
        Debug.LogError("       OnOfferReceived        ");
        object[] msg = new object[] {
            CallbackMessages.MSG_OFFER_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The achievement list is placed in msg[1] as it arrives. An empty list is forwarded just like
    /// a full one, because nothing here counts or filters entries.
    /// </summary>
    private void OnAchievementCompletedReceived(object sender, GenericEventArgs1<List<CompleteAchievementInfoStruct>> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_ACHIEVEMENT_COMPLETE_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    private void OnTableInformationReceived(object sender, GenericEventArgs1<NordaVelTableInfoStruct> e)
    {
        // The timestamp is taken before the message is handed to the dispatcher. TotalSeconds of
        // local DateTime.Now is multiplied by 1000, so a reading of 12 seconds is stored as 12000,
        // a millisecond-scaled value.
        temp_time_table = Facebook.Unity.Utilities.TotalSeconds(DateTime.Now) * 1000L;

        // The table information itself is forwarded unchanged; only the timestamp above sets this
        // handler apart from the others.
        object[] msg = new object[] {
            CallbackMessages.MSG_TABLE_INFORMATION_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// This is the first of six tutorial handlers, which all forward a TutorialEventStruct and
    /// differ only in their tag. Which tutorial step is shown depends entirely on msg[0].
    /// </summary>
    private void ShowWelcomeNoteTutorial(object sender, GenericEventArgs1<TutorialEventStruct> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_SHOW_WELCOME_NOTE_TUTORIAL,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The game-aim step reuses the same payload type as the welcome note, with its own tag.
    /// </summary>
    private void ShowGameAimTutorial(object sender, GenericEventArgs1<TutorialEventStruct> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_SHOW_TUTORIAL_AIM,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The open-cards step follows the same two-element layout as the other tutorial messages.
    /// </summary>
    private void ShowTutorialOpenCard(object sender, GenericEventArgs1<TutorialEventStruct> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_SHOW_TUTORIAL_OPEN_CARDS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The select-cards step differs from the open-cards step only in its tag.
    /// </summary>
    private void ShowTutorialSelectCard(object sender, GenericEventArgs1<TutorialEventStruct> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_SHOW_TUTORIAL_SELECT_CARDS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The spell tutorial step uses the same TutorialEventStruct payload under its own tag.
    /// </summary>
    private void ShowSpellDeployementTutorial(object sender, GenericEventArgs1<TutorialEventStruct> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_SHOW_TUTORIAL_SPELL,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The end of the tutorial sequence still forwards its TutorialEventStruct, so the consumer
    /// receives the same payload type as for the step messages.
    /// </summary>
    private void EndTutorial(object sender, GenericEventArgs1<TutorialEventStruct> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_SHOW_TUTORIAL_END,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// A table leave carries two strings at indexes 1 and 2.
    /// </summary>
    private void OnTableLeaveReceived(object sender, GenericEventArgs2<string, string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_TABLE_LEAVE_RECEIVED,
            e.data1_,
            e.data2_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// SeatInfoStruct sits at index 2, between a string at index 1 and a boxed bool at index 3.
    /// Consumers index by position, so inserting a field here would shift every later element.
    /// </summary>
    private void OnTableSeatUpdateReceived(object sender, GenericEventArgs3<string, SeatInfoStruct, bool> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_TABLE_SEAT_UPDATE_RECEIVED,
            e.data1_,
            e.data2_,
            e.data3_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The boot message has five elements: three strings at indexes 1 to 3 and a List&lt;string&gt;
    /// at index 4.
    /// </summary>
    private void OnBootReceived(object sender, GenericEventArgs4<string, string, string, List<string>> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_BOOT_RECEIVED,
            e.data1_,
            e.data2_,
            e.data3_,
            e.data4_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The cards-seen message is the largest here, with eight elements. Indexes 1 and 2 are
    /// strings, 3 is a List&lt;string&gt;, 4 to 6 are boxed ints, and 7 is a boxed
    /// ShowSideShowState. Each int must be unboxed as int and index 7 as ShowSideShowState.
    /// </summary>
    private void OnCardsSeenReceived(object sender, GenericEventArgs7<string, string, List<string>, int, int, int, ShowSideShowState> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CARDS_SEEN_RECEIVED,
            e.data1_,
            e.data2_,
            e.data3_,
            e.data4_,
            e.data5_,
            e.data6_,
            e.data7_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The show request has five elements, all four payload values being strings.
    /// </summary>
    private void OnShowReceived(object sender, GenericEventArgs4<string, string, string, string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_SHOW_RECEIVED,
            e.data1_,
            e.data2_,
            e.data3_,
            e.data4_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// This matches the show message in length but holds a bool, not a string, at index 4. The
    /// consumer must check the tag before unboxing that slot.
    /// </summary>
    private void OnShowReplyReceived(object sender, GenericEventArgs4<string, string, string, bool> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_SHOW_REPLY_RECEIVED,
            e.data1_,
            e.data2_,
            e.data3_,
            e.data4_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnShowResultReceived(object sender, GenericEventArgs1<NordaVelResultStruct> e)
    {
        // Show results, side show results and winners all carry NordaVelResultStruct, so the tag
        // alone decides which of them this is.
        object[] msg = new object[]{
            CallbackMessages.MSG_SHOW_RESULT_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The side show has five payload values: four strings at indexes 1 to 4 and a long at index 5.
    /// That long must be unboxed as long; an (int) cast on the boxed value throws
    /// InvalidCastException.
    /// </summary>
    private void OnSideShowReceived(object sender, GenericEventArgs5<string, string, string, string, long> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_SIDE_SHOW_RECEIVED,
            e.data1_,
            e.data2_,
            e.data3_,
            e.data4_,
            e.data5_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// This has the same layout as the show reply, three strings and a bool at index 4, so only the
    /// tag separates a side-show reply from a show reply.
    /// </summary>
    private void OnSideShowReplyReceived(object sender, GenericEventArgs4<string, string, string, bool> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_SIDE_SHOW_REPLY_RECEIVED,
            e.data1_,
            e.data2_,
            e.data3_,
            e.data4_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnSideShowResultReceived(object sender, GenericEventArgs1<NordaVelResultStruct> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_SIDE_SHOW_RESULT_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnWinnerReceived(object sender, GenericEventArgs1<NordaVelResultStruct> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_WINNER_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// Dealer message, change-dealer and tip-dealer notifications all forward a GameDealerInfo in
    /// msg[1]. Their tags are the only difference between them.
    /// </summary>
    private void OnDealerMessageReceived(object sender, GenericEventArgs1<GameDealerInfo> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_DEALER_MESSAGE_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnChangeDealerReceived(object sender, GenericEventArgs1<GameDealerInfo> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CHANGE_DEALER_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnTipDealerReceived(object sender, GenericEventArgs1<GameDealerInfo> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_TIP_DEALER_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// Card distribution carries two strings at indexes 1 and 2.
    /// </summary>
    private void OnDistributeCardsReceived(object sender, GenericEventArgs2<string, string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_DISTRIBUTE_CARDS_RECEIVED,
            e.data1_,
            e.data2_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The plain EventArgs carries no payload.
    /// </summary>
    private void OnBuyGiftError(object sender, EventArgs e)
    {
        // The message is the tag alone, a one-element array, so reading msg[1] for this tag would
        // throw IndexOutOfRangeException.
        object[] msg = new object[]{
            CallbackMessages.MSG_BUY_GIFT_ERROR
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The success case carries one string, unlike the error case above, which carries none.
    /// </summary>
    private void OnBuyGiftSuccess(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_BUY_GIFT_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The gift message has two strings at indexes 1 and 2 and a boxed int at index 3.
    /// </summary>
    private void OnRecvGiftItemSuccess(object sender, GenericEventArgs3<string, string, int> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_RECEIVED_GIFT_ITEM_SUCCESS,
            e.data1_,
            e.data2_,
            e.data3_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// This forwards the same NordaVelPlayerTurnStruct as the turn handler, under a separate update
    /// tag.
    /// </summary>
    private void OnPlayerTurnUpdateReceived(object sender, GenericEventArgs1<NordaVelPlayerTurnStruct> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_PLAYER_TURN_UPDATE_RECEIVED,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The table money update is the tag plus three strings.
    /// </summary>
    private void OnTablePlayerMoneyUpdateReceived(object sender, GenericEventArgs3<string, string, string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_TABLE_PLAYER_MONEY_UPDATE_RECEIVED,
            e.data1_,
            e.data2_,
            e.data3_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The theme store hash success and error messages share one layout, a single string, and are
    /// distinguished by tag.
    /// </summary>
    private void OnThemeStoreHashSuccess(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_THEME_STORE_HASH_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnThemeStoreHashError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_THEME_STORE_HASH_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The theme store message places a string at index 1 and a VirtualThemeStore at index 2.
    /// </summary>
    private void OnThemeStoreItemsSuccess(object sender, GenericEventArgs2<string, VirtualThemeStore> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_THEME_STORE_ITEMS_SUCCESS,
            e.data1_,
            e.data2_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnThemeStoreItemsError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_THEME_STORE_ITEMS_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// Here index 1 holds a boxed int rather than a string, followed by three strings at indexes 2
    /// to 4. Consumers must unbox msg[1] as int.
    /// </summary>
    private void OnBuyThemeSuccess(object sender, GenericEventArgs4<int, string, string, string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_BUY_THEME_SUCCESS,
            e.data1_,
            e.data2_,
            e.data3_,
            e.data4_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnBuyThemeError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_BUY_THEME_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The friend info success carries a PlayerTableInfo, while the error below carries only a
    /// string.
    /// </summary>
    private void OnGetLeaderboardFriendInfoSuccess(object sender, GenericEventArgs1<NordaVel.Structs.PlayerTableInfo> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_LEADER_BOARD_FRIEND_INFO_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnGetLeaderboardFriendInfoError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_LEADER_BOARD_FRIEND_INFO_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The dealer store item retrieval forwards a GameDealerStoreStruct on success.
    /// </summary>
    private void OnDealerStoreItemsRetrieveSuccess(object sender, GenericEventArgs1<GameDealerStoreStruct> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_DEALER_STORE_ITEMS_RETRIEVE_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnDealerStoreItemsRetrieveError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_DEALER_STORE_ITEMS_RETRIEVE_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The dealer store hash messages mirror the theme store hash messages: one string each, told
    /// apart by tag.
    /// </summary>
    private void OnDealerStoreHashSuccess(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_DEALER_STORE_HASH_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnDealerStoreHashError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_DEALER_STORE_HASH_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// Unlike most error handlers here, the chat action error carries the full GameChatActionStruct
    /// instead of a string, giving it the same payload type as the success handler below.
    /// </summary>
    private void OnChatActionError(object sender, GenericEventArgs1<GameChatActionStruct> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CHAT_ACTION_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnChatActionSuccess(object sender, GenericEventArgs1<GameChatActionStruct> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CHAT_ACTION_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// A successful dealer change carries two strings.
    /// </summary>
    private void OnChangeDealerSuccess(object sender, GenericEventArgs2<string, string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CHANGE_DEALER_SUCCESS,
            e.data1_,
            e.data2_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// A failed dealer change carries three strings, making its message one element longer than the
    /// success message.
    /// </summary>
    private void OnChangeDealerError(object sender, GenericEventArgs3<string, string, string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CHANGE_DEALER_ERROR,
            e.data1_,
            e.data2_,
            e.data3_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// Tip success and tip error both forward a GameDealerInfo, so their payload type matches the
    /// tip-dealer notification above.
    /// </summary>
    private void OnTipDealerSuccess(object sender, GenericEventArgs1<GameDealerInfo> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_TIP_DEALER_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnTipDealerError(object sender, GenericEventArgs1<GameDealerInfo> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_TIP_DEALER_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The invitation list error carries a string, while the success handler below carries a list
    /// of invitation data.
    /// </summary>
    private void OnGetInvitationListError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_INVITATION_LIST_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnGetInvitationListSuccess(object sender, GenericEventArgs1<List<NordaVel.Structs.GameInvitationData>> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_INVITATION_LIST_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// Player info success and error both carry GetPlayerInfoTaskData, so a consumer cannot tell
    /// them apart by payload type.
    /// </summary>
    private void OnPlayerInfoSuccess(object sender, GenericEventArgs1<GetPlayerInfoTaskData> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_PLAYER_INFO_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnPlayerInfoError(object sender, GenericEventArgs1<GetPlayerInfoTaskData> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_PLAYER_INFO_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The chest info success forwards a ChestInfoTaskData; its error counterpart below forwards a
    /// string.
    /// </summary>
    private void OnGetChestInfoSuccess(object sender, GenericEventArgs1<ChestInfoTaskData> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CHEST_INFO_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnGetChestInfoError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CHEST_INFO_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// Opening a chest successfully forwards an OpenChestTaskData in msg[1].
    /// </summary>
    private void OnOpenChestGetSuccess(object sender, GenericEventArgs1<OpenChestTaskData> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_OPEN_CHEST_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The open-chest error has a string at index 1 and a boxed bool at index 2.
    /// </summary>
    private void OnOpenChestGetError(object sender, GenericEventArgs2<string, bool> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_OPEN_CHEST_ERROR,
            e.data1_,
            e.data2_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// Unlock start success and error each carry a single string.
    /// </summary>
    private void OnStartUnlockSuccess(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_START_UNLOCK_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    private void OnStartUnlockError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_START_UNLOCK_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// The leaderboard success forwards its list of entries as msg[1].
    /// </summary>
    private void OnGetLeaderBoardSuccess(object sender, GenericEventArgs1<List<LeaderboardItemInfo>> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_LEADER_BOARD_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnGetLeaderBoardError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_LEADER_BOARD_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The achievement data list uses the AcheivementDetailInfoStruct element type, spelled as
    /// declared.
    /// </summary>
    private void OnGetAchievementDataSuccess(object sender, GenericEventArgs1<List<NordaVel.Structs.AcheivementDetailInfoStruct>> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_ACHIEVEMENT_DATA_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnGetAchievementDataError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_ACHIEVEMENT_DATA_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// A claimed achievement has a string at index 1 and a boxed long at index 2, which must be
    /// unboxed as long.
    /// </summary>
    private void OnClaimAchievementSuccess(object sender, GenericEventArgs2<string, long> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CLAIM_ACHIEVEMENT_SUCCESS,
            e.data1_,
            e.data2_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnClaimAchievementError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CLAIM_ACHIEVEMENT_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The video ad claim success and error each carry one string under their own tags.
    /// </summary>
    private void OnClaimVideoAdSuccess(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CLAIM_VIDEO_AD_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnClaimVideoAdError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_CLAIM_VIDEO_AD_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    /// <summary>
    /// The level list success forwards a list of NordaVelLevelStruct.
    /// </summary>
    private void OnLevelListSuccess(object sender, GenericEventArgs1<List<NordaVel.Structs.NordaVelLevelStruct>> e)
    {
        object[] msg = new object[]{
            CallbackMessages.MSG_LEVEL_LIST_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[]{
            msg
        });
    }

    private void OnLevelListError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_LEVEL_LIST_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// Private-table invite success and error both carry two strings, so their layouts are
    /// identical and only the tag differs.
    /// </summary>
    private void OnInviteFriendsToPrivateTableSuccess(object sender, GenericEventArgs2<string, string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_INVITE_TO_PRIVATE_TABLE_SUCCESS,
            e.data1_,
            e.data2_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    private void OnInviteFriendsToPrivateTableError(object sender, GenericEventArgs2<string, string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_INVITE_TO_PRIVATE_TABLE_ERROR,
            e.data1_,
            e.data2_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// A successful bet carries two strings, while the bet error below carries three.
    /// </summary>
    private void OnPlayerBetSetSuccess(object sender, GenericEventArgs2<string, string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_BET_SUCCESS,
            e.data1_,
            e.data2_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    private void OnPlayerBetSetError(object sender, GenericEventArgs3<string, string, string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_BET_ERROR,
            e.data1_,
            e.data2_,
            e.data3_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// A successful table leave forwards a PlayerLeaveStruct, while the leave error forwards a
    /// string.
    /// </summary>
    private void OnPlayerLeaveTableSuccess(object sender, GenericEventArgs1<PlayerLeaveStruct> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_LEAVE_SUCCESS,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    private void OnPlayerLeaveTableError(object sender, GenericEventArgs1<string> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_LEAVE_ERROR,
            e.data_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }

    /// <summary>
    /// Standing up carries a string at index 1 and a boxed bool at index 2.
    /// </summary>
    private void OnPlayerStandUpFromTableSuccess(object sender, GenericEventArgs2<string,bool> e)
    {
        object[] msg = new object[] {
            CallbackMessages.MSG_STAND_UP_SUCCESS,
            e.data1_,
            e.data2_
        };
        Dispatcher.BeginInvoke(new object[] { msg });
    }
}
}
