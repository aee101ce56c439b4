/*
 * Shows a friends leaderboard as a recycled list of row views. Enabling subscribes to leaderboard,
 * vCard and login events, and requests the leaderboard for a Facebook-logged-in user. Each result
 * is rebuilt from the connected friends plus the current user, sorted by parsed money descending,
 * with the current user pulled into a separate info row. At most preferedListCount rows are
 * created; while scrolling, rows passing the top or bottom limit move by a full list height and
 * are refilled from lowerIndex. Disabling unsubscribes and destroys the rows.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NordaVel.NetworkInterface;
using System.IO;
using NordaVel.Structs;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using NordaVel.Helpers;
using NordaVel.Data;
using libjingleCSharp.Source.engine;
using Facebook.Unity;
using Analytics;
using NordaVel.Utils;
using UnityEngine.UI;
using System.Linq;

namespace NordaVel.UiScripts{
    public class InfiniteLeaderBoardListPopulator : MonoBehaviour
    {
        private int currentPicCount;
        /// <summary>
        /// Copied into preferedListCount in Awake, so it caps how many row objects are created
        /// however many friends exist.
        /// </summary>
        public int MAX_ITEMS_TO_DISPLAY_ON_SCREEN = 10;
        public int itemHeight;
        public int lowerIndex;
        public int distanceFromTop;
        public GameObject listParent; 
        public GameObject rootPanel;
        public GameObject listItemPrefab;
        public GameObject myInfoGo;
        public GameObject LoginPannel;
        public ScrollRect scrollRect;
        public int offsetMin_x;
        public int offsetMax_x;
        public int PANEL_MARGIN_FROM_ITEM = 20;

        public int maxFriends;
        // We will keep track of the user's own position in the list  
        // so we don't show it more than once if there is a match 
        public int currentUserRank;
        
        private bool isInitialized;
        private float moveTime;
        private int preferedListCount { get; set; }
        /// <summary>
        /// World-space y thresholds, taken once after creation from the first row plus one item
        /// height and from the last row; scrolling compares row positions against them.
        /// </summary>
        private float upperLimit;
        private float lowerLimit;
        private List<RectTransform> m_buttonList;
        /// <summary>
        /// Static, so every instance shares one list; Initialized replaces it with the sorted list
        /// and then removes the current user's entry from it.
        /// </summary>
        public static List<Friend> allFriendList;
        private bool isPicDownlaoding;
        public bool isIntializedFinished = false;

        void Awake()
        {
            preferedListCount = MAX_ITEMS_TO_DISPLAY_ON_SCREEN;
            allFriendList = new List<Friend>();
        }      
        
        public void OnEnable()
        {
            MainApp.m_mainApp.OnLeaderBoardSuccess += OnLeaderBoardSuccess;
            MainApp.m_mainApp.OnGetVcardSuccess += OnGetVcardScccess;
            MainApp.m_mainApp.OnFbLoginResult += ResetFBBtn;

            // The login panel shows whenever the user isn't logged in to Facebook, and the
            // leaderboard is requested only when they are; results arrive through
            // OnLeaderBoardSuccess.
            if (!MainApp.m_mainApp.isFbLoggedIn())
            {
                LoginPannel.SetActive(true);
            }
            else
            {
                if (LoginPannel.activeInHierarchy)
                {
                    LoginPannel.SetActive(false);
                }
            }
            if (MainApp.m_mainApp.isFbLoggedIn())
            {
                MainApp.m_mainApp.getLeaderBoard(false);
            }
            
            if (listParent != null)
            {
                // Resets the content's anchored y to 0 so the list starts at its first row.
                listParent.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(listParent.gameObject.GetComponent<RectTransform>().anchoredPosition.x, 0);
            }
        }

        public void ResetFBBtn(object sender, EventArgs e)
        {
            if (!MainApp.m_mainApp.isFbLoggedIn() && !LoginPannel.activeInHierarchy)
            {
                LoginPannel.SetActive(true);
            }
            else if(MainApp.m_mainApp.isFbLoggedIn() && LoginPannel.activeInHierarchy)
            {
                LoginPannel.SetActive(false);
            }
        }
        public void OnDisable()
        {
            myInfoGo.SetActive(false);
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            MainApp.m_mainApp.OnLeaderBoardSuccess -= OnLeaderBoardSuccess;
            MainApp.m_mainApp.OnGetVcardSuccess -= OnGetVcardScccess;
            MainApp.m_mainApp.OnFbLoginResult -= ResetFBBtn;

            OnCrossButtonClicked();
            for (int i = 0; i <= listParent.transform.childCount; i++)
            {
            }

            // Unity defers Destroy to the end of the frame, while isInitialized is reset at once
            // so the next result builds rows again.
            foreach (Transform t in listParent.transform)
            {
                GameObject.Destroy(t.gameObject);
            }
            isInitialized = false;
            allFriendList.Clear();
        }

        /// <summary>
        /// Clears the rows, the own-user row and the shared list before each new result, so
        /// Initialized creates fresh rows rather than reusing old ones.
        /// </summary>
        private void resetAll()
        {
            if (myInfoGo.activeInHierarchy)
            {
                myInfoGo.SetActive(false);
            }
            if (listParent != null)
            {
                foreach (Transform t in listParent.transform)
                {
                    
                    GameObject.Destroy(t.gameObject);
                }
                listParent.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(listParent.gameObject.GetComponent<RectTransform>().anchoredPosition.x, 0);
            }
            isInitialized = false;
            allFriendList.Clear();
        }

        public void OnCrossButtonClicked()
        {
            SubScreenPopUps.Instance.OnCrossClicked();
        }
        
        public void OnLeaderBoardSuccess(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs<List<Friend>> e)
        {
            resetAll();
            // The event's own list is not read; addElemetsToLeaderBoard rebuilds the list from the
            // connected-friends list.
            StartCoroutine(addElemetsToLeaderBoard(e));
        }

        private IEnumerator GetLeaderBoardAgain()
        {
            float time = 0.0f;
            while (time < 30.0f)
            {
                time += Time.deltaTime;
                yield return null;
            }
            MainApp.m_mainApp.getLeaderBoard(false);
            time = 0.0f;
        }
        public List<Friend> GetDummyFriendList()
        {
            List<Friend> dummyList = new List<Friend>();
            
            for (int i = 0; i < 50; i++)
            {
                Friend f = new Friend();
                f.SetGender(Gender.Male);
                f.FriendName = "TestName-" + i;
                f.Money = (10*i).ToString();
                f.Level = i.ToString();
               
                dummyList.Add(f);
            }
            return dummyList;
        }

        private IEnumerator addElemetsToLeaderBoard(TalkEventArgs.GenericEventArgs<List<Friend>> e)
        {

            List<Friend> list  = new List<Friend>();
            foreach (LeaderboardItemInfo l in NordaVel.NetworkInterface.MainApp.m_mainApp.getFBConnFrndList())
            {
                // Keeps each connected friend whose jid isn't the current user's and resolves in
                // the friend store; unknown jids are dropped.
                bool jid = MainApp.m_mainApp.CurrentUser.FriendJid.BareEquals(new Jid(l.JidStr));
                if (jid == false)
                {
                    Friend f = MainApp.m_mainApp.FriendStore.GetFriendByJabberId(l.JidStr);
                    if (f != null)
                    {
                        list.Add(f);
                    }
                }
            }

            List<Friend> tempList = new List<Friend>();

            foreach (Friend f in list)
            {
                tempList.Add(f);
            }

            // The current user is appended with money, level and avatar copied from CurrentUser,
            // so it sorts alongside friends and Initialized can find it again.
            tempList.Add((Friend)MainApp.m_mainApp.CurrentUser);
            tempList[tempList.Count - 1].Money = MainApp.m_mainApp.CurrentUser.Money.ToString();
            tempList[tempList.Count - 1].Level = MainApp.m_mainApp.CurrentUser.Level.ToString();
            tempList[tempList.Count - 1].AvatarImage = MainApp.m_mainApp.CurrentUser.AvatarImage;

            // Money that doesn't parse as a long sorts as 0; e.g. "500", "abc", "1200" order as
            // 1200, 500, abc. OrderByDescending is stable, so the current user follows friends
            // with equal money.
            var sortedEnum = tempList.OrderByDescending(f =>
            {
                long amt = 0;
                long.TryParse(f.Money, out amt);
                return amt;
            });

            List<Friend> newList = sortedEnum.ToList();

            StartCoroutine(Initialized(newList));

            yield return new WaitForEndOfFrame();
        }

        public void OnFBLoginBtnClick()
        {
            MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
            FacebookHandler.Instance.DoLogin();
        }

        private IEnumerator Initialized(List<Friend> list)
        {

            while (list == null)
            {
                yield return new WaitForEndOfFrame();
            }
            allFriendList = list;
            
            if (!isInitialized)
            {
                isInitialized = true;
                if (m_buttonList == null)
                {
                    m_buttonList = new List<RectTransform>();
                }
                else
                {
                    m_buttonList.Clear();
                }

                // currentUserRank is the user's zero-based sorted position, and the own-user row
                // shows it plus one. The entry is then removed, so each later index in
                // allFriendList is one below the user's sorted position.
                if (allFriendList.Contains((Friend)MainApp.m_mainApp.CurrentUser))
                {
                    myInfoGo.SetActive(true);
                    LeaderBoardContent frContent = myInfoGo.GetComponent<LeaderBoardContent>();
                    int index = allFriendList.IndexOf((Friend)MainApp.m_mainApp.CurrentUser);
                    currentUserRank = index;
                    Friend frnd = allFriendList[index];
                    string strIndex = (++index) + "";
                    frContent.setInfo(frnd.FriendName, frnd.Money, strIndex, frnd.FriendJid.Str(), frnd.FacebookId, true);
                    frContent.setUserImage(MainApp.m_mainApp.CurrentUser.AvatarImage);
                    allFriendList.Remove((Friend)MainApp.m_mainApp.CurrentUser);
                }

                // e.g. 25 friends with preferedListCount 10 creates 10 rows; 4 friends creates 4.
                int limit = 0;
                if (allFriendList.Count > preferedListCount)
                {
                    limit = preferedListCount;
                }
                else
                {
                    limit = allFriendList.Count;
                }

                for (int i = 0; i < limit; i++)
                {
                    GameObject goButton = (GameObject)Instantiate(listItemPrefab);
                    goButton.transform.SetParent(listParent.transform);
                    goButton.name = "item_" + i;
                    RectTransform rectTransform = goButton.GetComponent<RectTransform>();
                    setInfo(rectTransform, i);
                    rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    // Rows are stacked downward one itemHeight apart, starting from y 0.
                    rectTransform.anchoredPosition = new Vector2(0, -i * itemHeight);
                    rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, rectTransform.offsetMax.y);
                    rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y);
                    rectTransform.sizeDelta = new Vector2(goButton.GetComponent<RectTransform>().rect.width, rectTransform.rect.height);
                    goButton.SetActive(true);

                    m_buttonList.Add(rectTransform);
                }

                if (m_buttonList.Count > 0)
                {
                    // The upper limit sits one item above the first row and the lower limit at the
                    // last row, both in world space after the rows are placed.
                    upperLimit = m_buttonList[0].transform.position.y + itemHeight;
                    lowerLimit = m_buttonList[m_buttonList.Count - 1].transform.position.y;
                }

                // Content height covers every remaining friend, not only the created rows, so the
                // scroll range spans the whole list; e.g. 24 friends at 80 px plus a 20 px margin
                // gives 1940.
                scrollRect.content.sizeDelta = new Vector2(listParent.GetComponent<RectTransform>().sizeDelta.x, allFriendList.Count * itemHeight + PANEL_MARGIN_FROM_ITEM);
            }
            InitializeTable();
            isIntializedFinished = true;
        }

        public void InitializeTable()
        {
            if (isInitialized && rootPanel.activeSelf)
            {
                InitializeCurrentTable();
            }
        }
        private void InitializeCurrentTable()
        {
            // Ends equal to the number of rows filled, which is the row count or the friend count
            // if smaller; rows past the end of the list are hidden.
            lowerIndex = 0;

            foreach (RectTransform tr in m_buttonList)
            {
                if (lowerIndex < allFriendList.Count)
                {
                    setInfo(tr, lowerIndex);
                    lowerIndex++;
                }
                else
                {
                    tr.gameObject.SetActive(false);
                }
            }

            scrollRect.content.sizeDelta = new Vector2(listParent.GetComponent<RectTransform>().sizeDelta.x, allFriendList.Count * itemHeight + 20);
        }

        private void setInfo(RectTransform rectTran, int currentIndex)
        {
            if (currentIndex < allFriendList.Count)
            {
                string texTorank;

                // Turns a list index into a displayed rank that skips the current user's place;
                // e.g. with currentUserRank 3, index 2 shows 3 and index 3 shows 5, since the user
                // holds rank 4.
                if (currentIndex < currentUserRank)
                {
                    texTorank = (currentIndex + 1) + "";
                }
                else
                {
                    texTorank = (currentIndex + 2) + "";
                }
                LeaderBoardContent lobbyScript = rectTran.gameObject.GetComponent<LeaderBoardContent>();
                
                Friend frnd = allFriendList[currentIndex];

                // Every row starts with the offline colour; the avatar comes from the friend's
                // stored bytes, which OnGetVcardScccess fills in when a vCard arrives.
                lobbyScript.setInfo(frnd.FriendName, frnd.Money, texTorank, frnd.FriendJid.Str(), frnd.FacebookId, false);
                lobbyScript.setUserImage(frnd.AvatarImage);

                rectTran.gameObject.SetActive(true);
            }
        }

        public void reOrderList()
        {
          
        }

        private void setTimeToReleaseResource()
        {

            moveTime += Time.deltaTime;
            // Unloads unused assets at most once per 4 seconds of time accumulated across onMove
            // calls, not wall time.
            if (moveTime > 4f)
            {
                moveTime = 0f;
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
            // Positive vertical velocity moves content up, so rows leaving the top are recycled to
            // the bottom; otherwise bottom rows are recycled to the top.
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
                foreach (RectTransform button in m_buttonList)
                {
                    // A row above upperLimit moves down by the whole list height and gets the next
                    // friend; e.g. with 10 rows of 80 px it moves 800 px, and lowerIndex 10 fills
                    // it with index 10.
                    if (lowerIndex < allFriendList.Count && button.transform.position.y > upperLimit)
                    {
                        button.anchoredPosition = new Vector2(button.anchoredPosition.x, button.anchoredPosition.y - (itemHeight * m_buttonList.Count));
                        button.gameObject.SetActive(true);
                        setInfo(button, lowerIndex);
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

        void FixedUpdate()
        {

        }

        public IEnumerator downloadFbPic(string url, Friend m_Friend, int size)
        {
            WWW www = new WWW(url);
            yield return www;
            // LoadImageIntoTexture resizes this 4x4 placeholder to the downloaded image; on a
            // download error the friend's image stays unchanged.
            Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            if (www.error == null)
            {

                www.LoadImageIntoTexture(tex);
                Sprite imgSprite = new Sprite();
                imgSprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0f, 0f));
                m_Friend.FriendImage = imgSprite;
                
                www.Dispose();
            }


            isPicDownlaoding = false;
        }

        private void OnGetVcardScccess(object sender, TalkEventArgs.GenericEventArgs<string, byte[]> e)
        {
            if (m_buttonList != null)
            {
                foreach (RectTransform rectTransform in m_buttonList)
                {
                    LeaderBoardContent lbc = rectTransform.GetComponent<LeaderBoardContent>();
                    // Only the first row with a matching user id is updated, but every matching
                    // friend record in the shared list gets the bytes, so rows recycled later pick
                    // up the avatar through setInfo.
                    if (lbc.userId.Equals(e.data1_))
                    {
                        lbc.setUserImage(e.data2_);
                        break;
                    }
                }

            }

            if (allFriendList != null)
            {
                foreach(Friend f in allFriendList)
                {
                    if(f.FriendId.Equals(e.data1_))
                    {
                        f.AvatarImage = e.data2_;
                    }
                }
            }
        }

        private void updateCurrentPic(string id, Sprite picSprite)
        {
            foreach (RectTransform rectTransform in m_buttonList)
            {
                LeaderBoardContent lbc = rectTransform.GetComponent<LeaderBoardContent>();
                if (lbc.userId.Equals(id))
                {
                    lbc.UserImage.GetComponent<Image>().sprite = picSprite;
                    break;
                }
            }
        }

        public void scrollDown()
        {
            // Runs only while lowerIndex exceeds the row count, that is, after rows have been
            // recycled downward; rows are checked from last to first.
            if (lowerIndex - m_buttonList.Count > 0)
            {
                for (int i = m_buttonList.Count - 1; i >= 0; i--)
                {
                    if (lowerIndex - m_buttonList.Count > 0 && m_buttonList[i].transform.position.y < lowerLimit)
                    {
                        // A row below lowerLimit moves up by the whole list height and, after the
                        // decrement, shows index lowerIndex minus the row count; e.g. lowerIndex
                        // 15 with 10 rows becomes 14 and fills index 4.
                        lowerIndex--;
                        m_buttonList[i].anchoredPosition = new Vector2(m_buttonList[i].anchoredPosition.x, m_buttonList[i].anchoredPosition.y + (itemHeight * m_buttonList.Count));
                        setInfo(m_buttonList[i], lowerIndex - m_buttonList.Count);
                    }
                }
            }
        }
    }
}
