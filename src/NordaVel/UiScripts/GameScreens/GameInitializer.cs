/*
 * Bootstraps the startup scene. It publishes itself as a static instance, makes sure a game
 * controller and an audio manager exist, and hands the scene's panel and tutorial references to
 * the controller's MainApplication component. OnDestroy clears Instance and unregisters the
 * network receiver that Start registered.
 */
using Analytics;
using NordaVel.Game;
using NordaVel.Helpers;
using AssetBundles;
using NordaVel.ThirdPartyHandler;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using NordaVel.Utils;


namespace NordaVel.UiScripts.GameScreens
{
	public class GameInitializer:MonoBehaviour
	{
		/// <summary>
		/// Set in Awake so other scripts' Start and Update methods can reach it, as the loading
		/// panel does for assetLoaderScript.
		/// </summary>
		static public GameInitializer Instance
		{
			get;
			private set;
		}

		public GameObject gameControllerPrefeb;
		public GameObject mainPanel;
		public GameObject audioManagerPrefab;
		public GameObject dataLoadingPanelObj ;
		public GameObject loadingPanelObj;

		public Sprite     fullXpSliderSprite;
		public Sprite     notFullXpSliderSprite;
		public Sprite     rareGlowImage;
		public Sprite     epicGlowImage;
		public Sprite     defalutCharacterborder;

		public LoadAssets assetLoaderScript;
		public DeckTutorialController deckTutController;
		public DeckCharUpgradeTutorialController deckCharUpgradeTutController;
		void Awake()
		{
			Instance = this;
		}

		void Start()
		{
			Instance = this;
			if(MainApplication.mApp != null)
			{
				MainApplication.mApp.setGameObjectReference();
			}
			NordaVel.Utils.Util.ResgisterNetworkReceiver();

			// The prefab is only instantiated when no object with the controller tag exists, so
			// reloading this scene keeps a single controller.
			if(GameObject.FindGameObjectWithTag(NordaVel.Utils.Const.TAG_GAME_CONTROLLER) == null)
			{
				
				GameObject instance = Instantiate(gameControllerPrefeb) as GameObject;
				instance.transform.name = "GameController";
			}
			
			if(GameObject.FindGameObjectWithTag(NordaVel.Utils.Const.TAG_AUDIO_CONTROLLER) == null)
			{
				GameObject instance = Instantiate(audioManagerPrefab) as GameObject;
				// Kept across scene loads, which is why the tag check above prevents a second
				// copy.
				DontDestroyOnLoad(instance);
			}
			
			// Requires the tagged object, from the scene or the prefab above, to carry
			// MainApplication, or this line throws.
			MainApplication mp = GameObject.FindWithTag(NordaVel.Utils.Const.TAG_GAME_CONTROLLER).GetComponent<MainApplication>();
			mp.dataLoadingPanelObj = dataLoadingPanelObj;
			mp.loadingPanelObj = loadingPanelObj;
			mp.deckTutController = deckTutController;
			mp.deckCharUpgradeTutController = deckCharUpgradeTutController;

			mp.SetMainPanelObjectRef(mainPanel);
			CheckForPanelToOpenBasedOnPlayerPref(mp);
		}
		
		void OnDestroy()
		{
			Instance = null;
			NordaVel.Utils.Util.DestroyNetworkReceiver();
		}

		private void CheckForPanelToOpenBasedOnPlayerPref(MainApplication mp)
		{
		}
		
	}
}
