/*
 * Shows the player's deck: six slots, one per hand type, each filled with that type's current
 * default character, a card collection below them, and an "Amrit left" label. Start subscribes to
 * CharacterUIManager's default-changed and character-updated events and then builds the whole
 * layout. A default change refreshes only the affected slot and the collection, then saves the
 * deck string to AppSettings. The static amrit total is shared with CardElementScript, which reads
 * it and rebuilds it when checking whether a card fits the budget.
 */
using UnityEngine;
using NordaVel.UiScripts.GameScreens;
using NordaVel.Game;
using System.Collections.Generic;
using NordaVel.Structs;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.UiScripts;
using UnityEngine.UI;
using NordaVel.ThirdPartyHandler;
using NordaVel.Utils;
using UnityEngine.SceneManagement;
using NordaVel;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

public class CardDeckPanel : MonoBehaviour
{

    public GameObject cardGrid;
    public GameObject cardCollection;
    public GameObject container;

    /// <summary>
    /// Slot objects, one per hand type; each carries a CardElementScript that shows that type's
    /// default card.
    /// </summary>
    public GameObject trailD;
    public GameObject pureSequenceD;
    public GameObject sequenceD;
    public GameObject colourD;
    public GameObject pairD;
    public GameObject highCardD;

    public Text amritLeftText;
    /// <summary>
    /// Static so every panel and every CardElementScript share one total of amrit spent on the six
    /// default cards.
    /// </summary>
    static int totalAmritConsumed;

    void OnEnable()
    {
        // Each time the panel is shown, the scrolled container returns to its origin.
        resetContainerPosition();
    }


    void OnDisable()
    {

    }

    // Use this for initialization
    void Start()
    {
        if (CharacterUIManager.Instance != null)
        {
            CharacterUIManager.Instance.OnDefaultCharacterChanged += this.resetDefaultCards;
            CharacterUIManager.Instance.OnCharacterUpdated += this.updatelayOut;
        }
        createlayOutGrp();
    }

    void OnDestroy()
    {

        // Unsubscribing keeps the manager from calling handlers on a destroyed panel.
        if (CharacterUIManager.Instance != null)
        {
            CharacterUIManager.Instance.OnDefaultCharacterChanged -= this.resetDefaultCards;
            CharacterUIManager.Instance.OnCharacterUpdated -= this.updatelayOut;
        }
    }

    private void updatelayOut(object sender, GenericEventArgs1<int> e)
    {
        updateDeckElement(e.data_, CharacterUIManager.Instance.GetcharcterDataObject(e.data_));
    }

    private void updateDeckElement(int id_, NordaVelCharacterDetailsStruct data)
    {
        // The grid slots are searched first, and a match there returns, so the collection is
        // searched only when no slot holds the character.
        CardElementScript[] elements = cardGrid.GetComponentsInChildren<CardElementScript>();
        foreach (CardElementScript element in elements)
        {
            if (element.characterId == id_)
            {
                element.setData(id_);
                return;
            }
        }

        elements = cardCollection.GetComponentsInChildren<CardElementScript>();
        foreach (CardElementScript element in elements)
        {
            if (element.characterId == id_)
            {
                element.setData(id_);
                break;
            }
        }

    }

    public static int getTotalAmritConsumed()
    {
        return totalAmritConsumed;
    }

    public static void setTotalAmritConsumedValue(int value_)
    {
		// The total is rebuilt from zero as the sum of the current default card's amrit for each
		// of the six hand types, so repeated calls give the same result while the defaults stay
		// the same.
		totalAmritConsumed = 0;
        totalAmritConsumed += CharacterUIManager.Instance.getCurrecntDefalutAmrit(HandType.Trail);
		totalAmritConsumed += CharacterUIManager.Instance.getCurrecntDefalutAmrit(HandType.PureSequence);
		totalAmritConsumed += CharacterUIManager.Instance.getCurrecntDefalutAmrit(HandType.Sequence);
		totalAmritConsumed += CharacterUIManager.Instance.getCurrecntDefalutAmrit(HandType.Color);
		totalAmritConsumed += CharacterUIManager.Instance.getCurrecntDefalutAmrit(HandType.Pair);
		totalAmritConsumed += CharacterUIManager.Instance.getCurrecntDefalutAmrit(HandType.HighCard);
    }

    void resetDefaultCards(object sender, GenericEventArgs1<int> e)
    {
        resetDefaultCard(e.data_);
        // Saved as the friend's node, the deck separator and the manager's default character
        // string, so the stored deck follows each default change.
        AppSettings.Instance.DeckCharacters = MainApp.m_mainApp.CurrentUser.FriendJid.Node + Const.SEPERATOR_DECK_SAVE + CharacterUIManager.Instance.getDefalutCharacterString();
    }

