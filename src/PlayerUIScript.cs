/*
 * Represents one selectable card in the player's hand. setPlayerInfo stores the card index and
 * sets the card's texture through the child RawImage's SpriteSheetScript. A click toggles
 * selection, limited to three selected cards and excluding GamePlayUI's default card. During the
 * tutorial, only the card the tutorial asks for can be selected. Each selection change updates the
 * highlight and notifies GamePlayUI.
 */
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.ThirdPartyHandler;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUIScript : MonoBehaviour
{
    public RawImage playerToSpawnImage;
    /// <summary>
    /// Found in Awake as the first Text among the children; setCardAvailableCount writes into it.
    /// </summary>
    Text timeTakenText;
    int powerTakenToSpawn;
    public Image dummySprite;
    public Image dullImage;
    public GameObject SelectedObj;

    /// <summary>
    /// Set in Awake, not Start, together with the Toggle and Text lookups.
    /// </summary>
    public bool isStartCalled = false;

    /// <summary>
    /// INFO related to my player present in this profile
    /// </summary>
    public playerInfo infoPresent { get; private set; }
    public bool isReadyToSpawn { get; private set; }
    public bool isPlayerSelected { get; set; }

    public Toggle m_Toggle { get; private set; }

    public int m_CardIndex { get; private set; }

    /// <summary>
    /// Looks up the RawImage at call time and overwrites the inspector value. If none is found, the
    /// texture is left as is.
    /// </summary>
    public void setPlayerInfo(int cardIndex_)
    {
        m_CardIndex = cardIndex_;
        playerToSpawnImage = GetComponentInChildren<RawImage>();
        if (playerToSpawnImage != null)
        {
            playerToSpawnImage.GetComponent<SpriteSheetScript>().setCardTexture(cardIndex_);
        }
    }

    public void setCardAvailableCount(int count_)
    {
        timeTakenText.text = count_.ToString();
    }

    void Awake()
    {
        isStartCalled = true;
        m_Toggle = GetComponent<Toggle>();
        timeTakenText = GetComponentInChildren<Text>();
    }

    public void updatePlayerToSpawnImage(int powerRequiredToSpawn_)
    {
    }

    /// <summary>
    /// Only an alpha of exactly 1 hides the dull overlay; any other value, such as 0.5, shows it.
    /// </summary>
    void changeAlpha(float finalAlpha)
    {
        if (finalAlpha == 1)
        {
            dullImage.gameObject.SetActive(false);
        }
        else
        {
            dullImage.gameObject.SetActive(true);
        }
    }

    public void onValueChange(bool isActive)
    {
    }

    /// <summary>
    /// Outside the tutorial, clicks count only once GamePlayUI's start time is called. A selected
    /// card is deselected. An unselected card is selected if fewer than three are selected and it
    /// is not the default card; with three already selected, a click on a fourth does nothing.
    /// </summary>
    public void OnMouseDown()
    {
        if (!GameManager.Instance.isTutorialActivated())
        {
            if (GamePlayUI.Instance.isStartTimeCalled)
            {
                if (isPlayerSelected)
                {
                    setCharacterSelected(false);
                }
                else
                {
                    if (GamePlayUI.Instance.getNumberOfSelectedCards() < 3 && m_CardIndex != GamePlayUI.Instance.defaultCardIndex)
                    {
                        setCharacterSelected(true);
                    }
                }
            }
        }
        else
        {
            // In the tutorial a card can only be selected here, never deselected, and only when it
            // matches the tutorial's target index.
            if (NordaVelViewController.Instance != null)
            {
                if (GamePlayUI.Instance.getToBeSelectCardIndexTutorial() == m_CardIndex)
                {
                    if (GamePlayUI.Instance.getNumberOfSelectedCards() < 3 && m_CardIndex != GamePlayUI.Instance.defaultCardIndex)
                    {
                        setCharacterSelected(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Selecting also plays the card-selected sound. GamePlayUI.setCardSelected runs in both
    /// branches.
    /// </summary>
    public void setCharacterSelected(bool isSelected_)
    {
        if (isSelected_)
        {
            isPlayerSelected = true;
            SelectedObj.SetActive(true);
            AudioManager.getInstance().playCardSelected();
        }
        else
        {
            SelectedObj.SetActive(false);
            isPlayerSelected = false;
        }
        GamePlayUI.Instance.setCardSelected();
    }

    private void setImageColor(Color color_)
    {
        // The current color is read but replaced whole, so alpha also comes from color_.
        Color nextColor = playerToSpawnImage.color;
        nextColor = color_;
        playerToSpawnImage.color = nextColor;
    }

    public void OnEndDrag()
    {
    }

    /// <summary>
    /// Hides the count's parent and the card image while dragged, and restores both otherwise.
    /// </summary>
    void OnImageDraged(bool isDragged_)
    {
        if (isDragged_)
        {
            timeTakenText.transform.parent.gameObject.SetActive(false);
            playerToSpawnImage.gameObject.SetActive(false);
        }
        else
        {
            timeTakenText.transform.parent.gameObject.SetActive(true);
            playerToSpawnImage.gameObject.SetActive(true);
        }
    }

    public void OnDrag()
    {
    }

    /// <summary>
    /// Casts a ray from the main camera through the mouse and returns the Building on a hit tagged
    /// "building", or null.
    /// </summary>
    Building getBuildingTouched()
    {
        RaycastHit hit;
        hit = new RaycastHit();

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider.gameObject.CompareTag("building"))
            {
                Building buildingTouched = hit.collider.gameObject.GetComponent<Building>();
                if (buildingTouched != null)
                {
                    return buildingTouched;
                }
            }
        }
        return null;
    }

}
