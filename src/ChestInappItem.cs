/*
 * Shows one purchasable chest product: setChestInfo copies the id, name, price, gold range and
 * count from an InAppChestInfo, then setValueToUI writes them to the labels and picks the chest
 * sprite from the raw name. UI writes happen only after Start has run, so data set earlier must be
 * pushed again with setValueToUI afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Utils;
using NordaVel.NetworkInterface;
using NordaVel.Helpers;
using NordaVel.Structs;

public class ChestInappItem : MonoBehaviour {

    public Text nameText;
    public Text arenaNo;
    public Text priceText;
    public Image characterImage;
    public GameObject freeGo;
    private string nameStr, imageUrl, arenaStr;
    private string displayNameStr;
    private long price;
    private int minGoldRange, maxGoldRange, xpCount;
    public bool isStartCalled;
    public string chestId;
    public bool isInitialized { get; private set; }

    public GameObject disableObj;



    // Use this for initialization
    void Start () 
    {
        // setValueToUI touches the UI fields only after this flag is set.
        isStartCalled =  true;
	}
	
    private void setCurrentPrice(long value_)
    {
        price = value_;
    }

    public long getCurrentPrice()
    {
       return price;
    }

    private void setName(string value_)
    {
        nameStr = value_;

        if (MainApp.m_mainApp.m_chestInfo != null)
        {
            // TryGetValue sets displayNameStr to null when the name is missing from the map; the
            // raw name is used only when no chest info exists at all.
            MainApp.m_mainApp.m_chestInfo.chestMapData.TryGetValue(value_, out displayNameStr);
        }
        else
        {
            displayNameStr = value_;
        }
    }

    public string getName()
    {
        return nameStr;
    }

    private void setArenaName(string str)
    {
        arenaStr = str;
    }

    public string getArenaName()
    {
        return arenaStr;
    }

    public void downloadImage(string url_)
    {
        if (!string.IsNullOrEmpty(url_))
        {
			StartCoroutine(new ImageHelper().downloadPicFromURL(url_, characterImage));
        }
    }

    public void setImageUrl(string value_)
    {
        if (string.IsNullOrEmpty(value_))
            return;
        // Downloads only when the URL changes, so repeated calls with the same URL do not fetch
        // again.
        if ((string.IsNullOrEmpty(imageUrl)) || (!imageUrl.Equals(value_)))
        {
            downloadImage(value_);
            imageUrl = value_;
        }
    }

    public void setChestInfo(InAppChestInfo info_)
    {
        chestId = info_.getProductId();
        setImageUrl(imageUrl);
        setName(info_.getProductName());
        setCurrentPrice(info_.getProductCostLong());
        setMaxGoldRange(info_.getmaxGoldRange());
        setMinGoldRange(info_.getminGoldRange());
        setXpCount(info_.getCardCount());

        isInitialized = true;

        setValueToUI();

    }

    public string getChestId()
    {
        return chestId;
    }

    public void setValueToUI()
    {
        if (isStartCalled)
        {
            nameText.text = displayNameStr;
            arenaNo.text = arenaStr;
            // A price of 0 or less shows the free marker instead of the formatted price.
            if(price>0)
            {
                freeGo.SetActive(false);
                priceText.text = NordaVel.Helpers.NumberFormatter.FormatNumberWithoutCurrency(price);
            }
            else
            {
               freeGo.SetActive(true);
            }

			NordaVel.Utils.Util.modifyTextColor(priceText, price);
			// The chest type comes from the raw product name, not the mapped display name.
			EChestType _chestType = Util.GetChestType(nameStr);
			characterImage.sprite = Util.getchestBoxImg(_chestType, string.Empty);
            
            if (disableObj != null)
            {
                // The disable overlay stays visible until setChestInfo has run.
                disableObj.SetActive(!isInitialized);
            }
        }
    }


    public void setMinGoldRange(int value_)
    {
        minGoldRange = value_;
    }
    public int getMinGoldRange()
    {
        return minGoldRange;
    }

    public void setMaxGoldRange(int value_)
    {
        maxGoldRange = value_;
    }
    public int getMaxGoldRange()
    {
        return maxGoldRange;
    }

    public void setXpCount(int value_)
    {
        xpCount = value_;
    }
    public int getXpCount()
    {
        return xpCount;
    }
}
