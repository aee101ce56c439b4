/*
 * Shows one character's shop entry: its name, price, XP progress and image, grayed out when no XP
 * purchases remain. setCharacterInfo and the setters store values but write to UI widgets only
 * after Start has set isStartCalled. Start then pushes everything stored so far through
 * setValueToUI. While alive, the item listens to CharacterUIManager's OnCharacterUpdated and
 * refreshes its XP when the event id matches its own numeric id. When xpPriceList has entries, its
 * first entry is shown as the price instead of the one passed in.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using libjingleCSharp.Source.talk_base;
using NordaVel.UiScripts.GameScreens;
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.Utils;

public class CharacterInappItem : MonoBehaviour
{
    /// <summary>
    /// Set only by setCharacterInfo; setValueToUI grays the item out while this is false.
    /// </summary>
    public bool isInitialized { get; private set; }
    public Text nameText;    
    public Text priceText;
    public Text currentXpText;
    public Image characterImage;

    string nameStr;
    string imageUrl;
    string priceStr, xpStr;
    int currentXp, totalXp;
    /// <summary>
    /// Parsed from m_ID and compared against by OnCharacterUpdated; it stays 0 when the id is not
    /// numeric text.
    /// </summary>
    int charIdInt;
    long price;

    /// <summary>
    /// Gates every UI write: setters called before Start only store values, and Start replays them.
    /// </summary>
    public bool isStartCalled = false;
    public string m_ID;

    /// <summary>
    /// Per-purchase XP prices. The count is what getRemainingXpCount reports, and an empty list
    /// grays the item out.
    /// </summary>
    public List<int> xpPriceList;
    public Sprite imageSprite;
    public Sprite fullXpSliderSprite;
    public Sprite notFullXpSliderSprite;
    public GameObject disableObj;

	public Slider xpSlider;
	public List<Image> forGrayScaleObjList;
	public Material grayScaleMaterial;

    #region Monobehaiviour Callbacks
    void Start()
    {
        if (disableObj != null)
        {
            disableObj.SetActive(false);
        }
        // Subscribed here and removed in OnDestroy, so the handler lasts as long as the component.
        CharacterUIManager.Instance.OnCharacterUpdated += OnCharacterUpdated;
        if(xpPriceList == null)
        {
            xpPriceList = new List<int>();
        }
        isStartCalled = true;
        // A sprite passed in before Start wins; the app default only fills a missing one.
        if (MainApplication.mApp != null && imageSprite == null)
        {
            imageSprite = MainApplication.mApp.defaultImageSprite;
        }
        setValueToUI();
    }

    void OnDestroy()
    {
        if (CharacterUIManager.Instance != null)
        {
            CharacterUIManager.Instance.OnCharacterUpdated -= OnCharacterUpdated;
        }
    }
    #endregion
    #region InSetter/OutGetter Methods

    public void setCurrentPrice(long value_)
    {
        price = value_;
        setPriceText();
    }

    public void setName(string value_)
    {
        nameStr = value_;
    }

    public string getName()
    {
        return nameStr;
    }

    public void setTotalXp(int value_)
    {
        totalXp = value_;
        setXpText();
    }

    public int getRemainingXpCount()
    {
        if(xpPriceList != null && xpPriceList.Count > 0)
        {
            return xpPriceList.Count;
        }
        else
        {
            return 0;
        }
    }
    
    public string getCharacterId()
    {
        return m_ID;
    }

    public int getTotalxp()
    {
        return totalXp;
    }

    public int getCurrentXp()
    {
        return currentXp;
    }

    public void setCurrentXp(int value_)
    {
        currentXp = value_;
        setXpText();
    }

    void setXpText()
    {
        // The text is built even before Start, so setValueToUI can show it later. For example, 30
        // and 60 give "30/60".
        xpStr = currentXp.ToString() + "/" + totalXp;
        if (isStartCalled)
        {
            currentXpText.text = xpStr;
            // Ratio for the slider, for example 30/60 = 0.5. A 0/0 ratio gives NaN, which is
            // skipped and leaves the slider where it was.
            float val = ((float)currentXp / (float)totalXp);

            if(!float.IsNaN(val))
                xpSlider.value = val;

            Image cardXpSliderFillObj = xpSlider.fillRect.GetComponent<Image>();
            // At a ratio of 1 or more the full-bar sprite is used. Both sprite and overrideSprite
            // are set so an existing override does not hide the change.
            if(xpSlider.value >= 1.0f)
            {
                cardXpSliderFillObj.sprite = fullXpSliderSprite;               
                cardXpSliderFillObj.overrideSprite = fullXpSliderSprite;
            }
            else
            {
                cardXpSliderFillObj.sprite = notFullXpSliderSprite;
                cardXpSliderFillObj.overrideSprite = notFullXpSliderSprite;
            }  

        }
    }

    /// <summary>
    /// Marks the character as maxed: an empty list makes getRemainingXpCount return 0, and the
    /// grayscale material is applied.
    /// </summary>
    public void setAllXpGained()
    {
        clearPriceList();
        activateGraScale(true);
    }

    void clearPriceList()
    {
        if (xpPriceList != null)
        {
            xpPriceList.Clear();
        }
    }

    /// <summary>
    /// Copies the entries into this item's own list, so later changes to info_ do not reach it.
    /// </summary>
    public void setPriceList(List<int> info_)
    {
        if (xpPriceList == null)
        {
            xpPriceList = new List<int>();
        }
        xpPriceList.Clear();
        foreach (int v in info_)
        {
            xpPriceList.Add(v);
        }      
    }

    public void downloadImage(string url_)
    {
        if (!string.IsNullOrEmpty(url_))
        {
            ImageHelper imageHelper = new ImageHelper();
            StartCoroutine(imageHelper.downloadPicFromURL(url_, this.characterImage));
        }
    }

    public void setImageUrl(string value_)
    {
        // Downloads when no URL is stored yet, or when a non-empty new URL differs. A stored "a"
        // with a new null or "a" does nothing. A null stored URL with an empty value skips the
        // download but stores the empty string.
        if (string.IsNullOrEmpty(imageUrl) || (!string.IsNullOrEmpty(value_) && !imageUrl.Equals(value_)))
        {
            downloadImage(value_);
            imageUrl = value_;
        }
    }   

    public void setCharacterInfo(string imageUrl_, string id_, string name_, int currentXp_, int totalXp_, long price_, Sprite sp_)
    {
        imageSprite = sp_;
        m_ID = id_;
        int.TryParse(id_, out charIdInt);
        // Passes the imageUrl_ argument.
        setImageUrl(imageUrl_);
        setName(name_);
        // Call setPriceList first, because the list's first price overrides price_. For example, a
        // list of [500, 800] with price_ 300 shows 500.
        long value = xpPriceList.Count > 0 ? xpPriceList[0] : price_;
        setCurrentPrice(value);
        // Total is set before current, so the last setXpText run sees both new values.
        setTotalXp(totalXp_);
        setCurrentXp(currentXp_);
        isInitialized = true;
        setValueToUI();
    }

    public void setValueToUI()
    {
        if (isStartCalled)
        {

            nameText.text = nameStr;
            currentXpText.text = xpStr;
			// The flag is negated before the call, so gray is applied when the item is
			// uninitialized or no prices remain.
			bool isGrayScaleEnabled = isInitialized && xpPriceList.Count > 0;
			activateGraScale(!isGrayScaleEnabled);
            setPriceText();
            characterImage.sprite = imageSprite;
            characterImage.overrideSprite = imageSprite;
            setXpText();
        }
    }

	public void activateGraScale(bool isGrayScaleEnabled)
	{
		foreach (Image item in forGrayScaleObjList) 
		{
			item.material = isGrayScaleEnabled ? grayScaleMaterial : null;
		}
	}

    void setPriceText()
    {
        if (isStartCalled)
        {
            priceText.text = NumberFormatter.FormatNumberWithoutCurrency (price);
            // Passes the amount so the text color can depend on it.
            Util.modifyTextColor(this.priceText, price);
        }
    }
    
    public void OnCharacterClicked()
    {
    }

    /// <summary>
    /// Pulls fresh XP from CharacterUIManager. Current is set before total, so the first setXpText
    /// run pairs the new current with the old total until the second run.
    /// </summary>
    void updateCharInfo()
    {
        int currentXP = CharacterUIManager.Instance.GetCharacterCurrentXP(charIdInt);

        int targetXP = CharacterUIManager.Instance.GetCharacterTargetXP(charIdInt);
        setCurrentXp(currentXP);
        setTotalXp(targetXP);
    }

    void OnCharacterUpdated(object sender , libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<int> e)
    {
        // Events for other characters are ignored.
        if (e.data_ == charIdInt)
        { 
            updateCharInfo();
		}
    }

    public void OnEnable()
    {

    }

    public void OnDisable()
    {

    }
    #endregion


}
