/*
 * Converts the outcome events of several requests into callback lists and queues each one with
 * Dispatcher.BeginInvoke. The requests are standing up, replying to private-table invites, seeing
 * cards, choosing a seat, show, side show, the gift store, in-app products, and joining or
 * cancelling a table join. Every handler builds an object array whose first element is a
 * CallbackMessages constant, followed by the event's payload fields in their declared order. It
 * then passes that array as the only element of a second array. The handlers share no state other
 * than the Dispatcher and do not depend on each other or on call order.
 */
#region Using Directives

using System;
using System.ComponentModel;

using UnityEngine;

using libjingleCSharp;
using libjingleCSharp.Source;
using libjingleCSharp.Source.talk_base;


using NordaVel.Structs;
#endregion

namespace NordaVel.NetworkInterface {
    #region MainApp

    public sealed partial class MainApp : MonoBehaviour, INotifyPropertyChanged {
        #region OnPlayerStandUpFromTableError

        /// <summary>
        /// A stand-up failure carries one string, so the list has two elements: the message
        /// constant at index 0 and e.data_ at index 1.
        /// </summary>
        private void OnPlayerStandUpFromTableError(object sender, TalkEventArgs.GenericEventArgs<string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_STAND_UP_ERROR,
                e.data_
            };
            // The outer array holds callbackList as its only element, so the dispatcher receives
            // the whole list as one argument rather than its entries spread out. Every handler
            // below wraps its list the same way.
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }
        #endregion

        #region OnReplyInviteToPrivateTableSuccess

