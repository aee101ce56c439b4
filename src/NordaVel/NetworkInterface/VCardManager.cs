/*
 * Funnels vCard lookups through one static queue so that at most one is outstanding at a time.
 * GetVCard adds a request, at the front when insert is true, and GetNextVCard raises OnGetVCard
 * for the queue head only when no lookup is in flight and a handler is attached. The handler's
 * side must later report back through OnVcardRetrieved or OnVcardRetrieveError. Either report
 * drops the finished entry, clears the in-flight flag and starts the next request. Clear empties
 * the queue and resets the flag.
 */
using System;
using System.Collections.Generic;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.NetworkInterface
{
    public class VCardGetData
    {
        public VCardGetData()
        {
            UserId = string.Empty;
            Hash = string.Empty;
            Domain = string.Empty;
        }

        public string UserId { get; set; }
        public string Hash { get; set; }
        public string Domain { get; set; }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("VCard User = {0}, Domain = {1}, Hash = {2}", UserId, Domain, Hash);
        }

        /// <summary>
        /// Compares UserId, Domain and Hash with case-sensitive ordinal string equality;
        /// List.Remove in OnVcardRetrieved relies on this to pick the first equal entry.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is VCardGetData))
                return false;

            var data = (VCardGetData) obj;
            var otherDomain = data.Domain;
            var otherHash = data.Hash;
            var otherUserId = data.UserId;

            return ReferenceEquals(this, obj) || UserId.Equals(otherUserId) && Domain.Equals(otherDomain) && Hash.Equals(otherHash);
        }
    }

    public class VCardManager
    {
        /// <summary>
        /// Pending requests, with index 0 handed out next; an in-flight request stays in the list
        /// until it is reported back.
        /// </summary>
        protected static List<VCardGetData> queue_;
        static VCardManager()
        {
            queue_ = new List<VCardGetData>();
            IsGettingVCard = false;
        }

        protected internal static bool IsGettingVCard { get; protected set; }

        public static event EventHandler<GenericEventArgs1<VCardGetData>> OnGetVCard;

        internal static void GetVCard(String userId, String hash, String domain, bool insert = false)
        {
            var data = new VCardGetData {Domain = domain, Hash = hash, UserId = userId};
            GetVCard(data, insert);
        }

        internal static void GetVCard(VCardGetData data, bool insert = false)
        {
            if (insert)
            {
                // Inserting at the front does not interrupt a lookup already in flight: with queue
                // [A] and A in flight, inserting B gives [B, A], and B is raised only after A is
                // reported.
                queue_.Insert(0, data);
            }
            else
            {
                queue_.Add(data);   
            }

            GetNextVCard();
        }

        internal static void OnVcardRetrieved(String fbId)
        {
            VCardGetData data = null;
            // Matches by UserId alone and takes the first hit, so when one user has duplicate
            // entries, each report removes only the earliest.
            foreach (var vCardGetData in queue_)
            {
                if (vCardGetData.UserId.Equals(fbId))
                {
                    data = vCardGetData;
                    break;
                }
            }

            OnVcardRetrieved(data);
        }

        internal static void OnVcardRetrieved(VCardGetData data)
        {
            // When nothing matched, nothing is removed but the flag is still cleared, so the
            // current head is raised again.
            if (data != null)
            {
                queue_.Remove(data);
            }
            IsGettingVCard = false;
            GetNextVCard();
        }

        internal static void OnVcardRetrieveError(String fbId)
        {
            VCardGetData data = null;
            foreach (var vCardGetData in queue_)
            {
                if (vCardGetData.UserId.Equals(fbId))
                {
                    data = vCardGetData;
                    break;
                }
            }

            OnVcardRetrieveError(data);
        }

        internal static void OnVcardRetrieveError(VCardGetData data)
        {
            OnVcardRetrieved(data);
        }

        protected static void GetNextVCard()
        {
            var handler = OnGetVCard;
            if (queue_.Count >= 1 && !IsGettingVCard && handler != null)
            {
                IsGettingVCard = true;
                // Sender is null because the manager is static; the raised entry stays queued
                // until its report arrives.
                handler(null, new GenericEventArgs1<VCardGetData>(queue_[0]));
            }
        }

        internal static void Clear()
        {
            queue_.Clear();
            IsGettingVCard = false;
        }
    }
}
