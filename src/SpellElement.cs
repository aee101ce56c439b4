/*
 * Displays one card in a deck grid. SetElementData copies a character details struct into fields,
 * then UpdateUI sets the rarity border, level, name, XP bar and image, and setStateUI greys out
 * locked cards. A locked card shows the arena that unlocks it when that arena is above the user's,
 * and a not-found marker otherwise. Comparing the incoming level with the stored one lets a later
 * update of the same card play an upgrade effect. A click opens the card detail popup and first
 * logs an upgrade-desired event if the card had enough XP.
 */
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.UiScripts.GameScreens;
using UnityEngine;
using UnityEngine.UI;
using NordaVel.ThirdPartyHandler;
using NordaVel.Game;


public class SpellElement : MonoBehaviour{
    private int characterId;

    public GameObject characterDetailPanel;
    public Text levelText;
    public Text spellNameText;
    public Text barRatioText;
    public Image cardimage;
    public Image fillBarImage;
    public GameObject lockedImg;
    public GameObject notFoundImg;
    public Image headingBaseImg;
    public Image borderImg;
    bool isUpgradable = false;
    bool hasData = false;

    int level;
    int currentXp;
    int unlockArena;
    private string upgradeGems;
    string lockedState;
    string type;

    public Slider xpSlider;
    private float pos_Y;
  
    void OnEnable() { }

    void OnDisable() { }

    void characterUpgrated()
    {
        MainApplication.mApp.dialogManager.playParticleAnimation(this.transform.position);
    }

