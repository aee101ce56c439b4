/*
 * Drives the detail popup for one character or spell: portrait, lock state, stats, XP bar, card
 * previews and the upgrade button. setCharacterDetailUi stores the id and the arena flag, and must
 * run before the object is enabled, because OnEnable draws everything for that id. The upgrade
 * button caches the current stats and sends the upgrade request. For cards, it also hands off to
 * the CharacterUpgradeAnimation panel, which gets its before values from drawFillBar.
 * OnCharacterUpdated events redraw the bar and button, and the text tween callbacks count the
 * stats up to their new values.
 */
using UnityEngine;
using System.Collections.Generic;
using NordaVel.Game;
using UnityEngine.UI;
using NordaVel.ThirdPartyHandler;
using NordaVel.Helpers;
using NordaVel.UiScripts.GameScreens;
using NordaVel.NetworkInterface;
using NordaVel.Utils;

public class CharacterdetailUi : MonoBehaviour
{

    public Transform characterTrans;
    public GameObject upgradeButtonGray;
    public GameObject characterInfo;
	public GameObject spellInfo;
    public Button upgradeButton;        
	public Image characterImg;
	public GameObject lockedImg;
    public GameObject characterGo;    
    public Image fillAmountImg;
    public Slider xpSlider; 
    public List<RawImage> cardImgs;
    public GameObject cards;    
	public Text characterNameText;
	public Text healthText;
	public Text speedText;
	public Text attackText;
	public Text factorText;
	public Text factorName;
	public Text healthPlusText;
	public Text speedPlusText;
	public Text attackPlusText;
	public Text factorPlusText;
	public Text durationText;
	public Text typeText;
	public Text updradeCoinText;
	public Image gemsImage;
    public Text fillBarText;
	public Text cardInfoText;
    /// <summary>
    /// The selected id; every lookup in this class uses it.
    /// </summary>
    private int Id_;
	private bool fromArena;
	public CardDeckDetail cardDeckDetail;
    public GameObject characterAnimationPanel;
    /// <summary>
    /// Stats and increments captured in OnUpgradeButtonclick; animateTextValue adds each base stat
    /// to its increment.
    /// </summary>
    int helth;
    int speed;
    int attack;
    int helthPlus;
    int speedPlus;
    int attackPlus;
    
    void Start()
	{

    }

	public
	void OnUpgradeButtonclick()
	{
        var characterUIManager = CharacterUIManager.Instance;
        AnalyticsLogWriter.Instance.LogCharacterUpgradeStarted(characterUIManager.GetCharacterLevel(Id_), characterUIManager.GetCharacterCurrentXP(Id_),
           characterUIManager.GetCharacterUpgradeValue(Id_), MainApp.m_mainApp.CurrentUser.Gems);

		// Sets the first-chest state that CharacterUpgradeAnimation and fadePanel check to choose
		// their path.
		CharacterUIManager.Instance.setOpenFirstChest(true);
        // Only cards play the upgrade animation: the panel opens and the character view is hidden.
        // Other types close this popup at once.
        if (characterUIManager.GetElementType(Id_) == ElementType.CARD)
        {
			characterAnimationPanel.SetActive (true);
			characterGo.SetActive(false);
        }
        else
        {
			OnCrossButtonClicked ();
        }

		// Captured before sendUpgradeCharacterData, so the count-up can start from the pre-upgrade
		// numbers.
		helth = characterUIManager.GetCharacterHealth (Id_);
		speed = characterUIManager.GetCharacterSpeed (Id_);
		attack = characterUIManager.GetCharacterAttack (Id_);

		helthPlus = characterUIManager.GetCharacterIncrementalHealth (Id_);
		speedPlus = characterUIManager.GetCharacterIncrementalSpeed (Id_);
		attackPlus = characterUIManager.GetCharacterIncrementalAttack (Id_);

		MainApp.m_mainApp.sendUpgradeCharacterData (Id_.ToString ());
    }
    public void showToast()
    {
        var characterUIManager = CharacterUIManager.Instance;
        // Types other than SPELL and CARD show no toast.
        if (characterUIManager.GetElementType(Id_) == ElementType.SPELL)
        {
            MainApplication.mApp.showToast("Spell is not upgradable");
        }
        else if (characterUIManager.GetElementType(Id_) == ElementType.CARD)
        {
            MainApplication.mApp.showToast("Character is not upgradable");
        }
    }

