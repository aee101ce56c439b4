/*
 * Drives a detail popup for one card class. The selected character id Id_ picks the hand type,
 * which fills the header, the description, the default card, the grid of other cards of that class
 * and the rule panel opened by the i button. Initialize builds the panel only after Start has run,
 * so calls to setCardId or OnEnable before Start only store state, and Start does the first build.
 * While enabled, the popup listens to the character manager's default-changed and
 * character-updated events; disabling it unsubscribes and runs the close path. A Change/Back
 * toggle puts the card grid into change mode, and changeDefaultCard switches the panel to the
 * chosen id.
 */
using NordaVel.Helpers;
using NordaVel.Structs;
using UnityEngine;
using UnityEngine.UI;
using libjingleCSharp.Source.talk_base;

public class CardDeckDetail : MonoBehaviour
{

    /// <summary>
    /// Id of the character whose class is shown; every hand-type lookup in this class goes through
    /// it.
    /// </summary>
    private int Id_;
    /// <summary>
    /// Passed on to the info view by openCardInfoDetail.
    /// </summary>
    private bool fromArena;

    public GameObject defaultCard;
    public CardCollectionElement cardCollection;
    public CharacterdetailUi cardDetailScript;
    public GameObject trailDetail;
    public GameObject pureSequenceDetail;
    public GameObject sequenceDetail;
    public GameObject colourDetail;
    public GameObject pairDetail;
    public GameObject heighCardDetail;
    public GameObject cardDetailParent;
    public Text headerText;
    public Text cardLeftText;
    public Text cardInfoText;
    public Text cardCollectionHeader;

    public GameObject container;

    /// <summary>
    /// True while the grid is in change mode; IsChangeCharacterToDefalutInProgress exposes it.
    /// </summary>
    private bool isChangeDefault = false;
    /// <summary>
    /// Set once by Start; it gates Initialize and setAmritText.
    /// </summary>
    private bool isStartCalled = false;

    public Text amritText;

    public GameObject changeButton;
    public GameObject infoButton;
    public Sprite orangeBtnSprt;
    public Sprite blueBtnSprt;
    public Sprite InfoBtnSprt;
    public Sprite UpgradeBtnSprt;
    public void onInfoButtonClick()
    {
        NordaVel.ThirdPartyHandler.AnalyticsLogWriter.Instance.LogInfoButtonClicked();
        openCardInfoDetail();
        deactivateInfo();
    }
    /// <summary>
    /// The button's own label picks the action, so the labels that resetChangeButton writes must
    /// stay exactly "Change" and "Back". Any other text does nothing.
    /// </summary>
    public void onChangeButtonClick(Text text)
    {
        if (text.text == "Change")
        {
            NordaVel.ThirdPartyHandler.AnalyticsLogWriter.Instance.LogChangeButtonClicked();
            resetChangeButton(true);
            deactivateInfo();
        }
        else if (text.text == "Back")
        {
            resetChangeButton(false);
        }
    }
    /// <summary>
    /// Hides the rule panel, leaves change mode and closes the card info panels before telling
    /// SubScreenPopUps that the cross was clicked. OnDisable calls this as well.
    /// </summary>
    public void onCloseButtonClick()
    {
        if (NordaVel.ThirdPartyHandler.AnalyticsLogWriter.Instance != null)
        {
            NordaVel.ThirdPartyHandler.AnalyticsLogWriter.Instance.LogCloseCardClassClicked();
        }
        cardDetailParent.SetActive(false);
        resetChangeButton(false);
        deactivateInfo();
        SubScreenPopUps.Instance.OnCrossClicked();
    }

    public bool IsChangeCharacterToDefalutInProgress()
    {
        return isChangeDefault;
    }
    /// <summary>
    /// Labels the info button "Upgrade" with the upgrade sprite once current XP reaches the target
    /// XP (500 of 500, say). Otherwise it shows "Info" with the info sprite.
    /// </summary>
    public void resetInfoButton(int Id)
    {
        NordaVel.Game.CharacterUIManager characterUIManagerObj = NordaVel.Game.CharacterUIManager.Instance;

        int characterCurrXp = characterUIManagerObj.GetCharacterCurrentXP(Id);
        int characterTargetXp = characterUIManagerObj.GetCharacterTargetXP(Id);

        if (characterCurrXp >= characterTargetXp)
        {
            infoButton.GetComponentInChildren<Text>(true).text = "Upgrade";
            infoButton.GetComponent<Image>().sprite = UpgradeBtnSprt;
        }
        else
        {
            infoButton.GetComponentInChildren<Text>(true).text = "Info";
            infoButton.GetComponent<Image>().sprite = InfoBtnSprt;
        }
    }
    /// <summary>
    /// Keeps isChangeDefault, the grid animations and the button label in step, so change mode
    /// should only be switched through here.
    /// </summary>
    public void resetChangeButton(bool isChangeChar_)
    {
        isChangeDefault = isChangeChar_;
        cardCollection.setChangeDefalutCharAnimation(isChangeChar_);
        if (!isChangeChar_)
        {
            changeButton.GetComponent<Image>().sprite = orangeBtnSprt;
            changeButton.GetComponentInChildren<Text>(true).text = "Change";
        }
        else
        {
            changeButton.GetComponent<Image>().sprite = blueBtnSprt;
            changeButton.GetComponentInChildren<Text>(true).text = "Back";
        }
    }
    private void deactivateInfo()
    {
        cardCollection.deactivateInfo();
    }

