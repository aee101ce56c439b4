/*
 * Shows one group of character cards in a grid and keeps its own height matched to the number of
 * grid rows. instantiateCardElement hides every existing card object, then reuses them in order
 * for each id that GetCharacterState reports as false, cloning cardPrefab when it runs out, and
 * finally resizes from the grid's child count. A dictionary from character id to card script lets
 * updateCharElement refresh a single card by id. The class also toggles per-card change animations
 * and hides per-card info panels.
 */
using UnityEngine;
using UnityEngine.UI;
using libjingleCSharp.Source.talk_base;
using NordaVel.Structs;
using System.Collections.Generic;

public class CardCollectionElement : MonoBehaviour
{
    private int characterId;
    public GameObject cardPrefab;
    public GameObject cardParentGrid;
    public GameObject header;
    /// <summary>
    /// Filled by instantiateCardElement, which keeps only the first script seen for an id. Entries
    /// are not removed when cards are hidden or reused, so an id can still map to a slot that now
    /// shows another id.
    /// </summary>
    private Dictionary<int, CardElementScript> m_mapCharIdScript;

    private void Awake()
    {
        // Created in Awake so the map is ready before any refill; OnDestroy empties it.
        m_mapCharIdScript = new Dictionary<int, CardElementScript>();
    }

    private void Start()
    {
        if (NordaVel.Game.CharacterUIManager.Instance != null)
        {
        }
    }

    private void OnDestroy()
    {
        m_mapCharIdScript.Clear();
    }
    /// <summary>
    /// Event handler: takes the character id from e.data_, fetches that character's details from
    /// the manager and passes them to updateCharElement.
    /// </summary>
    private void updatelayOut(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs<int> e)
    {
        updateCharElement(e.data_, NordaVel.Game.CharacterUIManager.Instance.GetcharcterDataObject(e.data_));
    }
    /// <summary>
    /// Ids with no card in the map are ignored; otherwise the mapped card is set again from
    /// data.m_charID.
    /// </summary>
    private void updateCharElement(int id, NordaVelCharacterDetailsStruct data)
    {
        CardElementScript cardElementScript;
        if (m_mapCharIdScript.TryGetValue(id, out cardElementScript))
        {
            cardElementScript.setData(data.m_charID);
        }
    }

    /// <summary>
    /// Switches each grid child between change mode and normal mode. Its rotation tween runs only
    /// in change mode, and its glow image is shown only in change mode, with the glow alpha tween's
    /// factor reset to 0. Leaving change mode also closes an open notification popup. Children
    /// without a CardElementScript or a glow image only get the rotation toggle.
    /// </summary>
    public void setChangeDefalutCharAnimation(bool isAnimationEnable_)
    {
        foreach (Transform child in cardParentGrid.transform)
        {
            TweenRotation tween = child.GetComponent<TweenRotation>();
            if (tween != null)
            {
                tween.enabled = isAnimationEnable_;
            }
            CardElementScript cardElementScriptObj = child.GetComponent<CardElementScript>();
            if (cardElementScriptObj != null && cardElementScriptObj.glowAnimationImage != null)
            {
                TweenCanavasAlpha tweenCanavasAlpha = cardElementScriptObj.glowAnimationImage.GetComponent<TweenCanavasAlpha>();
                if (tweenCanavasAlpha != null)
                {
                    tweenCanavasAlpha.tweenFactor = 0f;
                }
                cardElementScriptObj.glowAnimationImage.SetActive(isAnimationEnable_);
                if (!isAnimationEnable_ && cardElementScriptObj.notificationPopup.activeSelf)
                {
                    cardElementScriptObj.notificationPopup.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// The order of idList sets the slot order: the n-th shown id uses the n-th grid child.
    /// </summary>
    public void instantiateCardElement(List<int> idList)
    {
        if (cardParentGrid.transform.childCount > 0)
        {
            foreach (Transform child in cardParentGrid.transform)
            {
                // Hides every card first so that leftovers from a longer earlier list stay hidden;
                // only the slots reused below are shown again.
                child.gameObject.SetActive(false);
            }
        }

        int i = 0;
        foreach (int id in idList)
        {
            // Only ids for which GetCharacterState returns false get a card. i counts just those
            // ids, so it always points at the next free slot.
            if (!NordaVel.Game.CharacterUIManager.Instance.GetCharacterState(id))
            {
                GameObject spawnObject = null;
                // Existing children are reused before any clone is made. For example, 3 children
                // and 5 qualifying ids reuse slots 0 to 2 and clone two new cards.
                if (i >= cardParentGrid.transform.childCount)
                {
                    spawnObject = Instantiate(cardPrefab) as GameObject;
                    spawnObject.transform.SetParent(cardParentGrid.transform);
                }
                else
                {
                    spawnObject = cardParentGrid.transform.GetChild(i).gameObject;
                }
                spawnObject.name = "cardDeck" + id;

                // Reparenting keeps the world scale, which can change the local scale, so the
                // local scale is reset to 1.
                spawnObject.transform.localScale = new Vector3(1f, 1f, 1f);

                CardElementScript cardElementScript = spawnObject.GetComponent<CardElementScript>();
                cardElementScript.setData(id);

                if (!m_mapCharIdScript.ContainsKey(id))
                {
                    m_mapCharIdScript.Add(id, cardElementScript);
                }

                spawnObject.SetActive(true);
                
                cardParentGrid.GetComponent<GridLayoutGroup>().enabled = true;
                i++;
            }
        }
        // Sizing counts every grid child, including hidden ones.
        setSize();
    }

    private void setSize()
    {
        int r = getRowCount(cardParentGrid.transform.childCount, cardParentGrid.transform);
        //increase table height on basis of rowcount.
        GridLayoutGroup cardParentGridLayoutGroup = cardParentGrid.GetComponent<GridLayoutGroup>();

        RectTransform myRectTransform = gameObject.GetComponent<RectTransform>();
        // Height is rows × (cell height + 5) plus the header height. For example, 7 children, 3
        // per row, 200-high cells and an 80-high header give 3 × 205 + 80 = 695.
        myRectTransform.sizeDelta = new Vector2(myRectTransform.sizeDelta.x, (r * (5 + cardParentGridLayoutGroup.cellSize.y) + header.GetComponent<RectTransform>().rect.height));
    }

    /// <summary>
    /// Ceiling division of elementCount by the grid's constraintCount: 6 with 3 gives 2 and 7 with
    /// 3 gives 3, while zero or fewer gives 0. The grid needs a positive constraintCount.
    /// </summary>
    private int getRowCount(int elementCount, Transform trans)
    {
        if (elementCount <= 0)
        {
            return 0;
        }

        int r = 0;
        if (elementCount % trans.GetComponent<GridLayoutGroup>().constraintCount == 0)
        {
            r = elementCount / trans.GetComponent<GridLayoutGroup>().constraintCount;
        }
        else
        {
            r = (elementCount / trans.GetComponent<GridLayoutGroup>().constraintCount) + 1;
        }
        return r;
    }
    public void deactivateInfo()
    {
        // Covers hidden cards too, so every grid child must have a CardElementScript.
        for (int i = 0; i < cardParentGrid.transform.childCount; i++)
        {
            cardParentGrid.transform.GetChild(i).GetComponent<CardElementScript>().deactivateInfo();
        }
    }
}
