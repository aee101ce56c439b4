/*
 * One spell slot in the player's hand. setInfo fills it with a type, sprite and name and plays a
 * particle burst, while addSpell and spellUtilized raise and lower a count, with spellUtilized
 * also resetting the slot to empty. Dragging a filled slot moves a dummy sprite under the pointer
 * and highlights the building under it, or all buildings for a carpet bomb. Releasing forwards the
 * drop to that building or reports that no lane was chosen. m_Update shows the last spawned
 * element's sprite while the slot holds a mirror spell.
 */
using NordaVel.Game;
using NordaVel.ThirdPartyHandler;
using UnityEngine;
using UnityEngine.UI;

public class SpellitemUI : MonoBehaviour
{
    public SpellType spellType;
    public Image spellImage, dummySprite, deployTimerImage, mirrorCharacterSprite;
    public bool isPlayerSelected;
    public bool isSlotEmpty;
    public GameObject spellReceivedParticle;
    public Text spellNameText;
    public Sprite emptySpellSprite;
	public int spellIdSpawned;

    public Text countText;
    public Camera uiCamera;

    public bool isSpellSelected { get; private set; }

    public bool isStartCalled { get; private set; }
    /// <summary>
    /// Changed only by addSpell and spellUtilized; two addSpell calls followed by one spellUtilized
    /// leave 1.
    /// </summary>
    public int spellCount { get; private set; }

    /// <summary>
    /// Each child of the particle object that has an EllipsoidParticleEmitter emits once. Only
    /// overrideSprite is changed here, so the base sprite stays the empty one that spellUtilized
    /// restores.
    /// </summary>
    public void setInfo(SpellType spellType_, Sprite spellInfoSprite_, string displayName_)
    {
        spellReceivedParticle.SetActive(true);
        foreach (Transform item in spellReceivedParticle.transform)
        {
            EllipsoidParticleEmitter emitter = item.GetComponent<EllipsoidParticleEmitter>();
            if (emitter != null)
            {
                emitter.Emit();
            }
        }

        spellNameText.text = displayName_;
        spellType = spellType_;
        spellImage.overrideSprite = spellInfoSprite_;        
        spellImage.gameObject.SetActive(true);
        dummySprite.overrideSprite = spellInfoSprite_;
        isSlotEmpty = false;
    }

    public void addSpell()
    {
        spellCount += 1;
        countText.text = spellCount.ToString();
    }

    /// <summary>
    /// Lowers the count and empties the slot regardless of what remains; a count of 2 becomes 1,
    /// yet the slot still clears.
    /// </summary>
    public void spellUtilized()
    {
        spellCount -= 1;
        spellNameText.text = string.Empty;
        countText.text = spellCount.ToString();
        isSlotEmpty = true;
        spellImage.sprite = emptySpellSprite;
        spellImage.overrideSprite = emptySpellSprite;
        dummySprite.gameObject.SetActive(false);
        spellType = SpellType.NONE;
    }

    public void setSpellTimer(float spellTimer_)
    {
        deployTimerImage.fillAmount = spellTimer_;
    }

    /// <summary>
    /// The slot starts empty with the empty sprite visible.
    /// </summary>
    void Start()
    {
        isStartCalled = true;
        isSlotEmpty = true;
        spellImage.sprite = emptySpellSprite;
        spellImage.overrideSprite = emptySpellSprite;
        spellImage.gameObject.SetActive(true);
    }

	/// <summary>
	/// Not a Unity message, so the owner has to call it. With a mirror spell and a non-zero
	/// lastSpawnedElementId, it shows that element's sprite. An id of 0 or any other spell type
	/// hides the image and clears its sprite.
	/// </summary>
	public void m_Update()
	{
		if (spellType == SpellType.MIRROR) {
			if (GameManager.Instance.lastSpawnedElementId != 0) {
				if (!mirrorCharacterSprite.gameObject.activeSelf) {
					mirrorCharacterSprite.gameObject.SetActive (true);
				}

				mirrorCharacterSprite.sprite = GameManager.Instance.getPlayerInfoOfType(GameManager.Instance.lastSpawnedElementId, true).playerSprite;
			} else if (mirrorCharacterSprite.gameObject.activeSelf) {
				mirrorCharacterSprite.gameObject.SetActive (false);
				mirrorCharacterSprite.sprite = null;
			}
		} else if (mirrorCharacterSprite.gameObject.activeSelf) {
			mirrorCharacterSprite.gameObject.SetActive (false);
			mirrorCharacterSprite.sprite = null;
		}
	}

    public void OnMouseDown()
    {
    }

    public void setCharacterSelected(bool isSelected_)
    {
        if (isSelected_)
        {
            isPlayerSelected = true;
            setImageColor(GamePlayUI.Instance.colorForSelectedCard);
        }
        else
        {
            isPlayerSelected = false;
            setImageColor(Color.white);
        }
    }

    /// <summary>
    /// The ray is cast at release. A building hit gets OnMouseUp; any other hit, or no hit, logs
    /// the miss and shows "No lane selected" at the pointer. Building selection is cleared on every
    /// path.
    /// </summary>
    public void OnEndDrag()
    {
        dummySprite.gameObject.SetActive(false);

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
                    buildingTouched.OnMouseUp();
                }
            }
            else
            {
                AnalyticsLogWriter.Instance.LogLaneNotTouched();
                GamePlayUI.Instance.activeCharacterLaunchErrorMsg("No lane selected", Input.mousePosition);
            }
        }
        else
        {
            AnalyticsLogWriter.Instance.LogLaneNotTouched();
            GamePlayUI.Instance.activeCharacterLaunchErrorMsg("No lane selected", Input.mousePosition);
        }

        GameManager.Instance.deSelectBuildingObj();
        OnImageDraged(false);
        isSpellSelected = false;
    }

    /// <summary>
    /// Empty slots ignore drags. Each drag call clears building selection before highlighting
    /// again, so only the building under the pointer, or all of them for a carpet bomb, stays
    /// highlighted.
    /// </summary>
    public void OnDrag()
    {
        if (!isSlotEmpty)
        {
            isSpellSelected = true;
            OnImageDraged(true);
            dummySprite.gameObject.SetActive(true);
            // Uses the UI camera's near clip plane as the depth, which places the dummy just in
            // front of that camera.
            dummySprite.transform.position = uiCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, uiCamera.nearClipPlane));

            Building buildingTouched = getBuildingTouched();
            GameManager.Instance.deSelectBuildingObj();
            if (buildingTouched != null)
            {
                if (spellType == SpellType.CARPET_BOMB)
                {
                    GameManager.Instance.selectAllBuildingObj();
                }
                else
                {
                    buildingTouched.laneSelected();
                }
            }

            GamePlayUI.Instance.spellSelectedForTutorial();
        }
    }


    /// <summary>
    /// Same ray test as in OnEndDrag, returning the tagged Building or null.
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

    void OnImageDraged(bool isDragged_)
    {
        if (isDragged_)
        {

        }
        else
        {

        }
    }


    /// <summary>
    /// Replaces the whole color, alpha included.
    /// </summary>
    private void setImageColor(Color color_)
    {
        Color nextColor = spellImage.color;
        nextColor = color_;
        spellImage.color = nextColor;
    }
}