	void OnEnable()
	{
        
        if (CharacterUIManager.Instance != null)
		{
            CharacterUIManager.Instance.OnCharacterUpdated += updatelayOut;
		}
        characterGo.SetActive(true);
        // Restores full opacity, since fadePanel may have faded the canvas group to 0.
        transform.GetComponent<CanvasGroup>().alpha = 1;
		DrawPanel();
        

    }
	public void setCharacterDetailUi(int ID , bool fromArena_)
	{
		Id_= ID;
		fromArena = fromArena_;
	}

	/// <summary>
	/// Draw UI for the selected character
	/// </summary>
	private void DrawPanel()
	{
		// Grayscale material loaded by name from Resources. It is applied only when the state is
		// exactly the string "locked".
		Material mat = Resources.Load("UiGreyScale") as Material;
		CharacterUIManager characterUIManager = CharacterUIManager.Instance as CharacterUIManager;

		characterImg.sprite = characterUIManager.GetCharacterImage(this.Id_);
		string characterLockedState = characterUIManager.GetCharacterLockedState(this.Id_);
		if(characterLockedState == "locked")
		{
			characterImg.material = mat;
            lockedImg.SetActive(true);
		}
		else
		{
			characterImg.material = null;
            lockedImg.SetActive(false);

		}

		characterImg.gameObject.SetActive(true);
		


        int currentXP = characterUIManager.GetCharacterCurrentXP(this.Id_);
		int targetXP = characterUIManager.GetCharacterTargetXP(this.Id_);
        // Also passes the before values to the animation panel.
        drawFillBar(currentXP, targetXP);
		cardInfoText.text = characterUIManager.GetCharacterCardInfo (this.Id_);
		characterNameText.text = characterUIManager.GetCharacterName(this.Id_);                
        healthText.text = characterUIManager.GetCharacterHealth(this.Id_).ToString();
        speedText.text = characterUIManager.GetCharacterSpeed(this.Id_).ToString();
        attackText.text = characterUIManager.GetCharacterAttack(this.Id_).ToString();
		factorText.text = characterUIManager.GetSpellfactor (this.Id_).ToString ();
		factorName.text = characterUIManager.GetfactorName (this.Id_);
        typeText.text = "Type : " + characterUIManager.GetCharacterType(this.Id_);
        healthPlusText.text = "+"+characterUIManager.GetCharacterIncrementalHealth(this.Id_).ToString();
        speedPlusText.text = "+"+characterUIManager.GetCharacterIncrementalSpeed(this.Id_).ToString();
        attackPlusText.text = "+"+characterUIManager.GetCharacterIncrementalAttack(this.Id_).ToString();
		factorPlusText.text = "+"+characterUIManager.GetSpellIncrementalFactor(this.Id_).ToString();
		durationText.text = characterUIManager.GetSpellDuration (this.Id_).ToString ();
		string upgradeCoinValue = characterUIManager.GetCharacterUpgradeValue(this.Id_);
		updradeCoinText.text = NumberFormatter.FormatNumberWithoutCurrency(upgradeCoinValue);
		// The upgrade value is a string and must be numeric text, otherwise Convert.ToInt64
		// throws.
		Util.modifyTextColor(this.updradeCoinText, System.Convert.ToInt64(upgradeCoinValue));
		// Arena views never show the upgrade button; otherwise its state depends on XP and lock
		// state.
		if (fromArena) {
            upgradeButton.gameObject.SetActive (false);
		}
		else
		{
			upgradeButton.gameObject.SetActive (true);
			resetUpdateButton(currentXP, targetXP);
		}
		if (characterUIManager.GetElementType(this.Id_) == ElementType.SPELL)
		{
            cards.SetActive(false);
            // Spells center the portrait at x 0, while cards shift it to -160 to make room for the
            // card row.
            characterTrans.localPosition = new Vector3(0, characterTrans.localPosition.y, characterTrans.localPosition.z);
			this.spellInfo.SetActive(true);
			this.characterInfo.SetActive(false);
		}
		else if (characterUIManager.GetElementType(this.Id_) == ElementType.CARD)
		{
            cards.SetActive(true);
            characterTrans.localPosition = new Vector3(-160, characterTrans.localPosition.y, characterTrans.localPosition.z);

            List<int> index = characterUIManager.GetCharacterCardIndex(this.Id_);
            // Each index sets one card image in order, so cardImgs needs at least as many entries
            // as the list. An empty list shows texture 1 on every card.
            if (index.Count > 0)
            {
                for (int i = 0; i < index.Count; i++)
                {
                    cardImgs[i].gameObject.GetComponent<SpriteSheetScript>().setCardTexture(index[i]);
                }
            }
            else
            {
                foreach (RawImage img in cardImgs)
                {
                    img.gameObject.GetComponent<SpriteSheetScript>().setCardTexture(1);
                }
            }

			this.spellInfo.SetActive(false);
			this.characterInfo.SetActive(true);
		}
        
	}

