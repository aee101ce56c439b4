/*
 * Runs the chest-opening reward popup. setData turns a coin amount, a gem amount and a map of card
 * ids to increments into a queue of chestData entries, and showCardInfo dequeues one entry per
 * reveal, fills the card, coin or XP widgets and fires the animator trigger. Start and setData can
 * arrive in either order, and isStartCalled and isDataReceived decide which of them begins the
 * first reveal. A screen touch either advances to the next entry, once the animator is in
 * open_chest_rays_loop, or fast-forwards the animation until it gets there. When the queue runs
 * out, the popups close and a deck tutorial may start.
 */
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Utils;

public class OpenChestSuccessInfo : MonoBehaviour
{
    /// <summary>
    /// One reveal step. A cardId of -1 marks coins and -2 marks gems. Any other id is a card id
    /// parsed from setData's dictionary keys, and only those entries get an elementType assigned.
    /// </summary>
    public struct chestData
    {
        public string cardName;
        public string cardFinalValue;
        public string cardIncrementValue;
        public int cardId;
        public ElementType elementType;
    };
    /// <summary>
    /// Set once Start has run. Until then, UI and animator work is deferred so that setData can be
    /// called before this component has started.
    /// </summary>
    private bool isStartCalled = false;
    private Animator openChestAnimator = null;
    public Text cardNameText;
    public Text cardValueText;
    public Text valueIncremented;
    public Text numberOfCardsText;
    public Text xpText;
    /// <summary>
    /// Reveal order: coins first, then gems, then cards in the dictionary's enumeration order.
    /// </summary>
    public Queue<chestData> infoQueue;
    public Slider xpSlider;
    public Sprite fullXpSliderSprite, notFullXpSliderSprite;
    public GameObject coinInfoParentObj;
    public Image cardImage, openChestImage, closedChestImage, coinImage;
    public GameObject particalGo;
    public Sprite coinSprite, gemSprite;
    private Sprite openChestImageSprite;
    private Sprite closedChestImageSprite;
    private WaitForFixedUpdate waitForFixedUpdate;
    private chestData currentChestData;
    /// <summary>
    /// OnScreenTouched does nothing until some data has arrived.
    /// </summary>
    private bool isDataReceived = false;
    /// <summary>
    /// Holds setData's newCharUpgrade value. A value of -1 skips the deck tutorial at the end of
    /// the sequence.
    /// </summary>
    private int charChangeId;
    /// <summary>
    /// Last CHARACTER id seen in setData. It must be above 0 for the upgrade tutorial to start.
    /// </summary>
    private int charUpgradeId;

    void Start()
    {
        // setData may already have created and filled the queue, so a new queue is only made when
        // none exists.
        if (infoQueue == null)
        {
            infoQueue = new Queue<chestData>();
        }
        openChestAnimator = GetComponent<Animator>();
        numberOfCardsText.text = infoQueue.Count.ToString();
        // If data came first, revealing starts at once. Otherwise the chest is shown and the
        // animator is frozen at speed 0 until setData sets it back to 1.
        if (infoQueue.Count > 0)
        {
            isDataReceived = true;
            isStartCalled = true;
            showCardInfo();
        }
        else
        {
            setChestSprite();
            openChestAnimator.speed = 0;
        }
        isStartCalled = true;
        // Cached so the speed-reset coroutine reuses one yield object on every step.
        waitForFixedUpdate = new WaitForFixedUpdate();
    }

    /// <summary>
    /// Disabling drops any unrevealed entries and closes the popup through the same call as the
    /// cross button.
    /// </summary>
    public void OnDisable()
    {
        if (infoQueue != null)
        {
            infoQueue.Clear();
        }
        OnCrossButtonClicked();
    }

    public void OnCrossButtonClicked()
    {
        SubScreenPopUps.Instance.OnCrossClicked();
    }