    private void setAmritText()
    {
        if (isStartCalled)
            amritText.text = CardDeckPanel.getAmritText();
    }

    private void Start()
    {
        // Start is marked as done before Initialize runs so that its gate passes.
        isStartCalled = true;
        Initialize();
    }
    private void Initialize()
    {
        // On first activation OnEnable runs before Start, so this gate leaves the first build to
        // Start.
        if (isStartCalled)
        {
            NordaVel.ThirdPartyHandler.AnalyticsLogWriter.Instance.LogOpenCardDetailPopup(NordaVel.Game.CharacterUIManager.Instance.GetCombName(Id_) + "");
            cardDetailParent.SetActive(false);
            // Resets the container's anchored position to the origin.
            container.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            setpanelData(Id_);
        }
    }
    private void OnEnable()
    {
        // Subscribes before refreshing; OnDisable removes the same two handlers, so each
        // subscription is paired with a removal.
        if (NordaVel.Game.CharacterUIManager.Instance != null)
        {
            NordaVel.Game.CharacterUIManager.Instance.OnDefaultCharacterChanged += resetDefaultCards;
            NordaVel.Game.CharacterUIManager.Instance.OnCharacterUpdated += updatelayOut;
        }
        Initialize();
    }

    private void updatelayOut(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs<int> e)
    {
        updateDeckElement(e.data_, NordaVel.Game.CharacterUIManager.Instance.GetcharcterDataObject(e.data_));
    }

    /// <summary>
    /// Ignores the changed id and its data and rebuilds the whole panel for Id_, so any character
    /// update refreshes the popup.
    /// </summary>
    private void updateDeckElement(int id_, NordaVelCharacterDetailsStruct data)
    {
        setpanelData(Id_);
    }

    public void setDefaultCardData(int id)
    {
        resetInfoButton(id);
        defaultCard.GetComponent<CardElementScript>().setData(id);
    }

    /// <summary>
    /// The header and collection title use id, while the description uses Id_. Every caller passes
    /// Id_, so the two agree.
    /// </summary>
    private void setpanelData(int id)
    {
        string displayName = NordaVel.Game.CharacterUIManager.Instance.GetCombinationDisplayName(id);
        headerText.text = displayName;
        cardInfoText.text = NordaVel.Game.CharacterUIManager.Instance.getCombinationDetail(Id_);

        cardCollectionHeader.text = displayName + " cards";
        //set Default Data
        setDefaultCardData(id);
        //instantiate Different Combination Cards other than Default
        instantiateCardCollection();

        setAmritText();
    }
    /// <summary>
    /// Container height is the sum of its children's heights plus 100; children of 300, 695 and 120
    /// give 1215. It runs after the collection is refilled so that a resized child is counted.
    /// </summary>
    private void setPanelSize()
    {
        float panelheight = 0f;
        for (int i = 0; i < container.transform.childCount; i++)
        {
            panelheight += container.transform.GetChild(i).GetComponent<RectTransform>().rect.height;
        }
        container.GetComponent<RectTransform>().sizeDelta = new Vector2(container.GetComponent<RectTransform>().sizeDelta.x, (panelheight + 100f));
    }

    /// <summary>
    /// Stores the id and the origin flag, then refreshes; before Start the values are only stored.
    /// </summary>
    public void setCardId(int ID, bool fromArena_)
    {
        Id_ = ID;
        fromArena = fromArena_;
        Initialize();
    }

    /// <summary>
    /// When the default character changes, only the amrit text is refreshed.
    /// </summary>
    private void resetDefaultCards(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs<int> e)
    {
        setAmritText();
    }

