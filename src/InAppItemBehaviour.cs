/*
 * Drives one store product tile. setValues or setInfo stores a product's price, amount, name,
 * image address, id and group, and setValueToUI copies them into the tile's labels and image, but
 * only once Start has run, so values given earlier are shown from Start. Until a product has been
 * set, a blocker object covers the tile. Buying depends on the group: gem products go to the store
 * purchase with the stored SKU, and coin products log an analytics event and ask for confirmation
 * in a dialog. While enabled, the tile listens for purchase errors on the main application.
 */
using UnityEngine;
using NordaVel.Structs;
using NordaVel.Helpers;
using NordaVel.Utils;
using UnityEngine.UI;
using System;
using NordaVel;
using NordaVel.ThirdPartyHandler;
using NordaVel.NetworkInterface;

public class InAppItemBehaviour : MonoBehaviour {

    public Text description;

    public Text productName;

    public Text priceText;

    public Image productImage;

    /// <summary>
    /// Set only by setValues; gem purchases are skipped while it is null.
    /// </summary>
    private SkuDetails sku;

    private long chipsAmount;

    private string id_;

    private string priceStr;

    private string descStr;

    private string productNameStr;

    private string imageUrl;

    /// <summary>
    /// Set by setInfo; while false, Start blanks the price and description and the blocker stays
    /// on.
    /// </summary>
    private bool IsInitialized;

    public GameObject blockerObj;

    public String groupStr;

    private enum CurrenyType
    {
        Lac,
        Million
    }

    public void OnEnable()
    {
        MainApplication.mApp.OnHandlePurchaseCoinError += new EventHandler<libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs2<string, bool>>(OnPurchaseCoinError);
    }

    public void OnDisable()
    {
        if (MainApplication.mApp != null)
        {
            // A fresh delegate for the same method removes the one added in OnEnable, since
            // delegates compare equal by target and method.
            MainApplication.mApp.OnHandlePurchaseCoinError -= new EventHandler<libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs2<string, bool>>(OnPurchaseCoinError);
        }
    }

    /// <summary>
    /// setValueToUI writes nothing until this is set, so setInfo calls made before Start only store
    /// values.
    /// </summary>
    public Boolean isStartCalled { get; private set; }

    void Start()
    {
        // Blanks only when no product was set yet, so a product given before Start survives and is
        // shown by the call below.
        if (!IsInitialized)
        {
            priceStr = string.Empty;
            descStr = string.Empty;
        }
        isStartCalled = true;
        setValueToUI();
    }

    public void setValues(SkuDetails sku_, NordaVel.Structs.InAppProductInfo productInfo_)
    {
        sku = sku_;
        setInfo(sku.Price, productInfo_);
    }

    public void setInfo(string price_, NordaVel.Structs.InAppProductInfo productInfo_)
    {
        // long.Parse throws on a value that is not a whole number, before any field is changed.
        chipsAmount = long.Parse(productInfo_.getProductValue());
        String unitStr = String.Empty;
        String chipsStr = String.Empty;
        float refinedValue = 1f;
        id_ = productInfo_.getProductId();
        CurrenyType currencyType = getFormat();
        if (currencyType == CurrenyType.Million)
        {
            if (chipsAmount >= 1000000)
            {
                refinedValue = ((float)(chipsAmount / (1000000F)));
                chipsStr = NumberFormatter.FormatNumber(chipsAmount);
                unitStr = "MILLION";
            }
            else
            {
                refinedValue = ((float)(chipsAmount / (1000F)));
                chipsStr = NumberFormatter.FormatNumber(chipsAmount);
                unitStr = "THOUSAND";
            }
        }
        else
        {
            if (chipsAmount >= 10000000)
            {
                refinedValue = ((float)(chipsAmount / (10000000F)));
                chipsStr = NumberFormatter.FormatNumber(chipsAmount);
                unitStr = "CRORE";
            }
            else if (chipsAmount >= 100000)
            {
                refinedValue = ((float)(chipsAmount / (100000F)));
                chipsStr = NumberFormatter.FormatNumber(chipsAmount);
                unitStr = "LAC";
            }
            else
            {
                refinedValue = ((float)(chipsAmount / (1000F)));
                chipsStr = NumberFormatter.FormatNumber(chipsAmount);
                unitStr = "THOUSAND";
            }
        }
        priceStr = price_;
        descStr = chipsAmount.ToString();
        productNameStr = productInfo_.getProductName();
        gameObject.name = price_;
        imageUrl = productInfo_.getProductImgUrl();
        groupStr = productInfo_.getProductGroup();
        // Set before the UI update so that setValueToUI hides the blocker.
        IsInitialized = true;
        setValueToUI();
    }