    /// <summary>
    /// coin and gems are increment strings, and null or empty skips them. Id maps card id strings
    /// to increment strings. Before Start the queue is replaced, which discards anything queued
    /// earlier; after Start, entries are appended to the existing queue.
    /// </summary>
    public void setData(string coin, string gems, Dictionary<string, string> Id, NordaVel.Structs.EChestType chestType_, int newCharUpgrade)
    {
        isDataReceived = true;
        charChangeId = newCharUpgrade;
        if (!isStartCalled)
        {
            infoQueue = new Queue<chestData>();
        }
        if (!string.IsNullOrEmpty(coin))
        {
            chestData coinData = new chestData();
            coinData.cardName = "trophies";
            // The final value shown is the user's balance at the moment setData runs.
            coinData.cardFinalValue = MainApp.m_mainApp.CurrentUser.Money.ToString();
            coinData.cardIncrementValue = coin;
            coinData.cardId = -1;
            infoQueue.Enqueue(coinData);
            coinImage.sprite = coinSprite;
        }
        if (!string.IsNullOrEmpty(gems))
        {
            chestData gemData = new chestData();
            gemData.cardName = "Gems";
            gemData.cardFinalValue = MainApp.m_mainApp.CurrentUser.Gems.ToString();
            gemData.cardIncrementValue = gems;
            gemData.cardId = -2;
            infoQueue.Enqueue(gemData);
            // If both coins and gems are given, coinImage ends up with the gem sprite because it
            // is assigned second.
            coinImage.sprite = gemSprite;
        }
        foreach (KeyValuePair<string, string> entry in Id)
        {
            chestData info = new chestData();
            int newParsedInt = 0;
            // A key that fails to parse leaves the id at 0.
            int.TryParse(entry.Key, out newParsedInt);
            info.cardName = CharacterUIManager.Instance.GetCharacterName(newParsedInt);         
            info.cardIncrementValue = entry.Value;
            info.cardId = newParsedInt;
            info.elementType = CharacterUIManager.Instance.GetElementType(newParsedInt);
            if (info.elementType == ElementType.CHARACTER)
            {
                charUpgradeId = newParsedInt;
            }
            infoQueue.Enqueue(info);
        }
        setChestImage(chestType_);
        // After Start, the frozen animator is restarted and the first entry is revealed directly.
        if (isStartCalled)
        {
            numberOfCardsText.text = infoQueue.Count.ToString();
            openChestAnimator.speed = 1;
            showCardInfo();
        }
    }

    private void setChestSprite()
    {
        openChestImage.sprite = openChestImageSprite;
        closedChestImage.sprite = closedChestImageSprite;
    }

    public void OnScreenTouched()
    {
        if (!isStartCalled || !isDataReceived)
        {
            return;
        }
        StopCoroutine(resetOpenChestAnimatorSpeed());
        // In the looping rays state the current reveal has finished, so a touch moves to the next
        // entry at normal speed. In any other state the animation runs 100 times faster, and the
        // coroutine restores speed 1 once the loop state is reached.
        if (openChestAnimator.GetCurrentAnimatorStateInfo(0).IsName("open_chest_rays_loop"))
        {
            openChestAnimator.speed = 1;            
            showCardInfo(true);
        }
        else
        {
            openChestAnimator.speed = 100;            
            StartCoroutine(resetOpenChestAnimatorSpeed());
        }
    }

    /// <summary>
    /// Polls once per fixed update until the animator enters the rays loop.
    /// </summary>
    private IEnumerator resetOpenChestAnimatorSpeed()
    {     
        while (!openChestAnimator.GetCurrentAnimatorStateInfo(0).IsName("open_chest_rays_loop"))
        {
            yield return waitForFixedUpdate;
        }
        openChestAnimator.speed = 1;
    }

    /// <summary>
    /// Loads the closed and open sprites for the chest type. Before Start they are only stored, and
    /// Start applies them through setChestSprite.
    /// </summary>
    public void setChestImage(NordaVel.Structs.EChestType chestType_)
    {
        closedChestImageSprite = Util.getchestBoxImg(chestType_, string.Empty);
        openChestImageSprite = Util.getchestBoxImg(chestType_, "open");
        if (isStartCalled)
        {
            setChestSprite();
        }
    }