    private void OnDisable()
    {
        if (NordaVel.Game.CharacterUIManager.Instance != null)
        {
            NordaVel.Game.CharacterUIManager.Instance.OnDefaultCharacterChanged -= resetDefaultCards;
            NordaVel.Game.CharacterUIManager.Instance.OnCharacterUpdated -= updatelayOut;
        }
        // Closing on disable resets change mode and hides the rule and info panels, so the popup
        // opens again in its normal state.
        onCloseButtonClick();
    }

    private void openCardInfoDetail()
    {
        cardDetailScript.setCharacterDetailUi(Id_, fromArena);
        cardDetailScript.gameObject.SetActive(true);
    }

    public void instantiateCardCollection()
    {
        NordaVel.Game.CharacterUIManager characterUiObj = NordaVel.Game.CharacterUIManager.Instance;
        // Picks the manager's id list for the hand type of Id_. Hand types not listed fill nothing
        // but still resize the panel.
        if (characterUiObj.GetCombName(Id_) == HandType.Trail)
        {
            cardCollection.instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.trailCharIdList);
        }
        else if (characterUiObj.GetCombName(Id_) == HandType.PureSequence)
        {
            cardCollection.instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.pureSequenceCharIdList);
        }
        else if (characterUiObj.GetCombName(Id_) == HandType.Sequence)
        {
            cardCollection.instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.sequenceCharIdList);
        }
        else if (characterUiObj.GetCombName(Id_) == HandType.Color)
        {
            cardCollection.instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.coloueCharIdList);
        }
        else if (characterUiObj.GetCombName(Id_) == HandType.Pair)
        {
            cardCollection.instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.pairCharIdList);
        }
        else if (characterUiObj.GetCombName(Id_) == HandType.HighCard)
        {
            cardCollection.instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.highcardCharIdList);
        }

        setPanelSize();
    }

    /// <summary>
    /// Logs the switch, then makes id the shown card. Once Start has run, setCardId already
    /// rebuilds the panel, so the next two calls repeat the grid and default-card setup. Finally,
    /// any open info panel on a grid card is closed.
    /// </summary>
    public void changeDefaultCard(int id)
    {
        NordaVel.Game.CharacterUIManager characterUiObj = NordaVel.Game.CharacterUIManager.Instance;
        NordaVel.ThirdPartyHandler.AnalyticsLogWriter.Instance.LogChangeDefaultCard(characterUiObj.GetCombName(id) + "", "CardClass_Popup");
        NordaVel.ThirdPartyHandler.AnalyticsLogWriter.Instance.LogChangeDefaultCardName(characterUiObj.GetCombName(Id_), characterUiObj.GetCharacterName(id));
        setCardId(id, fromArena);
        instantiateCardCollection();
        setDefaultCardData(id);
        Transform parent = cardCollection.cardParentGrid.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            CardElementScript temp = parent.GetChild(i).GetComponent<CardElementScript>();
            if (temp != null)
            {
                if (temp.infoDetail.activeSelf)
                {
                    temp.infoDetail.SetActive(false);
                }
            }
        }
    }

    public void onIButtonClick()
    {
        NordaVel.ThirdPartyHandler.AnalyticsLogWriter.Instance.LogIButtonClicked();
        // Shows only the rule panel for the current hand type, then opens its parent.
        activateDetail();
        cardDetailParent.SetActive(true);
    }

    private void activateDetail()
    {
        deactivateAllCardDetail();
        NordaVel.Game.CharacterUIManager characterUiObj = NordaVel.Game.CharacterUIManager.Instance;
        if (characterUiObj.GetCombName(Id_) == HandType.Trail)
        {
            trailDetail.SetActive(true);
        }
        else if (characterUiObj.GetCombName(Id_) == HandType.PureSequence)
        {
            pureSequenceDetail.SetActive(true);
        }
        else if (characterUiObj.GetCombName(Id_) == HandType.Sequence)
        {
            sequenceDetail.SetActive(true);
        }
        else if (characterUiObj.GetCombName(Id_) == HandType.Color)
        {
            colourDetail.SetActive(true);
        }
        else if (characterUiObj.GetCombName(Id_) == HandType.Pair)
        {
            pairDetail.SetActive(true);
        }
        else if (characterUiObj.GetCombName(Id_) == HandType.HighCard)
        {
            heighCardDetail.SetActive(true);
        }
    }

    /// <summary>
    /// Hides all six panels so that activateDetail leaves at most one of them shown.
    /// </summary>
    private void deactivateAllCardDetail()
    {
        trailDetail.SetActive(false);
        pureSequenceDetail.SetActive(false);
        sequenceDetail.SetActive(false);
        colourDetail.SetActive(false);
        pairDetail.SetActive(false);
        heighCardDetail.SetActive(false);
    }
}