    private void resetUpdateButton(int currentXp, int targetXp)
    {
        Material mat = Resources.Load("UiGreyScale") as Material;
        CharacterUIManager characterUIManager = CharacterUIManager.Instance as CharacterUIManager;

        Transform tr = xpSlider.transform.Find("LeftImage");
        Transform shineImage = xpSlider.transform.Find("Shine");

        string upgradeCoinValue = characterUIManager.GetCharacterUpgradeValue(this.Id_);
        updradeCoinText.text = NumberFormatter.FormatNumberWithoutCurrency(upgradeCoinValue);
        // Upgrading is allowed only when XP has reached the target and the state is exactly
        // "unlocked". For example, 60/60 unlocked enables it, while 60/60 locked or 59/60 unlocked
        // grays it and stops the LeftImage tween and the shine.
        if ((currentXp >= targetXp) && ( characterUIManager.GetCharacterLockedState(this.Id_) == "unlocked"))
        {
            this.upgradeButtonGray.SetActive(false);
            tr.GetComponent<TweenPosition>().enabled = true;
            shineImage.gameObject.SetActive(true);
            upgradeButton.enabled = true;
            gemsImage.material = null; 
        }
        else
        {
            this.upgradeButtonGray.SetActive(true);
            tr.GetComponent<TweenPosition>().enabled = false;
            shineImage.gameObject.SetActive(false); 
            upgradeButton.enabled = false;
            updradeCoinText.color = Color.gray;
            gemsImage.material = mat; 
        }
    }

	/// <summary>
	/// Redraws from the id carried by the event, not Id_, so an update for any character repaints
	/// this popup with that character's XP.
	/// </summary>
	private void updatelayOut(object sender , libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<int> e)
	{
        CharacterUIManager characterUIManager = CharacterUIManager.Instance as CharacterUIManager;

        int currentXp = characterUIManager.GetCharacterCurrentXP(e.data_);
        int targetXp = characterUIManager.GetCharacterTargetXP(e.data_);
        drawFillBar(currentXp, targetXp);
        resetUpdateButton(currentXp, targetXp);
	}

    void drawFillBar(int currentXp, int targetXp)
    {
        string xpRatio = currentXp + " / " + targetXp;
        fillBarText.text = xpRatio;
        // For example, 45 and 60 give 0.75 and the text "45 / 60".
        float fillAmountVal = currentXp * (1f / targetXp);

        xpSlider.value = fillAmountVal;
        // Each call replaces the animation panel's before values with what is drawn now, including
        // calls made from updatelayOut.
        characterAnimationPanel.GetComponent<CharacterUpgradeAnimation>().setPreData(Id_, fillAmountVal, xpRatio);

        // A full bar uses the full sprite and runs the LeftImage position tween.
        if (currentXp >= targetXp)
        {
            fillAmountImg.sprite = GameInitializer.Instance.fullXpSliderSprite;
			xpSlider.transform.Find("LeftImage").GetComponent<TweenPosition>().enabled = true;
        }
        else 
        {
            fillAmountImg.sprite = GameInitializer.Instance.notFullXpSliderSprite;
			xpSlider.transform.Find("LeftImage").GetComponent<TweenPosition>().enabled = false;

        }
    }

