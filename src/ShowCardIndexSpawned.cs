/*
 * Shows a row of card images and an optional combination name over a spawned unit. setInfo copies
 * the card indexes and redraws. setValueToUI does nothing until Start has run, so data given
 * earlier is applied in Start. keepEnable sets whether Start leaves the panel active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShowCardIndexSpawned : MonoBehaviour
{
    public SpriteSheetScript[] cardArray;
    public TextMesh combinationNameText;
    private List<int> cardIndexList;
    private string combinationName;
    private bool isActivated;

    public bool isStartCalled { get; private set; }

    void Start()
    {
        // Passing true also collects inactive children, so hidden cards can be shown again.
        cardArray = GetComponentsInChildren<SpriteSheetScript>(true);
        isStartCalled = true;
        setValueToUI();
        if (!isActivated)
        {
            gameObject.SetActive(false);
        }
    }

    /* Show combination name and card textures */
    public void setValueToUI()
    {
        if (!isStartCalled || cardIndexList == null || combinationNameText == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(combinationName))
        {
            combinationNameText.gameObject.SetActive(true);
            combinationNameText.text = combinationName;
        }
        else
        {
            // Without a combination name only the name text is hidden, and the cards below are
            // still filled.
            combinationNameText.gameObject.SetActive(false);
        }

        int counter = 0;
        // The first cards get one index each and the rest are hidden; indexes beyond the number of
        // cards are ignored.
        foreach (SpriteSheetScript card in cardArray)
        {
            if (counter < cardIndexList.Count)
            {
                card.gameObject.SetActive(true);
                card.setCardTexture(cardIndexList[counter]);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
            counter++;
        }
    }

    public void keepEnable(bool isEnable_)
    {
        isActivated = isEnable_;
    }

    public void setInfo(List<int> cardIndexList_, string combName_)
    {
        combinationName = combName_;
        // Indexes are copied into this list, so later changes to the caller's list do not affect
        // what is shown.
        if (cardIndexList == null)
        {
            cardIndexList = new List<int>();
        }
        cardIndexList.Clear();
        foreach (int cardIndex in cardIndexList_)
        {
            cardIndexList.Add(cardIndex);
        }
        setValueToUI();
    }

    private IEnumerator deactivateTimer()
    {
        yield return new WaitForSeconds(6f);
        gameObject.SetActive(false);
    }

    public void deactivateInfo()
    {
        gameObject.SetActive(false);
    }
}
