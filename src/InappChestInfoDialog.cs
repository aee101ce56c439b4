/*
 * Shows a purchasable chest's name, coin range and XP, sends a chest purchase, and closes when the
 * server replies with success or error. setInfo stores the values and maps the chest name to a
 * display name when chest info is loaded. It also derives the chest type, exposed as
 * chestTypeToPurchase, and the box image. UI writes wait until Start has run, and purchase
 * handlers are attached only while the dialog is enabled.
 */
using NordaVel.Game;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.ThirdPartyHandler;
using NordaVel.Utils;
using UnityEngine;
using UnityEngine.UI;

public class InappChestInfoDialog : MonoBehaviour
{
	public Text CoinCountText, xpCountText, nameText;
	int minCoinCount, maxCointCount, xpCount;
	string ChestId;
	public Image chestBoxImg;
	string nameStr, displayNameStr;
	public bool isStartCalled;
	public EChestType chestTypeToPurchase {
		get;
		private set;
	}

	// Use this for initialization
	void Start ()
	{
		isStartCalled = true;
		setInfoToUI ();
	}

	/// <summary>
	/// If chest info is loaded but has no entry for the name, TryGetValue sets displayNameStr to
	/// null and the name label is left empty. The label text is written before the chest type and
	/// image are set.
	/// </summary>
	public void setInfo (string name_, int minCoinCount_, int maxCointCount_, int XpCount_, string id_)
	{
		ChestId = id_;
		minCoinCount = minCoinCount_;
		maxCointCount = maxCointCount_;
		xpCount = XpCount_;
		nameStr = name_;
		if (MainApp.m_mainApp.m_chestInfo != null) {
			MainApp.m_mainApp.m_chestInfo.chestMapData.TryGetValue (nameStr, out displayNameStr);
		} else {
			displayNameStr = name_;
		}
		setInfoToUI ();
		this.gameObject.SetActive (true);
		transform.parent.gameObject.SetActive (true);

		chestTypeToPurchase = Util.GetChestType (nameStr);	
		chestBoxImg.sprite = Util.getchestBoxImg (chestTypeToPurchase, string.Empty);

	}

	public void setInfoToUI ()
	{
		if (isStartCalled) {
			CoinCountText.text = minCoinCount.ToString () + " - " + maxCointCount;
			xpCountText.text = xpCount.ToString ();
			nameText.text = displayNameStr;
		}
	}

	public void onBuyClicked ()
	{
		Analytics.MonoSingleton<AnalyticsLogWriter>.Instance.LogTrasureChestBuy ();
		ConsumeChestProductStruct structData = new ConsumeChestProductStruct ();
		structData.chestId = ChestId;
		MainApp.m_mainApp.SendChestPurchase (structData);
	}

	public void OnEnable ()
	{
		MainApplication.mApp.OnHandlePurchaseChestError += OnPurchaseChestError;
		MainApplication.mApp.OnHandlePurchaseChestSuccess += OnPurchaseChestSuccess;
	}

	/// <summary>
	/// Detaching here means a hidden dialog ignores later chest replies. The popup is also closed.
	/// </summary>
	public void OnDisable ()
	{
		MainApplication.mApp.OnHandlePurchaseChestError -= OnPurchaseChestError;
		MainApplication.mApp.OnHandlePurchaseChestSuccess -= OnPurchaseChestSuccess;
        OnCrossButtonClicked ();
	}

	void OnPurchaseChestSuccess (object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<ConsumeChestProductStruct> e)
	{
		transform.gameObject.SetActive (false);
		this.gameObject.SetActive (false);
		transform.parent.gameObject.SetActive (false);
	}

	/// <summary>
	/// Every chest purchase error is shown as a buy-gems prompt. The event's string and bool values
	/// are not read.
	/// </summary>
	void OnPurchaseChestError (object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs2<string, bool> e)
	{
		transform.gameObject.SetActive (false);
        MainApplication.mApp.showDialog("Buy Gems", " Buy gems to purchase chest", DialogType.GEMS_BUY);
    }

    public void OnCrossButtonClicked()
    {
        SubScreenPopUps.Instance.OnCrossClicked();
    }
}
