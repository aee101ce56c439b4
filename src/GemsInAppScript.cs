/*
 * Fills a scrolling grid with gem purchase items, shows a countdown for a gem offer, and opens the
 * chest reward popup when an in-app or offer chest is opened. Start, and each products-received or
 * inventory-query event, calls Initialize. Initialize restarts one coroutine that polls once a
 * second until product data with gem entries exists, then builds the store. Building matches
 * server gem products against the store inventory's available SKUs, reuses grid children in order,
 * adds prefab instances as needed, hides leftovers and resizes the scroll panel. When the offer
 * timer ends, its remaining time is written back to the shared product data.
 */
using NordaVel.Game;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using Prime31;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GemsInAppScript : MonoBehaviour
{
	private GemsInAppScript ()
	{
		Instance = this;
	}

	/// <summary>
	/// Set by the constructor and by OnEnable, and cleared in OnDestroy.
	/// </summary>
	public static GemsInAppScript Instance { get; private set; }

	public GameObject ScrollPanel, gemsItemPrefab, parentGrid;

	public RectTransform gems;

	private Image[] subImgs;
	private float contentHeight;
	private bool isStartCalled;

	public Text gemsOfferTime;
	public Text GemsText;
	WaitForSeconds m_waitForSeconds;
	DisplayDayTime m_timerObj;
	Coroutine m_buildCoroutine;

	/// <summary>
	/// Every poll in the build coroutine reuses the one-second wait object. The timer is bound to
	/// the gemsOfferTime label and left disabled here; only setGemsInfo starts it.
	/// </summary>
	void Awake ()
	{
		m_waitForSeconds = new WaitForSeconds (1);
		m_timerObj = gameObject.AddComponent (typeof(DisplayDayTime)) as DisplayDayTime;
		m_timerObj.timerLabel = gemsOfferTime;
		m_timerObj.enabled = false;
	}

	void OnEnable ()
	{
		Instance = this;
		MainApp.m_mainApp.OnOpenChestSuccess += openChestInfo;
		MainApplication.mApp.OnProductsReceived += InappProductsReceived;
		MainApplication.mApp.OnQueryInvertorySucceded += OnQueryInvertoryReceived;

	}

	void OnDestroy ()
	{
		Instance = null;
	}

	/// <summary>
	/// Removes the three handlers added in OnEnable so that a disabled store no longer rebuilds on
	/// product or inventory events.
	/// </summary>
	void OnDisable ()
	{
		MainApp.m_mainApp.OnOpenChestSuccess -= openChestInfo;
		if (MainApplication.mApp != null) {
			MainApplication.mApp.OnProductsReceived -= InappProductsReceived;
			MainApplication.mApp.OnQueryInvertorySucceded -= OnQueryInvertoryReceived;
		}
	}

	void InappProductsReceived (object sender, EventArgs e)
	{
		Initialize ();
	}

	void OnQueryInvertoryReceived (object sender, EventArgs e)
	{
		Initialize ();
	}

	void Initialize ()
	{
		// A wait already running is stopped through its handle, so repeated product or inventory
		// events leave one wait running.
		if (m_buildCoroutine != null) {
			StopCoroutine (m_buildCoroutine);
		}
		m_buildCoroutine = StartCoroutine (InappProductsReceiced ());
	}

	/// <summary>
	/// Only chests from in-app or offer slots are handled. Card ids become dictionary keys, and
	/// Dictionary.Add throws if the same card id comes twice. The chest type defaults to
	/// chestInfoScript's chestTypeToPurchase and is replaced when the server reports any type other
	/// than none.
	/// </summary>
	public void openChestInfo (object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<OpenChestTaskData> e)
	{
		OpenChestTaskData ac = e.data_;
		if (ac.slotType == ESlotType.eSlotTypeInapp || ac.slotType == ESlotType.eSlotTypeOffer)
		{
			Dictionary<string, string> cardsList = new Dictionary<string, string>();

			foreach (CardCharacter cardData in ac.charactor)
			{
				cardsList.Add(cardData.cardId, cardData.cardCount);
			}

			EChestType chestType = SubScreenPopUps.Instance.chestInfoScript.chestTypeToPurchase;
			if (ac.chestBoxType != EChestType.eChestTypeNone)
			{
				chestType = ac.chestBoxType;
			}
			SubScreenPopUps.Instance.OpenChest(ac.coingained, ac.gemsGained, cardsList, chestType, ac.newCharId);
		}

	}

	/// <summary>
	/// Panel height is rows * (spacing.y + cellSize.y) + 200. For example, 5 children with a
	/// constraint of 3 give 2 rows; with spacing 10 and cell 150 the height is 2 * 160 + 200 = 520.
	/// Transform.childCount also counts inactive children, so items hidden by setGemsInfo still add
	/// rows. The gems rect is given the same height.
	/// </summary>
	private void ResizeLayout ()
	{
		int rows = getRowCount (parentGrid.transform.childCount, parentGrid.transform);

        RectTransform panelRect =ScrollPanel.GetComponent<RectTransform> ();
		panelRect.sizeDelta = new Vector2 (panelRect.sizeDelta.x, rows * ((parentGrid.GetComponent<GridLayoutGroup> ().spacing.y + parentGrid.GetComponent<GridLayoutGroup> ().cellSize.y)) + 200);

		gems.GetComponent<RectTransform> ().sizeDelta = new Vector2 (gems.GetComponent<RectTransform> ().sizeDelta.x, panelRect.sizeDelta.y);
	}
	/// <summary>
	/// Ceiling division by the grid's constraint count. With a constraint of 3, seven elements give
	/// 7 / 3 + 1 = 3 rows and six give 2. Zero or negative counts return 0.
	/// </summary>
	int getRowCount (int elementCount, Transform trans)
	{
		if (elementCount <= 0) {
			return 0;
		}
		int rows = 0;
		if (elementCount % trans.GetComponent<GridLayoutGroup> ().constraintCount == 0) {
			rows = elementCount / trans.GetComponent<GridLayoutGroup> ().constraintCount;
		} else {
			rows = (elementCount / trans.GetComponent<GridLayoutGroup> ().constraintCount) + 1;
		}
		return rows;
	}

	public void Start ()
	{
		isStartCalled = true;
		Initialize ();
	}

	/// <summary>
	/// Waits until MainApp exists, has product data, and has at least one gem product, checking
	/// once per second. It then builds the store.
	/// </summary>
	private IEnumerator InappProductsReceiced ()
	{
		while (MainApp.m_mainApp == null || MainApp.m_mainApp.inAppProductStruct == null || MainApp.m_mainApp.inAppProductStruct.inappGemsProductInfo.Count == 0) {
			yield return m_waitForSeconds;
		}
		while (!isGemsStartCalled ()) {
			yield return m_waitForSeconds;
		}
		InitializeStore ();
	}

	bool isGemsStartCalled ()
	{
		return true;
	}

	/// <summary>
	/// After the grid is filled, the gems rect is placed at anchored position (0, -50).
	/// </summary>
	public void InitializeStore ()
	{
		setGemsInfo ();
		gems.anchoredPosition = new Vector2 (0, -50);
	}

	/// <summary>
	/// A null or empty gemsTime means no offer. Otherwise it is parsed with double.Parse, which
	/// throws on text that is not a number. A positive time sets the label to the offer text plus "
	/// : ", starts the timer with TimeUP as its callback, and shows the label's parent. Otherwise
	/// the parent is hidden.
	/// </summary>
	void setGemsInfo ()
	{
		InAppProductStruct inAppInfoData = MainApp.m_mainApp.inAppProductStruct;

		double remainTime = 0;
		if (!string.IsNullOrEmpty (inAppInfoData.gemsTime)) {
			remainTime = double.Parse (inAppInfoData.gemsTime);
		}
		if (remainTime > 0) {
			GemsText.text = inAppInfoData.gemsText + " : ";
			m_timerObj.StartTimer (remainTime, TimeUP);
			GemsText.transform.parent.gameObject.SetActive (true);
		} else {
			GemsText.transform.parent.gameObject.SetActive (false);
		}
		if (MainApp.m_mainApp.inAppProductStruct.inappGemsProductInfo != null) {

			int index = 0;
			// Existing children are reused in order; a new prefab instance is created only when
			// more products match than the grid already holds.
			if (MainApp.m_mainApp.InAppInventory != null) {
				// Each server product is compared with each available SKU, and every match takes
				// the next grid slot, so items appear in server product order. Without an
				// inventory the grid is left as it is, but the layout is still resized.
				foreach (InAppProductInfo productInfo in MainApp.m_mainApp.inAppProductStruct.inappGemsProductInfo) {
					foreach (SkuDetails skuDetail in MainApp.m_mainApp.InAppInventory.GetAllAvailableSkus()) {
					
						if (productInfo.getProductId ().Equals (skuDetail.Sku)) {
							if (index < parentGrid.transform.childCount) {
								GameObject imageInApp = parentGrid.transform.GetChild (index).gameObject;
								InAppItemBehaviour itemBehaviour = imageInApp.GetComponent<InAppItemBehaviour> ();
								itemBehaviour.setValues (skuDetail, productInfo);
								imageInApp.SetActive (true);
							} else {
								GameObject imageInApp = GameObject.Instantiate (gemsItemPrefab);
								InAppItemBehaviour itemBehaviour = imageInApp.GetComponent<InAppItemBehaviour> ();
								itemBehaviour.setValues (skuDetail, productInfo);
								// SetParent keeps the world transform by default, which changes
								// the local scale under a scaled parent, so the scale is reset to
								// 1.
								imageInApp.transform.SetParent (parentGrid.transform);
								imageInApp.transform.localScale = new Vector3 (1f, 1f, 1f);
								imageInApp.SetActive (true);
							}
							index = index + 1;
						}
					}
				}

				// Children past the last match stay in the grid but are hidden.
				for (int i = index; i < parentGrid.transform.childCount; i++) {
					parentGrid.transform.GetChild (i).gameObject.SetActive (false);
				}
			}

		}
		ResizeLayout ();
	}

	/// <summary>
	/// Waits 0.3 seconds, then scrolls the panel to the given y.
	/// </summary>
	IEnumerator SetToPos (float pos_y)
	{
		yield return new WaitForSeconds (0.3f);
		setScrollTween (pos_y);
	}

	/// <summary>
	/// With a TweenPosition, it animates from the current local position to the same x and z at the
	/// new y, rewinding the tween first. Without one, the panel jumps there directly.
	/// </summary>
	void setScrollTween (float pos_y)
	{
		TweenPosition tween_pos = ScrollPanel.GetComponent<TweenPosition> ();
		if (tween_pos != null) {
			tween_pos.from = ScrollPanel.transform.localPosition;
			tween_pos.to = new Vector3 (ScrollPanel.transform.localPosition.x, pos_y, ScrollPanel.transform.localPosition.z);
			tween_pos.tweenFactor = 0;
			tween_pos.ResetToBeginning ();
			tween_pos.PlayForward ();
			tween_pos.enabled = true;
		} else {
			ScrollPanel.transform.localPosition = new Vector3 (ScrollPanel.transform.localPosition.x, pos_y, ScrollPanel.transform.localPosition.z);
		}
	}

	public void TimeUP ()
	{
		setTimesUp ();
	}

	/// <summary>
	/// Stores the timer's current time in the shared gemsTime string, so a later setGemsInfo parses
	/// that value.
	/// </summary>
	void setTimesUp ()
	{
		InAppProductStruct inAppInfoData = MainApp.m_mainApp.inAppProductStruct;
		inAppInfoData.gemsTime = m_timerObj.getTime ().ToString ();
	}

	/// <summary>
	/// Passes the current user's FriendJid node as the second argument of
	/// GoogleIAB.purchaseProduct, next to the SKU.
	/// </summary>
	public void purchaseProduct (string skuStr)
	{
		GoogleIAB.purchaseProduct (skuStr, MainApp.m_mainApp.CurrentUser.FriendJid.Node);
	}



}
