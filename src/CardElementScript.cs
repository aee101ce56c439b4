/*
 * Renders one character card and handles its clicks. setData copies the character's type, level,
 * amrit, lock state, unlock arena, image, XP, default state and hand type from CharacterUIManager,
 * and setUi draws the border, texts, XP bar, lock overlays and info button from those copies. A
 * click either offers the card as a new default while a CardDeckDetail is in change mode or
 * toggles its info panel. Setting a default is checked against the amrit total held statically in
 * CardDeckPanel, which is rebuilt before the manager's change event fires.
 */
using UnityEngine;
using UnityEngine.UI;
using NordaVel.UiScripts.GameScreens;
using NordaVel.Game;
using NordaVel.Structs;
using NordaVel.Helpers;
using NordaVel.ThirdPartyHandler;
using NordaVel.NetworkInterface;

public class CardElementScript : MonoBehaviour
{

    public Image cardImg;
    public Image defaultButton;
    public GameObject lockedImg;
    public GameObject notFoundImg;
    /// <summary>
    /// Set only by setData; the deck panel matches cards to characters through it.
    /// </summary>
    public int characterId { get; private set; }
    [HideInInspector]public NordaVelCharacterDetailsStruct dataObject;

    public Text amritText;
    public Text levelText;
    public Text barRatioText;
    public Slider xpSlider;
    public Sprite InfoBtnSprt;
    public Sprite UpgradeBtnSprt;

    string type;
    string level;
    string lockedState;
    string combName;
    Sprite characterSprite;
    Sprite borderSprite;
    bool isDefaultCard;
    /// <summary>
    /// Amrit cost of this card, used both for the label and for the budget check in isEnoughAmrit.
    /// </summary>
    int amrit;

    int Xp_current;
    int XpTarget;
    int unlockArena;
    public GameObject infoDetail;
    public GameObject parentObj;
    public GameObject glowAnimationImage;
    public GameObject notificationPopup;
    public Image borderImg;
    public CardDeckDetail cardDeckDetail;

    public void setData(int id)
    {
        CharacterUIManager characterUIManager = CharacterUIManager.Instance;
        characterId = id;
        type = characterUIManager.GetCharacterType(characterId);
        level = characterUIManager.GetCharacterLevel(characterId).ToString();
        amrit = characterUIManager.GetCharacterAmrit(characterId);
        lockedState = characterUIManager.GetCharacterLockedState(characterId);
        unlockArena = characterUIManager.GetUnlockArena(characterId);
        characterSprite = characterUIManager.GetCharacterImage(characterId);
        Xp_current = characterUIManager.GetCharacterCurrentXP(characterId);
        XpTarget = characterUIManager.GetCharacterTargetXP(characterId);
        isDefaultCard = characterUIManager.GetCharacterState(characterId);
        combName = characterUIManager.GetCombName(characterId).ToString();
        setUi();
    }

    void setUi()
    {
        if (notificationPopup != null)
        {
            notificationPopup.SetActive(false);
        }
        setBorderImg();
        amritText.text = amrit.ToString();
        cardImg.sprite = characterSprite;
        levelText.text = "Level " + level;
        setXpText(Xp_current, XpTarget);
        setStateUI();
        resetInfoButton();
    }

    private void deactivateBottomInfo()
    {
        notFoundImg.SetActive(false);
        lockedImg.SetActive(false);
        xpSlider.transform.parent.gameObject.SetActive(false);
    }

    private void setStateUI()
    {
        Material mat = Resources.Load("UiGreyScale") as Material;

        if (lockedState == "locked")
        {
            // GetComponentsInChildren without arguments skips inactive objects, so an image under
            // an inactive child keeps its previous material.
            Image[] imgArray = GetComponentsInChildren<Image>();
            foreach (Image img in imgArray)
            {
                img.material = mat;
            }
            if(defaultButton != null)
            {
                defaultButton.material = mat;
            }

            // The arena name is parsed as a whole number, and int.Parse throws if it is not one.
            int currentArena = int.Parse(MainApp.m_mainApp.CurrentUser.ArenaName);
            // A card from a higher arena shows the lock overlay with its arena; a card from the
            // player's arena or lower shows the not-found overlay. With unlock arena 5 and current
            // arena 3, the card reads "Arena 5"; at current arena 5, it shows not-found.
            if (lockedImg != null && unlockArena > currentArena)
            {
                deactivateBottomInfo();
                lockedImg.SetActive(true);
                lockedImg.transform.Find("UnlockArena").GetComponent<Text>().text = "Arena " + unlockArena;
            }
            else if (notFoundImg != null && unlockArena <= currentArena)
            {
                deactivateBottomInfo();
                notFoundImg.SetActive(true);
            }
        }
        else
        {
            cardImg.material = null;
            if(defaultButton != null)
            {
                defaultButton.material = null;
            }
            Image[] imgArray = GetComponentsInChildren<Image>();
            foreach (Image img in imgArray)
            {
                img.material = null;
            }

            // The XP bar is brought back only on cards that have a lock overlay; others leave the
            // bar as it is.
            if (lockedImg != null)
            {
                deactivateBottomInfo();
                xpSlider.transform.parent.gameObject.SetActive(true);
            }
        }
    }

