/*
 * Shows a character's card upgrade offer: name, image, XP progress, cards left, the price of one
 * card and the price of all remaining cards. setInfo stores a per-card price list whose first
 * entry is the next card's price and whose sum is the all-cards price. UI writes are skipped until
 * Start has run, and Start repeats them. A server success either consumes the front price and
 * updates the shared product data and the store's price, or closes the dialog once all cards are
 * bought. Update events for the same character refresh XP from the character manager.
 */
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InappCharacterInfoDialog : MonoBehaviour
{
	public Text oneXpPriceText, multipleXpPriceText, numberOfXpRemaining, characterNameText, xpText, xpRemaingToShowBottom;

	public Image CharacterImage;

	int currentXp, targetXp;
	int xpRemainingToUpgrade;
	int totalXpForUpgradtion;

	long oneXpPrice, multipleXpPrice;
	public bool isStartCalled;
	List<int> xpPriceList;

	string charName;
	Sprite imageSprite;
	public Sprite fullXpSliderSprite;
	public Sprite notFullXpSliderSprite;

	string charId;
	int charIdInt;

	public GameObject SingleXpBtn, AllXpBtn;
	public Slider xpSlider;

    /// <summary>
    /// The default empty list and default sprite are used only when setInfo has not already
    /// supplied them. The stored values are then pushed to the UI.
    /// </summary>
    void Start()
    {
		isStartCalled = true;
		if (xpPriceList == null) {
			xpPriceList = new List<int> ();
		}
		if (imageSprite == null) {
			imageSprite = MainApplication.mApp.defaultImageSprite;
		}
		setInfoToUI ();

    }

    public void OnCrossButtonClicked()
    {
        SubScreenPopUps.Instance.OnCrossClicked();
    }

	/// <summary>
	/// xpPrice_ needs at least one entry, because index 0 is read. The list is kept by reference,
	/// so removals in consumbeSingleXp also change the caller's list. With prices [20, 30, 50], one
	/// card costs 20, all cards cost 100, and 3 cards remain. A charId that is not numeric leaves
	/// charIdInt at 0.
	/// </summary>
	public void setInfo (string charName_, string charId_, int currentXp_, int totalXp_, List<int> xpPrice_, Sprite sprite_)
	{
		xpPriceList = xpPrice_;
		charId = charId_;
		int.TryParse (charId, out charIdInt);
		charName = charName_;
		setCurrentXp (currentXp_);
		setTotalXP (totalXp_);
		totalXpForUpgradtion = xpPrice_.Count;
		imageSprite = sprite_;
		oneXpPrice = xpPrice_ [0];
		multipleXpPrice = getPriceForAllxp ();
		setXpRemaingToUpgrade (xpPrice_.Count);
		setInfoToUI ();
		this.gameObject.SetActive (true);
		transform.parent.gameObject.SetActive (true);
	}

	public void setInfoToUI ()
	{
		setNameText ();
		setXpText ();
		setXpLeftToUpgradeText ();
		setPriceForAllXpText ();
		setPriceForSingleXpText ();
        setImage();
    }

	void setPriceForSingleXpText ()
	{
		if (isStartCalled) {
			oneXpPriceText.text = oneXpPrice.ToString ();
			Util.modifyTextColor (oneXpPriceText, oneXpPrice);
		}
	}

	void setPriceForSigleXP ()
	{
		oneXpPrice = xpPriceList [0];
		setPriceForSingleXpText ();
	}

	void setImage ()
	{
		if (isStartCalled) {
			CharacterImage.sprite = imageSprite;
			CharacterImage.overrideSprite = imageSprite;
		}
	}

	void setNameText ()
	{
		if (isStartCalled) {
			characterNameText.text = charName;
		}
	}

	/// <summary>
	/// The slider shows current / target as floats. For example, 8/10 gives 0.8 and the not-full
	/// sprite, while 10/10 gives 1 and the full sprite.
	/// </summary>
	void setXpText ()
    {
		if (isStartCalled) {
			xpText.text = currentXp.ToString () + "/" + targetXp;
			xpSlider.value = (float)currentXp / (float)targetXp;
			Image fillImage = xpSlider.fillRect.GetComponent<Image> ();
			if (xpSlider.value >= 1) {
				fillImage.sprite = fullXpSliderSprite;
			} else {
				fillImage.sprite = notFullXpSliderSprite;
			}
		}
	}

	/// <summary>
	/// Unlike the other UI setters, this one writes its labels whether or not Start has run.
	/// </summary>
	void setXpLeftToUpgradeText ()
	{
		numberOfXpRemaining.text = " Buy " + xpRemainingToUpgrade+ " cards";
		xpRemaingToShowBottom.text = "X" + xpRemainingToUpgrade;
	}

	public void setCurrentXp (int value_)
	{
		currentXp = value_;
		setXpText ();
	}

	public void setTotalXP (int value_)
	{
		targetXp = value_;
		setXpText ();
	}

	public void setPriceForAllXpText ()
	{
		if (isStartCalled) {
			multipleXpPriceText.text = NumberFormatter.FormatNumberWithoutCurrency (multipleXpPrice);
			Util.modifyTextColor (multipleXpPriceText, multipleXpPrice);
		}
	}

	/// <summary>
	/// Sends the character id and the all-cards flag to the server. The reply comes back through
	/// OnPurchaseCharacterSuccess or OnPurchaseCharacterError.
	/// </summary>
	public void onPurchaseOneXpClicked (bool isAllCards_)
	{
		ConsumeCharacterProductStruct structData = new ConsumeCharacterProductStruct ();
		structData.id_ = charId;
		structData.isAllCards = isAllCards_;
		MainApp.m_mainApp.SendCharacterPurchase (structData);
		disableAllBtn ();
	}

	void enableAllBtn ()
	{
		SingleXpBtn.SetActive (true);
		AllXpBtn.SetActive (true);
	}

	void disableAllBtn ()
	{
	}

	public void setXpRemaingToUpgrade (int value_)
	{
		xpRemainingToUpgrade = value_;
		setXpLeftToUpgradeText ();
	}

	/// <summary>
	/// Removes the front price. For example, [20, 30, 50] becomes [30, 50]: the store is told 30,
	/// the all-cards price becomes 80, XP rises by one and 2 cards remain. If no price is left, the
	/// dialog closes through allXPConsumed.
	/// </summary>
	public void consumbeSingleXp ()
	{
		if (xpPriceList.Count > 0) {
			xpPriceList.RemoveAt (0);
		}
		if (xpPriceList.Count > 0) {
			InAppUIScript.Instance.updateCharacterPrice (charId, xpPriceList [0], false);
			multipleXpPrice = getPriceForAllxp ();
			setPriceForSigleXP ();
			setPriceForAllXpText ();
			updateMainList (false);
			setCurrentXp (currentXp + 1);
			setXpRemaingToUpgrade (xpPriceList.Count);
			setPriceForSingleXpText ();
		} else {
			allXPConsumed ();
		}
	}

	/// <summary>
	/// Sums the prices as a long. A null list gives 0.
	/// </summary>
	long getPriceForAllxp ()
	{
		long price = 0;
		if (xpPriceList == null) {
			return 0;
		}
		foreach (int xpPrice in xpPriceList) {
			price = price + xpPrice;
		}
		return price;
	}

	public void OnPurchaseSuccess (bool isAllxpPurchased_)
	{
		if (!isAllxpPurchased_) {
			consumbeSingleXp ();
			enableAllBtn ();
		} else {
			allXPConsumed ();
		}
	}

	void updateMainList (bool isAll_)
	{
		foreach (InAppCharacterInfo inappProductInfo in MainApp.m_mainApp.inAppProductStruct.inAppCharacterInfo) {
			if (inappProductInfo.getProductId ().Equals (charId)) {
				inappProductInfo.consumeXp (isAll_);
			}
		}
	}

	/// <summary>
	/// Reports the next price, or 0 if none is left, with the all-consumed flag. It marks the
	/// shared character info as fully consumed, sets the remaining count to 0, and hides the dialog
	/// and its parent.
	/// </summary>
	void allXPConsumed ()
	{
		InAppUIScript.Instance.updateCharacterPrice (charId, xpPriceList.Count > 0 ? xpPriceList [0] : 0, true);
		updateMainList (true);
		setXpRemaingToUpgrade (0);
		transform.gameObject.SetActive (false);
		transform.parent.gameObject.SetActive (false);
	}

	public void OnPurchaseError (NordaVel.Structs.PurchaseCharacterErrorStruct errorInfo_)
	{
		enableAllBtn ();
	}

	/// <summary>
	/// Deactivating first runs OnDisable, which unsubscribes these handlers and closes the popup.
	/// The purchase result is applied afterwards.
	/// </summary>
	void OnPurchaseCharacterSuccess (object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<ConsumeCharacterProductStruct> e)
	{
		transform.gameObject.SetActive (false);
		OnPurchaseSuccess (e.data_.isAllCards);

	}

	/// <summary>
	/// A gem shortage opens the buy-gems dialog. A refresh-shop error shows the message and
	/// requests the product list again. Any other error only shows the message. In every case the
	/// dialog hides and the buttons are re-enabled.
	/// </summary>
	void OnPurchaseCharacterError (object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<PurchaseCharacterErrorStruct> e)
	{
		if (e.data_.isBuyGems)
		{
			MainApplication.mApp.showDialog("Buy Gems", "Buy gems to purchase cards", DialogType.GEMS_BUY);
		}
		else
		if (e.data_.isRefereshShop)
		{
			MainApplication.mApp.showDialog("ERROR", e.data_.errorMsg, DialogType.GENERAL);
			MainApp.m_mainApp.GetInAppProductList();
		}
		else
		{
			MainApplication.mApp.showDialog("ERROR", e.data_.errorMsg, DialogType.GENERAL);
		}
		transform.gameObject.SetActive(false);
		OnPurchaseError (e.data_);
	}

	void updateCharInfo ()
	{
		int updatedXp = NordaVel.Game.CharacterUIManager.Instance.GetCharacterCurrentXP(charIdInt);
		int updatedTargetXp = NordaVel.Game.CharacterUIManager.Instance.GetCharacterTargetXP(charIdInt);
		setCurrentXp (updatedXp);
		setTotalXP (updatedTargetXp);
	}

	/// <summary>
	/// Only update events for the displayed character's numeric id refresh the XP.
	/// </summary>
	void OnCharacterUpdated (object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<int> e)
	{
		if (e.data_ == charIdInt) {
			updateCharInfo ();
		}
	}

	public void OnEnable ()
	{
		MainApplication.mApp.OnHandlePurchaseCharacterError += OnPurchaseCharacterError;
		MainApplication.mApp.OnHandlePurchaseCharacterSuccess += OnPurchaseCharacterSuccess;
		Analytics.MonoSingleton<CharacterUIManager>.Instance.OnCharacterUpdated += OnCharacterUpdated;
	}

	/// <summary>
	/// Besides removing handlers, this re-enables touch on all canvases and closes the popup
	/// through SubScreenPopUps.
	/// </summary>
	public void OnDisable ()
	{
		if (MainApplication.mApp != null) {
			MainApplication.mApp.OnHandlePurchaseCharacterError -= OnPurchaseCharacterError;
			MainApplication.mApp.OnHandlePurchaseCharacterSuccess -= OnPurchaseCharacterSuccess;
			MainApplication.mApp.enableTouchOnAllCanvas ();
		}
		if (Analytics.MonoSingleton<CharacterUIManager>.Instance != null) {
			Analytics.MonoSingleton<CharacterUIManager>.Instance.OnCharacterUpdated -= OnCharacterUpdated;
		}
		OnCrossButtonClicked ();
	}
}
