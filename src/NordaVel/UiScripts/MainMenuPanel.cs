using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using NordaVel.Structs;
using NordaVel.Utils;
using NordaVel.Helpers;
using System.Linq;
using NordaVel.NetworkInterface;
using System.IO;
using NordaVel.Data;

namespace NordaVel.UiScripts
{
    public partial class MainMenuPanel : BaseUIPanel
    {
        private MainApplication mainApplication;

        private GameObject userProfilePanelObj;
        private GameObject chatPanelObj;
        private GameObject leaderBoardPanelObj;
        private GameObject settingPanelObj;
        private GameObject loadingPanelObj;
        private GameObject getInvitableFriendsObj;
        private GameObject dalyBonusPanel;

        private int toJoinTableLevel;
        public long buyInForTable = 0;
        private bool isMaxBuyInSelected = false;
        public GameObject publicTable;
        public GameObject privateTable;
        public GameObject tournamentTable;
        public GameObject variationTable;
        public GameObject promotion;
        private GameObject promotionTable;
        public GameObject table;

        public int buttonCount = 0;
        public List<NordaVelButtonsOrderStruct> btnOrder;
        public Dictionary<int, string> urlDic = new Dictionary<int, string>();


        public PublicLevel publicLevels;

        void Start()
        {
        }

        void OnEnable()
        {

            if (MainApp.m_mainApp != null && MainApp.m_mainApp.ButtonOrder != null && MainApp.m_mainApp.ButtonOrder.Count > 0)
            {
                DownLoadImage(MainApp.m_mainApp.ButtonOrder);
            }
            mainApplication = GameObject.FindGameObjectWithTag(Const.TAG_GAME_CONTROLLER).GetComponent<MainApplication>();
        }

        void Desable()
        {
            Destroy(this.gameObject);
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }
      