    private void setLevelBgImageColor(Color32 col_)
    {
        if (levelText != null)
        {
            Image image = levelText.transform.parent.GetComponent<Image>();
            if (image != null)
            {
                image.color = col_;
            }
        }
    }

    void setBorderImg()
    {
        // An empty type leaves the border and level background untouched. Epic and rare get their
        // glow sprites with purple and orange level backgrounds; any other type gets the default
        // border on black, all at alpha 173.
        if (!string.IsNullOrEmpty(type))
        {
            if (type == "epic")
            {
				borderImg.sprite = GameInitializer.Instance.epicGlowImage;
                setLevelBgImageColor(new Color32(157, 23, 207, 173));
            }
            else if (type == "rare")
            {
				borderImg.sprite = GameInitializer.Instance.rareGlowImage;
                setLevelBgImageColor(new Color32(238, 116, 7, 173));
            }
            else
            {
				borderImg.sprite = GameInitializer.Instance.defalutCharacterborder;
                setLevelBgImageColor(new Color32(0, 0, 0, 173));
            }
        }
    }

    void setXpText(int currentXp_, int targetXp_)
    {
        barRatioText.text = currentXp_.ToString() + "/" + targetXp_;
        // The ratio is computed in floating point, so 45/50 gives 0.9 and a zero target does not
        // throw. The slider keeps the value within its range, so 60/50 reads as full.
        xpSlider.value = (float)(currentXp_) / (float)targetXp_;

        Image img_Fill = xpSlider.fillRect.GetComponent<Image>();
        Transform tr_leftImg = xpSlider.transform.Find("LeftImage");
        Transform tr_shine = xpSlider.transform.Find("Shine");
        // A full bar switches to the full sprite, starts the left image tween and shows the shine.
        // Otherwise all three are reset, so a reused card can go either way.
        if (xpSlider.value >= 1)
        {
            img_Fill.sprite = GameInitializer.Instance.fullXpSliderSprite;

            if (tr_leftImg != null)
            {
                (tr_leftImg.GetComponent<TweenPosition>()).enabled = true;
            }
            if (tr_shine != null)
            {
                tr_shine.gameObject.SetActive(true);
            }
        }
        else
        {
            img_Fill.sprite = GameInitializer.Instance.notFullXpSliderSprite;

            if (tr_leftImg != null)
            {
                (tr_leftImg.GetComponent<TweenPosition>()).enabled = false;
            }
            if (tr_shine != null)
            {
                tr_shine.gameObject.SetActive(false);
            }
        }
    }

    public void onClickDeckElement()
    {
    }

    public void onClickCard()
    {
        // While CardDeckDetail is choosing a new default, a click tries to make this card the
        // default instead of opening its info.
        if (cardDeckDetail != null && cardDeckDetail.IsChangeCharacterToDefalutInProgress()) //deckCollection
        {
            if (lockedState == "locked" && notificationPopup != null)
            {
                notificationPopup.GetComponentInChildren<Text>(true).text = "This card is locked";
                notificationPopup.SetActive(true);
                return;
            }
            onDefaultButtonClick();
            // The change button is reset only when the budget check passes. When it fails, the
            // message shown by onDefaultButtonClick is left in place.
            if (isEnoughAmrit())
            {
                cardDeckDetail.resetChangeButton(false);
            }
            return;
        }

        // A default card opens the full character dialog; any other card toggles its small info
        // panel.
        if (isDefaultCard)
        {
            AnalyticsLogWriter.Instance.LogDefaultCardClicks(combName);
            onCharacterClick();
        }
        else
        {
            if (SubScreenPopUps.Instance.isActiveAndEnabled)
            {
                AnalyticsLogWriter.Instance.LogCardButtonClicked();
            }
            else
            {
                AnalyticsLogWriter.Instance.LogCardClicks();
            }

            if (lockedState != "locked")
            {
                if (infoDetail.activeSelf)
                {
                    deactivateInfo();
                }
                else
                {
                    // Without a parent, the card cannot close its siblings' info panels, so it
                    // returns before opening its own and before being brought to the front.
                    if (parentObj == null)
                        return;

                    // Inside the popup, the parent is a CardCollectionElement; otherwise it is a
                    // CardCollection. In both cases, other open info panels are closed first so
                    // that only one shows.
                    if (SubScreenPopUps.Instance.isActiveAndEnabled)
                    {
                        parentObj.GetComponent<CardCollectionElement>().deactivateInfo();
                    }
                    else
                    {
                        parentObj.GetComponent<CardCollection>().deactivateCardCollectionInfo();
                    }

                    infoDetail.SetActive(true);
                }
            }
            else
            {
                MainApplication.mApp.showToast("Can be found in arena " + unlockArena + " and above");
            }
        }

        // Disabling the grid layout keeps the cards in place when the sibling order changes below.
        // Being the last sibling draws the card and its info panel above its neighbours, and
        // outside the popup the grandparent group is raised too.
        if (gameObject.transform.GetComponentInParent<GridLayoutGroup>() != null)
        {
            gameObject.transform.GetComponentInParent<GridLayoutGroup>().enabled = false;
        }
        gameObject.transform.SetAsLastSibling();
        if (!SubScreenPopUps.Instance.isActiveAndEnabled)
        {
            gameObject.transform.parent.parent.SetAsLastSibling();
        }
    }

