/*
 * Fills the chest screen: the free and crown chests at once, then, after a one-second pause, each
 * winner slot from the server data. For a slot marked for animation, a chest sprite flies into the
 * slot before the slot element is filled. Server slot keys are 1-based and index winChests and
 * animationObj together, so key 1 uses index 0 of both. It also routes an open-chest reply to the
 * matching element and the reward popup, and its slot queries tell chestElement whether another
 * chest is unlocking and whether to show the unlock popup.
 */
using Analytics;
using UnityEngine;
using NordaVel.Structs;
using NordaVel.Game;
using System.Collections.Generic;
using NordaVel.NetworkInterface;
using System.Collections;
using NordaVel.Utils;
using NordaVel.Helpers;
using UnityEngine.UI;
using NordaVel.ThirdPartyHandler;

public class ChestBoxes : MonoBehaviour
{
    public GameObject freeChest;
    public GameObject crownChest;
    public GameObject[] winChests;
    public GameObject startNowPanel, chestUnlockPopup;
    public GameObject[] animationObj;
    /// <summary>
    /// Cached copy of CharacterUIManager's unlock state; it is read again from the manager before
    /// each use.
    /// </summary>
    bool chestUnlockState = false;

    //************************ Start: MonoBehaviour implementations ************************//

    // Use this for initialization
    void Start()
    {

    }

    //************************ Public method ************************//
    public IEnumerator setChest(ChestInfoTaskData data)
    {
        // Runs as a coroutine, and these two calls come before the first yield, so the free and
        // crown chests appear at once while winner slots wait.
        freeChest.GetComponent<FreeChestElement>().setFreeChest(data.m_freeChestData, data.chestMapData);
        crownChest.GetComponent<CrownChestElement>().setCrownChest(data.m_crownChestData, data.chestMapData);
        // Declared outside the loop, so a slot whose tweens set no duration waits with the
        // previous slot's value, or 0 for the first slot.
        float animationDuration = 0;

        yield return new WaitForSeconds(1f);

        foreach (KeyValuePair<int, ChestSlot> chestData in data.m_gameWinChestData)
        {
            int slotNumber = chestData.Key;

            if (chestData.Value.isAnimationRequired)
            {
                if (slotNumber <= winChests.Length)
                {
                    animationObj[slotNumber - 1].transform.GetComponentInChildren<Image>().sprite = Util.getchestBoxImg(chestData.Value.GetChestType(), string.Empty);
                    animationObj[slotNumber - 1].SetActive(true);
                    animationObj[slotNumber - 1].transform.parent.gameObject.SetActive(true);
                    // The target is the first child of the slot's lockedChest, so the flying
                    // sprite lands where the locked chest is drawn.
                    float pos_x = winChests[slotNumber - 1].transform.Find("lockedChest").GetChild(0).GetComponent<RectTransform>().position.x;
                    float pos_y = winChests[slotNumber - 1].transform.Find("lockedChest").GetChild(0).GetComponent<RectTransform>().position.y;
                     TweenPositionY[] tweenBox_GY = animationObj[slotNumber - 1].GetComponents<TweenPositionY>();
                     TweenPositionX[] tweenBox_GX = animationObj[slotNumber - 1].GetComponents<TweenPositionX>();
                     TweenScale[] tweenBox_S = animationObj[slotNumber - 1].GetComponents<TweenScale>();
					chestUnlockState = CharacterUIManager.Instance.getUnlockState ();
                    // One-time intro path, taken only when the pref reads "true", the slot is 1
                    // and the unlock state is off; setting the pref to "false" below keeps it from
                    // running again.
                    if (PlayerPrefs.GetString("FirstWinChest") == "true" && slotNumber == 1 && !chestUnlockState)
                    {
                        // Only tweens in group 1 are played, and the duration is taken from the
                        // last matching Y tween.
                        for (int i = 0; i < tweenBox_GY.Length; i++)
                        {
                            if (tweenBox_GY[i].tweenGroup == 1)
                            {
								tweenBox_GY[i].from = animationObj[slotNumber - 1].transform.position.y;
								tweenBox_GY[i].to = pos_y;
                                tweenBox_GY[i].PlayForward();
                                animationDuration = tweenBox_GY[i].duration;
                            }
                        }
                        for (int i = 0; i < tweenBox_GX.Length; i++)
                        {
                            if (tweenBox_GX[i].tweenGroup == 1)
                            {
								tweenBox_GX[i].from = animationObj[slotNumber - 1].transform.position.x;
								tweenBox_GX[i].to = pos_x;
                                tweenBox_GX[i].PlayForward();
                            }
                        }
                        for (int i = 0; i < tweenBox_S.Length; i++)
                        {
                            if (tweenBox_S[i].tweenGroup == 1)
                            {
                                tweenBox_S[i].PlayForward();
                            }
                        }
                        TweenRotation tweenBox_R = animationObj[slotNumber-1].GetComponent<TweenRotation>();
                        if(tweenBox_R != null)
                        {
                            tweenBox_R.PlayForward();
                        }                      
                        PlayerPrefs.SetString("FirstWinChest", "false");                       
                        // Particles start partway through the flight: with a 2 s tween they appear
                        // after 0.6 s and run for 0.8 s, and the slot is filled after a further 2
                        // s, 2.6 s in all.
                        yield return new WaitForSeconds(animationDuration * 0.3f);
                        GameObject tempGo = animationObj[slotNumber - 1].transform.GetChild(0).gameObject;
                        tempGo.SetActive(true);
                        StartCoroutine(tempGo.transform.GetChild(0).GetComponent<ParicalAnimation>().playAnimation2(animationDuration * 0.4f));
                    }
                    else
                    {
                        TweenPositionY tweenBoxGY = animationObj[slotNumber - 1].GetComponent<TweenPositionY>();
                        tweenBoxGY.from = animationObj[slotNumber - 1].transform.position.y;
                        tweenBoxGY.to = pos_y;
                        tweenBoxGY.PlayForward();
                        animationDuration = tweenBoxGY.duration;
                        TweenPositionX tweenBoxGX = animationObj[slotNumber - 1].GetComponent<TweenPositionX>();
                        tweenBoxGX.from = animationObj[slotNumber - 1].transform.position.x;
                        tweenBoxGX.to = pos_x;
                        tweenBoxGX.PlayForward();
                        animationObj[slotNumber - 1].GetComponent<TweenScale>().PlayForward();
                    }

                    // Cleared so a later call with the same data fills the slot without replaying
                    // the flight.
                    chestData.Value.isAnimationRequired = false;

                    yield return new WaitForSeconds(animationDuration);
                    winChests[slotNumber - 1].GetComponent<chestElement>().setWinChests(chestData.Value, data.chestMapData);
                }
            }
            else
            {
                if (slotNumber <= winChests.Length)
                    winChests[slotNumber - 1].GetComponent<chestElement>().setWinChests(chestData.Value, data.chestMapData);
            }
        }
        // Checked after every slot is filled, so the popup reflects the new states.
        setChestUnlocked();
    }

