/*
 * Controls a single overlay that holds the game's secondary screens and dialogs. Each Show or On
 * method activates one child and then the overlay itself. Deactivating the overlay by any route
 * runs OnDisable, which hides every child, so the next open shows only the screen that was asked
 * for. isHideOnTouchEnabled decides whether a background tap closes the overlay: info dialogs and
 * the winning-chest dialog set it to true, and full screens set it to false.
 */
using UnityEngine;
using System.Collections.Generic;
using NordaVel.NetworkInterface;
using NordaVel.Utils;
using NordaVel.Data;
using NordaVel.Helpers;
using NordaVel.Structs;
using NordaVel;

public class SubScreenPopUps : MonoBehaviour {

	public GameObject SettingScreen, LeaderBoard, ProfileScreen, AchivementScreen, BattleReportScreen,GameMessageScreen;
	public InappCharacterInfoDialog characterInfoScript;
	public InappChestInfoDialog chestInfoScript;
	public OpenChestSuccessInfo openChestSuccessInfo;
	public CharacterdetailUi characterDetailUiScript;
	public CardDeckDetail cardDeckDetail;
	public WinningChestInfoDialog winningChestInfoDialog;
	bool isHideOnTouchEnabled;
	/// <summary>
	/// Assigned in OnEnable rather than Awake, so it stays null until the overlay has been enabled
	/// once; OnDestroy clears it.
	/// </summary>
	public static SubScreenPopUps Instance
	{
		get; private set;
	}

	void Start()
	{		
		// Hides the overlay at launch; if it started active, OnEnable has already run by now and
		// set Instance.
		gameObject.SetActive(false);
	}

	void OnEnable()
	{
		Instance = this;
	}

	/// <summary>
	/// Hides each direct child and resets the background-tap flag; runs from OnDisable.
	/// </summary>
	void DeativateAllSubScreenPopUps()
	{
		foreach(Transform trans in transform)
		{
			trans.gameObject.SetActive(false);
		}
		isHideOnTouchEnabled = false;
	}

	public void ShowCharacterDetailDialog(int characterId_, bool fromArena)
	{
		isHideOnTouchEnabled = false;
		cardDeckDetail.setCardId(characterId_,fromArena);
		cardDeckDetail.gameObject.SetActive(true);
		gameObject.SetActive(true);
	}

	public void ShowCardDetailInfo(int characterId_, bool fromArena)
	{
		isHideOnTouchEnabled = false;
		characterDetailUiScript.setCharacterDetailUi(characterId_,fromArena);
		characterDetailUiScript.gameObject.SetActive(true);
		gameObject.SetActive(true);
	}

	public void showWinningChestDialogInfo()
	{
		isHideOnTouchEnabled = true;
		winningChestInfoDialog.gameObject.SetActive(true);
		gameObject.SetActive(true);
		AudioManager.getInstance().playChestOpenDialog();
	}


	public void OnAchievementClicked()
	{
		isHideOnTouchEnabled = false;
		AchivementScreen.SetActive(true);
		gameObject.SetActive(true);
	}

	public void OnProfileClicked()
	{
		isHideOnTouchEnabled = false;
		ProfileScreen.SetActive(true);
		gameObject.SetActive(true);
	}

	public void OnMessageClicked()
	{
		isHideOnTouchEnabled = false;
		GameMessageScreen.SetActive(true);
		gameObject.SetActive(true);
	}


	public void openInappCharacterInfoDialog(CharacterInappItem charInfo_)
	{
		isHideOnTouchEnabled = true;
		gameObject.SetActive(true);
		characterInfoScript.setInfo(charInfo_.getName(),charInfo_.getCharacterId() ,charInfo_.getCurrentXp(),charInfo_.getTotalxp(),charInfo_.xpPriceList, charInfo_.characterImage.sprite);
		characterInfoScript.gameObject.SetActive(true);
	}

	/// <summary>
	/// Hands the reward data to openChestSuccessInfo before OpenChestAnim shows it.
	/// </summary>
	public void OpenChest(string coin, string gems, Dictionary<string,string> Id, EChestType chestType_,int newCharUnlocked)
	{
		openChestSuccessInfo.setData(coin, gems, Id, chestType_,newCharUnlocked);
		OpenChestAnim (chestType_);
	}

	public void OpenChestAnim(EChestType chestType_)
	{
		isHideOnTouchEnabled = false;
		gameObject.SetActive(true);
		// The success dialog is activated only if it is not already active, but the chest image is
		// set either way.
		if (!openChestSuccessInfo.gameObject.activeInHierarchy)
		{
			openChestSuccessInfo.gameObject.SetActive(true);
		}
		openChestSuccessInfo.setChestImage(chestType_);


	}

	public void openInappChestInfoDialog(ChestInappItem info_)
	{
		isHideOnTouchEnabled = true;
		gameObject.SetActive(true);
		chestInfoScript.setInfo(info_.getName(),info_.getMinGoldRange(),info_.getMaxGoldRange(),info_.getXpCount(),info_.getChestId());
		chestInfoScript.gameObject.SetActive(true);
	}

	public void OnLeaderboardClicked()
	{
		isHideOnTouchEnabled = false;
		LeaderBoard.SetActive(true);
		gameObject.SetActive(true);
	}

	public void OnBattleReportClicked()
	{
		isHideOnTouchEnabled = false;
		BattleReportScreen.SetActive(true);
		gameObject.SetActive(true);
	}

	public void OnSettingClicked()
	{
		isHideOnTouchEnabled = false;
		SettingScreen.SetActive(true);
		gameObject.SetActive(true);
	}

	void OnDisable()
	{
		DeativateAllSubScreenPopUps();
	}

	public void OnCrossClicked()
	{
		DisablePopUps();
	}

	/// <summary>
	/// A background tap closes the overlay only for the dialogs that enabled the flag.
	/// </summary>
	public void OnBgTouched()
	{
		if (isHideOnTouchEnabled)
			DisablePopUps ();
	}

	/// <summary>
	/// Deactivating the overlay runs OnDisable, which also hides every child screen.
	/// </summary>
	public void DisablePopUps()
	{
		isHideOnTouchEnabled = false;
		gameObject.SetActive(false);
	}

	public void OnDestroy()
	{
		Instance = null;
	}

	/// <summary>
	/// Returns true only when the overlay and all of its parents are active.
	/// </summary>
	public bool IsAnyPopUpActive()
	{
		return gameObject.activeInHierarchy;
	}
}