        /// <summary>
        /// The InviteReply payload is stored as an object at index 1, so whoever reads the list
        /// must cast it back to InviteReply.
        /// </summary>
        private void OnReplyInviteToPrivateTableSuccess(object sender, TalkEventArgs.GenericEventArgs<InviteReply> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_REPLY_INVITE_TO_PRIVATE_TABLE_SUCCESS,
                e.data_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnReplyInviteToPrivateTableError

        /// <summary>
        /// Two-field events are flattened in order, with data1_ at index 1 and data2_ at index 2.
        /// The list has no names, only positions, so swapping the fields changes what a positional
        /// reader gets.
        /// </summary>
        private void OnReplyInviteToPrivateTableError(object sender, TalkEventArgs.GenericEventArgs<string, string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_REPLY_INVITE_TO_PRIVATE_TABLE_ERROR,
                e.data1_,
                e.data2_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

         #region OnSeeMyCardsSuccess

        /// <summary>
        /// Same two-element shape as the stand-up error, tagged with the card-view success
        /// constant.
        /// </summary>
        private void OnSeeMyCardsSuccess(object sender, TalkEventArgs.GenericEventArgs<string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_CARDS_SEE_SUCCESS,
                e.data_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnSeeMyCardsError

        /// <summary>
        /// The card-view error carries two strings, giving a three-element list.
        /// </summary>
        private void OnSeeMyCardsError(object sender, TalkEventArgs.GenericEventArgs<string, string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_CARDS_SEE_ERROR,
                e.data1_,
                e.data2_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnSelectDesiredSeatSuccess

        /// <summary>
        /// A successful seat choice yields [MSG_CHOOSE_INDEX_SUCCESS, data1_, data2_].
        /// </summary>
        private void OnSelectDesiredSeatSuccess(object sender, TalkEventArgs.GenericEventArgs<string, string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_CHOOSE_INDEX_SUCCESS,
                e.data1_,
                e.data2_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnSelectDesiredSeatError

        /// <summary>
        /// Three payload strings give a four-element list, for example [MSG_CHOOSE_INDEX_ERROR,
        /// data1_, data2_, data3_]. The error carries one more field than the matching success.
        /// </summary>
        private void OnSelectDesiredSeatError(object sender, TalkEventArgs.GenericEventArgs<string, string, string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_CHOOSE_INDEX_ERROR,
                e.data1_,
                e.data2_,
                e.data3_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnShowSuccess

        /// <summary>
        /// A show success is shaped like the seat success: the constant plus two strings.
        /// </summary>
        private void OnShowSuccess(object sender, TalkEventArgs.GenericEventArgs<string, string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_SHOW_SUCCESS,
                e.data1_,
                e.data2_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnShowError

        /// <summary>
        /// A show error adds a third string, so the list has four elements.
        /// </summary>
        private void OnShowError(object sender, TalkEventArgs.GenericEventArgs<string, string, string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_SHOW_ERROR,
                e.data1_,
                e.data2_,
                e.data3_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnSideShowError

        /// <summary>
        /// A side-show error uses the same four-element shape as the show error, distinguished only
        /// by its constant at index 0.
        /// </summary>
        private void OnSideShowError(object sender, TalkEventArgs.GenericEventArgs<string, string, string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_SIDE_SHOW_ERROR,
                e.data1_,
                e.data2_,
                e.data3_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnSideShowSuccess

        /// <summary>
        /// A side-show success is one of the two longest lists here: the constant plus four
        /// strings, five elements in total.
        /// </summary>
        private void OnSideShowSuccess(object sender, TalkEventArgs.GenericEventArgs<string, string, string, string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_SIDE_SHOW_SUCCESS,
                e.data1_,
                e.data2_,
                e.data3_,
                e.data4_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnSideShowReplySuccess

        /// <summary>
        /// The fourth payload is a bool, which is boxed when placed in the object array. A reader
        /// must unbox index 4 as bool, not read it as a string like the other three fields.
        /// </summary>
        private void OnSideShowReplySuccess(object sender, TalkEventArgs.GenericEventArgs<string, string, string, bool> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_SIDE_SHOW_REPLY_SUCCESS,
                e.data1_,
                e.data2_,
                e.data3_,
                e.data4_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnSideShowReplyError

        /// <summary>
        /// A side-show reply error carries two strings, three elements in total.
        /// </summary>
        private void OnSideShowReplyError(object sender, TalkEventArgs.GenericEventArgs<string, string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_SIDE_SHOW_REPLY_ERROR,
                e.data1_,
                e.data2_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnGetInAppProductList

        /// <summary>
        /// The whole InAppProductStruct is placed at index 1 as an object, so a reader must cast it
        /// back to that type.
        /// </summary>
        private void OnGetInAppProductList(object sender, TalkEventArgs.GenericEventArgs<InAppProductStruct> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_INAPP_PRODUCT_LIST,
                e.data_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnGetGiftsHashSuccess

        /// <summary>
        /// The gift hash string sits at index 1.
        /// </summary>
        private void OnGetGiftsHashSuccess(object sender, TalkEventArgs.GenericEventArgs<string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_GIFT_HASH_SUCCESS,
                e.data_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnGetGiftsHashError

        /// <summary>
        /// The error event is plain EventArgs with no payload, so the list holds only the message
        /// constant and has length 1. A reader must not index past 0.
        /// </summary>
        private void OnGetGiftsHashError(object sender, EventArgs e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_GIFT_HASH_ERROR
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnGetGiftsItemsSuccess

        /// <summary>
        /// A VirtualGiftsStore object and a string travel together at indices 1 and 2, in that
        /// order.
        /// </summary>
        private void OnGetGiftsItemsSuccess(object sender, TalkEventArgs.GenericEventArgs<VirtualGiftsStore, string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_GIFT_ITEMS_SUCCESS,
                e.data1_,
                e.data2_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region OnGetGiftsItemsError

        /// <summary>
        /// Like the gift hash error, this list has only the constant, because EventArgs carries no
        /// data.
        /// </summary>
        private void OnGetGiftsItemsError(object sender, EventArgs e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_GIFT_ITEMS_ERROR
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion

        #region GameTableJoinDelegates

        /// <summary>
        /// A join failure mixes a string with two bools. The string goes at index 1, and both bools
        /// are boxed into indices 2 and 3, keeping their event order.
        /// </summary>
        private void OnJoinError(object sender, TalkEventArgs.GenericEventArgs<string, bool, bool> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_JOIN_TABLE_ERROR,
                e.data1_,
                e.data2_,
                e.data3_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        /// <summary>
        /// A join success carries a single string at index 1.
        /// </summary>
        private void OnJoinTableSuccess(object sender, TalkEventArgs.GenericEventArgs<string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_JOIN_TABLE_SUCCESS,
                e.data_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        /// <summary>
        /// A cancel-join failure has the same two-element shape, tagged with its own error
        /// constant.
        /// </summary>
        private void OnCancelJoinError(object sender, TalkEventArgs.GenericEventArgs<string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_CANCEL_JOIN_TABLE_ERROR,
                e.data_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        /// <summary>
        /// A cancel-join success mirrors the error handler above; only the constant at index 0
        /// tells them apart.
        /// </summary>
        private void OnCancelJoinTableSuccess(object sender, TalkEventArgs.GenericEventArgs<string> e) {
            object[] callbackList = new object[] {
                CallbackMessages.MSG_CANCEL_JOIN_TABLE_SUCCESS,
                e.data_
            };
            Dispatcher.BeginInvoke(new object[] { callbackList });
        }

        #endregion
    }

    #endregion
}