    void setValueToUI()
    {
        if (isStartCalled)
        {
            // Gem prices are shown as given. Other groups are priced as a whole number of gems:
            // the string is formatted without currency and, when not empty, turned into a number
            // to colour the text, so Convert.ToInt64 throws on a non-numeric price.
            if (groupStr.Equals("gems"))
            {
                priceText.text = priceStr;
            }
            else
            {
                priceText.text = NumberFormatter.FormatNumberWithoutCurrency(priceStr);
                if (!string.IsNullOrEmpty(priceStr))
                {
                    Util.modifyTextColor(priceText, Convert.ToInt64(priceStr));
                }
            }
            description.text = NumberFormatter.FormatNumberWithoutCurrency(descStr);
            productName.text = productNameStr;
            // Each call starts a new download, so every setInfo after Start fetches the image
            // again.
            StartCoroutine(new ImageHelper().downloadPicFromURL(imageUrl, productImage));

            blockerObj.SetActive(!IsInitialized);
        }
    }

    private CurrenyType getFormat()
    {
        string s = NumberFormatter.FormatNumber("1000000");
        if (s.Contains("000,000"))
        {
            return CurrenyType.Million;
        }
        return CurrenyType.Lac;
    }

    private String getWord(long val)
    {
        var one_digit = new string[] { "One","Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten","Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Ninteen" };
        var tens_multiple = new string[] { "Ten", "Twenty", "Thirty", "Fourty", "Fift", "Sixty", "Seventy", "Eighty", "Ninty" };
        string wholes="";

        if ((val > 19 && val < 100))
        {
            int tens_digit = (int)val/10;
            wholes += tens_multiple[tens_digit-1] + " ";
            val = val % 10;
        }

        if ((val > 0 && val < 20))
        {
            wholes += one_digit[val-1];
        }
        return wholes.ToUpper();
    }

    public void setChipsStack()
    {
        string assetName = string.Empty;
        if (chipsAmount >= 10000000)
        {
            assetName = "Chips_6";
        }
        else if (chipsAmount >= 2500000)
        {
            assetName = "Chips_5";
        }
        else if (chipsAmount >= 1000000)
        {
            assetName = "Chips_4";
        }
        else if (chipsAmount >= 500000)
        {
            assetName = "Chips_3";
        }
        else if (chipsAmount >= 100000)
        {
            assetName = "Chips_2";
        }
        else if (chipsAmount >= 10000)
        {
            assetName = "Chips_1";
        }
    }

    private void OnPurchaseCoinError(object sender,libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs2<string, bool> e)
    {
    }

    public void OnBuyClicked()
    {
        if (groupStr.Equals("gems"))
        {
            // setInfo alone never stores a SKU, so gem tiles buy only after setValues.
            if (IsInitialized && sku != null)
            {
                InAppUIScript.Instance.purchaseProduct(sku.Sku);
            }
        }else if(groupStr.Equals("coins"))
        {
            // Coin tiles spend gems: the click is logged with the user's gems and money, then a
            // dialog asks to convert priceStr gems into chipsAmount coins and carries id_. Other
            // groups do nothing.
            AnalyticsLogWriter.Instance.LogCoinsClicked(descStr, priceStr, MainApp.m_mainApp.CurrentUser.Gems, MainApp.m_mainApp.CurrentUser.Money);


            MainApplication.mApp.showDialog("Buy", " Do you want to convert " + NumberFormatter.FormatNumberWithoutCurrency(priceStr) + " gems to " + NumberFormatter.FormatNumberWithoutCurrency(chipsAmount) + " coins?", DialogType.INAPP, null, null, id_, null);
        }
    }
}
