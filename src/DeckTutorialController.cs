/*
 * Runs a queued overlay tutorial that takes the player from a message, through the deck button and
 * the combination button of an unlocked card, to the change button and a make-default step, and
 * then to a closing message. Start builds the queue and shows the first step, and each button
 * callback or default-character change event calls setNextEvent to hide all overlays and show the
 * next step. Initialize must be called before Start so the card id and hand type are set.
 * FixedUpdate keeps the combination and change-button highlights over their buttons, and each
 * shown step is logged to the analytics writer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.ThirdPartyHandler;
using Analytics;

public class DeckTutorialController : MonoBehaviour
{
    public Text SadhuMessageText;
    public Text trailBtnClickText;

    public GameObject sadhuMessageParent;
    public GameObject deckClickParentObj;
    public GameObject trailBtnClickParent;
    public GameObject changeBtnClickParent;

    public GameObject makeDefaultCardParent;

    public GameObject okBtn;
    public GameObject ContinuePlayingbtn;
    public GameObject deckBtn;
    public GameObject changeBtn;
    public GameObject trailBtn;
    public GameObject pureSeqBtn;
    public GameObject seqBtn;
    public GameObject colorBtn;
    public GameObject pairBtn;
    public GameObject highCardBtn;

    /// <summary>
    /// Starting text only: the MESSAGE_OK step replaces it with one that names the unlocked card's
    /// combination.
    /// </summary>
    private string okMessageStr = "Congratulations, You just unlocked <color=" + highlightColorName + ">NEW CHARACTER</color>. Lets <color=" + highlightColorName + ">CHANGE</color> your default <color=" + highlightColorName + "><trail></color> character with your New Character.";

    /// <summary>
    /// Remaining steps in order; null until Start, which both creates and fills it.
    /// </summary>
    private Queue<DeckTutorialEvent> deckTutorialQueue;
    private const string highlightColorName = "magenta";
    const string continueMessageStr = "Congratulations, You just made your first <color=" + highlightColorName + ">DECK EDIT</color>. Now your Deck is stronger than previous one. Keep managing your Deck to make your each card combinations the <color=" + highlightColorName + ">STRONGEST</color> and win many more battles";
    private string trailBtnClickMsg;
    /// <summary>
    /// Set by Initialize; -1 skips the character image in Start, and without Initialize it stays 0.
    /// </summary>
    int cardIdUnlocked;
    public Image CharacterImage = null;

    /// <summary>
    /// Combination of the unlocked card; it selects which combination button is highlighted and
    /// clicked.
    /// </summary>
    HandType handType;
    enum DeckTutorialEvent
    {
        MESSAGE_OK,
        MESSAGE_CONTINUE_PLAYING,
        DECK_CLICK,
        TRAIL_BTN_CLICK,
        CHANGE_BTN_CLICK,
        MAKE_DEFAULT_CARD,
    }
    private void Start()
    {
        deckTutorialQueue = new Queue<DeckTutorialEvent>();
        addQueuEvents();
        AnalyticsLogWriter.Instance.LogOnDeckLaunch();
        // setNextEvent needs the queue filled first, so this call must follow addQueuEvents.
        setNextEvent();
        MainApplication.mApp.mainMenu.DeckPanel.gameObject.SetActive(true);

        if (cardIdUnlocked != -1)
        {
            CharacterImage.sprite = CharacterUIManager.Instance.GetCharacterImage(cardIdUnlocked);
        }
    }

    public void Initialize(int cardIdUnlocked_)
    {
        cardIdUnlocked = cardIdUnlocked_;
        handType = CharacterUIManager.Instance.GetCombName(cardIdUnlocked);
    }
    void OnEnable()
    {
        if (CharacterUIManager.Instance != null)
        {
            // Skipped when the manager instance is null, so no character change can advance the
            // tutorial in that case.
            CharacterUIManager.Instance.OnDefaultCharacterChanged += OnCharacterChanged;
        }
    }
    void OnDisable()
    {
        if (CharacterUIManager.Instance != null)
        {
            CharacterUIManager.Instance.OnDefaultCharacterChanged -= OnCharacterChanged;
        }
    }
    /// <summary>
    /// A change of default character counts as completing the current step, but only while this
    /// object is active in the hierarchy.
    /// </summary>
    void OnCharacterChanged(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs<int> e)
    {
        if (this.gameObject.activeInHierarchy)
        {
            setNextEvent();
        }
    }
    /// <summary>
    /// Enqueue order defines the tutorial; Clear makes a repeat call restart it.
    /// </summary>
    void addQueuEvents()
    {
        deckTutorialQueue.Clear();
        deckTutorialQueue.Enqueue(DeckTutorialEvent.MESSAGE_OK);
        deckTutorialQueue.Enqueue(DeckTutorialEvent.DECK_CLICK);
        deckTutorialQueue.Enqueue(DeckTutorialEvent.TRAIL_BTN_CLICK);
        deckTutorialQueue.Enqueue(DeckTutorialEvent.CHANGE_BTN_CLICK);
        deckTutorialQueue.Enqueue(DeckTutorialEvent.MAKE_DEFAULT_CARD);
        deckTutorialQueue.Enqueue(DeckTutorialEvent.MESSAGE_CONTINUE_PLAYING);
    }
    /// <summary>
    /// Hides every overlay so that each step shows only its own.
    /// </summary>
    void disableAllEvents()
    {
        sadhuMessageParent.SetActive(false);
        deckClickParentObj.SetActive(false);
        trailBtnClickParent.SetActive(false);
        changeBtnClickParent.SetActive(false);
        makeDefaultCardParent.SetActive(false);
    }
    void FixedUpdate()
    {
        // Recomputed every physics tick so both highlights follow their buttons; the change
        // highlight sits a quarter of the button width right of center, e.g. 80 wide at x=200
        // gives x=220.
        setTrailBtnPosition();
        changeBtnClickParent.transform.position = new Vector3(changeBtn.transform.position.x + changeBtn.GetComponent<RectTransform>().rect.width * 0.25f, changeBtn.transform.position.y, changeBtn.transform.position.z);
    }
    private void setNextEvent()
    {
        // Runs before the empty check, so once all six steps are used, a further call only hides
        // everything.
        disableAllEvents();
        if (deckTutorialQueue.Count > 0)
        {
            DeckTutorialEvent eventToShow = deckTutorialQueue.Dequeue();
            switch (eventToShow)
            {
                case DeckTutorialEvent.MESSAGE_OK:
                    // Upper-cases the combination's display name and wraps it in magenta color
                    // tags in the message.
                    okMessageStr = "Congratulations, You just unlocked <color=" + highlightColorName + ">NEW CHARACTER</color>. Lets <color=" + highlightColorName + ">CHANGE</color> your default <color=" + highlightColorName + ">"+ CharacterUIManager.Instance.GetCombinationDisplayName(cardIdUnlocked).ToUpper() + "</color> character with your New Character.";
                    showOkMessage(okMessageStr);
                    AnalyticsLogWriter.Instance.LogOkMsz();
                    break;
                case DeckTutorialEvent.MESSAGE_CONTINUE_PLAYING:
                    showContinuePlaying(continueMessageStr);
                    AnalyticsLogWriter.Instance.LogContinuePlayingMsz();
                    break;
                case DeckTutorialEvent.DECK_CLICK:
                    showDeckClickTutorial();
                    AnalyticsLogWriter.Instance.LogOnDeckClick();
                    break;
                case DeckTutorialEvent.TRAIL_BTN_CLICK:
                    showTrailBtnClickTut();
                    AnalyticsLogWriter.Instance.LogTailBtnClick();
                    break;
                case DeckTutorialEvent.CHANGE_BTN_CLICK:
                    showChangeBtnTut();
                    AnalyticsLogWriter.Instance.LogChangeBtnClick();
                    break;
                case DeckTutorialEvent.MAKE_DEFAULT_CARD:
                    makeDefaultCardTut();
                    AnalyticsLogWriter.Instance.LogMakeDefaultCard();
                    break;
                default:
                    break;
            }
        }
    }
    void showDeckClickTutorial()
    {
        // Unlike the upgrade tutorial, no tween range is set; the highlight only snaps to the deck
        // button.
        deckClickParentObj.transform.position = deckBtn.transform.position;
        deckClickParentObj.SetActive(true);

    }
    void setTrailBtnPosition()
    {
        // Places the highlight directly on the matching combination button with no offset; Nothing
        // leaves it where it was.
        switch (handType)
        {
            case HandType.Nothing:
                break;
            case HandType.HighCard:
                trailBtnClickParent.transform.position = highCardBtn.transform.position;
                break;
            case HandType.Pair:
                trailBtnClickParent.transform.position = pairBtn.transform.position;
                break;
            case HandType.Color:
                trailBtnClickParent.transform.position = colorBtn.transform.position;
                break;
            case HandType.Sequence:
                trailBtnClickParent.transform.position = seqBtn.transform.position;
                break;
            case HandType.PureSequence:
                trailBtnClickParent.transform.position = pureSeqBtn.transform.position;
                break;
            case HandType.Trail:
                trailBtnClickParent.transform.position = trailBtn.transform.position;
                break;
            default:
                break;
        }
    }
    void showTrailBtnClickTut()
    {
        setTrailBtnPosition();
        // Tells the player which combination button to press, using the same display name as the
        // opening message.
        trailBtnClickMsg = "Click <color=" + highlightColorName + ">" + CharacterUIManager.Instance.GetCombinationDisplayName(cardIdUnlocked).ToUpper() +
                            "</color> button to <color=" + highlightColorName + ">CHANGE</color> your <color=" + highlightColorName + ">DEFAULT</color> Card.";
        trailBtnClickText.text = trailBtnClickMsg;
        trailBtnClickParent.SetActive(true);
    }
    void showChangeBtnTut()
    {
        // Positioning is handled by FixedUpdate, so this only makes the highlight visible.
        changeBtnClickParent.SetActive(true);
    }
    void makeDefaultCardTut()
    {
        // No position is set for this overlay; it appears wherever it was placed in the scene.
        makeDefaultCardParent.SetActive(true);
    }
    void showOkMessage(string msg_)
    {
        SadhuMessageText.text = msg_;
        sadhuMessageParent.SetActive(true);
        // OK is the only way forward from the intro message.
        ContinuePlayingbtn.SetActive(false);
        okBtn.SetActive(true);
    }
    void showContinuePlaying(string msg_)
    {
        SadhuMessageText.text = msg_;
        sadhuMessageParent.SetActive(true);
        // The closing message offers only the continue button, which finishes the tutorial.
        ContinuePlayingbtn.SetActive(true);
        okBtn.SetActive(false);
    }

    IEnumerator typeMessage(string strToShow_)
    {
        int i = 0;
        while (i < strToShow_.Length)
        {
            // Appends one character every 0.1 s to the current text, so a 30-character string
            // takes about 3 s.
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
        // Deactivating the object triggers OnDisable, which removes the character-change handler.
        AnalyticsLogWriter.Instance.LogTutorialDeckFinish();
        this.gameObject.SetActive(false);
    }
    public void onDeckBtnClicked()
    {
        // Opens the deck tab and resets its scroll container before the next step highlights a
        // button inside it.
        MainApplication.mApp.mainMenu.deckBtnToggle.isOn = true;
        MainApplication.mApp.mainMenu.deckScroll.GetComponent<CardDeckPanel>().resetContainerPosition();
        setNextEvent();
    }
    public void onTrailBtnClicked()
    {
        // The card element is on the combination button's parent; for Nothing or unlisted types no
        // card is clicked, but setNextEvent still runs.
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
        if(noteToClick!=null)
        {
            noteToClick.onClickCard();
        }
        setNextEvent();
    }
    /// <summary>
    /// Advances from the change step to the make-default step.
    /// </summary>
    public void OnChangeBtnClicked()
    {
        setNextEvent();
    }
    /// <summary>
    /// Advances one step; a character-change event does the same through OnCharacterChanged.
    /// </summary>
    public void OnDefaultCardSelected()
    {
        setNextEvent();
    }
}