    /// <summary>
    /// Reveals the next queued entry, or ends the sequence when the queue is empty.
    /// </summary>
    private void showCardInfo(bool isScreenTouched = false)
    {
        setChestSprite();
        particalGo.SetActive(false);
        if (infoQueue.Count > 0)
        {
            chestData currentStruct = infoQueue.Dequeue();
            currentChestData = currentStruct;
            cardNameText.text = currentStruct.cardName;
            valueIncremented.text = "+ " + currentStruct.cardIncrementValue;
            // Coin and gem entries show the balance box and hide the XP slider. Card entries
            // instead show the card's current and target XP.
            if (currentStruct.cardId == -1 || currentStruct.cardId == -2)
            {
                coinInfoParentObj.SetActive(true);
                xpSlider.gameObject.SetActive(false);
                cardImage.sprite = currentStruct.cardId == -1 ? coinSprite : gemSprite;
                cardValueText.text = currentStruct.cardFinalValue;
            }
            else
            {
                coinInfoParentObj.SetActive(false);
                xpSlider.gameObject.SetActive(true);
                int currentXp = CharacterUIManager.Instance.GetCharacterCurrentXP(currentStruct.cardId);
                int targetXp = CharacterUIManager.Instance.GetCharacterTargetXP(currentStruct.cardId);
                setXpText(currentXp, targetXp);
                cardImage.sprite = CharacterUIManager.Instance.GetCharacterImage(currentStruct.cardId);
            }
            // Shows the count left after this dequeue. For example, three queued entries display 2
            // during the first reveal.
            numberOfCardsText.text = infoQueue.Count.ToString();
            openChestAnimator.SetTrigger("trigger");

        }
        else
        {
            SubScreenPopUps.Instance.DisablePopUps();
            // The upgrade tutorial comes first. It runs when its controller exists, the
            // first-chest-open state is false and a CHARACTER card was received. Otherwise the
            // deck tutorial runs when its controller exists and charChangeId is not -1.
            if (MainApplication.mApp.deckCharUpgradeTutController != null && !CharacterUIManager.Instance.getFirstChestOpenState() && charUpgradeId > 0)
            {
                MainApplication.mApp.deckCharUpgradeTutController.Initialize(charUpgradeId);
                MainApplication.mApp.deckCharUpgradeTutController.gameObject.SetActive(true);
            }
            else if (MainApplication.mApp.deckTutController != null && charChangeId != -1)
            {
                MainApplication.mApp.deckTutController.Initialize(charChangeId);
                MainApplication.mApp.deckTutController.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Example: 30 of 50 XP shows 30/50 and a slider value of 0.6 with the not-full sprite, while
    /// 50 of 50 gives 1 and the full sprite.
    /// </summary>
    private void setXpText(int currentXp, int targetXp)
    {
        if (isStartCalled)
        {
            xpText.text = currentXp.ToString() + "/" + targetXp;
            xpSlider.value = (float)currentXp / (float)targetXp;
            Image pb = xpSlider.fillRect.GetComponent<Image>();
            if (xpSlider.value >= 1)
            {
                pb.sprite = fullXpSliderSprite;
            }
            else
            {
                pb.sprite = notFullXpSliderSprite;
            }
        }
    }

    /// <summary>
    /// Rebind returns the animator to its default state each time the popup is shown again. On the
    /// first enable the animator is not cached yet, because Start has not run.
    /// </summary>
    void OnEnable()
    {
        AudioManager.getInstance().playChesOpenAnimSound(1);
        if (openChestAnimator != null)
        {
            openChestAnimator.Rebind();
        }
    }

    /// <summary>
    /// Sounds play only at normal speed, so fast-forwarded reveals stay silent. Coins and gems play
    /// sound 2. After that, spells play 5, card ids above 4 play 4 and everything else plays 3, so
    /// coin and gem entries also reach this second choice.
    /// </summary>
    private void PlayAnimationSound()
    {
        if (openChestAnimator.speed == 1)
        {
            if (currentChestData.cardId == -1 || currentChestData.cardId == -2)
            {
                AudioManager.getInstance().playChesOpenAnimSound(2);
            }
            if (currentChestData.elementType == ElementType.SPELL && openChestAnimator.speed == 1)
            {
                AudioManager.getInstance().playChesOpenAnimSound(5);
            }
            else if (currentChestData.cardId > 4 && openChestAnimator.speed == 1)
            {
                AudioManager.getInstance().playChesOpenAnimSound(4);
            }
            else if (openChestAnimator.speed == 1)
            {
                AudioManager.getInstance().playChesOpenAnimSound(3);
            }
        }
        // The new-card check runs at any speed.
        activateParticalEffect();
    }

    /// <summary>
    /// Treats the card as newly obtained when current XP minus this increment is zero and the card
    /// is level 1. For example, current XP 10 with increment 10 at level 1 shows the particles and
    /// sets a PlayerPrefs flag that refreshes the deck or spell icon.
    /// </summary>
    public void activateParticalEffect()
    {
       int intialXp = System.Convert.ToInt32(CharacterUIManager.Instance.GetCharacterCurrentXP(currentChestData.cardId));
       int incrementXp = System.Convert.ToInt32(currentChestData.cardIncrementValue);

       if ((intialXp - incrementXp == 0) && CharacterUIManager.Instance.GetCharacterLevel(currentChestData.cardId) == 1)
       {
            particalGo.SetActive(true);
            if (currentChestData.elementType == ElementType.CHARACTER)
            {
                PlayerPrefs.SetString("GotNewChar", "true");
                MainApplication.mApp.UpdateIconDeck();
            }
            else if (currentChestData.elementType == ElementType.SPELL)
            {
                 PlayerPrefs.SetString("GotNewSpell", "true");
                 MainApplication.mApp.UpdateIconSpell();
            }
            StartCoroutine(particalGo.transform.GetChild(0).GetComponent<ParicalAnimation>().playAnimation1(2f));
       }

    }  

}