        void Update()
        {
        }
        public void DownLoadImage(List<NordaVelButtonsOrderStruct> buttonOrder)
        {
            btnOrder = buttonOrder;
            LobyButtonDownloadManager.Instance.DownloadableBtnCnt = buttonOrder.Count;
            foreach (NordaVelButtonsOrderStruct item in buttonOrder)
            {
                if (item.imgUrl != null)
                {
                    string path = Application.persistentDataPath + "/" + item.zipName + ".zip";
                    if (File.Exists(path))
                    {
                        LobyButtonDownloadManager.Instance.DownloadableBtnCnt = LobyButtonDownloadManager.Instance.DownloadableBtnCnt - 1;
                    }
                    else
                    {
                        LobyButtonDownloadManager.Instance.EnqueDownloadQueue(item);
                    }
                }
                else
                {
                    LobyButtonDownloadManager.Instance.DownloadableBtnCnt = LobyButtonDownloadManager.Instance.DownloadableBtnCnt - 1;
                }
            }
        }
        public void UpdateOrder(List<NordaVelButtonsOrderStruct> buttonOrder)
        {
            if (buttonOrder != null)
            {
                bool buttonActive = false;
                bool AnotherButtonActive = false;
                bool AnotherButtonActive1 = false;
                bool promotionButtonActive = false;
                IEnumerable<NordaVelButtonsOrderStruct> query = buttonOrder.OrderBy(t => { int forButtonIndex = 0; forButtonIndex = t.buttonIndex; return forButtonIndex; });
                foreach (NordaVelButtonsOrderStruct item in query)
                {
                    switch (item.buttonType)
                    {
                        case NordaVelButtonsOrderStruct.ButtonType.PUBLIC:
                            buttonActive = true;
                            publicTable.name = "" + item.buttonIndex + "_publicTable";
                            publicTable.transform.SetSiblingIndex(item.buttonIndex - 1);
                            break;
                        case NordaVelButtonsOrderStruct.ButtonType.PRIVATE:
                            AnotherButtonActive = true;
                            privateTable.name = "" + item.buttonIndex + "_privateTable";
                            privateTable.transform.SetSiblingIndex(item.buttonIndex - 1);
                            break;
                        case NordaVelButtonsOrderStruct.ButtonType.TOURNY:
                            AnotherButtonActive1 = true;
                            tournamentTable.name = "" + item.buttonIndex + "_tourneyTable";
                            tournamentTable.transform.SetSiblingIndex(item.buttonIndex - 1);
                            break;
                        case NordaVelButtonsOrderStruct.ButtonType.VARIATION:
                            break;
                        case NordaVelButtonsOrderStruct.ButtonType.PROMOTION:
                            GameObject gc = GameObject.Find(item.buttonIndex + "_promotionTable");
                            if (gc != null)
                            {
                                Destroy(gc);
                            }
                            string claimUrl = item.claimUrl;
                            int buttonId = item.buttonIndex;
                            string finalURL = GetModifiedURL(claimUrl);
                            urlDic[buttonId] = finalURL;
                            promotionTable = NGUITools.AddChild(table.gameObject, promotion);
                            promotionTable.SetActive(true);
                            promotionButtonActive = true;
                            promotionTable.name = "" + item.buttonIndex + "_promotionTable";
                            promotionTable.transform.SetSiblingIndex(item.buttonIndex - 1);

                            if (buttonCount <= 0)
                            {
                                string fileOne = Application.persistentDataPath + "/" + item.zipName + "/circle.png";
                                if (File.Exists(fileOne))
                                {
                                    StartCoroutine(loadAndApplytexture(promotionTable.gameObject, fileOne));
                                }

                                string path = Application.persistentDataPath + "/" + item.zipName + "/character.png";
                                if (File.Exists(path))
                                {
                                    StartCoroutine(loadAndApplytexture(promotionTable.transform.GetChild(0).gameObject, path));
                                }
                                string path2 = Application.persistentDataPath + "/" + item.zipName + "/blue_chips.png";
                                if (File.Exists(path2))
                                {
                                    StartCoroutine(loadAndApplytexture(promotionTable.transform.GetChild(1).gameObject, path2));
                                }

                                string path3 = Application.persistentDataPath + "/" + item.zipName + "/chips.png";
                                if (File.Exists(path3))
                                {
                                    StartCoroutine(loadAndApplytexture(promotionTable.transform.GetChild(2).gameObject, path3));
                                }

                                string path4 = Application.persistentDataPath + "/" + item.zipName + "/text_holder.png";
                                if (System.IO.File.Exists(path4))
                                {
                                    StartCoroutine(loadAndApplytexture(promotionTable.transform.GetChild(3).gameObject, path4));
                                }
                                promotionTable.transform.GetChild(3).transform.GetChild(0).transform.GetComponent<UILabel>().text = item.promotionName.ToUpper().ToString();
                                string path5 = Application.persistentDataPath + "/" + item.zipName + "/text_holder_bace.png";
                                if (System.IO.File.Exists(path5))
                                {
                                    StartCoroutine(loadAndApplytexture(promotionTable.transform.GetChild(3).transform.GetChild(1).gameObject, path5));
                                }

                                promotionTable.transform.GetChild(3).transform.GetChild(1).transform.GetChild(0).transform.GetComponent<UILabel>().text = item.promotionSubName.ToUpper().ToString();
                            }

                            break;
                        case NordaVelButtonsOrderStruct.ButtonType.GIFTS:
                            break;
                        case NordaVelButtonsOrderStruct.ButtonType.SPECIAL_TOURNY:
                            break;
                        case NordaVelButtonsOrderStruct.ButtonType.WINNER:
                            break;
                    }
                }

                if (buttonActive == false)
                {
                    publicTable.SetActive(false);
                }

                if (AnotherButtonActive == false)
                {
                    privateTable.SetActive(false);
                }

				if (promotionButtonActive == false && promotionTable != null) {
					promotionTable.SetActive(false);
				}
				StartCoroutine (reposition ());
			}
 		}
		IEnumerator UpdateVipEnableBtn()
		{
			yield return new WaitForSeconds(0.2f);
		}
		IEnumerator reposition()
		{
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
		}
		string GetModifiedURL(string url){
			if(url.Contains("$DEVID$")){
				url = url.Replace("$DEVID$", DeviceHelper.GetDeviceId());
			}
			if(url.Contains("$FBTOKEN$")){
				url = url.Replace("$FBTOKEN$", AppSettings.Instance.FacebookAccessToken);
			}
			if(url.Contains("$USERID$")){
				CurrentUser user = MainApp.m_mainApp.CurrentUser;
				if(user != null ){
					url = url.Replace("$USERID$", user.FriendJid.Node);
				}
			}
			return url;
		}
        public IEnumerator loadAndApplytexture(GameObject go, string link)
        {
            WWW img = new WWW("file://" + link);
            yield return img;

            if (img.error != null)
            {
            }
            else
            {
                Texture2D texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                texture.LoadImage(img.bytes);
                go.transform.GetComponent<UITexture>().mainTexture = texture;
            }
            img.Dispose();
            img = null;
            Resources.UnloadUnusedAssets();
        }

      
		public void OnInAppButtonClicked(){
			MainApplication.mApp.showStore();
		}

		public void OnUserProfileButtonClicked(){
			userProfilePanelObj = instantiatePanel("UserProfile");
		}

