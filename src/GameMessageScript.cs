/*
 * Shows the game-message screen, an optional banner image above a scrolling list of message rows
 * built from MainApp's game-message data. Start creates the lists, reads the data, starts the
 * banner load and then builds the rows; later enables rerun only the data and banner step. The
 * banner image is cached on disk together with the URL it came from and is reused while that URL
 * stays the same. On disable the seen-message marker moves to the newest id, every row is
 * recoloured, and the screen closes through the sub-screen manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base;
using NordaVel.Helpers;
using NordaVel.Data;
using System.Text;
using System.Linq;

using System.IO;
using UnityEngine.UI;
using NordaVel.NetworkInterface;
using Analytics;

public class GameMessageScript : MonoBehaviour
{

    public GameObject bannerGo;
    public GameObject viewPort;
    public GameObject ScrollPanel;
    public GameObject gameMsgItem;
    public GameObject noMsgtext;
    private List<GetGameMsg> msgData;

    /// <summary>
    /// Set by Start. Until then OnEnable skips Initialize and applyBannerTexture does nothing.
    /// </summary>
    private bool isStartCalled;
    private WaitForFixedUpdate waitFixedUpdate;

    private List<GameMsgContent> gameMsgContent;
    private const string m_ServerGameMsgBannerName = "GameMsgBanner";

    Sprite bannerSprite;

    GetGameMessageStruct gamemszData;

    /// <summary>
    /// Set at once by setBannerData, which Initialize runs before SetGameMsgPanel. A banner URL
    /// alone therefore hides the no-message text, even before the image arrives.
    /// </summary>
    bool isBannerActive = false;

    // Use this for initialization
    void Start()
    {

        waitFixedUpdate = new WaitForFixedUpdate();

        isStartCalled = true;
        Initialize();

        SetGameMsgPanel();
    }
    void Initialize()
    {

        if (msgData == null)
        {
            msgData = new List<GetGameMsg>();
        }
        else
        {
            msgData.Clear();
        }

        if(gameMsgContent == null)
        {
            gameMsgContent = new List<GameMsgContent>();
        }
        else
        {
            gameMsgContent.Clear();
        }
        gamemszData = MainApp.m_mainApp.m_gameMessageData;

        InitializeMsgPanel();
        
    }
    void InitializeMsgPanel()
    {
        setBannerData(gamemszData);
    }
    void OnEnable()
    {
        if (MainApp.m_mainApp != null)
        {
            // Added on every enable and removed on every disable, so the handler is registered
            // once while the screen is active.
            MainApp.m_mainApp.OnMsgImageDownload += resetImage;

        }
        if (isStartCalled)
        {
            Initialize();
        }
    }

    void SetGameMsgPanel()
    {

        float posY = 0f;
        foreach (GetGameMsg temp in gamemszData.getGameMsz)
        {
            msgData.Add(temp);

        }

        // The empty-state text appears only when there are no messages and no banner URL.
        if(msgData.Count <=0 && !isBannerActive)
        {
            noMsgtext.SetActive(true);
        }
        else
        {
            noMsgtext.SetActive(false);
            ScrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);

            for (int i = 0; i < msgData.Count; i++)
            {

                GameObject Temp = Instantiate(gameMsgItem) as GameObject;
                Temp.transform.SetParent(ScrollPanel.transform);
                RectTransform rectTrans = Temp.GetComponent<RectTransform>();
                rectTrans.localScale = new Vector3(1f, 1f, 1f);

                setMsgHeight(msgData[i].GetMsgType(), rectTrans);
                // posY accumulates downward offsets. For a small row 100 high, then a big row 170
                // high, then another small row, the rows sit at y 0, -110 and -290, and the
                // content ends at 400.
                rectTrans.anchoredPosition = new Vector2(0f, posY * -1f);
                posY += rectTrans.rect.height + 10;
                GameMsgContent report = Temp.GetComponent<GameMsgContent>();
                Temp.SetActive(true);
                gameMsgContent.Add(report);
                // Content is filled after activation, and setColour then highlights unseen
                // messages.
                report.updateMsg(msgData[i]);
                report.setColour();



            }

            RectTransform scrollRectTransform = ScrollPanel.GetComponent<RectTransform>();
            scrollRectTransform.sizeDelta = new Vector2(0, posY);
        
        
            ScrollPanel.transform.localPosition = new Vector3(0f, 0f, 0f);

        }
    }
    void setMsgHeight(GameMgsType msgType, RectTransform rectTrans)
    {

        // Rows take the panel's width. Big messages become 1.7 times the fresh instance's height,
        // so 100 becomes 170, and other types keep their size.
        if (msgType == GameMgsType.SMALL_MSG)
        {
            rectTrans.sizeDelta = new Vector2(ScrollPanel.GetComponent<RectTransform>().rect.width, rectTrans.rect.height);
        }
        else if (msgType == GameMgsType.BIG_MSG)
        {
            rectTrans.sizeDelta = new Vector2(ScrollPanel.GetComponent<RectTransform>().rect.width, 1.7f * rectTrans.rect.height);
        }

    }

    void resetAll()
    {
        foreach (Transform temp in ScrollPanel.transform)
        {

            GameMsgContent gmC = temp.GetComponent<GameMsgContent>();

            // The marker is written once per row with the same value, so it moves only when the
            // panel has at least one row. After that, setColour treats every message up to
            // lastMszId as seen.
            AppSettings.Instance.seenMsgId = MainApp.m_mainApp.lastMszId;

            gmC.setColour();

           
        }
    }

    void OnDisable()
    {
        resetAll();
        if (MainApp.m_mainApp != null)
        {
            MainApp.m_mainApp.OnMsgImageDownload -= resetImage;
        }
        OnCrossButtonClicked();
    }
    void setBannerData(GetGameMessageStruct bannerData)
    {
        string imageUrl = bannerData.bannerImageUrl;
        

        if (!string.IsNullOrEmpty(imageUrl))
        {
            isBannerActive = true;
            loadandApplytexture(imageUrl);
        }
    }

    void loadandApplytexture(string imageUrl)
    {
        
        // The banner PNG and a text file holding the URL it came from share one fixed name in the
        // persistent data folder.
        string filePath = Application.persistentDataPath + "/" + m_ServerGameMsgBannerName + ".png";
        if (File.Exists(filePath) && IsFileHashSame(imageUrl))
        {
            string filePath1 = "file://" + filePath;
            StartCoroutine(downloadAndApplySprite(filePath1));
        }
        else
        {
            StartCoroutine(downloadAndApplySprite(imageUrl, filePath));
        }

    }
    public bool IsFileHashSame(string url)
    {
        bool isDifferent = false;
        string filePath = Application.persistentDataPath + "/" + m_ServerGameMsgBannerName + ".txt";

        if (File.Exists(filePath))
        {
            byte[] bytes = FileHelper.ReadAllBytes(filePath);

            byte[] bytes1 = System.Text.Encoding.Default.GetBytes(url);

            if (!bytes.SequenceEqual(bytes1))
            {
                isDifferent = true;
            }
        }
        else
        {
            isDifferent = true;
        }

        return !isDifferent;
    }

    public IEnumerator downloadAndApplySprite(string url, string filePath = null)
    {
        Texture2D texture = new Texture2D(1, 1);
        WWW www = new WWW(url);

        yield return www;
        // On a failed request nothing is saved or applied, and the request is still disposed.
        if (www.error == null)
        {
            if (filePath != null)
            {
                byte[] bytes = www.bytes;
                File.WriteAllBytes(filePath, bytes);
                SaveHash(url);
            }

            www.LoadImageIntoTexture(texture);
            bannerSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            applyBannerTexture();
        }
        www.Dispose();
    }
    void applyBannerTexture()
    {

        if (isStartCalled)
        {
            if(bannerSprite != null)
            {
                if (bannerGo != null)
                {
                    bannerGo.transform.GetComponent<Image>().sprite = bannerSprite;
                    bannerGo.SetActive(true);
                    // Lowering the viewport's top edge by the banner's height plus 10 keeps the
                    // list below the banner.
                    viewPort.GetComponent<RectTransform>().offsetMax = new Vector2(0, -(bannerGo.GetComponent<RectTransform>().rect.height + 10f));
                }
            }
        }
    }
    public void SaveHash(string url)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(url);
        FileHelper.WriteAllBytes(Application.persistentDataPath + "/" + m_ServerGameMsgBannerName + ".txt", bytes);
    }

    public void onBannerClick()
    {
        OnCrossButtonClicked();
        MonoSingleton<DeepLink>.Instance.PerformDeepLinkOnUrl(gamemszData.bannerActionUrl);
    }

    public void OnCrossButtonClicked()
    {
        // The game-message button on MainApplication is reset only when that instance exists; the
        // sub-screen is closed either way.
        if(MainApplication.mApp != null)
        {
            MainApplication.mApp.resetGameMsgBtn();
        }
        SubScreenPopUps.Instance.OnCrossClicked();

    }

    private void resetImage(object sender, TalkEventArgs.GenericEventArgs1<int> e)
    {
        // The event carries a row index. Rows were added to ScrollPanel in message order, so the
        // index picks the matching row, which then reloads its image from disk.
        GameObject go = ScrollPanel.transform.GetChild(e.data_).gameObject;
        GameMsgContent gmc = go.GetComponent<GameMsgContent>();
        gmc.setMszImage();

    }
}
