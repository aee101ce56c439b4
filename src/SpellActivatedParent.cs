/*
 * Routes active-spell display to slot arrays for three lanes on each side. activateSpell maps a
 * lane id to the left, center or right array, swapping lanes 1 and 3 when the camera angle is not
 * 0, and fills the first empty slot there. Destroying a card clears every matching slot on both
 * sides, while timer updates search only the local player's arrays. clearAll empties all six
 * arrays, but only after Start has run.
 */
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Helpers;
using NordaVel.Game;
using NordaVel.ThirdPartyHandler;

public class SpellActivatedParent : MonoBehaviour
{
    public SpellActivateUI[] centerSpellActivateScript, leftSpellActivateScript, rightSpellActivateScript;
    public SpellActivateUI[] opponentcenterSpellActivateScript, opponentleftSpellActivateScript, opponentrightSpellActivateScript;

    public bool isStartCalled { get; private set; }

    void Start()
    {
        isStartCalled = true;
    }

    /// <summary>
    /// Fills the first empty slot in array order. If every slot is full, the spell is not shown.
    /// </summary>
    void setSpellActivated(SpellActivateUI[] spellActivateUI_, Sprite sprite_, int startTime_, int simulateDt_, string cardId_)
    {
        foreach (SpellActivateUI item in spellActivateUI_)
        {
            if (item.isSlotEmpty)
            {
                // simulateDt_ is passed on as the slot's deployTime.
                activateSpell(sprite_, startTime_, simulateDt_, cardId_, item);
                break;
            }
        }
    }

    public void activateSpell(Sprite sprite_, int startTime_, int laneId_, int simulateDt_, string cardId_, bool isMe_)
    {
        // With any non-zero camera angle, lanes 1 and 3 swap and lane 2 stays. For example, lane 1
        // becomes 3 and lands in the left array.
        if (NordaVelViewController.getInstance().game_.cameraAngle != 0)
        {
            if (laneId_ == 1)
            {
                laneId_ = 3;
            }
            else if (laneId_ == 3)
            {
                laneId_ = 1;
            }
        }

        // After the swap, lane 1 goes to the right array, lane 2 to the center, and any other
        // value to the left, on both sides.
        if (isMe_)
        {
            if (laneId_ == 1)
            {
                setSpellActivated(rightSpellActivateScript, sprite_, startTime_, simulateDt_, cardId_);
            }
            else if (laneId_ == 2)
            {
                setSpellActivated(centerSpellActivateScript, sprite_, startTime_, simulateDt_, cardId_);
            }
            else
            {
                setSpellActivated(leftSpellActivateScript, sprite_, startTime_, simulateDt_, cardId_);
            }
        }
        else
        {

            if (laneId_ == 1)
            {
                setSpellActivated(opponentrightSpellActivateScript, sprite_, startTime_, simulateDt_, cardId_);
            }
            else if (laneId_ == 2)
            {
                setSpellActivated(opponentcenterSpellActivateScript, sprite_, startTime_, simulateDt_, cardId_);
            }
            else
            {
                setSpellActivated(opponentleftSpellActivateScript, sprite_, startTime_, simulateDt_, cardId_);
            }
        }
    }

    /// <summary>
    /// Private overload that only forwards to the chosen slot; the public overload adds lane and
    /// side.
    /// </summary>
    void activateSpell(Sprite sprite_, int startTime_, int simulateDt_, string cardId_, SpellActivateUI spellActiveteUIScript)
    {
        spellActiveteUIScript.spellActivated(sprite_, startTime_, simulateDt_, cardId_);
    }

    /// <summary>
    /// Clears every slot holding this id on either side, not just the first.
    /// </summary>
    public void spellDestroyed(string cardId_)
    {
        foreach (SpellActivateUI item in rightSpellActivateScript)
        {
            if (item.isMyCardId(cardId_))
            {
                item.spellDestroyed();
            }
        }

        foreach (SpellActivateUI item in leftSpellActivateScript)
        {
            if (item.isMyCardId(cardId_))
            {
                item.spellDestroyed();
            }
        }

        foreach (SpellActivateUI item in centerSpellActivateScript)
        {
            if (item.isMyCardId(cardId_))
            {
                item.spellDestroyed();
            }
        }

        foreach (SpellActivateUI item in opponentrightSpellActivateScript)
        {
            if (item.isMyCardId(cardId_))
            {
                item.spellDestroyed();
            }
        }

        foreach (SpellActivateUI item in opponentcenterSpellActivateScript)
        {
            if (item.isMyCardId(cardId_))
            {
                item.spellDestroyed();
            }
        }

        foreach (SpellActivateUI item in opponentleftSpellActivateScript)
        {
            if (item.isMyCardId(cardId_))
            {
                item.spellDestroyed();
            }
        }
    }

    /// <summary>
    /// Only the local player's slots are searched, so opponent timers are not updated here, and an
    /// unknown id does nothing.
    /// </summary>
    public void updateDeployTimer(float timeRemaining_, string cardId_)
    {
        SpellActivateUI spellActivateUIScript = getSpellActivateUIScript(cardId_);
        if (spellActivateUIScript != null)
        {
            spellActivateUIScript.updateDeployTimer(timeRemaining_);
        }
    }

    /// <summary>
    /// Returns the first match, searching right, then left, then center.
    /// </summary>
    SpellActivateUI getSpellActivateUIScript(string cardId_)
    {
        foreach (SpellActivateUI item in rightSpellActivateScript)
        {
            if (item.isMyCardId(cardId_))
            {
                return item;
            }
        }

        foreach (SpellActivateUI item in leftSpellActivateScript)
        {
            if (item.isMyCardId(cardId_))
            {
                return item;
            }
        }

        foreach (SpellActivateUI item in centerSpellActivateScript)
        {
            if (item.isMyCardId(cardId_))
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Calls made before Start has run are ignored.
    /// </summary>
    public void clearAll()
    {
        if (isStartCalled)
        {
            foreach (SpellActivateUI item in rightSpellActivateScript)
            {
                item.spellDestroyed();
            }

            foreach (SpellActivateUI item in leftSpellActivateScript)
            {
                item.spellDestroyed();
            }

            foreach (SpellActivateUI item in centerSpellActivateScript)
            {
                item.spellDestroyed();
            }

            foreach (SpellActivateUI item in opponentrightSpellActivateScript)
            {
                item.spellDestroyed();
            }

            foreach (SpellActivateUI item in opponentcenterSpellActivateScript)
            {
                item.spellDestroyed();
            }

            foreach (SpellActivateUI item in opponentleftSpellActivateScript)
            {
                item.spellDestroyed();
            }
        }
    }
}
