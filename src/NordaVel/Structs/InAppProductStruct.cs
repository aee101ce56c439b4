/*
 * Collects the store catalogue in separate lists for coin, gem, character, chest and promo
 * products, along with offer, video and ad flags and text fields. ClearAll empties most of it, and
 * setPurchaseStateTrue marks promo entries as bought by product id.
 */
using System;
using System.Collections.Generic;
using NordaVel.Structs;
using NordaVel;

namespace NordaVel.Structs
{
    public class InAppProductStruct
    {
        private int refrestTime;

        public List<InAppProductInfo> inappCoinsProductInfo;
        public List<InAppProductInfo> inappGemsProductInfo;
        public List<InAppCharacterInfo> inAppCharacterInfo;
        public List<InAppChestInfo> inAppChestInfo;
        public List<InAppPromoInfoStruct> promoInfo;

        public String videoGems;
        public string offerName;
        public string offerTime;
        public string offerText;
        public string gemsTime;
        public string gemsText;
        public Boolean videioAd;
        public Boolean tapJoy;
        public Boolean promo;
        public InAppProductStruct()
        {
            inappCoinsProductInfo = new List<InAppProductInfo>();
            inappGemsProductInfo = new List<InAppProductInfo>();
            inAppChestInfo = new List<InAppChestInfo>();
            inAppCharacterInfo = new List<InAppCharacterInfo>();
            promoInfo = new List<InAppPromoInfoStruct>();
        }

        /// <summary>
        /// Resets the flags, the offer name, the four summary strings and the coin, gem, character
        /// and chest lists. offerTime becomes "0" rather than empty, while promoInfo, offerText,
        /// gemsTime and gemsText keep their contents.
        /// </summary>
        public void ClearAll()
        {
            videoGems = string.Empty;
            videioAd = false;
            tapJoy = false;
            promo = false;
            offerName = string.Empty;
			offerTime = "0";
            inappCoinsProductInfo.Clear();
            inappGemsProductInfo.Clear();
            inAppCharacterInfo.Clear();
            inAppChestInfo.Clear();
            gemsStr = string.Empty;
			chestStr = string.Empty;
			charStr = string.Empty;
			promoStr = string.Empty;
        }

        public void setPurchaseStateTrue(string productId)
        {
            foreach (var item in promoInfo)
            {
                // Compares ids with ordinal string equality and keeps looping, so every promo
                // entry with that id is marked, not just the first. An unknown id changes nothing.
                if (item.getProductId() == productId)
                {
                    item.setPurchaseState(true);
                }
            }
        }

        public void setInAppString()
        {
            // Delegates entirely to the application's main-menu badge check; no field here is
            // changed.
            MainApplication.mApp.CheckForShowingAlertBadgeOnMainMenu();
        }
      
		public string gemsStr;
		public string chestStr;
		public string charStr;
		public string promoStr; 
    }
}
