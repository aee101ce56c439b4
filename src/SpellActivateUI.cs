/*
 * One slot showing an active spell: its image, a radial deploy timer and the card id it belongs
 * to. spellActivated fills an empty slot and shows it, and spellDestroyed empties and hides it.
 * isMyCardId lets SpellActivatedParent find the slot that holds a given card.
 */
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Helpers;
using NordaVel.Game;
using NordaVel.ThirdPartyHandler;

public class SpellActivateUI : MonoBehaviour
{
    public Image spellImage;
    public Image timerImage;

    int spellReadyToMoveTime;
    int deployTime;
    string cardId;

    public bool isSlotEmpty { get; private set; }
    public bool isStartCalled { get; private set; }

    /// <summary>
    /// Hides the slot and marks it empty. The timer image is taken from the first child, so the
    /// object needs at least one child.
    /// </summary>
    void Start()
    {
        spellImage = GetComponent<Image>();
        gameObject.SetActive(false);
        spellImage.enabled = true;
        isStartCalled = true;
        isSlotEmpty = true;
        timerImage = transform.GetChild(0).GetComponent<Image>();
    }

    public void spellActivated(Sprite spellSprite_, int startTime_, int deployTime_, string cardId_)
    {
        // A filled slot ignores new spells, so the caller has to pick an empty one.
        if (isSlotEmpty)
        {
            cardId = cardId_;
            isSlotEmpty = false;
            spellReadyToMoveTime = startTime_;
            deployTime = deployTime_;
            spellImage.sprite = spellSprite_;
            spellImage.overrideSprite = spellSprite_;
            gameObject.SetActive(true);
        }
    }

    public void spellDestroyed()
    {
        if (!isSlotEmpty)
        {
            cardId = string.Empty;
            isSlotEmpty = true;
            gameObject.SetActive(false);
            
        }
    }

    /// <summary>
    /// An empty stored id or an empty argument never matches, so cleared slots are never found by
    /// id.
    /// </summary>
    public bool isMyCardId(string cardIdToCompare_)
    {
        if (string.IsNullOrEmpty(cardId))
        {
            return false;
        }

        if (string.IsNullOrEmpty(cardIdToCompare_))
        {
            return false;
        }

        return string.Equals(cardIdToCompare_, cardId);
    }

    public void updateDeployTimer(float timeRemaining_)
    {
        timerImage.fillAmount = timeRemaining_;
    }

   /// <summary>
   /// Resets the timer to full whenever the slot is hidden, so the next spell starts at a fill of
   /// 1.
   /// </summary>
   void OnDisable()    {
        if (timerImage != null)
        {
            timerImage.fillAmount = 1f;
        }
    }
}