		public void OnChatButtonClicked(){
			chatPanelObj =instantiatePanel("ChatPanel");
		}

		public void OnLeaderBoardButtonClicked(){
			leaderBoardPanelObj = instantiatePanel("LeaderBoardPanel");
		}
        #if !DWARF_2D_SUPPORT

        public void OnSettingButtonClicked(){
				settingPanelObj = instantiatePanel("SettingPanel");
			}
        #endif
        public void SoundOptions()
        {
            settingPanelObj = instantiatePanel("SoundSettingPanel");
        }
       public void DalyBonus()
		{
			dalyBonusPanel = instantiatePanel ("DailyBonus");
			displayDailyBonus ();
		}
        //Back button function
        public override void HandleBackButtonPressedEvent()
		{
		}

		public void OnFbLogOutClicked(){
           Analytics.MonoSingleton<FacebookHandler>.Instance.DoLogout();
        }

		public void OnGetInvitableFriends(){
			getInvitableFriendsObj = instantiatePanel("InviteFriends");
		}

		public void OnShareLinkClicked(){
			Uri link = new Uri ("https://developers.facebook.com/");
			string linkName = "Link Title";
			string linkDesc = "Link Description";
			Uri linkPic = new Uri ("http://i.imgur.com/j4M7vCO.jpg");
            Analytics.MonoSingleton<FacebookHandler>.Instance.ShareLink (link, linkName, linkDesc, linkPic);
		}

		public void OnShareFeedClicked(){
            Analytics.MonoSingleton<FacebookHandler>.Instance.ShareFeed(string.Empty, new Uri("https://developers.facebook.com/"), "Test Title", "Test caption", "Test Description", new Uri("http://i.imgur.com/zkYlB.jpg"), string.Empty, Analytics.MonoSingleton<FacebookHandler>.Instance.handleResult);
		}

		public void OnAppInviteClicked(){
            Analytics.MonoSingleton<FacebookHandler>.Instance.onChallengeClicked();
        }

		public void OnPlayerPicLoaded(){
        }

		public void OnTapjoyConnect(){
            InAppUIScript.Instance.OnTapJoyBtnClick ();
		}

		private GameObject instantiatePanel(string resource){
			UnityEngine.Object obj = Resources.Load (resource) as GameObject;
			GameObject panel = UnityEngine.Object.Instantiate (obj) as GameObject;
			panel.transform.SetParent(GameObject.FindGameObjectWithTag ("ParentPanel").transform);
			panel.GetComponent<RectTransform>().localPosition = new Vector3(0,0,0);
			panel.GetComponent<RectTransform>().sizeDelta = new Vector2(1,1);
			panel.transform.localScale = new Vector3(1,1,1);
		
			return panel;
		}

		public void hideAllPanels(){
#if !DWARF_2D_SUPPORT
            if (settingPanelObj != null  && settingPanelObj.activeSelf) {
					settingPanelObj.SetActive(false);
			}
#endif
        }

		public void showPanel(GameObject panel){
			hideAllPanels ();
			panel.SetActive(true);
		}


		public void hideLoadingPanel(){
			loadingPanelObj.SetActive(false);
		}

	

		public void showPromos(){
		}

		public void joinRoyaleTable(){
			DontDestroyOnLoad (GameObject.FindGameObjectWithTag (Const.TAG_GAME_CONTROLLER));
			MainApplication.mApp.royaleSceneLoadAsync.allowSceneActivation = true;
		}

		public void OnClickJoinPublicTable()
		{
			joinPublicTable (string.Empty);
			MainApplication.mApp.switchToRoyaleScene ();
		}
       
        public void UpdatePlayerInformation()
		{
			MainApp.m_mainApp.TournamentInfoData.publicLevels.TryGetValue (toJoinTableLevel, out publicLevels);
			if(!publicLevels.enable)
            {
				OnTableSelectionButtonClicked ();
            } 
			else
            {
				joinPublicTable (string.Empty);
			}
		}

		public void OnTableSelectionButtonClicked()
		{
        }

		//This function will make request to server to join public table
		public void joinPublicTable(string tableId)
		{
			MainApp.m_mainApp.joinTable(tableId,false);
			mainApplication.showLoadingPanel("Joining Table..");
		}

	

		protected bool IsOffline(){
			return !MainApp.m_mainApp.IsLoggedIn();
		}

		protected void showOfflineError (){
		}

		public void OnJoinPrivateTable()
		{
        }

		public void OnJoinTurnamentTable()
		{
        }
	
		private void displayDailyBonus()
		{
		}
    
    }
    }
