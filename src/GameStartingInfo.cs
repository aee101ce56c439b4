/*
 * Fills a pre-match panel with both players' names, win counts, chip totals, portraits and an
 * optional message, taken from the running game singleton and the network app. Start gathers the
 * values into private string fields, and setValuesToUI copies them into the Text components.
 * setMessage can refresh the message and chip totals later and then runs the same copy.
 * isStartCalled keeps the panel from being written before Start has run. While the panel is
 * enabled it listens for a cancelled-rematch event, and the cross button either cancels a pending
 * rematch or opens the exit dialog.
 */
using NordaVel.Structs;
using UnityEngine;
using UnityEngine.UI;

public class GameStartingInfo : MonoBehaviour
{
    /// <summary>
    /// Set in Start. setValuesToUI and deactivePlayerMessage do nothing while it is false, so
    /// values cached earlier by setMessage only reach the UI after Start.
    /// </summary>
    public bool isStartCalled = false;
    public Image myPlayerImage;
    public Image opponentPlayerImage;
    public Text myWinScoreText;
    public Text opponentWinScoreText;
    public Text myNameText;
    public Text opponentNameText;
    public Text messageText;
    public Text myTrophiesCount;
    public Text opponentTrophiesCount;
    public GameObject myTrophyGo;
    public GameObject oppTrophyGo;

    /// <summary>
    /// Cached display strings, filled in Start or setMessage and pushed to the Text components only
    /// by setValuesToUI.
    /// </summary>
    string myNameStr = null;
    string opponentNameStr = null;
    string myWinScoreStr = null;
    string opponentWinScoreStr = null;
    string messageStr = null;
    string myTrophiesCountStr = null;
    string opponentTrophiesCountStr = null;

   

    // Use this for initialization
    void Start()
    {
        isStartCalled = true;
        // Everything below is skipped when there is no game or no opponent yet, leaving the cached
        // strings null and the UI untouched.
        if (NordaVel.Game.MelvizoDemoGame.getInstance() != null && NordaVel.Game.MelvizoDemoGame.getInstance().OpponentPlayer() != null)
        {
            myNameStr = NordaVel.NetworkInterface.MainApp.m_mainApp.CurrentUser.FriendName;
            if (NordaVel.Game.MelvizoDemoGame.getInstance().myPlayer() != null)
            {
                myTrophiesCountStr = NordaVel.Game.MelvizoDemoGame.getInstance().myPlayer().getTotalChips().ToString();
            }
            
            opponentNameStr = NordaVel.Game.MelvizoDemoGame.getInstance().OpponentPlayer().contact.FriendName;
            opponentTrophiesCountStr = NordaVel.Game.MelvizoDemoGame.getInstance().OpponentPlayer().getTotalChips().ToString();

            // With no result state yet, both win counts show "0".
            if (NordaVel.Game.MelvizoDemoGame.getInstance().resultState == null)
            {
                myWinScoreStr = "0";
                opponentWinScoreStr = "0";
            }
            else
            {
                // Each player in the result is matched to the current user by id. Every other
                // player's win count overwrites the opponent string, so with more than two players
                // the last non-local one is shown.
                foreach (NordaVelPlayerStruct player_ in NordaVel.Game.MelvizoDemoGame.getInstance().resultState.m_players)
                {
                    if (NordaVel.NetworkInterface.MainApp.m_mainApp.isCurrentUser(player_.m_playerId))
                    {
                        myWinScoreStr = player_.winCount.ToString();
                    }
                    else
                    {
                        opponentWinScoreStr = player_.winCount.ToString();
                    }
                }
            }

            // Without a local player the message bubble is hidden instead of set. setMessage
            // itself ends with setValuesToUI, so the call below repeats that copy.
            if (NordaVel.Game.MelvizoDemoGame.getInstance().myPlayer() != null)
            {
                setMessage(NordaVel.Game.MelvizoDemoGame.getInstance().myPlayer().playerMessageAtStartInfo);
            }
            else
            {
                deactivePlayerMessage();
            }
            
            setValuesToUI();
        }
    }

    /// <summary>
    /// Listens for a cancelled rematch only while the panel is enabled. OnDisable removes the same
    /// handler.
    /// </summary>
    private void OnEnable()
    {
        if (NordaVel.NetworkInterface.MainApp.m_mainApp == null) return;
        NordaVel.NetworkInterface.MainApp.m_mainApp.OnCancelRematchSuccess += new System.EventHandler(cancleRematchSuccess);
    }

    private void OnDisable()
    {
        NordaVel.NetworkInterface.MainApp.m_mainApp.OnCancelRematchSuccess -= new System.EventHandler(cancleRematchSuccess);
        // Trophy icons are hidden each time the panel is disabled and shown again by setValuesToUI
        // outside the rematch state.
        myTrophyGo.SetActive(false);
        oppTrophyGo.SetActive(false);
    }
    
