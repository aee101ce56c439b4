/*
 * Drives a loading bar that rises toward a target fill as startup data arrives, then hands off to
 * the tutorial or the main panel. OnEnable resets the bar and seeds the target with a base share,
 * updateFillBar adds a share for each piece of data already present, and FillBarTween raises the
 * target, clamped to 1 and never lowered. Update moves the visible fill toward the target one
 * small step per frame. While character prefabs are still loading it holds the bar short of full
 * and shows asset update progress instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using Analytics;
using NordaVel.Game;
using NordaVel.Utils;

public class DATALoadingPanel: MonoBehaviour
{
	public Image fillImg;
	/// <summary>
	/// Fill the bar is moving toward, in the range 0 to 1; FillBarTween only ever raises it.
	/// </summary>
	private float targetDataFill;
	/// <summary>
	/// Per-frame step of the visible fill, so a full bar from empty takes 100 frames.
	/// </summary>
	private float daltaFill = 0.01f;
	
	public bool strtTut;
	public float baseValue ;
	public GameObject firstTimeInfo;
	public Text LoadingText;
	private string loadingMsg;

	void Start()
	{
		loadingMsg = "Loading";
		fillImg.fillAmount = 0;
	}
	
	public void changeLoadingText(string msg_)
	{
		if (!String.IsNullOrEmpty(msg_))
		{
			loadingMsg = msg_;
		}
	}

	void OnEnable()
	{
		if(MainApplication.mApp != null)
		{
			if(MainApplication.mApp.royaleSceneLoadAsync != null)
			{
				MainApplication.mApp.royaleSceneLoadAsync = null;
			}
		}
		fillImg.fillAmount = 0;
		targetDataFill = 0;
		// With this base of 0.2 and the largest updateFillBar sum of 80 percent, the target
		// reaches exactly 1.
		baseValue = 0.2f;
		
		FillBarTween(baseValue);
		updateFillBar();
	}

	// Update is called once per frame
	void Update()
	{
		// Image clamps fillAmount to 1, so the last 0.01 step lands exactly on 1 and this handoff
		// fires.
		if(fillImg.fillAmount == 1)
		{    
            if (PlayerPrefs.GetInt(GameConst.showTutorialPlayerPref,0) != 1 
				&& NordaVel.NetworkInterface.MainApp.m_mainApp != null && NordaVel.NetworkInterface.MainApp.m_mainApp.m_gameStuffData != null && NordaVel.NetworkInterface.MainApp.m_mainApp.m_gameStuffData.tutorialData != null && NordaVel.NetworkInterface.MainApp.m_mainApp.m_gameStuffData.tutorialData.Count > 0)
			{
				// start the tutorial here
				NordaVel.NetworkInterface.MainApp.m_mainApp.m_tutorialManager.StartTutorial();
			}
			else
			{
				AudioManager.getInstance().playMainMenuMusic();
				gameObject.SetActive(false);
				MainApplication.mApp.showMainPanel();
			}
		}

		if(fillImg.fillAmount < targetDataFill)
		{
			// A target of 1 alone does not finish the bar: while any character prefab is unloaded
			// the fill stops advancing and the text shows update progress.
			if(targetDataFill >= 1 && (CharacterUIManager.Instance == null || !CharacterUIManager.Instance.IsAllPrefabLoaded()))
			{
                if (!NordaVel.UiScripts.GameScreens.GameInitializer.Instance.assetLoaderScript.isCacheAvialable)
                {
                    LoadingText.text = "Updating " + AssetBundles.AssetBundleManager.getUpdateStatus() + " / " + 
						( AssetBundles.AssetBundleManager.getTotalAssetCount() + NordaVel.UiScripts.GameScreens.GameInitializer.Instance.assetLoaderScript.getQueueAssetCount());
                }
                else
                {
                    LoadingText.text = loadingMsg;
                }
            }
            else
            {
                LoadingText.text = loadingMsg;
                fillImg.fillAmount += daltaFill;
            }
		}
	}
	
	/// <summary>
	/// True when nothing beyond the base share was added, for example when updateFillBar returned
	/// early with no network.
	/// </summary>
	public bool shouldReloadScene()
	{
		return (getCurrentFill() == baseValue);
	}
	
	public float getCurrentFill()
	{
		return targetDataFill;
	}

	public float getCurrentImageFill()
	{
		// Reads 0 when the image reference is missing or destroyed.
		return fillImg?fillImg.fillAmount:0.0f;
	}
	
	#region logic for updating bar
	public void FillBarTween(float maxFill)
	{
		float newFill = targetDataFill + maxFill;
		if(newFill > 1)
		{
			newFill = 1;
		}

		// Only true for a negative increment, which is ignored so the target never drops.
		if(targetDataFill > newFill)
		{
			return;
		}
		targetDataFill = newFill;
	}
	#endregion

	#region updatingBar
	
	/// <summary>
	/// Each call adds the whole sum again instead of setting it, so repeated calls keep raising the
	/// target until it clamps at 1. Example: a user above level 0, chest info and game data give 30
	/// percent, adding 0.3 to a 0.2 base for a target of 0.5.
	/// </summary>
	public void updateFillBar()
	{
		if(MainApp.m_mainApp == null || !DeviceNetworkInformation.IsNetworkAvailable)
		{
			return;
		}
		float localCalculatedPercent = 0.0f;
		if(MainApp.m_mainApp.CurrentUser != null && MainApp.m_mainApp.CurrentUser.Level > 0)
		{
			localCalculatedPercent += 10.0f;
		}
		
		if(MainApp.m_mainApp.m_chestInfo != null)
		{
			localCalculatedPercent += 10.0f;
		}
		
		if(CharacterUIManager.Instance != null && CharacterUIManager.Instance.GetCharacterCompleteMap() != null && CharacterUIManager.Instance.GetCharacterCompleteMap().Count > 0)
		{
			localCalculatedPercent += 10.0f;
		}
		
		if(MainApp.m_mainApp.inAppProductStruct != null && MainApp.m_mainApp.inAppProductStruct.inappGemsProductInfo.Count > 0)
		{
			localCalculatedPercent += 20.0f;
		}
		if(MainApp.m_mainApp.tournamentInfo != null)
		{
			localCalculatedPercent += 10.0f;
		}
		if(MainApp.m_mainApp.m_gameStuffData != null)
		{
			localCalculatedPercent  += 10.0f;
		}

		if( MainApp.m_mainApp.isActiveTableReceived)
		{
			localCalculatedPercent  += 10.0f;
		}
		
		float val = localCalculatedPercent / 100.0f;
		FillBarTween(val);
	}
	#endregion
	
	private void OnDisable()
	{ 
	}
}