    void resetInfoButton()
    {
        Transform tr_InfoBtn = infoDetail.transform.Find("InfoButton");

        // Matches the full-bar rule in setXpText: at 50 of 50 XP the button reads Upgrade, and at
        // 49 it reads Info.
        if (Xp_current >= XpTarget)
        {
            tr_InfoBtn.GetComponentInChildren<Text>(true).text = "Upgrade";
            tr_InfoBtn.GetComponent<Image>().sprite = UpgradeBtnSprt;
        }
        else
        {
            tr_InfoBtn.GetComponentInChildren<Text>(true).text = "Info";
            tr_InfoBtn.GetComponent<Image>().sprite = InfoBtnSprt;
        }
    }


    public void onCharacterClick()
    {
        SubScreenPopUps.Instance.ShowCharacterDetailDialog(characterId, false);
    }

    public void onInfoButtonClick()
    {
        if (SubScreenPopUps.Instance.isActiveAndEnabled && cardDeckDetail != null)
        {
            AnalyticsLogWriter.Instance.LogActionButtonClicked("Info");
        }
        else
        {
            AnalyticsLogWriter.Instance.LogCardActionClicks("Info");
        }
        SubScreenPopUps.Instance.ShowCardDetailInfo(characterId, false);
        deactivateInfo();
    }

    public void onDefaultButtonClick()
    {
		CharacterUIManager characterUIManager = CharacterUIManager.Instance;
        if (lockedState == "locked")
        {
            return;
        }
        if ((SubScreenPopUps.Instance.isActiveAndEnabled && cardDeckDetail != null))//deckCollection
        {
            AnalyticsLogWriter.Instance.LogActionButtonClicked("Default");
		}
		else
		{
            AnalyticsLogWriter.Instance.LogCardActionClicks("Default");
        }

        AnalyticsLogWriter.Instance.LogCardActionClicks("Default");

		// Read before this card is made default, so it is the amrit of the hand type's default as
		// it stood before the change.
		HandType currentCombName = characterUIManager.GetCombName(characterId);
		int temp = characterUIManager.getCurrecntDefalutAmrit(currentCombName);
        if (!isEnoughAmrit())
        {
            if (notificationPopup != null)
            {
                notificationPopup.GetComponentInChildren<Text>(true).text = "Not Enough Amrit to set as default.";
                notificationPopup.SetActive(true);
            }
            return;
        }
		// The default is set before the shared total is rebuilt, so the rebuilt sum reflects the
		// new default.
		characterUIManager.setCharacterDefault(characterId, true);

        CardDeckPanel.setTotalAmritConsumedValue((CardDeckPanel.getTotalAmritConsumed() - (temp)));
        if(SubScreenPopUps.Instance.isActiveAndEnabled && cardDeckDetail != null)//deckCollection
        {
            cardDeckDetail.changeDefaultCard(characterId);
        }
        else
        {
            parentObj.GetComponent<CardCollection>().deactivateCardCollectionInfo();
        }

        CharacterUIManager.Instance.FireOnChangeDefaultCard(characterId);
    }

    public void deactivateInfo()
    {
        if (infoDetail.activeSelf)
        {
            infoDetail.SetActive(false);
        }
        if (notificationPopup != null)
        {
		    notificationPopup.SetActive(false);
        }
    }

    public int getCardId()
    {
        return characterId;
    }

    bool isEnoughAmrit()
    {
		CharacterUIManager characterUIManager = CharacterUIManager.Instance;
		HandType currentCombName = characterUIManager.GetCombName(characterId);
        int temp = characterUIManager.getCurrecntDefalutAmrit(currentCombName);
        // The check swaps out the current default of the same hand type: the spent total minus
        // that default's amrit plus this card's amrit must stay within the allowance. With 30
        // allowed, 26 spent, a 4-amrit default and a 7-amrit card, the result is 29 and passes; a
        // 9-amrit card gives 31 and fails. A result equal to the allowance passes.
        if (MainApp.m_mainApp.CurrentUser.TotalAmritAllowed < (CardDeckPanel.getTotalAmritConsumed() - temp) + this.amrit)
        {
            return false;
        }
        return true;
    }
}
