/*
 * Runs a queue of modal dialogs on one shared panel. The head of dialogQueue is the dialog on
 * screen, and Update shows it whenever no child of this object is active. hideDialog removes the
 * head, so the next dialog appears on a later frame. While a dialog is up, GraphicRaycasters
 * elsewhere are disabled and only the buttons chosen for its type are shown. EXIT, NO_INTERNET,
 * NO_INTERNET_IN_GAME and LOGIN_EXIT dialogs jump to the front. Button handlers read the head
 * entry, act according to its type and then hide it.
 */
using System;
using System.Collections.Generic;
using Analytics;
using NordaVel;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.ThirdPartyHandler;
using NordaVel.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Managers
{
	public class DialogManager : MonoBehaviour
	{
		public GameObject BlockerBg;

		public GameObject dialogObj;

		public Text       HeadingText;
		public Text       descText;
		public GameObject ok_cancelBtnObj;

		public GameObject     blockerUI;
		public RectTransform  buttonPanulUI;
		public ButtonPrefabMap[] buttonPrefabMap;

		public GameObject friendInviteParent;
		public Image      friendImage;
		public Text       inviteText;

		/// <summary>
		/// Set per dialog type in showDialog; OnBackPressed hides a dialog only when this is true.
		/// </summary>
		bool            isBackBtnEnalbed;
		/// <summary>
		/// Until Start runs, addDialogToUI skips its duplicate check.
		/// </summary>
		public bool     isStartCalled = false;
		/// <summary>
		/// Holds the table ID that an invite or gems dialog carried in its URL field; OK and Cancel
		/// on an invite send it in their reply.
		/// </summary>
		public string   tojointableId;
		public string   playerId;

		/// <summary>
		/// The head is the dialog currently shown or about to be shown. The queue is created lazily
		/// so dialogs can be queued before Start.
		/// </summary>
		Queue<DialogInfoStruct> dialogQueue;

		public GameObject particleObj;
		
		public void playParticleAnimation(Vector3 pos_)
		{
			// Keeps x and y but moves the particles to z = -50.
			particleObj.transform.position = new Vector3(pos_.x, pos_.y, -50);
			particleObj.SetActive(true);
			StartCoroutine(particleObj.GetComponent<ParicalAnimation>().playAnimation(pos_));
		}

		void Start()
		{
			isStartCalled = true;
			// A queue filled by addDialogToUI before Start is kept rather than replaced.
			if (dialogQueue == null)
			{
				dialogQueue = new Queue<DialogInfoStruct>();
			}
			tojointableId = string.Empty;
		}

		/// <summary>
		/// Queues an EARLY_ACCESS dialog whose OK starts login.
		/// </summary>
		public void showEaryAccessDialogOnStart()
		{
			DialogInfoStruct info = new DialogInfoStruct();
			info.desc         = "This is an early access(beta) build. Please provide any feedback to feedback@studio.example ";
			info.dialogType_  = DialogType.EARLY_ACCESS;
			info.heading      = "Attention";
			addDialogToUI(info);
		}

		void Update()
		{
			// Retries every frame, so a queued dialog appears as soon as whatever is active under
			// this object is hidden.
			if (dialogQueue.Count > 0 && !isDialogShown())
			{
				showDialog(dialogQueue.Peek());
			}
		}

		public bool isDialogShown()
		{
			// Any active direct child counts, whatever it is.
			foreach (Transform child in transform)
			{
				if (child.gameObject.activeSelf && child.gameObject.activeInHierarchy)
				{
					return true;
				}
			}
			return false;
		}

		public bool isNoNetworkDialogShown()
		{
			if (dialogQueue == null)
			{
				return false;
			}
			foreach (DialogInfoStruct dia in dialogQueue)
			{
				if (dia.dialogType_ == DialogType.NO_INTERNET || dia.dialogType_ == DialogType.NO_INTERNET_IN_GAME)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Puts the new dialog at the head and keeps the rest behind it, dropping queued entries of
		/// the same type. The copy is taken before hideDialog dequeues the head, so the hidden
		/// dialog returns: with [A shown, B] and X inserted, the queue becomes [X, A, B].
		/// </summary>
		void InsertDialogOnTop(DialogInfoStruct dialogInfoToInsert_)
		{
			Queue<DialogInfoStruct> templist = new Queue<DialogInfoStruct>();
			foreach (DialogInfoStruct dia in dialogQueue)
			{
				templist.Enqueue(dia);
			}
			hideDialog();
			dialogQueue.Clear();
			dialogQueue.Enqueue(dialogInfoToInsert_);
			foreach (DialogInfoStruct dia in templist)
			{
				if (dia.dialogType_ != dialogInfoToInsert_.dialogType_)
				{
					dialogQueue.Enqueue(dia);
				}
			}
			templist.Clear();
		}

		public void clearAllDialog()
		{
			// Keeps only no-internet dialogs, in their order, and shows the first of them right
			// away.
			Queue<DialogInfoStruct> templist = new Queue<DialogInfoStruct>();
			foreach (DialogInfoStruct dia in dialogQueue)
			{
				if (dia.dialogType_ == DialogType.NO_INTERNET || dia.dialogType_ == DialogType.NO_INTERNET_IN_GAME)
				{
					templist.Enqueue(dia);
				}
			}
			// This also re-enables every raycaster before a kept dialog is shown again.
			hideDialog();
			dialogQueue.Clear();
			foreach (DialogInfoStruct dia in templist)
			{
				dialogQueue.Enqueue(dia);
			}
			if (dialogQueue.Count > 0)
			{
				showDialog(dialogQueue.Peek());
			}
		}

		public void addDialogToUI(DialogInfoStruct info_)
		{
			// For the four priority types, an entry of the same type already in the queue makes
			// this call do nothing.
			if (isStartCalled)
			{
				if (info_.dialogType_ == DialogType.EXIT || info_.dialogType_ == DialogType.NO_INTERNET ||
					info_.dialogType_ == DialogType.NO_INTERNET_IN_GAME ||
					info_.dialogType_ == DialogType.LOGIN_EXIT)
				{
					foreach (DialogInfoStruct d in dialogQueue)
					{
						if (d.dialogType_ == info_.dialogType_)
						{
							return;
						}
					}
				}
			}
				
			if (dialogQueue == null)
			{
				dialogQueue = new Queue<DialogInfoStruct>();
			}
			if (info_.dialogType_ == DialogType.EXIT || info_.dialogType_ == DialogType.NO_INTERNET ||
				info_.dialogType_ == DialogType.NO_INTERNET_IN_GAME || info_.dialogType_ == DialogType.LOGIN_EXIT)
			{
				InsertDialogOnTop(info_);
			}
			else
			{
				dialogQueue.Enqueue(info_);
			}
		}

		/// <summary>
		/// Shows nothing while any child is active. Each case opens the shared panel first, because
		/// that hides every mapped button; the add method then fills the text and turns on its own
		/// buttons. A type with no case here shows nothing.
		/// </summary>
		void showDialog(DialogInfoStruct info_)
		{
			if (!isDialogShown() && dialogQueue.Count > 0)
			{
				switch (info_.dialogType_)
				{
					case DialogType.GENERAL:
					{
						showDialog();
						addGeneralDialog(info_);
						isBackBtnEnalbed = true;
					}
						break;

					case DialogType.RATE_US:
						{
							showDialog();
							addGeneralDialog(info_);
							isBackBtnEnalbed = true;
						}
						break;

					case DialogType.FORCE_UPDATE:
					{
						showDialog();
						addForceUpdateDialog(info_);
						isBackBtnEnalbed = false;
					}
						break;

					case DialogType.INAPP:
					{
						showDialog();
						addGeneralDialog(info_);
						isBackBtnEnalbed = true;
					}
						break;

					case DialogType.NO_INTERNET:
					{
						showDialog();
						addNoInternetDialog(info_);
						isBackBtnEnalbed = false;
					}
						break;

					case DialogType.NO_INTERNET_IN_GAME:
					{
						showDialog();
						addNoInternetInGameDialog(info_);
						isBackBtnEnalbed = false;
					}
						break;

					case DialogType.EXIT:
					{
						showDialog();
						addExitDialog(info_);
						isBackBtnEnalbed = true;
					}
						break;

					case DialogType.PRIVATE_EXIT:
					{
						showDialog();
						addGeneralDialog(info_);
						isBackBtnEnalbed = false;
					}
						break;

					case DialogType.LOGIN_EXIT:
					{
						showDialog();
						addLoginExitDialog(info_);
						isBackBtnEnalbed = false;
					}
						break;
					
					case DialogType.SWITCH_ACCOUNT:
					{
						showDialog();
						addGeneralDialog(info_);
						isBackBtnEnalbed = false;
					}
						break;

					case DialogType.INVITE:
					{
						showDialog();
						addInviteDialog(info_);
					  
					}
						break;
					case DialogType.VIDEO_GEMS:
					{
						showDialog();
						addVideoGemsDialog(info_);
						isBackBtnEnalbed = true;
					
					}
						break;
					case DialogType.GEMS_BUY:
					{
						showDialog();
						addGemsDialog(info_);
						isBackBtnEnalbed = true;
					
					}
						break;
					case DialogType.EARLY_ACCESS:
					{
						showDialog();
						addEarlyAccessDialog(info_);
						isBackBtnEnalbed = true;
					
					}
						break;
				}
			}
		}
		
		void showDialog()
		{
			BlockerBg.SetActive(true);
			// Blocks clicks outside the dialog by disabling every active GraphicRaycaster except
			// those on an object named like this object's parent; hideDialog re-enables them all.
			var graphicRaycasters = FindObjectsOfType<GraphicRaycaster>();
			foreach (GraphicRaycaster graphicRaycaster in graphicRaycasters)
			{
				if (!graphicRaycaster.gameObject.name.Equals(transform.parent.name))
				{
					graphicRaycaster.enabled = false;
				}
			}
			if (blockerUI != null)
			{
				blockerUI.SetActive(true);
			}
			dialogObj.SetActive(true);
			disableAllBtns();
		}

		void showButtons(RectTransform[] buttons)
		{
			// The array order becomes the sibling order, so buttons[0] is placed first under its
			// parent.
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].gameObject.SetActive(true);
				buttons[i].transform.SetSiblingIndex(i);
			}
		}

		void addEarlyAccessDialog(DialogInfoStruct info_)
		{
			descText.text  = info_.desc;
			HeadingText.text = info_.heading;
			showButtons(new[]
			{
				getButtonPrefabFromType(DialogButtonType.OK)
			});
		}
		
		void addForceUpdateDialog(DialogInfoStruct info_)
		{
			descText.text  = info_.desc;
			HeadingText.text = info_.heading;
			// Without a URL the second button is Retry. With one it is OK, and OK on this type
			// follows the URL without closing the dialog.
			if (string.IsNullOrEmpty(info_.URL))
			{
				showButtons(new[]
				{
					getButtonPrefabFromType(DialogButtonType.EXIT), 
					getButtonPrefabFromType(DialogButtonType.RETRY)
				});
			}
			else
			{
				showButtons(new[]
				{
					getButtonPrefabFromType(DialogButtonType.EXIT), 
					getButtonPrefabFromType(DialogButtonType.OK)
				});
			}
		}

		void addExitDialog(DialogInfoStruct info_)
		{
			descText.text  = info_.desc;
			HeadingText.text = info_.heading;
			showButtons(new[]
			{
				getButtonPrefabFromType(DialogButtonType.EXIT), 
				getButtonPrefabFromType(DialogButtonType.CANCEL_GREEN)
			});
		}
		
		void addLoginExitDialog(DialogInfoStruct info_)
		{
			descText.text  = info_.desc;
			HeadingText.text = info_.heading;
			showButtons(new[]
			{
				getButtonPrefabFromType(DialogButtonType.EXIT), 
				getButtonPrefabFromType(DialogButtonType.LOGIN)
			});
		}
		
		void addInviteDialog(DialogInfoStruct info_)
		{
			descText.text  = info_.desc;
			HeadingText.text = info_.heading;
			// The invite's URL field carries the table ID; both IDs are kept for OnOkPressed and
			// OnCancelPressed.
			tojointableId = info_.URL;
			playerId = info_.playerId;
			showButtons(new[]
			{
				getButtonPrefabFromType(DialogButtonType.OK),
				getButtonPrefabFromType(DialogButtonType.CANCEL)
			});
		}

		void addVideoGemsDialog(DialogInfoStruct info_)
		{
			descText.text  = info_.desc;
			HeadingText.text = info_.heading;
			tojointableId = info_.URL;
			// With no button list this dialog shows text only, since all buttons were hidden when
			// the panel opened.
			if (info_.buttonToAdd != null)
			{
				RectTransform[] rtt = new RectTransform[info_.buttonToAdd.Count];
				for (int i = 0; i < info_.buttonToAdd.Count; i++)
				{
					rtt[i] = getButtonPrefabFromType(info_.buttonToAdd[i]);
				}
				showButtons(rtt);
			}
		}
		
		void addGemsDialog(DialogInfoStruct info_)
		{
			descText.text  = info_.desc;
			HeadingText.text = info_.heading;
			tojointableId = info_.URL;
			showButtons(new[]
			{
				getButtonPrefabFromType(DialogButtonType.CANCEL),
				getButtonPrefabFromType(DialogButtonType.BUY_GEMS)
			});
		}
		
		void addNoInternetDialog(DialogInfoStruct info_)
		{
			descText.text  = info_.desc;
			HeadingText.text = info_.heading;
			showButtons(new[]
			{
				getButtonPrefabFromType(DialogButtonType.EXIT), 
				getButtonPrefabFromType(DialogButtonType.RETRY)
			});
			// Also closes the matchmaking panel when one exists.
			if(MainApplication.mApp.matchMakingcontroller != null)
			{
				MainApplication.mApp.matchMakingcontroller.DeactivatePanel();
			}
		}
		
		void addNoInternetInGameDialog(DialogInfoStruct info_)
		{
			descText.text  = info_.desc;
			HeadingText.text = info_.heading;
			showButtons(new[]
			{
				getButtonPrefabFromType(DialogButtonType.RETRY)
			});
		}

		void addGeneralDialog(DialogInfoStruct info_)
		{
			descText.text = info_.desc;
			HeadingText.text = info_.heading;
			
			// A null button list gives Cancel then OK; otherwise buttons appear in the listed
			// order.
			if (info_.buttonToAdd == null)
			{
				 showButtons(new[]
				{
					getButtonPrefabFromType(DialogButtonType.CANCEL), 
					getButtonPrefabFromType(DialogButtonType.OK)
				});
			}
			else
			{
				RectTransform[] rtt = new RectTransform[info_.buttonToAdd.Count];
				for (int i = 0; i < info_.buttonToAdd.Count; i++)
				{
					rtt[i] = getButtonPrefabFromType(info_.buttonToAdd[i]);
				}
				showButtons(rtt);
			}
		}
		
		RectTransform getButtonPrefabFromType(DialogButtonType type_)
		{
			// Returns the first entry mapped to the type, or null when there is none.
			foreach(ButtonPrefabMap prefab in buttonPrefabMap)
			{
				if (prefab.name == type_)
				{
					return prefab.prefabRect;
				}
			}
			return null;
		}

		void disableAllBtns()
		{
			// Hides the OK/Cancel object and every mapped button so each dialog starts with no
			// buttons shown.
			ok_cancelBtnObj.SetActive(false);
			foreach(ButtonPrefabMap prefab in buttonPrefabMap)
			{
				prefab.prefabRect.gameObject.SetActive(false);
			}
		}

		public void hideDialog() 
		{
			BlockerBg.SetActive(false);
			// Exceptions while re-enabling raycasters are swallowed, so the dequeue and the panel
			// hide below still run.
			try
			{
				var graphicRaycasters = FindObjectsOfType<GraphicRaycaster>();
				foreach (GraphicRaycaster graphicRaycaster in graphicRaycasters)
				{
					if (graphicRaycaster.gameObject != null)
					{
						graphicRaycaster.enabled = true;
					}
				}
			}
			catch (Exception)
			{
			}

			disableAllBtns();
			// Removing the head is what lets Update show the next queued dialog.
			if (dialogQueue.Count > 0)
			{
				dialogQueue.Dequeue();
			}
			dialogObj.SetActive(false);
		}

		public void OnOkPressed()
		{
			// Peek throws InvalidOperationException on an empty queue, so this must only run while
			// a dialog is queued.
			DialogInfoStruct info_ = dialogQueue.Peek();
			// Types with no case, such as EXIT, do nothing on OK.
			switch (info_.dialogType_)
			{
			    case DialogType.GENERAL:
			    {
				    if (!string.IsNullOrEmpty(info_.URL))
				    {
					    MonoSingleton<DeepLink>.Instance.PerformDeepLinkOnUrl(info_.URL);
				    }
				    hideDialog();
			    }
			        break;

			    case DialogType.RATE_US:
			    {
				    AppSettings.Instance.isRateUsShown = true;
				    if (!string.IsNullOrEmpty(info_.URL))
				    {
					    MonoSingleton<DeepLink>.Instance.PerformDeepLinkOnUrl(info_.URL);
				    }
				    hideDialog();
			    }
			        break;

				// FORCE_UPDATE opens the URL but does not call hideDialog, so the dialog stays up.
				case DialogType.FORCE_UPDATE:
				{
					if (!string.IsNullOrEmpty(info_.URL))
					{
						MonoSingleton<DeepLink>.Instance.PerformDeepLinkOnUrl(info_.URL);
					}
				}
					break;

				case DialogType.INAPP:
				{
					if (!string.IsNullOrEmpty(info_.inappId))
					{
						MonoSingleton<AnalyticsLogWriter>.Instance.LogCoinsConversionStarted(info_.inappId,
							MainApp.m_mainApp.CurrentUser.Gems, MainApp.m_mainApp.CurrentUser.Money);
						PurchaseCoinFromGemsStruct purchaseCoins = new PurchaseCoinFromGemsStruct();
						purchaseCoins.id_ = info_.inappId;
						MainApp.m_mainApp.SendConvertGemsPurchase(purchaseCoins);
					}
					hideDialog();
				}
				break;
				
				case DialogType.INVITE:
				{
					// Accepts the invite with the stored table and player IDs, then returns to
					// build index 0 if scene 1 is active.
					InviteReply irpy = new InviteReply();
					irpy.tableId_ = tojointableId;
					irpy.playerId = playerId;
					irpy.isAccept = true;
					MainApp.m_mainApp.replyInviteToPrivateTable(irpy);
					hideDialog();
					MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
					if (SceneManager.GetActiveScene().buildIndex == 1)
					{
						Application.LoadLevel(0);
					}
				}
					break;
				case DialogType.SWITCH_ACCOUNT:
				{
					MainApp.m_mainApp.handleSwitchAccountCase(true);
					hideDialog();
				}
					break;
				case DialogType.NO_INTERNET:
				{
					hideDialog();
				}
					break;
				
				case DialogType.NO_INTERNET_IN_GAME:
				{
					hideDialog();
				}
				break;
				
				case DialogType.PRIVATE_EXIT:
				{
					// Leaves the table recorded on the matchmaking screen.
					MatchMakingScreen matchMakingScreen = MainApplication.mApp.getMatchMakingScreen();
					MainApp.m_mainApp.leaveTable(matchMakingScreen.tableId_);
					hideDialog();
				}
					break;
				case DialogType.EARLY_ACCESS:
				{
					if (MainApplication.mApp != null)
					{
						MainApplication.mApp.startLogin();
					}
					hideDialog();
				}
					break;
			}
		}
		
		public void onWatchVideoClick()
		{
			hideDialog();
		}
		public void onBuyGemsClick()
		{
			hideDialog();
			// Hides the dialog before opening the main menu's gems section.
			MainApplication.mApp.mainMenu.GetComponent<MainMenu>().OnGemsBtnToggleChanged(true);
		}
		
		public void onLoginAsGuestBtnClick()
		{
			hideDialog();
			LoginhandleManager.Instance.GPGLoginCancelCase();
		}

		public void OnGoogleLoginRetryPressed()
		{
			DialogInfoStruct info_ = dialogQueue.Peek();
			hideDialog();
			// Logs out before platform login only when the user is not already logged out.
			bool doLogout = false;
			if (!MainApp.m_mainApp.isLoggedOut())
			{
				doLogout = true;
			}
			LoginhandleManager.Instance.loginWithPlatformSupport(doLogout);
		}

		/// <summary>
		/// Resets to a fresh login: it logs out, destroys any AssetBundleManager object, switches
		/// to the main scene and starts login again.
		/// </summary>
		public void OnRetryPressed()
		{
			hideDialog();
			if (MainApp.m_mainApp.IsLoggedIn())
			{
				MainApp.m_mainApp.DoLogout(false);
			}
			GameObject ab = GameObject.Find("AssetBundleManager");
			if (ab != null)
			{
				Destroy(ab);
			}
			MainApplication.mApp.checkIfSwitchToMainScene(true, true);
			if (MainApplication.mApp != null)
			{
				MainApplication.mApp.startLogin();
			}
		}

		public void OnCancelPressed()
		{
			DialogInfoStruct info_ = dialogQueue.Peek();
			// Only SWITCH_ACCOUNT and INVITE have cancel side effects; the dialog is hidden
			// afterwards in every case.
			switch (info_.dialogType_)
			{
				case DialogType.SWITCH_ACCOUNT:
				{
					MainApp.m_mainApp.handleSwitchAccountCase(false);
				}
					break;

				case DialogType.INVITE:
				{
					InviteReply irpy = new InviteReply();
					irpy.tableId_ = tojointableId;
					irpy.playerId = playerId;
					irpy.isAccept = false;
					MainApp.m_mainApp.replyInviteToPrivateTable(irpy);
					tojointableId = string.Empty;
				}
					break;
			}
			hideDialog();
		}
		
		public void onFriendInviteAccept()
		{
			
		}
		
		public void onFriendInviteRejected()
		{
			
		}
		
		public void onExitClicked()
		{
			hideDialog();
			// Quits from build index 0 or during the tutorial. Otherwise it leaves the demo game's
			// table when logged in, or switches to the main scene.
			if (SceneManager.GetActiveScene().buildIndex == 0)
			{
				Application.Quit();
			} 
			else if (NordaVelViewController.Instance != null && NordaVelViewController.Instance.game_ != null && 
				NordaVelViewController.Instance.game_.getGameState() == NordaVel.Game.NordaVelState.GAMESTATE_TUTORIAL)
			{
				Application.Quit();
			}
			else if (NordaVel.Game.MelvizoDemoGame.getInstance() != null && !MainApp.m_mainApp.isLoggedOut())
			{
				NordaVel.Game.MelvizoDemoGame.getInstance().leaveTable();
			}
			else
			{
				MainApplication.mApp.checkIfSwitchToMainScene(true, false);
			}
		}
		
		public void onRetryLoginClicked()
		{
			MainApp.m_mainApp.retryLoginCount = 0;
			MainApp.m_mainApp.FbLogin = FBLoginStatus.FB_LOGGED_OUT;
			// The stored panel value and LoadLevel send the app to scene 0. LoadLevel finishes
			// loading only after the current frame, so the login call and hideDialog below still
			// run.
			PlayerPrefs.SetInt(Const.LOAD_PANEL,Const.PANEL_MAIN);
			Application.LoadLevel(0);
			LoginhandleManager.Instance.loginWithPlatformSupport(true);
			hideDialog();
		}
		
		public void OnBackPressed()
		{
			// Every listed type falls through to hideDialog, so back closes the current dialog. A
			// type missing from the list throws ArgumentOutOfRangeException before anything is
			// hidden.
			if (isDialogShown() && isBackBtnEnalbed)
			{
				DialogInfoStruct info_ = dialogQueue.Peek();
				switch (info_.dialogType_)
				{
					case DialogType.GENERAL:
						break;

					case DialogType.RATE_US:
					break;
					
					case DialogType.INVITE:
						break;

					case DialogType.FORCE_UPDATE:
						break;
						
					case DialogType.VIDEO_GEMS:
						break;
					
					case DialogType.GEMS_BUY:
						break;
					case DialogType.INAPP:
						break;

					case DialogType.ERROR:
						break;
						
					case DialogType.NO_INTERNET:
						break;
					
					case DialogType.NO_INTERNET_IN_GAME:
					break;
					
					case DialogType.EXIT:
						break;
					
					case DialogType.PRIVATE_EXIT:
					break;
					
					case DialogType.LOGIN_EXIT:
					break;
					
					case DialogType.SWITCH_ACCOUNT:
						break;

					case DialogType.EARLY_ACCESS:
						break;

						default:
						throw new ArgumentOutOfRangeException();
				}
				hideDialog();
			}
		}
	}
}
