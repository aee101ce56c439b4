/*
 * Stacks six rows of character cards vertically, one row per hand type, and fills each row with a
 * character id list from the character UI manager. setData either fills every row and then
 * re-stacks them by height, or refills a single row chosen by hand type without re-stacking. Each
 * row is a CardCollectionElement reached through the cardSet array, and
 * deactivateCardCollectionInfo forwards to every row.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardCollection : MonoBehaviour
{
    /// <summary>
    /// Rows are in fixed order by index, as setData indexes them: 0 trail, 1 pure sequence, 2
    /// sequence, 3 colour, 4 pair, 5 high card. setData needs at least six entries, and each one
    /// needs a RectTransform and a CardCollectionElement.
    /// </summary>
    public GameObject[] cardSet;

    /// <summary>
    /// Sum of the row heights from the last resizeElementObject call, rebuilt from zero each time.
    /// </summary>
    private float gameObjectHeight;

    private void setAnchor()
    {
    }

    /// <summary>
    /// Places each row directly below the previous one and grows this object to fit. Row i+1 gets y
    /// = -(-y_i + h_i) = y_i - h_i and keeps its x. For example, row 0 at y 0 with height 300 puts
    /// row 1 at -300, and a row 1 of height 250 then puts row 2 at -550. Rows are placed in order,
    /// so each placement uses the already updated position of the row above.
    /// </summary>
    private void resizeElementObject()
    {
        gameObjectHeight = 0f;
        for (int index = 0; index < cardSet.Length; index++)
        {
            if (index + 1 < cardSet.Length)
            {
                cardSet[index + 1].GetComponent<RectTransform>().anchoredPosition = new Vector2(cardSet[index + 1].GetComponent<RectTransform>().anchoredPosition.x, -(-cardSet[index].GetComponent<RectTransform>().anchoredPosition.y + cardSet[index].GetComponent<RectTransform>().rect.height));
            }
            gameObjectHeight += cardSet[index].GetComponent<RectTransform>().rect.height;
        }
        RectTransform myRectTransform = gameObject.GetComponent<RectTransform>();
        // Height is the total of the row heights plus 200, so rows of only 300 and 250 would give
        // 750. Width is kept.
        myRectTransform.sizeDelta = new Vector2(myRectTransform.sizeDelta.x, (gameObjectHeight + 200));
    }

    /// <summary>
    /// The default, Nothing, refills all six rows and re-stacks them. Any other listed hand type
    /// refills only its own row, so positions and the container height are not recomputed after a
    /// single-row refill. Hand types not listed here do nothing.
    /// </summary>
    public void setData(NordaVel.Helpers.HandType handtype = NordaVel.Helpers.HandType.Nothing)
    {
        switch (handtype)
        {
            case NordaVel.Helpers.HandType.Nothing:
                {
                    cardSet[0].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.trailCharIdList);
                    cardSet[1].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.pureSequenceCharIdList);
                    cardSet[2].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.sequenceCharIdList);
                    cardSet[3].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.coloueCharIdList);
                    cardSet[4].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.pairCharIdList);
                    cardSet[5].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.highcardCharIdList);
                    // Runs after all rows are filled, because each row resizes itself inside
                    // instantiateCardElement and the stacking reads those new heights.
                    resizeElementObject();
                }
                break;
            case NordaVel.Helpers.HandType.HighCard:
                {
                    cardSet[5].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.highcardCharIdList);
                }
                break;
            case NordaVel.Helpers.HandType.Pair:
                {
                    cardSet[4].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.pairCharIdList);
                }
                break;
            case NordaVel.Helpers.HandType.Color:
                {
                    cardSet[3].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.coloueCharIdList);
                }
                break;
            case NordaVel.Helpers.HandType.Sequence:
                {
                    cardSet[2].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.sequenceCharIdList);
                }
                break;
            case NordaVel.Helpers.HandType.PureSequence:
                {
                    cardSet[1].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.pureSequenceCharIdList);
                }
                break;
            case NordaVel.Helpers.HandType.Trail:
                {
                    cardSet[0].GetComponent<CardCollectionElement>().instantiateCardElement(NordaVel.Game.CharacterUIManager.Instance.trailCharIdList);
                }
                break;
        }
    }

    public void deactivateCardCollectionInfo()
    {
        // Every entry in cardSet must carry a CardCollectionElement.
        foreach (GameObject go in cardSet)
        {
            go.GetComponent<CardCollectionElement>().deactivateInfo();
        }
    }
}
