/*
 * Shows a long scrolling list of invitable friends with a small fixed pool of rows. Once the
 * Facebook handler has friends, Initialized builds the pool, records recycle limits and sizes the
 * scroll content for the whole list. As the content scrolls, onMove moves rows that cross a limit
 * to the other end and fills them with the next or previous friend, tracked by lowerIndex.
 * FixedUpdate meanwhile loads pictures one friend at a time, storing each on its Friend and on the
 * row showing that friend, if there is one.
 */
using NordaVel.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace NordaVel.UiScripts
{
    public class InfiniteInviteListPopulator : BaseUIPanel
    {
        private int currentPicCount = 0;
        public int itemHeight = 0;
        /// <summary>
        /// One past the last friend given to a pool row; once the list outgrows the pool, rows show
        /// friends lowerIndex minus row count through lowerIndex minus one.
        /// </summary>
        public int lowerIndex = 0;
        public int distanceFromTop = 0;
        public GameObject listParent = null;
        public GameObject rootPanel = null;
        public GameObject listItemPrefab = null;
        public ScrollRect scrollRect = null;
        public int offsetMin_x = 0;
        public int offsetMax_x = 0;
        private bool isInitialized = false;
        public int MAX_ITEMS_TO_DISPLAY_ON_SCREEN=10;
        public int PANEL_MARGIN_FROM_ITEM = 20;
        private float moveTime = 0.0f;
        /// <summary>
        /// World y of the first and last rows, measured once; rows crossing above or below them are
        /// recycled to the other end.
        /// </summary>
        private float upperLimit;
        private float lowerLimit;
        public int maxFriends = 0;
        private List<RectTransform> m_buttonList;
        /// <summary>
        /// Static, so shared by every populator; Initialized makes it the very list the Facebook
        /// handler holds.
        /// </summary>
        public static List<Friend> allFriendList;
        private int preferedListCount { get; set; }
        /// <summary>
        /// Set while a picture is being loaded; FixedUpdate starts no other until it clears.
        /// </summary>
        private bool isPicDownlaoding;
        public bool isIntializedFinished;

        public void Start()
        {
            preferedListCount = MAX_ITEMS_TO_DISPLAY_ON_SCREEN;
            allFriendList = new List<Friend>();
            StartCoroutine(Initialized());
        }
        private IEnumerator Initialized()
        {
            while(FacebookHandler.Instance.invitableFriends == null)
            {
                yield return new WaitForEndOfFrame();
            }

            allFriendList = FacebookHandler.Instance.m_invitableFriends;
            if (!isInitialized)
			{
                isInitialized = true;
                if (m_buttonList == null)
                    m_buttonList = new List<RectTransform>();
                else m_buttonList.Clear();
                // Pool rows get placeholder texts, unit scale, z 0 and the inspector's horizontal
                // offsets.
                for (int i = 0; i < preferedListCount; i++)
                {
                    GameObject listItem = GameObject.Instantiate(listItemPrefab) as GameObject;
                    listItem.transform.SetParent(transform);
                    listItem.GetComponent<InviteFrndItem>().UserName.text = "user" + i;
                    listItem.GetComponent<InviteFrndItem>().UserLevel.text = "L." + i;

                    RectTransform itemTransform = listItem.GetComponent<RectTransform>();

                    itemTransform.localScale = new Vector3(1, 1, 1);
                    itemTransform.localPosition = new Vector3(itemTransform.localPosition.x, itemTransform.localPosition.y, 0);

                    itemTransform.offsetMax = new Vector2(offsetMax_x, itemTransform.offsetMax.y);
                    itemTransform.offsetMin = new Vector2(offsetMin_x, itemTransform.offsetMin.y);
                    listItem.SetActive(true);
                    m_buttonList.Add(itemTransform);
                }
                // Initialize the padding for the first loop only
                int i2 = 0;
                foreach (Transform item in listParent.transform)
                {
                    if (item.GetComponent<Button>() != null && item.gameObject.activeSelf)
                    {
                        // Stacks active Button children downward from distanceFromTop, one
                        // itemHeight apart: distanceFromTop 0 and itemHeight 100 give y 0, -100,
                        // -200.
                        item.GetComponent<RectTransform>().anchoredPosition = new Vector2(item.GetComponent<RectTransform>().anchoredPosition.x, distanceFromTop - (i2 * itemHeight));
                        i2++;
                    }
                }

                // Measured after that stacking and before the shift by distanceFromTop below.
                upperLimit = m_buttonList[0].transform.position.y;
                lowerLimit = m_buttonList[m_buttonList.Count-1].transform.position.y;

                foreach (RectTransform item in m_buttonList)
                {
                    item.anchoredPosition = new Vector2(item.anchoredPosition.x, item.anchoredPosition.y - distanceFromTop);
                }
                
                // Sized for every friend, not just the pool: 50 friends, itemHeight 100 and margin
                // 20 give 5020.
                scrollRect.content.sizeDelta = new Vector2(listParent.GetComponent<RectTransform>().sizeDelta.x, allFriendList.Count * itemHeight + PANEL_MARGIN_FROM_ITEM);
                InitializeTable();
            }

            isIntializedFinished = true;
        }

        public void InitializeTable()
        {
            if (isInitialized && rootPanel.activeSelf)
            {
                InitializeCurrentTable();
            }
        }

        public override void HandleBackButtonPressedEvent()
        {
            onCloseButtonClicked();
        }

        private void InitializeCurrentTable()
        {
            // Refills from the first friend and hides rows left without one; lowerIndex ends at
            // the smaller of row and friend counts.
            lowerIndex = 0;
            foreach (RectTransform item in m_buttonList)
            {
                if (lowerIndex < allFriendList.Count)
                {
                    setInfo(item, lowerIndex);
                    lowerIndex++;
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
            scrollRect.content.sizeDelta = new Vector2(listParent.GetComponent<RectTransform>().sizeDelta.x, allFriendList.Count * itemHeight + 20);
        }

        private void setInfo(RectTransform rectTran, int currentIndex)
        {
            rectTran.gameObject.GetComponent<InviteFrndItem>().setUserName(allFriendList[currentIndex].FriendName);
            rectTran.gameObject.GetComponent<InviteFrndItem>().setUserLevel(allFriendList[currentIndex].Level);
            rectTran.gameObject.GetComponent<InviteFrndItem>().setUserID(allFriendList[currentIndex].FriendId);
            // Uses the sprite stored on the friend, so a picture not loaded yet arrives later via
            // updateCurrentPic.
            rectTran.gameObject.GetComponent<InviteFrndItem>().UserImage.GetComponent<Image>().sprite = allFriendList[currentIndex].FriendImage;
            rectTran.gameObject.SetActive(true);

        }


        public void reOrderList()
        {
            // Returns content to the top and restacks rows from y 0 without the distanceFromTop
            // shift before refilling.
            listParent.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(listParent.gameObject.GetComponent<RectTransform>().anchoredPosition.x, 0);
            for (int i = 0; i < m_buttonList.Count; i++)
            {
                m_buttonList[i].anchoredPosition = new Vector2(m_buttonList[i].anchoredPosition.x, itemHeight * i * -1);
            }
            InitializeCurrentTable();
        }

        public void OnEnable()
        {
            if (transform.childCount > 1)
            {
                reOrderList();
            }
        }
        public void OnDisable()
        {
            // Destroys the root panel, then forces a collection and unloads unreferenced assets.
            Destroy(rootPanel);
            System.GC.Collect();
            Resources.UnloadUnusedAssets();

        }
        private void setTimeToReleaseResource()
        {
            // Time adds up only across onMove calls; past 4 seconds assets are unloaded and the
            // count restarts.
            this.moveTime += Time.deltaTime;
            if (moveTime > 4.0f)
            {
                moveTime = 0.0f;
                Resources.UnloadUnusedAssets();
            }
        }
        public void onCloseButtonClicked()
        {
                rootPanel.SetActive(false);
        }
        public void onMove()
        {
            setTimeToReleaseResource();
            // Zero velocity also takes the scrollDown path.
            if (scrollRect.velocity.y > 0)
            {
                scrollUp();
            }
            else
            {
                scrollDown();
            }
        }

        public void scrollUp()
        {
            if (lowerIndex < allFriendList.Count)
            {
                foreach (var item in m_buttonList)
                {
                    if (lowerIndex < allFriendList.Count && item.transform.position.y > upperLimit)
                    {
                        // A row above upperLimit drops by the whole pool height and takes the next
                        // friend: 10 rows of height 100 move it 1000 down.
                        item.anchoredPosition = new Vector2(item.anchoredPosition.x, item.anchoredPosition.y - (itemHeight * (m_buttonList.Count)));
                        item.gameObject.SetActive(true);
                        setInfo(item, lowerIndex);
                        lowerIndex++;
                    }
                }
            }
        }
        public IEnumerator TimerSpawn()
        {
            while (FacebookHandler.Instance.invitableFriends == null)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        private void FixedUpdate()
        {
            // Handles at most one friend per fixed step, and none during a download or before
            // Initialized finished.
            if(!isPicDownlaoding && currentPicCount < allFriendList.Count && FacebookHandler.Instance.invitableFriends != null && isIntializedFinished)
            {
                if (!allFriendList[currentPicCount].IsGameFriend)
                {
                    isPicDownlaoding = true;
                    // An empty URL skips the friend; otherwise the flag stays set until
                    // downloadFbPic ends.
                    if (string.IsNullOrEmpty(allFriendList[currentPicCount].ImageUrl))
                    {
                        isPicDownlaoding = false;
                    }
                    else
                    { 
                        StartCoroutine(downloadFbPic(allFriendList[currentPicCount].ImageUrl, allFriendList[currentPicCount], 100));
                    }
                    currentPicCount++;
                }
                else
                {
                    isPicDownlaoding = true;


                    // Game friends carry image bytes, decoded here at once with the flag cleared,
                    // so the next friend follows on the next step; one without an id is skipped.
                    if (string.IsNullOrEmpty(allFriendList[currentPicCount].FriendId))
                    {
                        isPicDownlaoding = false;
                    }
                    else
                    {
                        isPicDownlaoding = false;
                        Texture2D picTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                        picTexture.LoadImage(allFriendList[currentPicCount].AvatarImage);
                        Sprite picSprite = new Sprite();
                        picSprite = Sprite.Create(picTexture, new Rect(0, 0, picTexture.width, picTexture.height), new Vector2(0f, 0f));
                        allFriendList[currentPicCount].FriendImage = picSprite;
                        updateCurrentPic(allFriendList[currentPicCount].FriendId, picSprite);
                    }
                    currentPicCount++;
                }
            }            
        }

        public IEnumerator downloadFbPic(string url, Friend m_Friend,int size)
        {
            WWW www = new WWW(url);
            yield return www;
            Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);

            if (www.error == null)
            {
                www.LoadImageIntoTexture(tex);
                Sprite picSprite = new Sprite();
                picSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0f, 0f));
                m_Friend.FriendImage = picSprite;
                // currentPicCount-1 is m_Friend's index: FixedUpdate advanced it right after
                // starting this download and cannot advance it again before the flag clears.
                updateCurrentPic(allFriendList[currentPicCount-1].FriendId, picSprite);
                www.Dispose();
            }
            // Cleared on failure too, so loading moves on to the next friend.
            isPicDownlaoding = false;
        }
        private void updateCurrentPic(string id, Sprite picSprite)
        {
            // Only the first matching row is updated; a friend off screen matches none and gets
            // its sprite later from setInfo.
            foreach (var item in m_buttonList)
            {
                InviteFrndItem itemScript = item.GetComponent<InviteFrndItem>();
                if (itemScript.userId.Equals(id))
                {
                    itemScript.UserImage.GetComponent<Image>().sprite = picSprite;
                    break;
                }
            }

        }
        public void scrollDown()
        {
            // Runs only while friends remain above the pool, that is while lowerIndex exceeds the
            // row count.
            if (lowerIndex - m_buttonList.Count > 0)
            {
                for (int i = (m_buttonList.Count - 1); i >= 0; i--)
                {
                    // Walking rows from last to first, a row below lowerLimit rises by the pool
                    // height and takes the friend above the pool: with 10 rows showing friends 5
                    // to 14 (lowerIndex 15), lowerIndex becomes 14 and the row gets friend 4.
                    if (lowerIndex - m_buttonList.Count > 0 && m_buttonList[i].transform.position.y < lowerLimit)
                    {
                        lowerIndex--;
                        m_buttonList[i].anchoredPosition = new Vector2(m_buttonList[i].anchoredPosition.x, m_buttonList[i].anchoredPosition.y + (itemHeight * (m_buttonList.Count)));
                        setInfo(m_buttonList[i], lowerIndex - m_buttonList.Count);
                    }
                }
            }
        }
    }
}