    void createlayOutGrp()
    {
        CreateDefaultGridLayout();
    }

    void CreateDefaultGridLayout()
    {
        // A null trail list is treated as no character data, and nothing is built.
        if (CharacterUIManager.Instance.trailCharIdList == null)
        {
            return;
        }
        setTotalAmritConsumedValue(0);
        setData(trailD, CharacterUIManager.Instance.trailCharIdList);
        setData(pureSequenceD, CharacterUIManager.Instance.pureSequenceCharIdList);
        setData(sequenceD, CharacterUIManager.Instance.sequenceCharIdList);
        setData(colourD, CharacterUIManager.Instance.coloueCharIdList);
        setData(pairD, CharacterUIManager.Instance.pairCharIdList);
        setData(highCardD, CharacterUIManager.Instance.highcardCharIdList);

        setCardCollection();
    }

    void setSize()
    {
        // The panel height is the grid height plus the collection height plus 350 units of fixed
        // space, so an 800-high grid and a 1200-high collection give 2350. The container is then
        // sized to match the panel.
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x, cardGrid.GetComponent<RectTransform>().rect.height + cardCollection.GetComponent<RectTransform>().rect.height + 350);
        container.GetComponent<RectTransform>().sizeDelta = new Vector2(container.GetComponent<RectTransform>().sizeDelta.x, gameObject.GetComponent<RectTransform>().rect.height);
    }

    public void setCardCollection(HandType handtype = HandType.Nothing)
    {
        cardCollection.GetComponent<CardCollection>().setData(handtype);

        // Only the full rebuild resizes the panel; a refresh for one hand type keeps the current
        // size.
        if (handtype == HandType.Nothing)
        {
            setSize();
        }
    }

    void setData(GameObject obj, List<int> idList)
    {
        foreach (int id in idList)
        {
            // Every id in the list whose state is true is written to the same slot, so if more
            // than one is true, the last one is shown.
            if (CharacterUIManager.Instance.GetCharacterState(id))
            {
                obj.GetComponent<CardElementScript>().setData(id);
                setTotalAmritConsumedValue(totalAmritConsumed + CharacterUIManager.Instance.GetCharacterAmrit(id));
            }
        }
        amritLeftText.text = getAmritText();
    }

    public static string getAmritText()
    {
        // With 30 allowed and 22 consumed, this gives "Amrit left 8/30", with the 30 wrapped in a
        // magenta rich-text tag.
        return "Amrit left " + (MainApp.m_mainApp.CurrentUser.TotalAmritAllowed - totalAmritConsumed).ToString() + "/<color=magenta>" + MainApp.m_mainApp.CurrentUser.TotalAmritAllowed + "</color>";
    }

    public void resetContainerPosition()
    {
        container.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    }

    private void resetDefaultCard(int id)
    {
        resetContainerPosition();
        CharacterUIManager cm = CharacterUIManager.Instance;
        HandType combtype = CharacterUIManager.Instance.GetCombName(id);

        // Only the slot for this character's hand type is refreshed. A hand type outside the six
        // refreshes no slot but is still logged and passed to the collection.
        switch (combtype)
        {
            case HandType.Trail:
                setData(trailD, cm.trailCharIdList);
                break;
            case HandType.PureSequence:
                setData(pureSequenceD, cm.pureSequenceCharIdList);
                break;
            case HandType.Sequence:
                setData(sequenceD, cm.sequenceCharIdList);
                break;
            case HandType.Color:
                setData(colourD, cm.coloueCharIdList);
                break;
            case HandType.Pair:
                setData(pairD, cm.pairCharIdList);
                break;
            case HandType.HighCard:
                setData(highCardD, cm.highcardCharIdList);
                break;
        }
        AnalyticsLogWriter.Instance.LogChangeDefaultCard(cm.GetCombName(id).ToString(),"cardDeck");
        AnalyticsLogWriter.Instance.LogChangeDefaultCardName(combtype,cm.GetCharacterName(id));
        // Passing a specific hand type updates the collection for that type without resizing the
        // panel.
        setCardCollection(combtype);
    }

    public void sendDefaultCardSet()
    {
        List<int> list = new List<int>();
        // Reads the card ids in child order, which is the grid's visual order.
        for (int i = 0; i < cardGrid.transform.childCount; i++)
        {
            int id = cardGrid.transform.GetChild(i).GetComponent<CardElementScript>().getCardId();
            list.Add(id);
        }
    }

    public void openCharDetailOnDeeplink(int charId){
        SubScreenPopUps.Instance.ShowCardDetailInfo(charId, false);
    }
}
