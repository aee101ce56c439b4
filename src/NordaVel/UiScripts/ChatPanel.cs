/*
 * Runs a chat panel with two areas: chat bubbles under chatHolder and preset quick messages (PDMs)
 * under PDMHolder. Start fades the panel in and builds the PDM list from saved PDM.txt entries
 * plus 20 generated ones. One of three initChatView overloads is then called. It picks the partner
 * Jid, the private and guest flags, and the history source (database, table chat vector or the
 * player's own list), and replays that history through addChat. Each bubble added restacks every
 * bubble in RepositionAllChats. sendMessage shows the text locally, sends or stores it according
 * to the flags, and closes the panel. OnDisable destroys the bubbles and the panel object itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using libjingleCSharp.Source.XMPP;
using NordaVel.Data;
using NordaVel.Game;
using NordaVel.NetworkInterface;
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Helpers;

namespace NordaVel.UiScripts
{
    public class ChatPanel : BaseUIPanel
    {
        public GameObject PDMPrefab;

        /// <summary>
        /// Loaded in loadAllPDMs, which Start calls, and instantiated by createPDMorig,
        /// createNewPDM and InstantiatePDM, so those need Start to have run.
        /// </summary>
        private Object chatPDMPrefab;
        /// <summary>
        /// The most recently created PDM row; createPDMorig anchors the next row beneath it.
        /// </summary>
        private GameObject previousPDM_GO;
        public GameObject chatHolder;

        public GameObject inputField;
        public GameObject LeftBG;
        public GameObject QuickChatButton;

        public GameObject RightBG;
        public GameObject PDMHolder;
        public GameObject CloseButton;
        public GameObject LeftHeader;

        public GameObject newPdmText;
        public GameObject addPdmButton;
        public GameObject sendButton;
        public GameObject scrollRect;
        public GameObject chat_scrollRect;

        /// <summary>
        /// Loaded from Resources "ChatText" when first needed by HandleSelfChat and reloaded on
        /// every HandleOthersChat.
        /// </summary>
        Object chatTextPrefab;
        Object chatTextOtherUserPrefab;
        private GameObject previousChatText;
        /// <summary>
        /// The bubble placed last in the current RepositionAllChats pass; each following bubble is
        /// stacked above it.
        /// </summary>
        private GameObject chat_temp;
        /// <summary>
        /// With the guest overload this refers to the player's own privateChatVector list, so
        /// messages appended to that list in sendMessageWithString are also in messages_.
        /// </summary>
        private List<GameMessageStruct> messages_;
        float height = 0;
        /// <summary>
        /// Read by handleInitialState, so it must be set before an initChatView overload is called
        /// to enable or disable input.
        /// </summary>
        public bool isPlayerSitting = false;
        public bool isOpen = false;
        private bool isOpening = false;

        /// <summary>
        /// Set only by the initChatView overloads; sendMessageWithString uses these flags to choose
        /// between sending, keeping the message on the guest player and storing it in the database.
        /// </summary>
        protected internal bool IsPrivateChat { get; protected set; }
        protected internal bool IsChatWithGuest { get; protected set; }
        protected internal Jid Jid { get; protected set; }


        void Start()
        {


            StartCoroutine(showInitTranslation());

            loadAllPDMs();

            // Moves the new-PDM text 100 units up in local space once at start.
            newPdmText.transform.localPosition = new Vector3(newPdmText.transform.localPosition.x, newPdmText.transform.localPosition.y + 100, newPdmText.transform.localPosition.z);

        }
        /// <summary>
        /// Builds an anchored PDM row. It is inset 25 units from each side of RightBG and hangs 16
        /// units below the previous row. For a label 60 high, height = max(50, 75) = 75, so the row
        /// spans from 16 to 91 below the previous row's bottom edge. Its collider is RightBG's
        /// width by 91.
        /// </summary>
        void createPDMorig(string message, bool deletable = true)
        {
            GameObject go = Instantiate(chatPDMPrefab) as GameObject;
            go.transform.Find("Label").GetComponent<UILabel>().text = message;
            Vector2 labelSize = go.transform.Find("Label").GetComponent<UILabel>().printedSize;
            go.transform.parent = PDMHolder.transform;
            go.transform.localScale = new Vector3(1, 1, 1);
            go.transform.localPosition = Vector3.zero;

            UISprite sprite = go.GetComponent<UISprite>();
            sprite.depth = 2;

            sprite.leftAnchor.target = RightBG.transform;
            sprite.leftAnchor.Set(0, 25);
            sprite.rightAnchor.target = RightBG.transform;
            sprite.rightAnchor.Set(1, -25);

            float height = Mathf.Max(50, 15 + labelSize.y);
            float margin = 16f;
            if (previousPDM_GO != null)
            {
                sprite.topAnchor.target = previousPDM_GO.transform;
                sprite.topAnchor.Set(0, -margin);
                sprite.bottomAnchor.target = previousPDM_GO.transform;
                sprite.bottomAnchor.Set(0, -margin - height);
            }
            else
            {
                // With no earlier row, the bottom edge is set from the row's own top, so the row
                // is exactly height tall.
                sprite.bottomAnchor.target = go.transform;
                sprite.bottomAnchor.Set(1, -height);
            }
            // Turned off so the collider size set below is not resized from the sprite.
            sprite.autoResizeBoxCollider = false;

            go.GetComponent<PDMHandler>().setDeleteButtonActive(deletable);

            go.GetComponent<BoxCollider>().size = new Vector3(RightBG.GetComponent<UISprite>().localSize.x, height + margin, 1);

            previousPDM_GO = go;
        }

        /// <summary>
        /// Keeps the panel invisible until LeftBG has been recolored and activated and a frame has
        /// passed, so the first visible frame already shows it.
        /// </summary>
        private IEnumerator showInitTranslation()
        {

            GetComponent<CanvasGroup>().alpha = 0;
            ColorUtils.resetDefaultSpriteColor(LeftBG, ColorData.CHAT_LEFT_BG);
            LeftBG.SetActive(true);
            yield return new WaitForEndOfFrame();
            GetComponent<CanvasGroup>().alpha = 1;
        }

        public void onBGTweenFinished()
        {
            StartCoroutine(onBGTweenFinished_());
        }
        /// <summary>
        /// Shows the quick chat button at alpha 0 and waits a frame after updating its anchors
        /// before recoloring it. It then enables input, opens the PDM side through
        /// OnQuickJoinPressed and sizes the header to its label width plus 40.
        /// </summary>
        private IEnumerator onBGTweenFinished_()
        {
            QuickChatButton.GetComponent<UISprite>().alpha = 0;
            QuickChatButton.SetActive(true);
            QuickChatButton.GetComponent<UISprite>().UpdateAnchors();
            yield return new WaitForEndOfFrame();
            ColorUtils.resetDefaultButtonColor(QuickChatButton, ColorData.CHAT_LEFT_BG);

            inputField.SetActive(true);

            OnQuickJoinPressed();

            LeftHeader.GetComponent<UISprite>().leftAnchor.Set(0, 0);
            LeftHeader.GetComponent<UISprite>().rightAnchor.Set(0, (int)LeftHeader.transform.GetChild(0).GetComponent<UILabel>().printedSize.x + 40);
            LeftHeader.GetComponent<UISprite>().UpdateAnchors();
            yield return new WaitForEndOfFrame();
            LeftHeader.transform.GetChild(0).GetComponent<UILabel>().UpdateAnchors();


            Vector3 oldPos = LeftHeader.transform.localPosition;
            // Moves the header left by its own width, so it sits just outside its anchored
            // position.
            LeftHeader.transform.localPosition = new Vector3(LeftHeader.transform.localPosition.x - LeftHeader.GetComponent<UISprite>().localSize.x, LeftHeader.transform.localPosition.y, LeftHeader.transform.localPosition.z);
        }




        /// <summary>
        /// Without a seat, the input and send button lose their colliders and the button is drawn
        /// disabled, so no message can be typed or sent.
        /// </summary>
        private void handleInitialState()
        {
            if (isPlayerSitting)
            {
                inputField.transform.Find("Label").GetComponent<UILabel>().text = "Type your message here ...";
                inputField.GetComponent<BoxCollider>().enabled = true;
                sendButton.GetComponent<BoxCollider>().enabled = true;
                sendButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
            }
            else
            {
                inputField.transform.Find("Label").GetComponent<UILabel>().text = "Sit on the table to chat";
                inputField.GetComponent<BoxCollider>().enabled = false;
                sendButton.GetComponent<BoxCollider>().enabled = false;
                sendButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
            }

        }




        /// <summary>
        /// Friend chat: calls updateChatInDataBase for the friend's bare jid, then loads every
        /// stored message for that jid as the history. The empty list created first is replaced
        /// straight away.
        /// </summary>
        public void initChatView(Friend friend)
        {
            handleInitialState();
            messages_ = new List<GameMessageStruct>();
            Jid = friend.FriendJid;
            IsPrivateChat = true;
            IsChatWithGuest = false;
            StartCoroutine(fixPlayerName(friend.FriendName));
            MainApp.m_mainApp.updateChatInDataBase(friend.FriendJid.BareJid.Str());
            messages_ = MainApp.m_mainApp.getAllChatMessages(Jid.BareJid.Str());
            loadAllPrivateChat();
        }

        /// <summary>
        /// Table chat: the history comes from the game's table chat vector and the header reads
        /// "CHAT WITH EVERYONE ON TABLE".
        /// </summary>
        public void initChatView(Jid data)
        {
            handleInitialState();
            messages_ = new List<GameMessageStruct>();
            messages_ = NordaVelViewController.getInstance().game_.getTableChatVector();
            Jid = data;
            IsPrivateChat = false;
            IsChatWithGuest = false;
            StartCoroutine(fixPlayerName("EVERYONE ON TABLE"));
            loadAllTableChat();
        }
        NordaVelPlayer chatWithPlayer;
        /// <summary>
        /// Guest chat with a seated player: the history is the player's own list, and the player is
        /// kept so sent messages can be appended to it.
        /// </summary>
        public void initChatView(NordaVelPlayer player)
        {
            handleInitialState();
            messages_ = new List<GameMessageStruct>();
            messages_ = player.privateChatVector;
            Jid = player.contact.FriendJid;
            StartCoroutine(fixPlayerName(player.contact.FriendName));
            IsPrivateChat = true;
            IsChatWithGuest = true;
            chatWithPlayer = player;
            loadAllPrivateChat();
        }
        /// <summary>
        /// Lays out the header in two passes. It first stretches it to full width and waits frames
        /// so the label's printedSize reflects the new text. It then sets the right edge to label
        /// width + 40; for example, a label 200 wide gives a header 240 wide.
        /// </summary>
        IEnumerator fixPlayerName(string playerName)
        {
            string header = "CHAT WITH " + playerName.ToUpper();
            LeftHeader.transform.GetChild(0).GetComponent<UILabel>().text = header;
            LeftHeader.GetComponent<UISprite>().leftAnchor.Set(0, 0);
            LeftHeader.GetComponent<UISprite>().rightAnchor.Set(1, 0);
            LeftHeader.GetComponent<UISprite>().UpdateAnchors();
            yield return new WaitForEndOfFrame();
            LeftHeader.transform.GetChild(0).GetComponent<UILabel>().UpdateAnchors();
            yield return new WaitForEndOfFrame();
            LeftHeader.GetComponent<UISprite>().rightAnchor.Set(0, (int)LeftHeader.transform.GetChild(0).GetComponent<UILabel>().printedSize.x + 40);
            LeftHeader.GetComponent<UISprite>().UpdateAnchors();
            yield return new WaitForEndOfFrame();
            LeftHeader.transform.GetChild(0).GetComponent<UILabel>().UpdateAnchors();
        }

        public void OnQuickJoinPressed()
        {
            // Started by name, so Unity finds the OnQuickChat coroutine on this behaviour.
            StartCoroutine("OnQuickChat");
        }

        public void onChatEnablePressed()
        {
            AppSettings.Instance.isChatON = true;
        }

        /// <summary>
        /// On the first call it shows RightBG transparent, waits two frames for its anchors,
        /// recolors it and resets the PDM scroll to the top. Later calls only toggle RightBG's
        /// sprite on and off. The button's collider is off meanwhile so presses cannot overlap.
        /// </summary>
        IEnumerator OnQuickChat()
        {
            QuickChatButton.GetComponent<BoxCollider>().enabled = false;
            if (!RightBG.activeInHierarchy)
            {
                RightBG.GetComponent<UISprite>().alpha = 0;
                RightBG.SetActive(true);
                yield return new WaitForEndOfFrame();
                RightBG.GetComponent<UISprite>().UpdateAnchors();
                yield return new WaitForEndOfFrame();
                ColorUtils.resetDefaultSpriteColor(RightBG, ColorData.CHAT_RIGHT_BG);
                RightBG.GetComponent<UISprite>().alpha = 1;

                PDMHolder.GetComponent<UIScrollView>().UpdateScrollbars(true);
                PDMHolder.GetComponent<UIScrollView>().ResetPosition();
                PDMHolder.GetComponent<UIScrollView>().SetDragAmount(0f, 0f, false);
            }
            else
            {
                if (!RightBG.GetComponent<UISprite>().enabled)
                {
                    RightBG.GetComponent<UISprite>().enabled = true;
                }
                else
                {
                    RightBG.GetComponent<UISprite>().enabled = false;
                }
            }
            QuickChatButton.GetComponent<BoxCollider>().enabled = true;

            // Waits a frame so the PDM holder position recorded after the scroll reset is the
            // settled one; createNewPDM builds on it.
            yield return null;
            PDMHolderInitalPosition = PDMHolder.transform.localPosition;
        }

        /// <summary>
        /// Empty input is ignored; otherwise the text is sent and the field cleared.
        /// </summary>
        public void sendMessage()
        {
            InputField inputField_uCom = inputField.GetComponent<UnityEngine.UI.InputField>();
            if (string.IsNullOrEmpty(inputField_uCom.text))
            {
                return;
            }
            sendMessageWithString(inputField_uCom.text);
            inputField_uCom.text = string.Empty;
        }

        /// <summary>
        /// The bubble is added first with the current user's jid, so addChat puts it on the user's
        /// own side. Private chats go out through SendChatMessage to Jid. Guest chats are also
        /// appended unread to the player's list, while friend chats are stored in the database. For
        /// table chat this method only shows the bubble. It ends by calling onCloseButtonPressed.
        /// </summary>
        public void sendMessageWithString(string messgage)
        {
            addChat(messgage, MainApp.m_mainApp.CurrentUser.FriendJid.ToString());

            Friend user = MainApp.m_mainApp.CurrentUser;
            GameMessageStruct msg = new GameMessageStruct();
            msg.m_sender = user.FriendJid.ToString();
            msg.m_type = GameMessageType.SENT_MSG;
            msg.m_playerName = user.FriendName;
            msg.m_message = messgage;
            NordaVel3DPlayer player = null;
            if (NordaVelViewController.getInstance() != null)
            {
                player = NordaVelViewController.getInstance().gameUi.getNordaVelTable().getNordaVel3DPlayer(user.FriendJid.BareJid.Str());
            }

            if (IsPrivateChat)
            {
                MainApp.m_mainApp.SendChatMessage(Jid, messgage);
                CurrentUser cuser = MainApp.m_mainApp.CurrentUser;
                if (IsChatWithGuest)
                {
                    GameMessageStruct gmsg = new GameMessageStruct();
                    gmsg.m_sender = cuser.FriendJid.ToString();
                    gmsg.m_type = GameMessageType.SENT_MSG;
                    gmsg.m_message = messgage;
                    gmsg.m_read = false;
                    gmsg.m_receiver = chatWithPlayer.contact.FriendJid.ToString();
                    chatWithPlayer.privateChatVector.Add(gmsg);
                }
                else
                    MainApp.m_mainApp.addChatToDataBase(cuser.FriendJid.BareJid.Str(), Jid.BareJid.Str(), msg.m_playerName, msg.m_type, messgage, true);
            }
            onCloseButtonPressed();
        }


        /// <summary>
        /// addChat compares the bare jid with the current user's, so the side depends on who sent
        /// the message.
        /// </summary>
        public void addChat(string msg, string jid)
        {
            // A null or empty sender counts as someone else. The bare-jid comparison ignores the
            // resource, so "a@host/phone" and "a@host/pc" both match a current user "a@host".
            bool isMe = !string.IsNullOrEmpty(jid) && new Jid(jid).BareJid.Str() == MainApp.m_mainApp.CurrentUser.FriendJid.BareJid.Str();
            if (isMe)
            {
                HandleSelfChat(msg);
            }
            else
            {
                HandleOthersChat(msg);
            }
        }


        /// <summary>
        /// Creates the bubble under chatHolder at the prefab's own position, then restacks all
        /// bubbles.
        /// </summary>
        void HandleSelfChat(string msg)
        {
            if (chatTextPrefab == null)
            {
                chatTextPrefab = Resources.Load("ChatText");
            }
            GameObject newChat_GO;

            newChat_GO = Instantiate(chatTextPrefab) as GameObject;
            Vector3 cpPos = newChat_GO.transform.position;
            Image chatImage;
            newChat_GO.transform.parent = chatHolder.transform;
            newChat_GO.transform.localScale = new Vector3(1, 1, 1);
            chatImage = newChat_GO.GetComponent<Image>();

            newChat_GO.transform.Find("Text").GetComponent<Text>().text = msg;
            chatImage.GetComponent<Image>().transform.localPosition = new Vector3(cpPos.x, cpPos.y, cpPos.z);
            newChat_GO.SetActive(true);

            StartCoroutine("RepositionAllChats");
        }

        void HandleOthersChat(string msg)
        {
            chatTextPrefab = Resources.Load("ChatText");
            GameObject newChat_GO;
            Text chatText;

            newChat_GO = Instantiate(chatTextPrefab) as GameObject;
            Vector3 cpPos = newChat_GO.transform.position;
            Image chatImage;
            newChat_GO.transform.parent = chatHolder.transform;
            newChat_GO.transform.localScale = new Vector3(1, 1, 1);
            chatImage = newChat_GO.GetComponent<Image>();
            newChat_GO.transform.Find("Text").GetComponent<Text>().text = msg;
            // Other people's bubbles are shifted 400 units left of the prefab position to separate
            // the two sides.
            chatImage.GetComponent<Image>().transform.localPosition = new Vector3(cpPos.x - 400, cpPos.y, cpPos.z);
            newChat_GO.SetActive(true);

            StartCoroutine("RepositionAllChats");
        }

        /// <summary>
        /// Walks children from the last (the newest appended) to the first and renames them
        /// chat_count down to chat_1. The newest goes to y = -200 and each older bubble is placed
        /// above it. For example, with the newest 40 high and the next 60 high, the older one goes
        /// to -200 + 40 + 60 + 50 = -50, and the content height is max(2 * 70, -50 + 60 + 200) =
        /// 210.
        /// </summary>
        void RepositionAllChats()
        {
            int count = chatHolder.transform.childCount;
            chat_temp = null;
            for (int i = count; i > 0; i--)
            {
                GameObject go = chatHolder.transform.GetChild(i - 1).gameObject;
                go.name = "chat_" + i;
                Vector3 position = go.transform.localPosition;

                // chat_temp is cleared at the start of each call, so every pass restarts at -200.
                if (chat_temp == null)
                {
                    go.transform.localPosition = new Vector3(position.x, 0 - 200, position.z);
                }
                else
                {
                    float posY = chat_temp.transform.localPosition.y + chat_temp.GetComponent<RectTransform>().rect.height + go.GetComponent<RectTransform>().rect.height + 50;
                    go.transform.localPosition = new Vector3(position.x, posY, position.z);
                }
                chat_temp = go;
                height = height + (chat_temp.GetComponent<RectTransform>().rect.height);
            }
            // The content height is at least 70 per bubble, and grows to cover the stacked bubbles.
            float contentHeight = chatHolder.transform.childCount * 70;
            if (chat_temp != null)
                contentHeight = Mathf.Max(contentHeight, chat_temp.transform.localPosition.y + chat_temp.GetComponent<RectTransform>().rect.height + 200);
            chat_scrollRect.GetComponent<ScrollRect>().content.sizeDelta = new Vector2(chatHolder.GetComponent<RectTransform>().sizeDelta.x, contentHeight);

        }


        /// <summary>
        /// Falls back to the default male image for an empty jid, for a jid that matches no table
        /// player, and for a player without an avatar.
        /// </summary>
        byte[] GetAvatarImage(string jid)
        {
            if (string.IsNullOrEmpty(jid))
                return Friend.DEFAULT_IMAGE_MALE;

            var currentUsersJid = new Jid(jid);
            var player = NordaVelViewController.getInstance().getNordaVelPlayerForId(currentUsersJid.Str());
            if (player != null)
            {
                var playerImage = player.contact.AvatarImage;
                if (playerImage != null)
                    return playerImage;
            }
            return Friend.DEFAULT_IMAGE_MALE;
        }

        /// <summary>
        /// Reads the typed text and clears both fields before creating the PDM, so the fields are
        /// empty even when the text was empty.
        /// </summary>
        public void onAddPDMClicked()
        {
            string pdmText = newPdmText.GetComponent<Text>().text;
            newPdmText.GetComponent<Text>().text = string.Empty;
            addPdmButton.GetComponent<InputField>().text = string.Empty;
            createNewPDM(pdmText);
        }

        /// <summary>
        /// Empty text is ignored. New entries are put in front of the file's content with a
        /// trailing "-", so adding "a" and then "b" leaves "b-a-", which loadAllPDMs reads back
        /// newest first.
        /// </summary>
        void createNewPDM(string text)
        {
            if (text == string.Empty)
                return;

            string pdmTextFilePath = Application.persistentDataPath + "/PDM.txt";
            if (File.Exists(pdmTextFilePath))
            {
                string pdmTextFromFile = FileHelper.ReadAllText(pdmTextFilePath);
                FileHelper.WriteAllText(pdmTextFilePath, text + "-" + pdmTextFromFile);
            }
            else
            {
                FileHelper.WriteAllText(pdmTextFilePath, text + "-");
            }

            GameObject go = Instantiate(chatPDMPrefab) as GameObject;
            go.transform.Find("Text").GetComponent<Text>().text = text;
            float height = 50;
            float height1 = 16;
            // Moves the holder down 66 units (16 + 50) from the recorded position and records the
            // new spot, so each added PDM moves it a further 66.
            PDMHolder.transform.localPosition = new Vector3(PDMHolderInitalPosition.x, (PDMHolderInitalPosition.y) - height1 - height, PDMHolderInitalPosition.z);
            PDMHolderInitalPosition = PDMHolder.transform.localPosition;
            // The new row goes 66 above the highest existing row, or at 0 when the holder is
            // empty.
            float topY = 0;
            if (PDMHolder.transform.childCount > 0)
            {
                topY = float.MinValue;
                foreach (Transform child in PDMHolder.transform)
                    topY = Mathf.Max(topY, child.localPosition.y + height1 + height);
            }
            go.transform.parent = PDMHolder.transform;
            go.transform.localScale = new Vector3(1, 1, 1);
            go.transform.localPosition = new Vector3(0, topY, 0);

            Image sprite = go.GetComponent<Image>();

            // Remembers the holder's first child the first time a PDM is added.
            if (firstPDM == null)
            {
                firstPDM = PDMHolder.transform.GetChild(0);
            }
        }

        public void onCloseButtonPressed()
        {
            isOpen = false;
            closePressed();
        }

        private void closePressed()
        {
        }
        /// <summary>
        /// Destroys every bubble and this panel's own GameObject, then forces a garbage collection
        /// and unloads unused assets. Deactivating the panel, by Escape or the close button,
        /// therefore tears it down rather than hiding it.
        /// </summary>
        public void OnDisable()
        {
            int chatCount = chatHolder.transform.childCount;
            for (int i = 0; i < chatCount; i++)
            {
                Destroy(chatHolder.transform.GetChild(i).gameObject);
            }
            Destroy(this.gameObject);
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        void loadAllTableChat()
        {
            chatHolder.GetComponent<UIScrollView>().ResetPosition();
            foreach (GameMessageStruct msg in messages_)
            {
                addChat(msg.m_message, msg.m_sender);
            }
        }

        void loadAllPrivateChat()
        {
            // A null history adds no bubbles.
            if (messages_ == null)
                return;
            chatHolder.GetComponent<UIScrollView>().ResetPosition();
            foreach (GameMessageStruct msg in messages_)
            {
                addChat(msg.m_message, msg.m_sender);
            }
        }


        public void refreshList()
        {

        }

        /// <summary>
        /// Creates the settings file with an XML declaration and a Settings root if it is missing.
        /// It then loads it and appends a Screen_Corners element (to="90", from="900") holding
        /// Top_Left, Bottom_Left and Bottom_Right, each with empty X, Y and Z children, and saves.
        /// Each call appends another such block.
        /// </summary>
        public void WriteXMLFile()
        {
            string path = Application.persistentDataPath + "/HV_DarkRideSettings.xml";

            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources such as DTDs referenced by the file are not
            // fetched while loading; the reader below is set the same way.
            doc.XmlResolver = null;
            if (!File.Exists(path))
            {
                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
                doc.AppendChild(xmldecl);

                XmlElement root = doc.CreateElement("Settings");
                doc.AppendChild(root);

                doc.Save(path);
            }

            doc.Load(path);
            XmlElement screen_corners = doc.CreateElement("Screen_Corners");
            XmlAttribute to = doc.CreateAttribute("to");
            to.Value = "90";
            screen_corners.Attributes.Append(to);
            XmlAttribute from = doc.CreateAttribute("from");
            from.Value = "900";
            screen_corners.Attributes.Append(from);

            doc.DocumentElement.AppendChild(screen_corners);

            XmlElement top_left = doc.CreateElement("Top_Left");
            screen_corners.AppendChild(top_left);
            XmlElement TopLeftX = doc.CreateElement("TopLeftX");
            XmlElement TopLeftY = doc.CreateElement("TopLeftY");
            XmlElement TopLeftZ = doc.CreateElement("TopLeftZ");
            top_left.AppendChild(TopLeftX);
            top_left.AppendChild(TopLeftY);
            top_left.AppendChild(TopLeftZ);

            XmlElement bottom_left = doc.CreateElement("Bottom_Left");
            screen_corners.AppendChild(bottom_left);
            XmlElement BottomLeftX = doc.CreateElement("BottomLeftX");
            XmlElement BottomLeftY = doc.CreateElement("BottomLeftY");
            XmlElement BottomLeftZ = doc.CreateElement("BottomLeftZ");
            bottom_left.AppendChild(BottomLeftX);
            bottom_left.AppendChild(BottomLeftY);
            bottom_left.AppendChild(BottomLeftZ);

            XmlElement bottom_right = doc.CreateElement("Bottom_Right");
            screen_corners.AppendChild(bottom_right);
            XmlElement BottomRightX = doc.CreateElement("BottomRightX");
            XmlElement BottomRightY = doc.CreateElement("BottomRightY");
            XmlElement BottomRightZ = doc.CreateElement("BottomRightZ");
            bottom_right.AppendChild(BottomRightX);
            bottom_right.AppendChild(BottomRightY);
            bottom_right.AppendChild(BottomRightZ);

            doc.Save(path);


            XmlTextReader reader = new XmlTextReader(path);
            reader.XmlResolver = null;
            // Reads through every node of the saved file; each case only breaks, so the pass
            // leaves nothing changed.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Document:
                        break;
                    case XmlNodeType.Element:
                        break;
                    case XmlNodeType.Text:
                        break;
                    case XmlNodeType.EndElement:
                        break;
                }
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape deactivates the panel, which runs OnDisable and destroys it.
                OnCloseButtonClicked();
            }
        }

        public override void HandleBackButtonPressedEvent()
        {
        }

        public void OnCloseButtonClicked()
        {
            gameObject.SetActive(false);
        }


        private void loadAllPDMs()
        {
            // The "as GameObject" cast yields null if the resource is not a GameObject.
            chatPDMPrefab = Resources.Load("ChatPDM") as GameObject;
            int index = 0;
            string pdmTextFilePath = Application.persistentDataPath + "/PDM.txt";
            if (File.Exists(pdmTextFilePath))
            {
                // Entries are split on '-' and empty pieces, such as the one after the trailing
                // '-', are skipped; "b-a-" gives rows "b" and "a".
                foreach (string saved in FileHelper.ReadAllText(pdmTextFilePath).Split('-'))
                {
                    if (saved != string.Empty)
                        InstantiatePDM(saved, true, index++);
                }
            }
            // Adds 20 generated rows after the saved ones, continuing their index so they stack
            // below.
            for (int i = 0; i < 20; i++)
            {
                InstantiatePDM(" NordaVel  Chat-" + i, true, index + i);
            }
        }

        Transform firstPDM;
        /// <summary>
        /// Recorded at the end of OnQuickChat; createNewPDM reads it and replaces it with each new
        /// holder position.
        /// </summary>
        private Vector3 PDMHolderInitalPosition;

        /// <summary>
        /// Places row i at the prefab's local y minus i * 50 under the holder and sets the scroll
        /// content height to rows * 50 + 10. For example, 3 saved plus 20 generated rows put the
        /// last one 1100 below the first, with content 1160 tall.
        /// </summary>
        public void InstantiatePDM(string message, bool deletable, int i)
        {
            GameObject go = Instantiate(chatPDMPrefab) as GameObject;
            go.transform.Find("Text").GetComponent<Text>().text = message;
            int fontSize = go.transform.Find("Text").GetComponent<Text>().fontSize;

            float y = go.transform.localPosition.y;
            go.transform.SetParent(PDMHolder.transform);
            go.transform.localScale = new Vector3(1, 1, 1);

            Image sprite = go.GetComponent<Image>();
            float height = 50;
            float height1 = 10;

            go.GetComponent<RectTransform>().localPosition = new Vector3(0, y - (i * height), 0);
            scrollRect.GetComponent<ScrollRect>().content.sizeDelta = new Vector2(PDMHolder.GetComponent<RectTransform>().sizeDelta.x, PDMHolder.transform.childCount * height + height1);

            previousPDM_GO = go;

        }
    }
}