    public void onTweenFinish(GameObject partical)
    {
        // Shows the given object and plays the first animation on the ParicalAnimation of its
        // first child, with 2 as the argument.
        partical.SetActive(true);
        StartCoroutine(partical.transform.GetChild(0).GetComponent<ParicalAnimation>().playAnimation1(2));
    }


    public void OpenChestReceievedPanel(OpenChestTaskData data)
    {
		if(data.slotType != ESlotType.eSlotTypeInapp && data.slotType != ESlotType.eSlotTypeOffer )
		{

			Dictionary<string ,string> charactorCount = new Dictionary<string ,string>();
			foreach( CardCharacter x in data.charactor)
			{
				// Dictionary.Add throws if two cards share an id.
				charactorCount.Add(x.cardId , x.cardCount);
			}
			// Wooden is the default; a slot type that matches none of the branches below keeps it
			// unless the tournament check replaces it.
			EChestType chesttype = EChestType.eChestTypeWooden;
			if (data.slotType == ESlotType.eSlotTypeCrown)
			{
				crownChest.GetComponent<CrownChestElement>().OpenChestReceieved(data);
				chesttype = EChestType.eChestTypeCrown;
			}
			else if((int)data.slotType == 0)
			{
				// A slot type with value 0 is sent to the free chest element.
				freeChest.GetComponent<FreeChestElement>().OpenChestReceieved(data);
				chesttype = EChestType.eChestTypeWooden;
			}
			else if(data.slotType == ESlotType.eSlotTypeWinner)
			{
				// slotId is 1-based here too, and the chest type is read from that element so the
				// popup can use it.
				winChests[data.slotId-1].GetComponent<chestElement>().OpenChestReceieved();
				chesttype = winChests[data.slotId-1].GetComponent<chestElement>().chestType;
			}

			// Tournament chests take their type from TournamentController when one exists;
			// otherwise the popup gets the type chosen above.
			if (data.slotType == ESlotType.eSlotTypeTournament && TournamentController.Instance != null) {
				SubScreenPopUps.Instance.OpenChest (data.coingained, data.gemsGained, charactorCount, TournamentController.Instance.m_chesType, data.newCharId);
			} else {
				SubScreenPopUps.Instance.OpenChest (data.coingained, data.gemsGained, charactorCount, chesttype, data.newCharId);
			}

		}
       
    }

    /// <summary>
    /// chestElement uses this to let only one chest unlock at a time.
    /// </summary>
    public bool isAnyChestUnlocking()
    {
        foreach (var chestObj in winChests)
        {
            if (chestObj.GetComponent<chestElement>().getchestState() == EChestState.eChestStateUnlocking)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true as soon as one slot with an active child is locked or empty; slots with no
    /// active child are skipped.
    /// </summary>
    bool isAllChestLocked()
    {
        foreach (var chestObj in winChests)
        {
            EChestState _state = chestObj.GetComponent<chestElement>().getchestState();
            if (getActiveState(chestObj))
            {
                if (_state == EChestState.eChestStateLocked  || _state == EChestState.eChestStateEmpty)
                    return true;
            }
        }
        return false;
    }

    bool getActiveState(GameObject chestObj)
    {
        // Stops one short of childCount, so the last child's active flag is never checked.
        for(int i = 0; i< chestObj.transform.childCount-1; i++)
        {
            if (chestObj.transform.GetChild(i).gameObject.activeSelf)
                return true;
        }
        return false;
    }
			  					

	
    /// <summary>
    /// Shows the unlock popup when a visible slot is locked or empty and CharacterUIManager reports
    /// the unlock state as off.
    /// </summary>
    private void setChestUnlocked()
    {
		if (isAllChestLocked()) {
			
			chestUnlockState = CharacterUIManager.Instance.getUnlockState ();
			chestUnlockPopup.SetActive (!chestUnlockState);

		}
    }
}
