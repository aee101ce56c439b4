/*
 * Builds an in-app store screen from the product data in MainApp.m_mainApp.inAppProductStruct and
 * forwards its button clicks to popups, notifications, analytics and GoogleIAB. Start and OnEnable
 * both call Initialize, which does nothing until Start has run and until a previous build is
 * marked done; product or inventory events clear that mark and call it again. The build coroutine
 * waits until every chest and character item has run its own Start, then InitializeStore fills
 * each section and stacks them vertically through the shared contentHeight total. A DisplayDayTime
 * countdown drives the promotion section, and when it expires the promotion is re-evaluated and
 * the sections below it are moved up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using NordaVel.Structs;
using NordaVel.NetworkInterface;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Game;
using NordaVel.ThirdPartyHandler;
using Prime31;

public class InAppUIScript : MonoBehaviour
{
    /// <summary>
    /// Content object whose RectTransform height is set to contentHeight after a build and whose
    /// localPosition SetPanelPos moves.
    /// </summary>
    public GameObject ScrollPanel;
    public CharacterInappItem[] characterInappItemScript;
    public ChestInappItem[] chestInappItemScript;
    public InAppItemBehaviour[] coinsInappItemScript;
    public PromotionItems[] promoItem;
    public Text videoGemsText;
    public Text promoName;
    public Text timeText;
    public Text offerText;
    public Image tapjoyBtn;
    public Image videoAdBtn;

    public RectTransform character;
    public RectTransform promotion;
    public RectTransform thresureChest;
    public RectTransform freeChips;

    /// <summary>
    /// Images on the video ad button and its children, fetched again on every setVideoAndTapjoy
    /// call.
    /// </summary>
    private Image[] subImgs;

    /// <summary>
    /// Running height of the stacked sections; each shown section adds its rect height plus a 30
    /// gap. Example: character section 400 and promotion 300 give 430 then 760, so the chest
    /// section is placed at y = -760.
    /// </summary>
    private float contentHeight;

    /// <summary>
    /// Set only in Start; until then Initialize returns early, so the OnEnable that comes before
    /// Start builds nothing.
    /// </summary>
    private bool isStartCalled;
    /// <summary>
    /// Set true only when the build coroutine finishes; it blocks further builds until a products
    /// or inventory event clears it.
    /// </summary>
    private bool isInitialized;

    public static InAppUIScript Instance { get; private set; }
    /// <summary>
    /// One cached WaitForEndOfFrame, reused by every wait in the build coroutine.
    /// </summary>
    private WaitForEndOfFrame m_waitForSeconds;
    

    /// <summary>
    /// Countdown component for the promotion offer, added and configured in Awake.
    /// </summary>
    private DisplayDayTime m_timerObj;

    /// <summary>
    /// Handle of the most recent build coroutine, kept so a newer build can stop it.
    /// </summary>
    private Coroutine m_buildCoroutine;

    private InAppUIScript()
    {
        Instance = this;
    }
    void Awake()
    {
        m_waitForSeconds = new WaitForEndOfFrame();

        // The timer is left disabled here; setPromotion calls StartTimer on it only when an offer
        // is running.
        m_timerObj = gameObject.AddComponent(typeof(DisplayDayTime)) as DisplayDayTime;
        m_timerObj.timerLabel = timeText;
        m_timerObj.enabled = false;
    }

    void OnEnable()
    {
        Instance = this;

        // These subscriptions are removed again in OnDisable, so a disabled store screen does not
        // react to chest, offer, product or inventory events.
        MainApp.m_mainApp.OnOpenChestSuccess += openChestInfo;
        MainApp.m_mainApp.OnOfferBuyReceive += buyOfferInfo;

        MainApplication.mApp.OnProductsReceived += inappProductsReceived;
        MainApplication.mApp.OnQueryInvertorySucceded += OnQueryInvertoryReceived;

        // On the first enable Start has not yet run, so this returns early and Start performs the
        // first build.
        Initialize();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void OnDisable()
    {

        MainApp.m_mainApp.OnOpenChestSuccess -= openChestInfo;
        MainApp.m_mainApp.OnOfferBuyReceive -= buyOfferInfo;

        // Only MainApplication.mApp is null-checked here; the MainApp.m_mainApp handlers above are
        // removed without a check.
        if (MainApplication.mApp != null)
        {
            MainApplication.mApp.OnProductsReceived -= inappProductsReceived;
            MainApplication.mApp.OnQueryInvertorySucceded -= OnQueryInvertoryReceived;
        }

    }

    void inappProductsReceived(object sender, EventArgs e)
    {
        // Both resets are required: isInitialized would otherwise make Initialize return early,
        // and each set* method adds to contentHeight, so without zeroing it the panel would grow
        // on every rebuild.
        isInitialized = false;
        contentHeight = 0;
        Initialize();
    }

    void OnQueryInvertoryReceived(object sender, EventArgs e)
    {
        // Like a product update, an inventory result forces a full rebuild so promotion items pick
        // up their store prices.
        inappProductsReceived(sender, e);
    }
    

    void Initialize()
    {
        if (false == isStartCalled)
        {
            return;
        }

        if (isInitialized)
        {
            return;
        }
        
        // A build already waiting is stopped through its handle, so only one build runs.
        if (m_buildCoroutine != null)
        {
            StopCoroutine(m_buildCoroutine);
        }
        m_buildCoroutine = StartCoroutine(InappProductsReceiced());
    }

    /// <summary>
    /// Reacts only to chest results for the in-app or offer slot types, turning the card list into
    /// a card id to count map; Dictionary.Add throws if the same card id appears twice.
    /// </summary>
    public void openChestInfo(object sender, GenericEventArgs1<OpenChestTaskData> e)
    {
        OpenChestTaskData newChestInfo = e.data_;
        ESlotType currentSlotType = newChestInfo.slotType;
        if (currentSlotType == ESlotType.eSlotTypeInapp || currentSlotType == ESlotType.eSlotTypeOffer)
        {
            Dictionary<string, string> charList = new Dictionary<string, string>();
            foreach (CardCharacter cardChar in newChestInfo.charactor)
            {
                charList.Add(cardChar.cardId, cardChar.cardCount);
            }
            // The chest type defaults to the one picked in the purchase dialog and is replaced
            // only when the result names a type other than eChestTypeNone.
            EChestType chestTypeToOpen = SubScreenPopUps.Instance.chestInfoScript.chestTypeToPurchase;
            if (EChestType.eChestTypeNone != newChestInfo.chestBoxType)
            {
                chestTypeToOpen = newChestInfo.chestBoxType;
            }
            SubScreenPopUps.Instance.OpenChest(newChestInfo.coingained, newChestInfo.gemsGained, charList, chestTypeToOpen, newChestInfo.newCharId);
        }
    }

    /// <summary>
    /// Every promotion item whose product id equals the bought id is switched to its purchased
    /// look.
    /// </summary>
    void buyOfferInfo(object sender, GenericEventArgs1<string> e)
    {
        foreach (PromotionItems tempPromoItem in promoItem)
        {
            if (tempPromoItem.getProductId() == e.data_)
            {
                tempPromoItem.setPurchaseStateUI();
            }
        }
    }

    // Use this for initialization
    public void Start()
    {
        isStartCalled = true;
        Initialize();
    }

    /// <summary>
    /// Polls once per frame end until all chest items, then all character items, report
    /// isStartCalled; empty arrays pass at once. Only after that are items filled and the build
    /// marked done.
    /// </summary>
    IEnumerator InappProductsReceiced()
    {
        while (false == isChestStartCalled())
        {
            yield return m_waitForSeconds;
        }
        while (false == isCharactersStartCalled())
        {
            yield return m_waitForSeconds;
        }

        InitializeStore();
        isInitialized = true;
    }

    /// <summary>
    /// Returns false at the first item whose Start has not run yet, and true for an empty array.
    /// </summary>
    private bool isCharactersStartCalled()
    {
        foreach (CharacterInappItem charInappItemTemp in characterInappItemScript)
        {
            if (!charInappItemTemp.isStartCalled)
            {
                return false;
            }
        }

        return true;
    }

    private bool isCoinsStartCalled()
    {
        foreach (InAppItemBehaviour charInappItemTemp in coinsInappItemScript)
        {
            if (!charInappItemTemp.isStartCalled)
            {
                return false;
            }
        }

        return true;
    }

    bool isChestStartCalled()
    {
        foreach (ChestInappItem script in chestInappItemScript)
        {
            if (!script.isStartCalled)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Call order sets the layout: character space comes first, coins add no height, then
    /// promotion, then chests and free chips are placed at the height reached so far; the panel
    /// height is set from the final total.
    /// </summary>
    public void InitializeStore()
    {
        setCharacterInfo();
        setCoinInfo();
        setPromotion();
        setChestInfo();
        setVideoAndTapjoy();
        ScrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ScrollPanel.GetComponent<RectTransform>().sizeDelta.x, contentHeight);
    }

    /// <summary>
    /// Chest entries fill the item scripts in order; entries beyond the number of scripts are
    /// skipped because count stops increasing once the array is full.
    /// </summary>
    void setChestInfo()
    {
        if (MainApp.m_mainApp.inAppProductStruct.inAppChestInfo != null)
        {
            int count = 0;
            foreach (InAppChestInfo chestInfo in MainApp.m_mainApp.inAppProductStruct.inAppChestInfo)
            {
                if (chestInappItemScript.Length > count)
                {
                    chestInappItemScript[count].setChestInfo(chestInfo);
                    count++;
                }
            }
        }

        // Anchored y is negative because each section sits below the ones already stacked.
        thresureChest.anchoredPosition = new Vector2(0, contentHeight * -1);
        contentHeight += thresureChest.rect.height + 30;
    }

    /// <summary>
    /// The product id is parsed as the character id; when parsing fails TryParse leaves 0, which is
    /// what is then passed to CharacterUIManager for XP and image lookups.
    /// </summary>
    void setCharacterInfo()
    {
        if (MainApp.m_mainApp.inAppProductStruct.inAppCharacterInfo != null)
        {
            int count = 0;
            foreach (InAppCharacterInfo characterInfo in MainApp.m_mainApp.inAppProductStruct.inAppCharacterInfo)
            {
                if (characterInappItemScript.Length > count)
                {
                    int charId = 0;
                    int.TryParse(characterInfo.getProductId(), out charId);
                    int currXp = CharacterUIManager.Instance.GetCharacterCurrentXP(charId);
                    int targetXp = CharacterUIManager.Instance.GetCharacterTargetXP(charId);
                    characterInappItemScript[count].setPriceList(characterInfo.getXpAvailableProgression());
                    characterInappItemScript[count].setCharacterInfo(characterInfo.getProductImgUrl(), characterInfo.getProductId(), characterInfo.getProductName(), currXp, targetXp, characterInfo.getProductValueLong(), CharacterUIManager.Instance.GetCharacterImage(charId));
                    count++;
                }
            }
        }
        // The character section is never repositioned; it only reserves its height plus the 30 gap
        // at the top.
        contentHeight += ((RectTransform)character.GetComponent<RectTransform>()).rect.height + 30;
    }

    /// <summary>
    /// Applies to every character item with a matching id: either it is marked as having gained all
    /// XP, or it is given the new price.
    /// </summary>
    public void updateCharacterPrice(string charId_, long newPrice_, bool isAllXpConsumed_)
    {
        if (isAllXpConsumed_)
        {
            foreach (CharacterInappItem script in characterInappItemScript)
            {
                if (script.getCharacterId().Equals(charId_))
                {
                    script.setAllXpGained();
                }
            }
        }
        else
        {
            foreach (CharacterInappItem script in characterInappItemScript)
            {
                if (script.getCharacterId().Equals(charId_))
                {
                    script.setCurrentPrice(newPrice_);
                }
            }
        }

    }

    /// <summary>
    /// Fills coin items in order like the chest loop, but neither moves a section nor adds to
    /// contentHeight.
    /// </summary>
    void setCoinInfo()
    {
        if (MainApp.m_mainApp.inAppProductStruct.inappCoinsProductInfo != null)
        {
            int count = 0;
            foreach (InAppProductInfo coinProductInfo in MainApp.m_mainApp.inAppProductStruct.inappCoinsProductInfo)
            {
                if (coinsInappItemScript.Length > count)
                {
                    coinsInappItemScript[count].setInfo(coinProductInfo.getProductCost(), coinProductInfo);
                    count++;
                }
            }
        }
    }

    /// <summary>
    /// The free chips section is hidden and adds no height when both features are off; otherwise
    /// each button gets the default material if its feature is on, or the loaded material if it is
    /// off.
    /// </summary>
    void setVideoAndTapjoy()
    {
        InAppProductStruct inAppProductInfo = MainApp.m_mainApp.inAppProductStruct;
        if (inAppProductInfo.tapJoy == false && inAppProductInfo.videioAd == false)
        {
            freeChips.gameObject.SetActive(false);
        }
        else
        {
            freeChips.gameObject.SetActive(true);
            videoGemsText.text = inAppProductInfo.videoGems;
            setShader(tapjoyBtn, inAppProductInfo.tapJoy);
            // GetComponentsInChildren also returns an Image on the button object itself, so the
            // button and all of its child images change together.
            subImgs = videoAdBtn.transform.GetComponentsInChildren<Image>();

            foreach (Image img in subImgs)
            {
                setShader(img, inAppProductInfo.videioAd);
            }
            freeChips.anchoredPosition = new Vector2(0, contentHeight * -1);
            contentHeight += freeChips.rect.height + 30;
        }
    }
    /// <summary>
    /// Shows the promotion only when the promo flag is set and the parsed offer time is above 0;
    /// Double.Parse throws on non-numeric text. When it is shown, the countdown starts with TimeUP
    /// as its callback, and each promo item, up to the array length, gets a 1-based index, its
    /// image, and the store details of the inventory SKU whose id matches.
    /// </summary>
    void setPromotion()
    {
        InAppProductStruct inAppProductInfo = MainApp.m_mainApp.inAppProductStruct;
        double offerTime = 0;
        if (string.IsNullOrEmpty(inAppProductInfo.offerTime) == false)
        {
            offerTime = Double.Parse(inAppProductInfo.offerTime);
        }

        if (inAppProductInfo.promo && offerTime > 0)
        {
            promoName.text = inAppProductInfo.offerName;
            offerText.text = inAppProductInfo.offerText + " : ";
            m_timerObj.StartTimer(offerTime, TimeUP);
            promotion.gameObject.SetActive(true);
            contentHeight += promotion.rect.height + 30;
            int count = 0;
            foreach (InAppPromoInfoStruct promoInfo in inAppProductInfo.promoInfo)
            {
                if (promoItem.Length > count)
                {
                    promoItem[count].gameObject.SetActive(true);
                    promoItem[count].setIndex(count + 1);
                    promoItem[count].setPromoImg(promoInfo);

                    if (MainApp.m_mainApp.InAppInventory != null)
                    {
                        foreach (SkuDetails sku in MainApp.m_mainApp.InAppInventory.GetAllAvailableSkus())
                        {
                            if (promoInfo.getProductId().Equals(sku.Sku))
                            {
                                promoItem[count].setValues(sku);
                            }
                        }
                    }

                    count++;
                }
            }
        }
        else
        {
            promotion.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// A null material restores the Image default; otherwise the material loaded from Resources is
    /// applied.
    /// </summary>
    void setShader(Image img, bool isActive)
    {
        Material mat = Resources.Load("UiGreyScale") as Material;
        if (isActive)
        {
            img.material = null;
        }
        else
        {
            img.material = mat;
        }
    }

    /// <summary>
    /// A target of 0 snaps the panel there at once and then runs the tween; any other target is
    /// tweened after the 0.3 second wait in SetToPos.
    /// </summary>
    public void SetPanelPos(float pos_y)
    {
        if (pos_y == 0)
        {
            ScrollPanel.transform.localPosition = new Vector3(ScrollPanel.transform.localPosition.x, pos_y, ScrollPanel.transform.localPosition.z);
            setScrollTween(pos_y);
        }
        else
        {
            StopCoroutine(SetToPos(pos_y));
            StartCoroutine(SetToPos(pos_y));

        }
    }

    IEnumerator SetToPos(float pos_y)
    {
        yield return new WaitForSeconds(0.3f);
        setScrollTween(pos_y);
    }

    /// <summary>
    /// Tweens from the current local position to the target y, keeping x and z, restarting from the
    /// start; without a TweenPosition the position is set directly.
    /// </summary>
    void setScrollTween(float pos_y)
    {
        TweenPosition tp = ScrollPanel.GetComponent<TweenPosition>();
        if (tp != null)
        {
            tp.from = ScrollPanel.transform.localPosition;
            tp.to = new Vector3(ScrollPanel.transform.localPosition.x, pos_y, ScrollPanel.transform.localPosition.z);
            tp.tweenFactor = 0f;
            tp.ResetToBeginning();
            tp.PlayForward();
            tp.enabled = true;
        }
        else
        {
            ScrollPanel.transform.localPosition = new Vector3(ScrollPanel.transform.localPosition.x, pos_y, ScrollPanel.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Uninitialized items show a no character notice, and items with no XP left show an all
    /// purchases done notice; only the remaining case opens the dialog.
    /// </summary>
    public void OnCharacterClicked(CharacterInappItem charInfo_)
    {
        if (charInfo_.isInitialized && charInfo_.getRemainingXpCount() != 0)
        {
            SubScreenPopUps.Instance.openInappCharacterInfoDialog(charInfo_);
        }
        else if(!charInfo_.isInitialized)
        {
            MainApplication.mApp.showNotification("No Character Available", true, NotificationType.GENERAL);
        }
        else
        {
            MainApplication.mApp.showNotification("All Purchases done for " + charInfo_.getName(), true, NotificationType.GENERAL);
        }
    }

    public void OnChestClicked(ChestInappItem info_)
    {
        // The click is logged even when the item is not initialized and no dialog opens.
        AnalyticsLogWriter.Instance.LogTreasureChestClicked(info_.getName(), info_.getCurrentPrice());
        if (info_.isInitialized == true)
        {
            SubScreenPopUps.Instance.openInappChestInfoDialog(info_);
        }
    }

    public void OnVideoAdBtnClick()
    {
        // When the feature is on, this only logs the click and shows the waiting UI; otherwise a
        // toast is shown.
        if (MainApp.m_mainApp.inAppProductStruct.videioAd)
        {
            AnalyticsLogWriter.Instance.LogWatchVideoClicked();
            MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
        }
        else
        {
            MainApplication.mApp.showToast("This feature is not available for this version");
        }
    }

    public void OnTapJoyBtnClick()
    {
        if (MainApp.m_mainApp.inAppProductStruct.tapJoy)
        {
            AnalyticsLogWriter.Instance.LogWatchTapjoy();
            MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
        }
        else
        {
            MainApplication.mApp.showToast("This feature is not available for this version");
        }

    }

    public void TimeUP()
    {
        setTimesUp();
    }

    /// <summary>
    /// Writes the timer's current value back as offerTime, then reruns setPromotion, which hides
    /// the section when that value is not above 0.
    /// </summary>
    void setTimesUp()
    {
        InAppProductStruct inAppProductInfo = MainApp.m_mainApp.inAppProductStruct;
        inAppProductInfo.offerTime = m_timerObj.getTime().ToString();

        setPromotion();
        resetAnchorAfterTimesUp();
    }

    /// <summary>
    /// Removes the promotion height plus its 30 gap from the total and shifts the chest and shown
    /// free chips sections up by the same amount. Example: a 300-high promotion shrinks the panel
    /// by 330 and raises the chest from y = -760 to y = -430.
    /// </summary>
    void resetAnchorAfterTimesUp()
    {
        contentHeight -= promotion.rect.height + 30;
        ScrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ScrollPanel.GetComponent<RectTransform>().sizeDelta.x, contentHeight);

        thresureChest.anchoredPosition = new Vector2(0, thresureChest.anchoredPosition.y + (promotion.rect.height + 30));

        // The free-chips block is shifted only while shown.
        if (freeChips.gameObject.activeSelf == true)
        {
            freeChips.anchoredPosition = new Vector2(0, freeChips.anchoredPosition.y + (promotion.rect.height + 30));
        }

    }

    public void purchaseProduct(string skuStr)
    {
        // The SKU is passed along with the current user's FriendJid.Node as the second argument.
        GoogleIAB.purchaseProduct(skuStr, MainApp.m_mainApp.CurrentUser.FriendJid.Node);
    }
}