    /// <summary>
    /// Epic and rare cards get their glow border and a tinted level background. Any other non-empty
    /// type gets the default border with a black background, and an empty type leaves both
    /// unchanged.
    /// </summary>
    private void setBorderImg()
    {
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

    /// <summary>
    /// The level badge is the Image on the level text's parent.
    /// </summary>
    private void setLevelBgImageColor(Color32 col_) {
        if (levelText != null)
        {
            Image iconImage = levelText.transform.parent.GetComponent<Image>();
            if (iconImage != null)
            {
                iconImage.color = col_;
            }
        }
    }

    private void UpdateUI(NordaVelCharacterDetailsStruct data)
    {
        

        setBorderImg();

        CharacterUIManager manager = CharacterUIManager.Instance;
        levelText.text = "Level " +  data.m_level;
        spellNameText.text = data.m_name;
        setXpText(data.m_currentXP, data.m_targetXP);
        
        cardimage.sprite = manager.GetCharacterImage(data.m_charID);

        unlockArena = manager.GetUnlockArena(characterId);
        setStateUI(lockedState);
    }

    private void deactivateBottomInfo()
    {
        notFoundImg.SetActive(false);
        lockedImg.SetActive(false);
        xpSlider.transform.parent.gameObject.SetActive(false);
    }

 
    /// <summary>
    /// The branch is chosen by the lockedState field rather than the parameter. Both callers set
    /// the field first.
    /// </summary>
    private void setStateUI(string lockedState_)
    {
        Material greyScaleMat = Resources.Load("UiGreyScale") as Material;

        if (lockedState == "locked")
        {
            Image[] images = GetComponentsInChildren<Image>();
            foreach (Image image in images)
            {
                image.material = greyScaleMat;
                // The user's arena name is parsed as a number. For example, unlockArena 5 with
                // user arena 3 shows Arena 5, while unlockArena 3 shows the not-found marker.
                int arenaNameInt = int.Parse(MainApp.m_mainApp.CurrentUser.ArenaName);
                if (lockedImg != null && unlockArena > arenaNameInt)
                {
                    deactivateBottomInfo();
                    lockedImg.SetActive(true);
                    lockedImg.transform.Find("UnlockArena").GetComponent<Text>().text = "Arena " + unlockArena;
                }
                else if (notFoundImg != null && unlockArena <= arenaNameInt)
                {
                    deactivateBottomInfo();
                    notFoundImg.SetActive(true);
                }
            }
        }
        else
        {
            // Unlocked cards have the grey material cleared from every child image. When a lock
            // marker exists, the XP bar is shown again.
            cardimage.material = null;
            Image[] images = GetComponentsInChildren<Image>();
            foreach (Image image in images)
            {
                image.material = null;
            }
            if (lockedImg != null)
            {
                deactivateBottomInfo();
                xpSlider.transform.parent.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Loads Resources/DeckBorder/&lt;name&gt; and wraps the whole texture in a sprite with a
    /// centred pivot.
    /// </summary>
    private void SetImage(Image img, string name)
    {
        string newName = "DeckBorder/" + name;
        Texture2D newText = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        newText = Resources.Load(newName) as Texture2D;

        Sprite sp1 = Sprite.Create(newText, new Rect(0, 0, newText.width, newText.height), new Vector2(0.5f, 0.5f));
        img.sprite = sp1;
    }

    /// <summary>
    /// A full bar switches to the full sprite, enables the LeftImage tween and shows Shine. Below
    /// full, all three are reversed.
    /// </summary>
    private void setXpText(int currentXp_, int targetXp_)
    {
        barRatioText.text = currentXp.ToString() + "/" + targetXp_;
        xpSlider.value = (float)currentXp / (float)targetXp_;
        Image pb = xpSlider.fillRect.GetComponent<Image>();

        Transform maskTrans = xpSlider.transform.Find("LeftImage");
        Transform shineTrans = xpSlider.transform.Find("Shine");

        if (xpSlider.value >= 1)
        {
            pb.sprite = GameInitializer.Instance.fullXpSliderSprite;
            maskTrans.GetComponent<TweenPosition>().enabled = true;
            shineTrans.gameObject.SetActive(true);
        }
        else
        {
            pb.sprite = GameInitializer.Instance.notFullXpSliderSprite;
            maskTrans.GetComponent<TweenPosition>().enabled = false;
            shineTrans.gameObject.SetActive(false);
        }
    }

    public void SetElementData(NordaVelCharacterDetailsStruct data)
    {
        SubScreenPopUps.Instance.OnCrossClicked();
        // A level-up counts only when this element already held data for the same card id and the
        // new level is higher.
        bool levelledUp = hasData && characterId == data.m_charID && data.m_level > level;

        // Reaching the target XP marks the card upgradable for the click analytics.
        if (data.m_currentXP >= data.m_targetXP)
        {
            isUpgradable = true;
        }
        level =  data.m_level;
        upgradeGems = data.m_upgradevalue;
        currentXp = data.m_currentXP;
        lockedState = data.m_lockState.ToString();
        type = data.m_type;
        characterId = data.m_charID;
        UpdateUI(data);
        hasData = true;
        if (levelledUp)
        {
            characterUpgrated();
        }
    }

    public void onCharacterClick()
    {
        if (isUpgradable)
        {
            AnalyticsLogWriter.Instance.LogCharacterUpgradeDesired(level, currentXp, upgradeGems, MainApp.m_mainApp.CurrentUser.Gems);
        }
        SubScreenPopUps.Instance.ShowCardDetailInfo(characterId, false);
    }

    /// <summary>
    /// Returns the distance below the parent's origin. Elements whose name contains cardDeck get an
    /// extra 1200.
    /// </summary>
    public float getPosY()
    {
        pos_Y = -this.transform.localPosition.y;
        if (this.gameObject.name.Contains("cardDeck"))
        {
            return pos_Y + 1200;
        }
        return pos_Y;
    }

    public int getCharId()
    {
        return characterId;
    }

    /// <summary>
    /// Changes only the lock state, then reapplies the locked or unlocked look.
    /// </summary>
    public void setLockState(NordaVelCharacterDetailsStruct.ELockState state) {
        this.lockedState = state.ToString();
        setStateUI(lockedState);
    }
}
