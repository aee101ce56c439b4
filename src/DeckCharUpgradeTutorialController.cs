/*
 * Runs a fixed, step-by-step overlay tutorial. It shows a message, then points at the deck button,
 * at the combination button that matches an unlocked card, at that button's info button and at the
 * upgrade button, and ends with a closing message. Start fills a queue with these steps and shows
 * the first one. After that, each button callback or a default-character change event calls
 * setNextEvent, which hides every overlay and shows the next step taken from the queue. Initialize
 * must run before Start so the card id and its hand type are known, and FixedUpdate keeps the
 * moving highlights placed over their buttons on every physics tick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using NordaVel.Game;
using NordaVel.ThirdPartyHandler;
using Analytics;
using NordaVel.Helpers;

public class DeckCharUpgradeTutorialController : MonoBehaviour
{
    public Text SadhuMessageText;
    public Text trailBtnClickText;

    public GameObject sadhuMessageParent;
    public GameObject deckClickParentObj;
    public GameObject trailBtnClickParent;
    public GameObject infoBtnClickParent;
    public GameObject upgradeCardParent;

    public GameObject okBtn;
    public GameObject ContinuePlayingbtn;
    public GameObject deckBtn;
    public GameObject infoBtn;
    public GameObject upgradeBtn;
    public GameObject trailBtn;
    public GameObject pureSeqBtn;
    public GameObject seqBtn;
    public GameObject colorBtn;
    public GameObject pairBtn;
    public GameObject highCardBtn;

    /// <summary>
    /// Remaining tutorial steps in display order; created and filled in Start, so it is null until
    /// Start has run.
    /// </summary>
    private Queue<DeckTutorialCharUpEvent> deckTutorialQueue;
    private const string highlightColorName = "magenta";
    /// <summary>
    /// Starting text only: the MESSAGE_OK step rebuilds this string before it is ever shown.
    /// </summary>
    private string okMessageStr = "Congratulations, You just open <color=" + highlightColorName + ">FIRST CHEST</color>. Lets <color=" + highlightColorName + ">UPGRADE</color> your <color=" + highlightColorName + "><trail></color> Character.";
    const string continueMessageStr = "Congratulations, You just made your first <color=" + highlightColorName + ">DECK EDIT</color>. Now your Deck is stronger than previous one. Keep managing your Deck to make your each card combinations the <color=" + highlightColorName + ">STRONGEST</color> and win many more battles";
    private string trailBtnClickMsg;
    /// <summary>
    /// Card id given to Initialize; -1 skips loading the character image in Start, and if
    /// Initialize never runs it keeps its default of 0.
    /// </summary>
    int cardIdUnlocked;
    public Image CharacterImage = null;
    /// <summary>
    /// Combination of the unlocked card, looked up in Initialize; it picks which of the six
    /// combination buttons is highlighted and clicked, and HandType.Nothing picks none.
    /// </summary>
    HandType handType;
    enum DeckTutorialCharUpEvent
    {
        MESSAGE_OK,
        MESSAGE_CONTINUE_PLAYING,
        DECK_CLICK,
        TRAIL_BTN_CLICK,
        INFO_BTN_CLICK,
        UPGRADE_BTN_CLICK,
    }
    private void Start()
    {
		// The queue must exist and be filled before setNextEvent runs, because setNextEvent
		// dequeues from it.
		deckTutorialQueue = new Queue<DeckTutorialCharUpEvent>();
        addQueuEvents();
        AnalyticsLogWriter.Instance.LogOnDeckLaunch();
        setNextEvent();
        MainApplication.mApp.mainMenu.DeckPanel.gameObject.SetActive(true);
        // Any id other than -1 loads that character's sprite into CharacterImage.
        if (cardIdUnlocked != -1)
        {
            CharacterImage.sprite = CharacterUIManager.Instance.GetCharacterImage(cardIdUnlocked);
        }
    }

    /// <summary>
    /// Caller supplies the unlocked card; handType is derived here once and is not refreshed if the
    /// card changes later.
    /// </summary>
    public void Initialize(int cardIdUnlocked_)
    {
        cardIdUnlocked = cardIdUnlocked_;
        handType = CharacterUIManager.Instance.GetCombName(cardIdUnlocked);
    }
    void OnEnable()
    {
        // With no manager instance yet, nothing is subscribed, and default-character changes will
        // not advance the tutorial while this stays enabled.
        if (CharacterUIManager.Instance != null)
        {
            CharacterUIManager.Instance.OnDefaultCharacterChanged += OnCharacterChanged;
        }
    }
    void OnDisable()
    {
        if (CharacterUIManager.Instance != null)
        {
            // Unsubscribing when the object is deactivated (continue or upgrade button) stops a
            // later character change from advancing a hidden tutorial.
            CharacterUIManager.Instance.OnDefaultCharacterChanged -= OnCharacterChanged;
        }
    }
    void OnCharacterChanged(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs<int> e)
    {
        // Only advances while visible, so changes made elsewhere while this object or a parent is
        // inactive are ignored.
        if (this.gameObject.activeInHierarchy)
        {
            setNextEvent();
        }
    }
    /// <summary>
    /// Enqueue order is the tutorial order; Clear makes a repeated call restart from the first
    /// step.
    /// </summary>
    void addQueuEvents()
    {
        deckTutorialQueue.Clear();
        deckTutorialQueue.Enqueue(DeckTutorialCharUpEvent.MESSAGE_OK);
        deckTutorialQueue.Enqueue(DeckTutorialCharUpEvent.DECK_CLICK);
        deckTutorialQueue.Enqueue(DeckTutorialCharUpEvent.TRAIL_BTN_CLICK);
        deckTutorialQueue.Enqueue(DeckTutorialCharUpEvent.INFO_BTN_CLICK);
        deckTutorialQueue.Enqueue(DeckTutorialCharUpEvent.UPGRADE_BTN_CLICK);
        deckTutorialQueue.Enqueue(DeckTutorialCharUpEvent.MESSAGE_CONTINUE_PLAYING);
    }
    /// <summary>
    /// Every step starts from all overlays hidden, so at most one is visible at a time.
    /// </summary>
    void disableAllEvents()
    {
        sadhuMessageParent.SetActive(false);
        deckClickParentObj.SetActive(false);
        trailBtnClickParent.SetActive(false);
        infoBtnClickParent.SetActive(false);
        upgradeCardParent.SetActive(false);
    }
    void FixedUpdate()
    {
        // Runs every physics tick, so the combination highlight follows its button even while the
        // deck scroll moves.
        setTrailBtnPosition();
        // Places the info highlight a quarter of the button width to the right of its center; for
        // example, a button at x=200 that is 80 wide puts it at x=220.
        infoBtnClickParent.transform.position = new Vector3(infoBtn.transform.position.x + infoBtn.GetComponent<RectTransform>().rect.width * 0.25f, infoBtn.transform.position.y, infoBtn.transform.position.z);
    }

    private void setNextEvent()
    {
        // Hiding happens before the empty check, so a call after the last step leaves every
        // overlay hidden.
        disableAllEvents();
        if (deckTutorialQueue.Count > 0)
        {
            DeckTutorialCharUpEvent eventToShow = deckTutorialQueue.Dequeue();
            switch (eventToShow)
            {
                case DeckTutorialCharUpEvent.MESSAGE_OK:
                    // The message text is rebuilt every time this step is shown, not taken from
                    // the field's starting value.
                    okMessageStr = "Congratulations, You just open <color=" + highlightColorName + ">FIRST CHEST</color>. Lets <color=" + highlightColorName + ">UPGRADE</color> your <color=" + highlightColorName + ">" + "</color> Character.";
                    showOkMessage(okMessageStr);
                    AnalyticsLogWriter.Instance.LogOkMsz();
                    break;
                case DeckTutorialCharUpEvent.MESSAGE_CONTINUE_PLAYING:
                    showContinuePlaying(continueMessageStr);
                    AnalyticsLogWriter.Instance.LogContinuePlayingMsz();
                    break;
                case DeckTutorialCharUpEvent.DECK_CLICK:
                    showDeckClickTutorial();
                    AnalyticsLogWriter.Instance.LogOnDeckClick();
                    break;
                case DeckTutorialCharUpEvent.TRAIL_BTN_CLICK:
                    showTrailBtnClickTut();
                    AnalyticsLogWriter.Instance.LogTailBtnClick();
                    break;
                case DeckTutorialCharUpEvent.INFO_BTN_CLICK:
                    showUpgradePanelTut();
                    AnalyticsLogWriter.Instance.LogChangeBtnClick();
                    break;
                case DeckTutorialCharUpEvent.UPGRADE_BTN_CLICK:
                    // Unlike the other steps, this one reports nothing to the analytics writer.
                    showUpgradeBtnTut();
                    break;
                default:
                    break;
            }
        }
    }
    void showDeckClickTutorial()
    {
        // Snaps the highlight to the deck button in world space; the tween range is then taken
        // from the resulting local position, e.g. local y=50 bounces between 50 and 30.
        deckClickParentObj.transform.position = deckBtn.transform.position;
        Vector3 pos = deckClickParentObj.transform.localPosition;
        deckClickParentObj.transform.GetComponent<TweenPosition>().from = new Vector3(pos.x, pos.y, pos.z);
        deckClickParentObj.transform.GetComponent<TweenPosition>().to = new Vector3(pos.x, pos.y - 20f, pos.z);
        deckClickParentObj.SetActive(true);
    }
    void setTrailBtnPosition()
    {
        // Shifts the highlight 25 units left of the chosen button; a button at x=300 puts it at
        // x=275.
        Vector3 highLightObjectOffsetPosition = new Vector3(25, 0, 0);

        switch (handType)
        {
            case HandType.Nothing:
                break;
            case HandType.HighCard:
                trailBtnClickParent.transform.position = highCardBtn.transform.position - highLightObjectOffsetPosition;
                break;
            case HandType.Pair:
                trailBtnClickParent.transform.position = pairBtn.transform.position - highLightObjectOffsetPosition;
                break;
            case HandType.Color:
                trailBtnClickParent.transform.position = colorBtn.transform.position - highLightObjectOffsetPosition;
                break;
            case HandType.Sequence:
                trailBtnClickParent.transform.position = seqBtn.transform.position - highLightObjectOffsetPosition;
                break;
            case HandType.PureSequence:
                trailBtnClickParent.transform.position = pureSeqBtn.transform.position - highLightObjectOffsetPosition;
                break;
            case HandType.Trail:
                trailBtnClickParent.transform.position = trailBtn.transform.position - highLightObjectOffsetPosition;
                break;
            default:
                break;
        }
        // The tween range is recomputed on each call from the current local position: y=100 gives
        // from y=110 to y=90.
        Vector3 pos = trailBtnClickParent.transform.localPosition;
        trailBtnClickParent.transform.GetComponent<TweenPosition>().from = new Vector3(pos.x, pos.y + 10f, pos.z);
        trailBtnClickParent.transform.GetComponent<TweenPosition>().to = new Vector3(pos.x, pos.y - 10f, pos.z);
    }
    void showTrailBtnClickTut()
    {
        setTrailBtnPosition();
        // Names the unlocked card's combination in upper case inside magenta rich-text tags.
        trailBtnClickMsg = "Click <color=" + highlightColorName + ">" + CharacterUIManager.Instance.GetCombinationDisplayName(cardIdUnlocked).ToUpper() +
                            "</color> button to <color=" + highlightColorName + ">UPGRADE</color> your <color=" + highlightColorName + ">FIRST</color> Card.";
        trailBtnClickText.text = trailBtnClickMsg;
        trailBtnClickParent.SetActive(true);
    }
    void showUpgradePanelTut()
    {
        // Only the tween range is set here; the highlight's position itself comes from
        // FixedUpdate.
        Vector3 pos = infoBtnClickParent.transform.localPosition;
        infoBtnClickParent.transform.GetComponent<TweenPosition>().from = new Vector3(pos.x, pos.y, pos.z);
        infoBtnClickParent.transform.GetComponent<TweenPosition>().to = new Vector3(pos.x, pos.y - 20f, pos.z);
        infoBtnClickParent.SetActive(true);
    }
    void showUpgradeBtnTut()
    {
        // Places the upgrade highlight 30 units left of the upgrade button, then bounces it 20
        // units downward from there.
        upgradeCardParent.transform.position = new Vector3(upgradeBtn.transform.position.x - 30, upgradeBtn.transform.position.y, upgradeBtn.transform.position.z);
        Vector3 pos = upgradeCardParent.transform.localPosition;
        upgradeCardParent.transform.GetComponent<TweenPosition>().from = new Vector3(pos.x, pos.y, pos.z);
        upgradeCardParent.transform.GetComponent<TweenPosition>().to = new Vector3(pos.x, pos.y - 20f, pos.z);
        upgradeCardParent.SetActive(true);
    }
    /// <summary>
    /// The intro message shows only the OK button, whose click advances to the next step.
    /// </summary>
    void showOkMessage(string msg_)
    {
        SadhuMessageText.text = msg_;
        sadhuMessageParent.SetActive(true);
        ContinuePlayingbtn.SetActive(false);
        okBtn.SetActive(true);
    }
    /// <summary>
    /// The closing message swaps to the continue button, whose click ends the tutorial.
    /// </summary>
    void showContinuePlaying(string msg_)
    {
        SadhuMessageText.text = msg_;
        sadhuMessageParent.SetActive(true);
        ContinuePlayingbtn.SetActive(true);
        okBtn.SetActive(false);
    }

    /// <summary>
    /// Appends one character every 0.1 s to whatever text is already shown; a 40-character string
    /// takes about 4 s.
    /// </summary>
    IEnumerator typeMessage(string strToShow_)
    {
        int i = 0;
        while (i < strToShow_.Length)
        {
            SadhuMessageText.text = SadhuMessageText.text + strToShow_[i];
            i++;
            yield return new WaitForSeconds(0.1f);
        }
    }
    public void OnOkBtnClicked()
    {
        setNextEvent();
    }
    public void OnContinuePlayingBtnClicked()
    {
        AnalyticsLogWriter.Instance.LogTutorialDeckFinish();
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Turns on the deck tab and resets the deck scroll container before the next step places its
    /// highlight on a button inside it.
    /// </summary>
    public void onDeckBtnClicked()
    {
        MainApplication.mApp.mainMenu.deckBtnToggle.isOn = true;
        MainApplication.mApp.mainMenu.deckScroll.GetComponent<CardDeckPanel>().resetContainerPosition();
        setNextEvent();
    }
    public void onTrailBtnClicked()
    {
        // The card element sits on the parent of the matching combination button; for Nothing or
        // an unlisted type it stays null, no card is clicked, and the tutorial still advances.
        CardElementScript noteToClick = null;
        switch (handType)
        {
            case HandType.Nothing:
                break;
            case HandType.HighCard:
                noteToClick = highCardBtn.transform.parent.gameObject.GetComponent<CardElementScript>();
                break;
            case HandType.Pair:
                noteToClick = pairBtn.transform.parent.gameObject.GetComponent<CardElementScript>();
                break;
            case HandType.Color:
                noteToClick = colorBtn.transform.parent.gameObject.GetComponent<CardElementScript>();
                break;
            case HandType.Sequence:
                noteToClick = seqBtn.transform.parent.gameObject.GetComponent<CardElementScript>();
                break;
            case HandType.PureSequence:
                noteToClick = pureSeqBtn.transform.parent.gameObject.GetComponent<CardElementScript>();
                break;
            case HandType.Trail:
                noteToClick = trailBtn.transform.parent.gameObject.GetComponent<CardElementScript>();
                break;
            default:
                break;
        }
        if (noteToClick != null)
        {
            noteToClick.onClickCard();
        }
        setNextEvent();
    }
    public void OnInfoBtnClicked()
    {
        setNextEvent();
    }

    /// <summary>
    /// Ends the tutorial from the upgrade step by deactivating the object without dequeuing, so
    /// this path does not show the queued closing message.
    /// </summary>
    public void OnUpgradeBtnClicked()
    {
        upgradeCardParent.SetActive(false);
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Advances one step, same as the other step callbacks.
    /// </summary>
    public void OnDefaultCardSelected()
    {
        setNextEvent();
    }
}