    /// <summary>
    /// With no game running, goes straight back to the main scene. During a rematch with a known
    /// table id, it sends a cancel request, whose success event later reaches cancleRematchSuccess.
    /// Otherwise it shows the exit dialog.
    /// </summary>
    public void OnCrossClicked()
    {
        if (NordaVel.Game.MelvizoDemoGame.getInstance() == null)
        {
            MainApplication.mApp.checkIfSwitchToMainScene(true, true);
        }
        else
        {
            if (NordaVel.Game.MelvizoDemoGame.getInstance().getGameState()== NordaVel.Game.NordaVelState.GAMESTATE_GAME_REMATCH && !string.IsNullOrEmpty(NordaVel.Game.MelvizoDemoGame.getInstance().tableId))
            {
                NordaVel.Game.MelvizoDemoGame.getInstance().sendCancelRematch();
            }
            else
            {
                MainApplication.mApp.showExitDialog(null);
            }
        }
    }

    /// <summary>
    /// Runs on the cancel-rematch success event and switches to the main scene with the second flag
    /// false, unlike the no-game path of OnCrossClicked, which passes true.
    /// </summary>
    private void cancleRematchSuccess(object sender, System.EventArgs e)
    {
        MainApplication.mApp.checkIfSwitchToMainScene(true, false);
    }

    public void Initialize()
    {
    }

    /// <summary>
    /// Copies the cached strings into the Text components. A non-empty message shows the bubble's
    /// parent object; an empty one hides it.
    /// </summary>
    void setValuesToUI()
    {
        if (!isStartCalled || NordaVel.Game.MelvizoDemoGame.getInstance()==null)
        {
            return;
        }
        myNameText.text = myNameStr;
        opponentNameText.text = opponentNameStr;
        myWinScoreText.text = myWinScoreStr;
        opponentWinScoreText.text = opponentWinScoreStr;
        myTrophiesCount.text = myTrophiesCountStr;
        opponentTrophiesCount.text = opponentTrophiesCountStr;

        if (!string.IsNullOrEmpty(messageStr))
        {
            messageText.text = messageStr;
            messageText.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            deactivePlayerMessage();
        }

        // Trophy icons are only turned on outside the rematch state.
        if(NordaVel.Game.MelvizoDemoGame.getInstance().getGameState() != NordaVel.Game.NordaVelState.GAMESTATE_GAME_REMATCH)
        {
            myTrophyGo.SetActive(true);
            oppTrophyGo.SetActive(true);
        }
        

        setMyImage();
        // In a rematch, a stored rematch portrait replaces the opponent sprite once and is then
        // cleared. setOpponentImage below picks it up, and later calls don't apply it again.
        if(NordaVel.Game.MelvizoDemoGame.getInstance().getGameState() == NordaVel.Game.NordaVelState.GAMESTATE_GAME_REMATCH && NordaVel.NetworkInterface.MainApp.m_mainApp.rematchImage != null)
        {
            GamePlayUI.Instance.opponentPlayerSprite = NordaVel.NetworkInterface.MainApp.m_mainApp.rematchImage;
            NordaVel.NetworkInterface.MainApp.m_mainApp.rematchImage = null;
        }
        setOpponentImage();
    }

    /// <summary>
    /// Sets both sprite and overrideSprite so the shared portrait shows even over an earlier
    /// override. A null shared sprite leaves the current image.
    /// </summary>
    public void setMyImage()
    {
        if (GamePlayUI.Instance.myPlayerSprite != null)
        {
            myPlayerImage.sprite = GamePlayUI.Instance.myPlayerSprite;
            myPlayerImage.overrideSprite = GamePlayUI.Instance.myPlayerSprite;
        }
    }

    public void setOpponentImage()
    {
        if (GamePlayUI.Instance.opponentPlayerSprite != null)
        {
            opponentPlayerImage.sprite = GamePlayUI.Instance.opponentPlayerSprite;
            opponentPlayerImage.overrideSprite = GamePlayUI.Instance.opponentPlayerSprite;
        }
    }

    private void deactivePlayerMessage()
    {
        if (isStartCalled)
        {
            messageText.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Null or empty text stores an empty message and hides the bubble. Chip totals are then
    /// re-read from the game singleton when it exists, else from GameManager's info objects, before
    /// the UI is refreshed.
    /// </summary>
    public void setMessage(string msg_)
    {
        if (string.IsNullOrEmpty(msg_))
        {
            messageStr = string.Empty;
            deactivePlayerMessage();
        }
        else
        {
            messageStr = msg_;
        }

        if (NordaVel.Game.MelvizoDemoGame.getInstance() != null)
        {
            myTrophiesCountStr = NordaVel.Game.MelvizoDemoGame.getInstance().myPlayer().getTotalChips().ToString();
            opponentTrophiesCountStr = NordaVel.Game.MelvizoDemoGame.getInstance().OpponentPlayer().getTotalChips().ToString();
        }
        else
        {
            myTrophiesCountStr = GameManager.Instance.m_GameInfo.getTotalChips().ToString();
            opponentTrophiesCountStr = GameManager.Instance.opponentGameInfo.getTotalChips().ToString();
        }
        setValuesToUI();
    }
}
