/*
 * Fills and lays out one game-message row: a heading, text, a date counted from today, an optional
 * action button and an optional image loaded from the message folder by id. The layout depends on
 * the message type and on which parts are present. The row's colour marks whether its id is newer
 * than the last seen message.
 */
using UnityEngine;
using UnityEngine.UI;

using Analytics;
using NordaVel.Structs;
using System;
using NordaVel.Data;

using NordaVel.Helpers;
using System.IO;

public class GameMsgContent : MonoBehaviour
{

    public Text headingText;
    public Text descriptionText;
    public Text dateText;
    public Image msgImg;
    public GameObject MsgBtn;

    string url;
    string imgUrl;

    GameMgsType msgType;
    int contentId;

    public GameObject parentObj;

    void SetData()
    {

    }
    public void updateMsg(GetGameMsg GameMsg)
    {


        SetData();
        headingText.text = GameMsg.header;
        descriptionText.text = GameMsg.message;
        contentId = GameMsg.id;
        // The date is the device's current date shifted by noOfDay days, so -2 shows the day
        // before yesterday.
        dateText.text = (getDate(GameMsg.noOfDay)).ToString("MM/dd/yyyy");
        if (!string.IsNullOrEmpty(GameMsg.actionBtntext))
        {
            MsgBtn.SetActive(true);
            MsgBtn.GetComponentInChildren<Text>().text = GameMsg.actionBtntext;
        }
        else
        {
            // Without a button, the description stretches to 20 units from the right edge.
            descriptionText.GetComponent<RectTransform>().offsetMax = new Vector2(-20f, descriptionText.GetComponent<RectTransform>().offsetMax.y);
        }
        url = GameMsg.actionBtnUrl;
        imgUrl = GameMsg.imageUrl;
        msgType = GameMsg.GetMsgType();

        // Without an image URL, the image is hidden and the heading and description start 20 units
        // from the left.
        if (string.IsNullOrEmpty(imgUrl))
        {
            msgImg.gameObject.SetActive(false);
            descriptionText.GetComponent<RectTransform>().offsetMin = new Vector2(20f, descriptionText.GetComponent<RectTransform>().offsetMin.y);
            headingText.GetComponent<RectTransform>().offsetMin = new Vector2(20f, headingText.GetComponent<RectTransform>().offsetMin.y);
        }
        else
        {
            if (msgType == GameMgsType.SMALL_MSG)
            {
                setMszImage();
            }
            else if (msgType == GameMgsType.BIG_MSG)
            {

                // Big messages stretch the image across the row's top, 20 units in from the right,
                // and pull both texts to 20 units from the left. Small messages keep the prefab
                // layout.
                msgImg.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1f);
                msgImg.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
                msgImg.GetComponent<RectTransform>().offsetMax = new Vector2(-20f, msgImg.GetComponent<RectTransform>().offsetMax.y);
                descriptionText.GetComponent<RectTransform>().offsetMin = new Vector2(20f, descriptionText.GetComponent<RectTransform>().offsetMin.y);
                headingText.GetComponent<RectTransform>().offsetMin = new Vector2(20f, headingText.GetComponent<RectTransform>().offsetMin.y);
                setMszImage();
            }
        }
    }

    DateTime getDate(double day)
    {
        DateTime currDateDT = DateTime.Now;
        DateTime desiredDateDT = currDateDT.AddDays(day);
        return desiredDateDT;
    }

    public void OnUrlButtonClicked()
    {
        // parentObj must carry GameMessageScript, and the screen is closed before the deep link
        // runs.
        parentObj.GetComponent<GameMessageScript>().OnCrossButtonClicked();
        OpenURL(url);
    }

    public void updateButton(string buttonName)
    {

    }
    void OpenURL(string URL)
    {
       MonoSingleton<DeepLink>.Instance.PerformDeepLinkOnUrl(URL);
    }

    public void setColour()
    {
        // Ids above the seen marker are yellow and the rest are white, so an equal id counts as
        // seen.
        if (contentId > AppSettings.Instance.seenMsgId)
        {
            transform.GetComponent<Image>().color = Color.yellow;
        }
        else
        {
            transform.GetComponent<Image>().color = Color.white;
        }

    }

    public void setMszImage()
    {
        

        string filePath = string.Empty;
        filePath = AppData.MESSAGE_DIRECTORY + "//"+ contentId + ".png";
        // Only a file already saved under the message's id is shown, and when it is absent nothing
        // changes. GameMessageScript calls this again when the download event names this row.
        if (File.Exists(filePath))
        {

            byte[] bytes = System.IO.File.ReadAllBytes(filePath);
            // When LoadImage succeeds, the 4x4 size is replaced by the image's own size.
            Texture2D texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            texture.LoadImage(bytes);

            ApplySprite(texture);


        }

    }

    void ApplySprite(Texture2D tex)
    {
        Sprite spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        if (spr != null)
        {
            msgImg.sprite = spr;
            msgImg.gameObject.SetActive(true);
        }
    }

}