	private void OnDisable()
	{
        if (CharacterUIManager.Instance != null)
		{
            CharacterUIManager.Instance.OnCharacterUpdated -= updatelayOut;
		}
		// Any deactivation also runs the close logic, so the popup manager is notified unless the
		// card deck detail is active.
		OnCrossButtonClicked();
	}

	public
	void fadePanel()
	{
		// Fades only when the first-chest state is false: alpha goes from 1 to 0 over 3.5 s after
		// a 0.5 s delay.
		if (!CharacterUIManager.Instance.getFirstChestOpenState()) {
		
			TweenCanavasAlpha tween = transform.GetComponent<TweenCanavasAlpha> ();
			tween.tweenFactor = 0f;
			tween.duration = 3.5f;
			tween.delay = 0.5f;
			tween.from = 1f;
			tween.to = 0f;
			tween.PlayForward ();	
		}	
	}

	public void activateCharImg(bool isEnableImage_)
	{
        CharacterUIManager characterUIManager = CharacterUIManager.Instance as CharacterUIManager;
        int currentXP = characterUIManager.GetCharacterCurrentXP(this.Id_);
        int targetXP = characterUIManager.GetCharacterTargetXP(this.Id_);
		// Shows or hides the character view, and in both cases starts the stat count-up.
		characterGo.SetActive(isEnableImage_);
		animateTextValue ();
	}

    public void OnCrossButtonClicked()
    {
        // The popup manager's close is skipped while the card deck detail is active.
        if (!cardDeckDetail.isActiveAndEnabled)
        {
            SubScreenPopUps.Instance.OnCrossClicked();
        }
        gameObject.SetActive(false);
    }

	public void animateTextValue()
	{
		// For example, health 100 with an increment of 20 counts from 100 to 120. The plus labels
		// drop to "0" for the next step.
		int helthFinal = helth + helthPlus;
		int speedFinal = speed + speedPlus;
		int attackFinal = attack + attackPlus;

		tweenText (healthText, helth, helthFinal);
		tweenText (speedText, speed, speedFinal);
		tweenText (attackText, attack, attackFinal);

		healthPlusText.text = "0";
		speedPlusText.text = "0";
		attackPlusText.text = "0"; 

	}

	public void OnTextTweenFinish()
	{
		CharacterUIManager characterUIManager = CharacterUIManager.Instance as CharacterUIManager;
		// Reads the increments fresh from CharacterUIManager rather than the cached fields, so
		// values changed by the upgrade show here.
		int helthPlus = characterUIManager.GetCharacterIncrementalHealth (Id_);
		int speedPlus = characterUIManager.GetCharacterIncrementalSpeed (Id_);
		int attackPlus = characterUIManager.GetCharacterIncrementalAttack (Id_);

		tweenText (healthPlusText, 0, helthPlus);
		tweenText (speedPlusText, 0, speedPlus);
		tweenText (attackPlusText, 0, attackPlus); 
	}

	public void OnIncreaseTextTweenFinish()
	{
		// Prefixes "+" to whatever the tweens left in the labels.
		healthPlusText.text = "+" + healthPlusText.text;
		speedPlusText.text = "+" + speedPlusText.text;
		attackPlusText.text = "+" + attackPlusText.text; 
	}

	private void tweenText(Text txt , double from , double to)
	{
		// Resets tweenFactor to 0 and enables the tween before PlayForward, so each call restarts
		// from `from`.
		txt.GetComponent<TweenValue> ().from = from;
		txt.GetComponent<TweenValue> ().to = to;
		txt.GetComponent<TweenValue> ().tweenFactor = 0f;
		txt.GetComponent<TweenValue> ().enabled = true;
		txt.GetComponent<TweenValue>().PlayForward ();
	}
}
