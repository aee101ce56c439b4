/*
 * Shows one promotional offer tile. setIndex picks the cache files this tile uses, setPromoImg
 * stores the offer's action URL and purchase state and loads its image, and setValues fills in the
 * store price. Images are cached in persistent data as promoN.png, with the source URL saved
 * beside it in promoN.txt, and the cache is used only when the saved URL matches. A click follows
 * the offer's deep link unless the offer is already purchased.
 */
using NordaVel.Structs;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Analytics;
using NordaVel.ThirdPartyHandler;

public class PromotionItems : MonoBehaviour
{

    /// <summary>
    /// Chooses the promoN cache files. It must be set before setPromoImg, because the paths are
    /// built from it.
    /// </summary>
    private int index;
    public GameObject purchasedImg;
    public Image promoImg;
    public Text promoCost;
    public GameObject promoCostBase;
    private string actionUrl;
    private string productId;
    private bool purchaseState = false;

    public void setIndex(int indx)
    {
        this.index = indx;
    }

    public void setValues(SkuDetails sku_)
    {
        productId = sku_.Sku;
        promoCost.text = sku_.Price;
        promoCostBase.SetActive(true);
    }

    public string getProductId()
    {
        return productId;
    }

    public void setPromoImg(InAppPromoInfoStruct info)
    {
        purchaseState = info.getPurchaseState();
        actionUrl = info.getActionUrl();
        // Without an action URL, the tile keeps its current image and purchase marker.
        if (info.getActionUrl() == null)
        {
            return;
        }
        if (info.getActionUrl() != null)
        {
            loadandApplytexture(info.getImageUrl());
        }
        if (purchaseState)
        {
            setPurchaseStateUI();
        }
    }

    private void loadandApplytexture(string imgUrl)
    {
        string filePath = Application.persistentDataPath + "/promo" + index + ".png";
        // The cached image is reused only when the saved URL matches. Otherwise the image is
        // downloaded again and both cache files are rewritten.
        if (File.Exists(filePath) && IsFileHashSame(imgUrl))
        {
            string fileUriPath = "file://" + filePath;
            StartCoroutine(downloadAndApplySprite(fileUriPath));
        }
        else
        {
            StartCoroutine(downloadAndApplySprite(imgUrl, filePath));
        }
    }

    private IEnumerator downloadAndApplySprite(string url, string filePath = null)
    {
        Texture2D texture = new Texture2D(1, 1);
        WWW www = new WWW(url);

        yield return www;
        if (www.error != null)
        {

        }
        else
        {
            if (filePath != null)
            {
                byte[] bytes = www.bytes;
                File.WriteAllBytes(filePath, bytes);
                SaveHash(url);
            }
            www.LoadImageIntoTexture(texture);
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            promoImg.sprite = sprite;
            www.Dispose();
        }
    }

    private void SaveHash(string url) 
    {
        byte[] content = Encoding.UTF8.GetBytes(url);
        FileHelper.WriteAllBytes(Application.persistentDataPath + "/promo" + index + ".txt", content);
    }

    /// <summary>
    /// Returns true only when promoN.txt exists and its bytes equal the URL's bytes. A missing file
    /// counts as no match.
    /// </summary>
    private bool IsFileHashSame(string url) 
    {
        bool returnVal = false;
        string filePath = Application.persistentDataPath + "/promo" + index + ".txt";
        if (File.Exists(filePath))
        {
            byte[] readContent = FileHelper.ReadAllBytes(filePath);
            byte[] urlContent = System.Text.Encoding.Default.GetBytes(url);
            if (!readContent.SequenceEqual(urlContent)) 
            {
                returnVal = true;
            }
        }
        else 
        {
            returnVal = true;
        }
        return !returnVal;
    }

    public void onPromoButtonClick()
    {
        if (actionUrl != null)
        {
            if (!purchaseState)
            {
                DeepLink.Instance.PerformDeepLinkOnUrl(actionUrl);
            }
            else
            {
                MainApplication.mApp.showToast("Offer is already consumed ");
            }
        }
        // Every click is logged, including clicks when there is no action URL.
        AnalyticsLogWriter.Instance.LogOfferClicked();
    }

    /// <summary>
    /// Marks the tile as purchased, so later clicks show a toast instead of following the link.
    /// </summary>
    public void setPurchaseStateUI()
    {
        purchasedImg.SetActive(true);
        purchaseState = true;
    }
}
