// The player's part of the Unity project: the two scenes and the prefabs the code loads from Resources,
// built as objects with the components, names, tags and active states the scripts expect. The engine fills
// every serialized reference still null with a blank object of its type, so only what that does not cover
// is built here. Tests call Scenes.Register() to start the game the way the player does.
using System;
using System.Collections.Generic;
using EngineHost;
using Managers;
using NordaVel.Helpers;
using NordaVel.UiScripts;
using NordaVel.UiScripts.GameScreens;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>The characters the server's card catalogue names (asset_name), one prefab each.</summary>
	public static readonly string[] Characters = { "Swordsman", "Archer", "Spearman", "Knight", "Giant", "Dragon", "Goblin", "Wizard" };
	public static readonly string[] Spells = { "Fireball", "Freeze" };

	public static void Register()
	{
		Host.RegisterScene(0, "Loading", Lobby);
		Host.RegisterScene(1, "royale", Royale);
		Host.RegisterPrefab("GameController", () => Go("GameController", null, true, "GameController", typeof(MainApplication), typeof(DeepLink)));
		Host.RegisterPrefab("AudioManager", () =>
		{
			// The start jingle has a clip (playGameStartAudio reads its length).
			var a = Add<AudioManager>("AudioManager", null, true, "AudioManager");
			(a.gameStartAudio = Add<AudioSource>("gameStartAudio", a)).clip = new AudioClip();
			return a.gameObject;
		});
		Host.RegisterPrefab("InAPPBilling", () => Go("InAPPBilling", null, true, "InAPPBilling", typeof(OpenIABTest)));
		Host.RegisterPrefab("NotificationCanvas", NotificationCanvas);
		Host.RegisterPrefab("MatchMakingCanvas", MatchMakingCanvas);
		foreach (string c in Characters)
			Host.RegisterPrefab("CharacterPrefab/" + c, () => Character(c, false));
		foreach (string s in Spells)
			Host.RegisterPrefab("CharacterPrefab/" + s, () => Character(s, true));
		// Prefabs that scene objects reference in the inspector (list items, cards).
		Host.RegisterPrefab("Prefabs/SpellElement", SpellCard);
		Host.RegisterPrefab("Prefabs/GemsItem", () => Add<InAppItemBehaviour>("gemsItemPrefab").gameObject);
		Host.RegisterPrefab("Prefabs/ArenaElement", ArenaItem);
		Host.RegisterPrefab("Prefabs/CharacterElement", () => Add<characterElementScript>("charPrefab").gameObject);
		Host.RegisterPrefab("Prefabs/AchievementContent", () => Add<AchievementContent>("AchievementContent").gameObject);
		Host.RegisterPrefab("Prefabs/BattleReportContent", () => Add<BattleReportContent>("battleReportElement").gameObject);
		Host.RegisterPrefab("Prefabs/LeaderBoardContent", () => Add<LeaderBoardContent>("listItemPrefab").gameObject);
		Host.RegisterPrefab("Prefabs/InviteFrienItemUI", () => Add<InviteFrienItemUI>("prefab").gameObject);
		Host.RegisterPrefab("Prefabs/TournamentInfo", () =>
		{
			var t = Add<TournamentInfo>("TournamentPrefab");
			t.maxPrizeInfo = Add<PrizeInfoScript>("maxPrizeInfo", t, false);
			t.minPrizeInfo = Add<PrizeInfoScript>("minPrizeInfo", t, false);
			return t.gameObject;
		});
		Host.RegisterPrefab("Prefabs/PdmElement", () => { var p = Add<PdmElement>("charprefab"); p.messageText = Add<Text>("messageText", p); return p.gameObject; });
	}

	// ---- helpers ----

	/// <summary>A new object under parent (a GameObject or Component), with components added in order.</summary>
	public static GameObject Go(string name, object parent = null, bool active = true, string tag = null, params Type[] components)
	{
		var g = new GameObject(name);
		if (parent != null)
			g.transform.SetParent(parent is GameObject p ? p.transform : ((Component)parent).transform, false);
		if (tag != null)
			g.tag = tag;
		foreach (Type t in components)
			g.AddComponent(t);
		if (!active)
			g.SetActive(false);
		return g;
	}

	public static T Add<T>(string name, object parent = null, bool active = true, string tag = null) where T : Component
	{
		return Go(name, parent, active, tag).AddComponent<T>();
	}

	static GameObject Prefab(string path) { return Resources.Load<GameObject>(path); }

	/// <summary>A tween that waits to be played, as the scenes keep them.</summary>
	static T Tween<T>(GameObject g) where T : UITweener
	{
		T t = g.AddComponent<T>();
		t.enabled = false;
		return t;
	}

	/// <summary>The scene's "On Finished" wiring of a tween: the method is called on the target when it ends (played back, at its start).</summary>
	static void OnFinished(UITweener tween, Component target, string method, bool reverse = false)
	{
		var f = target.gameObject.AddComponent<TweenFinished>();
		f.tween = tween;
		f.method = method;
		f.reverse = reverse;
	}

	/// <summary>The scene's "On Click" wiring of a button: Click calls the method on the target.</summary>
	static GameObject OnClick(GameObject button, MonoBehaviour target, string method)
	{
		var c = button.AddComponent<ButtonClick>();
		c.target = target;
		c.method = method;
		return button;
	}

	/// <summary>A text inside an image (level badges read their parent's image).</summary>
	static Text Label(string name, object parent) { return Add<Text>(name, Add<Image>(name + "Bg", parent)); }

	/// <summary>A button: an image named for it, with its label inside.</summary>
	static GameObject Button(string name, object parent)
	{
		var b = Go(name, parent, true, null, typeof(Image), typeof(Button));
		Add<Text>("Text", b).text = name;
		return b;
	}

	/// <summary>An xp bar (the slider comes with its Fill) inside a frame object, with the LeftImage/Shine children.</summary>
	static Slider Bar(string name, object parent)
	{
		var s = Add<Slider>(name, Go(name + "Frame", parent));
		Tween<TweenPosition>(Go("LeftImage", s));
		Go("Shine", s, false);
		return s;
	}

	static T[] Many<T>(string name, object parent, int count, Func<string, object, T> make)
	{
		var r = new T[count];
		for (int i = 0; i < count; i++)
			r[i] = make(name + (i + 1), parent);
		return r;
	}

	/// <summary>The "locked" badge, showing the arena that unlocks the card.</summary>
	static GameObject Locked(object parent)
	{
		var g = Go("lockedImg", parent, false);
		Add<Text>("UnlockArena", g);
		return g;
	}

	/// <summary>A card (deck slot, collection card, detail card): image, badges, xp bar, info button.</summary>
	static CardElementScript Card(string name, object parent)
	{
		var c = Add<CardElementScript>(name, parent);
		c.cardImg = Add<Image>("cardImg", c);
		c.borderImg = Add<Image>("borderImg", c);
		c.defaultButton = Add<Image>("defaultButton", c);
		c.lockedImg = Locked(c);
		c.notFoundImg = Go("notFoundImg", c, false);
		c.amritText = Add<Text>("amritText", c);
		c.levelText = Label("levelText", c);
		c.barRatioText = Add<Text>("barRatioText", c);
		c.xpSlider = Bar("xpSlider", c);
		c.infoDetail = Go("infoDetail", c, false);
		Button("InfoButton", c.infoDetail);
		c.glowAnimationImage = Go("glowAnimationImage", c, false);
		Tween<TweenCanavasAlpha>(c.glowAnimationImage);
		c.notificationPopup = Go("notificationPopup", c, false);
		Add<Text>("Text", c.notificationPopup);
		return c;
	}

	static GameObject SpellCard()
	{
		var s = Add<SpellElement>("spellPrefab");
		s.levelText = Label("levelText", s);
		s.xpSlider = Bar("xpSlider", s);
		s.lockedImg = Locked(s);
		s.notFoundImg = Go("notFoundImg", s, false);
		s.characterDetailPanel = Go("characterDetailPanel", s, false);
		return s.gameObject;
	}

	static GameObject ArenaItem()
	{
		var a = Add<ArenaElement>("arenaElement");
		a.charGrid = Add<GridLayoutGroup>("charGrid", a).transform;
		a.charPrefab = Prefab("Prefabs/CharacterElement");
		return a.gameObject;
	}

	/// <summary>The inbox's row template, kept inactive in the scene so that its parentObj is the inbox.</summary>
	static GameObject GameMsgItem(GameMessageScript inbox)
	{
		var m = Add<GameMsgContent>("gameMsgItem", inbox, false);
		m.gameObject.AddComponent<Image>();
		m.MsgBtn = Button("MsgBtn", m);
		m.MsgBtn.SetActive(false);   // updateMsg shows it for a message with an action
		m.parentObj = inbox.gameObject;
		return m.gameObject;
	}

	// ---- scene 0: the lobby ----

	static void Lobby()
	{
		var init = Add<GameInitializer>("GameInitializer");
		init.gameControllerPrefeb = Prefab("GameController");
		init.audioManagerPrefab = Prefab("AudioManager");
		var canvas = Go("Canvas", null, true, null, typeof(GraphicRaycaster));

		var loading = Add<DATALoadingPanel>("dataLoadingPanelObj", canvas);
		loading.fillImg = Add<Image>("fillImg", loading);
		loading.fillImg.type = Image.Type.Filled;
		loading.LoadingText = Add<Text>("LoadingText", loading);
		loading.firstTimeInfo = Go("firstTimeInfo", loading, false);
		init.dataLoadingPanelObj = loading.gameObject;
		init.loadingPanelObj = Go("loadingPanelObj", canvas, false);

		init.mainPanel = MainPanel(canvas);
		var popUps = PopUps(canvas);
		init.assetLoaderScript = Add<LoadAssets>("assetLoaderScript", canvas);
		init.deckTutController = Add<DeckTutorialController>("deckTutController", canvas, false);
		init.deckCharUpgradeTutController = Add<DeckCharUpgradeTutorialController>("deckCharUpgradeTutController", canvas, false);
		TutorialButtons(init, popUps);
	}

	static GameObject MainPanel(GameObject canvas)
	{
		var panel = Go("mainPanel", canvas, false, null, typeof(MainMenu), typeof(MainMenuPanel));
		var menu = panel.GetComponent<MainMenu>();
		var tabs = Add<ToggleGroup>("tabs", panel);
		Toggle Tab(string name)
		{
			var t = Add<Toggle>(name, tabs);
			t.gameObject.AddComponent<LayoutElement>();
			t.group = tabs;
			return t;
		}
		menu.menuBtnToggle = Tab("menuBtnToggle");
		menu.menuBtnToggle.isOn = true;
		menu.deckBtnToggle = Tab("deckBtnToggle");
		menu.storeBtnToggle = Tab("storeBtnToggle");
		menu.gemsStoreBtnToggle = Tab("gemsStoreBtnToggle");
		menu.SpellBtnToggle = Tab("SpellBtnToggle");
		menu.deckBtnIcon = Go("deckBtnIcon", menu.deckBtnToggle, false);
		menu.spellBtnIcon = Go("spellBtnIcon", menu.SpellBtnToggle, false);
		menu.storeBtnIcon = Go("storeBtnIcon", menu.storeBtnToggle, false);
		menu.gemsBtnIcon = Go("gemsBtnIcon", menu.gemsStoreBtnToggle, false);
		menu.infoButton = Go("infoButton", panel, false, null, typeof(Image));

		// The horizontal scroll view holding the five tab panels side by side.
		menu.scrollRect = Add<ScrollRect>("scrollRect", panel);
		menu.scrollRectTween = Tween<TweenScrollBar>(menu.scrollRect.gameObject);
		OnFinished(menu.scrollRectTween, menu, "onTweenFinished");
		OnFinished(menu.scrollRectTween, menu, "OnHorizontalScrollFinished");
		menu.viewPort = Go("viewPort", menu.scrollRect.content);
		menu.CenterPanelTweenPos = Tween<TweenPosition>(Go("CenterPanel", menu.viewPort));
		menu.parentPanel = (RectTransform)Go("parentPanel", menu.CenterPanelTweenPos, true, "ParentPanel").transform;
		var content = menu.parentPanel;

		menu.MenuPanel = (RectTransform)CenterPanel(content).transform;
		menu.DeckPanel = (RectTransform)Go("DeckPanel", content).transform;
		menu.deckScroll = (RectTransform)DeckScreen(menu.DeckPanel).transform;
		menu.StorePanel = (RectTransform)Store(content).transform;
		menu.gemsPanel = (RectTransform)Gems(content).transform;
		menu.spellPanel = (RectTransform)SpellScreen(content).transform;
		var arena = Add<ArenaPanelScript>("arenaPanel", panel, false);
		arena.scrollPanel = Go("scrollPanel", arena);
		arena.arenaElement = Prefab("Prefabs/ArenaElement");
		menu.arenaPanel = (RectTransform)arena.transform;
		return panel;
	}

	static MainMenuCenterScript CenterPanel(object parent)
	{
		var c = Add<MainMenuCenterScript>("MenuPanel", parent);
		c.googleLoginButton = Go("googleLoginButton", c, false);
		c.googleLoginPopup = Go("googleLoginPopup", c, false);
		OnFinished(Tween<TweenCanavasAlpha>(c.googleLoginPopup), c, "deactivateOnTweenfinish");
		c.MszImg = Go("MszImg", c, false);
		// Until Start looks up the live one, the field holds the prefab's (inert) screen.
		c.matchMakingScript = Prefab("MatchMakingCanvas").GetComponent<MatchMakingController>().matchMakingScript;
		c.chestBox = Chests(c).gameObject;
		return c;
	}

	static ChestBoxes Chests(object parent)
	{
		var box = Add<ChestBoxes>("chestBox", parent, true, "chestbox");
		box.freeChest = Go("freeChest", box, true, null, typeof(FreeChestElement));
		var crown = Add<CrownChestElement>("crownChest", box);
		crown.openCrown = Go("openCrown", crown, false, null, typeof(Animator));
		crown.m_fillAmount = Add<Image>("m_fillAmount", crown);
		crown.m_fillAmount.type = Image.Type.Filled;
		box.crownChest = crown.gameObject;
		box.winChests = Many("winChest", box, 4, (n, p) =>
		{
			var w = Add<chestElement>(n, p);
			w.gameObject.AddComponent<Button>();
			w.gameObject.AddComponent<ChestBoxAnimator>();
			Tween<TweenScale>(w.gameObject);
			w.chestBoxAnim = w.GetComponent<ChestBoxAnimator>();
			GameObject State(string name)
			{
				var s = Go(name, w, false);
				Add<Image>("ChestBoxImg", s);
				return s;
			}
			w.lockedChestImg = State("lockedChest");
			w.openChestImg = State("openChest");
			w.unlockingChestImg = State("unlockingChest");
			return w.gameObject;
		});
		// A won chest's flight: active at rest, as ChestBoxes reads the chest image from it with GetComponentInChildren.
		box.animationObj = Many("animationObj", box, 4, (n, p) =>
		{
			var a = Go(n, Go(n + "Parent", p));
			Tween<TweenPositionY>(a);
			Tween<TweenPositionX>(a);
			Tween<TweenScale>(a);
			Add<ParicalAnimation>("particle", Go("partical", a, false));
			Add<Image>("chestImage", a);
			return a;
		});
		return box;
	}

	static CardDeckPanel DeckScreen(object parent)
	{
		var d = Add<CardDeckPanel>("deckScroll", parent);
		d.cardGrid = Go("cardGrid", d);
		d.trailD = Card("trailD", d.cardGrid).gameObject;
		d.pureSequenceD = Card("pureSequenceD", d.cardGrid).gameObject;
		d.sequenceD = Card("sequenceD", d.cardGrid).gameObject;
		d.colourD = Card("colourD", d.cardGrid).gameObject;
		d.pairD = Card("pairD", d.cardGrid).gameObject;
		d.highCardD = Card("highCardD", d.cardGrid).gameObject;
		var collection = Add<CardCollection>("cardCollection", d);
		collection.cardSet = Many("cardSet", collection, 6, (n, p) => Collection(n, p, collection.gameObject).gameObject);
		d.cardCollection = collection.gameObject;
		return d;
	}

	/// <summary>
	/// One collection row per hand type, spawning copies of its card template into its grid; the template (a scene
	/// object) points its parentObj at the row's owner: the deck's CardCollection, or the detail's row itself.
	/// </summary>
	static CardCollectionElement Collection(string name, object parent, GameObject owner = null)
	{
		var e = Add<CardCollectionElement>(name, parent);
		var card = Card("cardPrefab", e);
		card.parentObj = owner ?? e.gameObject;
		card.gameObject.SetActive(false);
		e.cardPrefab = card.gameObject;
		e.cardParentGrid = Add<GridLayoutGroup>("cardParentGrid", e).gameObject;
		return e;
	}

	static InAppUIScript Store(object parent)
	{
		var s = Add<InAppUIScript>("StorePanel", parent);
		s.ScrollPanel = Go("ScrollPanel", s);
		Tween<TweenPosition>(s.ScrollPanel);
		s.character = (RectTransform)Go("character", s.ScrollPanel).transform;
		s.thresureChest = (RectTransform)Go("thresureChest", s.ScrollPanel).transform;
		s.characterInappItemScript = Many("characterItem", s.character, 3, (n, p) =>
		{
			var c = Add<CharacterInappItem>(n, p);
			c.m_ID = "";   // Unity serializes a string field as "", never null
			c.xpSlider = Bar("xpSlider", c);
			return c;
		});
		s.chestInappItemScript = Many("chestItem", s.thresureChest, 2, (n, p) => Add<ChestInappItem>(n, p));
		// Coin tiles are priced in gems; the video and offer-wall buttons sit in the free-chips block.
		s.coinsInappItemScript = Many("coinItem", Go("coins", s.ScrollPanel), 2, (n, p) => { var c = Add<InAppItemBehaviour>(n, p); c.groupStr = "coins"; return c; });
		s.freeChips = (RectTransform)Go("freeChips", s.ScrollPanel).transform;
		s.videoAdBtn = Add<Image>("videoAdBtn", s.freeChips);
		s.videoGemsText = Add<Text>("videoGemsText", s.videoAdBtn);
		s.tapjoyBtn = Add<Image>("tapjoyBtn", s.freeChips);
		return s;
	}

	static GemsInAppScript Gems(object parent)
	{
		var g = Add<GemsInAppScript>("gemsPanel", parent);
		g.ScrollPanel = Go("ScrollPanel", g);
		g.gems = (RectTransform)Go("gems", g.ScrollPanel).transform;
		g.parentGrid = Add<GridLayoutGroup>("parentGrid", g.gems).gameObject;
		g.gemsItemPrefab = Prefab("Prefabs/GemsItem");
		g.GemsText = Add<Text>("GemsText", Go("gemsOffer", g.gems, false));
		return g;
	}

	static SpellPanel SpellScreen(object parent)
	{
		var s = Add<SpellPanel>("spellPanel", parent);
		s.spellPrefab = Prefab("Prefabs/SpellElement");
		s.unlockedSpellParent = Add<GridLayoutGroup>("unlockedSpellParent", s).transform;
		s.lockedSpellParent = Add<GridLayoutGroup>("lockedSpellParent", s).transform;
		return s;
	}

	/// <summary>The pop-up host and its screens; every screen waits inactive until a button opens it.</summary>
	static SubScreenPopUps PopUps(GameObject canvas)
	{
		var host = Add<SubScreenPopUps>("SubScreenPopUps", canvas);
		var settings = Add<SettingScreenScript>("SettingScreen", host, false);
		settings.MusicButton = Go("MusicButton", settings, true, null, typeof(Toggle));
		settings.PushUpdateButton = Go("PushUpdateButton", settings, true, null, typeof(Toggle));
		settings.SfxButton = Go("SfxButton", settings, true, null, typeof(Toggle));
		settings.LanguageButton = Go("LanguageButton", settings);
		Add<Text>("Language", settings.LanguageButton, true, "TypeText");
		host.SettingScreen = settings.gameObject;

		var board = Add<InfiniteLeaderBoardListPopulator>("LeaderBoard", host, false);
		board.scrollRect = Add<ScrollRect>("scrollRect", board);
		board.listParent = board.scrollRect.content.gameObject;
		board.listItemPrefab = Prefab("Prefabs/LeaderBoardContent");
		board.myInfoGo = Go("myInfoGo", board, true, null, typeof(LeaderBoardContent));
		host.LeaderBoard = board.gameObject;

		host.ProfileScreen = Go("ProfileScreen", host, false, null, typeof(ProfileScreenScript));
		var achievements = Add<AchievementScript>("AchivementScreen", host, false);
		achievements.AchievementContent = Prefab("Prefabs/AchievementContent");
		host.AchivementScreen = achievements.gameObject;
		var reports = Add<BattleReportScript>("BattleReportScreen", host, false);
		reports.battleReportElement = Prefab("Prefabs/BattleReportContent");
		host.BattleReportScreen = reports.gameObject;
		var messages = Add<GameMessageScript>("GameMessageScreen", host, false);
		messages.gameMsgItem = GameMsgItem(messages);
		messages.bannerGo = Go("bannerGo", messages, false, null, typeof(Image));
		host.GameMessageScreen = messages.gameObject;

		host.characterInfoScript = Add<InappCharacterInfoDialog>("characterInfoScript", host, false);
		host.characterInfoScript.xpSlider = Bar("xpSlider", host.characterInfoScript);
		host.chestInfoScript = Add<InappChestInfoDialog>("chestInfoScript", host, false);
		var opened = Add<OpenChestSuccessInfo>("openChestSuccessInfo", host, false);
		opened.gameObject.AddComponent<Animator>();
		opened.xpSlider = Bar("xpSlider", opened);
		opened.particalGo = Go("particalGo", opened, false);
		Add<ParicalAnimation>("particle", opened.particalGo);
		host.openChestSuccessInfo = opened;
		var detail = Add<CharacterdetailUi>("characterDetailUiScript", host, false);
		detail.gameObject.AddComponent<CanvasGroup>();
		Tween<TweenCanavasAlpha>(detail.gameObject);
		detail.xpSlider = Bar("xpSlider", detail);
		detail.upgradeButton = Button("upgradeButton", detail).GetComponent<Button>();
		detail.upgradeButton.GetComponentInChildren<Text>(true).text = "Upgrade";
		UpgradeShow(detail);
		host.characterDetailUiScript = detail;
		var deck = Add<CardDeckDetail>("cardDeckDetail", host, false);
		deck.container = Go("container", deck);
		deck.defaultCard = Card("defaultCard", deck.container).gameObject;
		deck.infoButton = Button("infoButton", deck.container);
		deck.changeButton = Button("changeButton", deck.container);
		deck.changeButton.GetComponentInChildren<Text>(true).text = "Change";
		deck.cardDetailParent = Go("cardDetailParent", deck.container, false);
		deck.cardCollection = Collection("cardCollection", deck.container);
		host.cardDeckDetail = deck;
		host.winningChestInfoDialog = Add<WinningChestInfoDialog>("winningChestInfoDialog", host, false);
		return host;
	}

	/// <summary>
	/// The card detail's hand cards and its upgrade show: the character flies in (position tween, group 0) and its
	/// border flashes, the level changes, it flies back (the tween reversed) and the stats count up (TweenValue).
	/// </summary>
	static void UpgradeShow(CharacterdetailUi detail)
	{
		detail.cards = Go("cards", detail);
		detail.cardImgs = new List<RawImage>();
		for (int i = 0; i < 3; i++)
			detail.cardImgs.Add(Go("cardImg" + (i + 1), detail.cards, true, null, typeof(RawImage), typeof(SpriteSheetScript)).GetComponent<RawImage>());
		Text Stat(string name, string finished = null)
		{
			var t = Add<Text>(name, detail);
			var count = Tween<TweenValue>(t.gameObject);
			if (finished != null)
				OnFinished(count, detail, finished);
			return t;
		}
		detail.healthText = Stat("healthText", "OnTextTweenFinish");
		detail.speedText = Stat("speedText");
		detail.attackText = Stat("attackText");
		detail.healthPlusText = Stat("healthPlusText", "OnIncreaseTextTweenFinish");
		detail.speedPlusText = Stat("speedPlusText");
		detail.attackPlusText = Stat("attackPlusText");
		var a = Add<CharacterUpgradeAnimation>("characterAnimationPanel", detail, false);
		detail.characterAnimationPanel = a.gameObject;
		a.character = Go("character", a);
		var fly = Tween<TweenPosition>(a.character);
		fly.duration = 0.5f;
		Tween<TweenPosition>(a.character).tweenGroup = 1;
		Tween<TweenScale>(a.character);
		OnFinished(fly, a, "changeCharView");
		OnFinished(fly, a, "OnTweenPositionFinished", true);
		a.innerBorder = Go("innerBorder", a);
		a.outerBorder = Go("outerBorder", a);
		foreach (var border in new[] { a.innerBorder, a.outerBorder })
			Tween<TweenScale>(Go("flash", border, false, null, typeof(Image)));
		a.levelText = Add<Text>("levelText", a);
		Tween<TweenScale>(a.levelText.gameObject);
	}

	/// <summary>
	/// The deck tutorials point at the deck tab, the hand slots' buttons (children of the slot cards), the trail
	/// card's info button, the detail's change button and the card detail's upgrade button.
	/// </summary>
	static void TutorialButtons(GameInitializer init, SubScreenPopUps popUps)
	{
		var menu = init.mainPanel.GetComponent<MainMenu>();
		var deck = menu.deckScroll.GetComponent<CardDeckPanel>();
		GameObject Slot(GameObject card) { return card.GetComponent<CardElementScript>().defaultButton.gameObject; }
		var t = init.deckTutController;
		var u = init.deckCharUpgradeTutController;
		t.deckBtn = u.deckBtn = menu.deckBtnToggle.gameObject;
		t.trailBtn = u.trailBtn = Slot(deck.trailD);
		t.pureSeqBtn = u.pureSeqBtn = Slot(deck.pureSequenceD);
		t.seqBtn = u.seqBtn = Slot(deck.sequenceD);
		t.colorBtn = u.colorBtn = Slot(deck.colourD);
		t.pairBtn = u.pairBtn = Slot(deck.pairD);
		t.highCardBtn = u.highCardBtn = Slot(deck.highCardD);
		t.changeBtn = popUps.cardDeckDetail.changeButton;
		u.infoBtn = popUps.cardDeckDetail.infoButton;
		u.upgradeBtn = popUps.characterDetailUiScript.upgradeButton.gameObject;
		Guide(t, "deckClickParentObj", "trailBtnClickParent", "changeBtnClickParent", "makeDefaultCardParent");
		Guide(u, "deckClickParentObj", "trailBtnClickParent", "infoBtnClickParent", "upgradeCardParent");
	}

	/// <summary>A deck tutorial's message box (its text, OK and continue buttons inside) and its bobbing pointers.</summary>
	static void Guide(MonoBehaviour t, params string[] pointers)
	{
		void Set(string field, object value) { t.GetType().GetField(field).SetValue(t, value); }
		var box = Go("sadhuMessageParent", t, false);
		Set("sadhuMessageParent", box);
		Set("SadhuMessageText", Add<Text>("SadhuMessageText", box));
		Set("okBtn", Button("okBtn", box));
		Set("ContinuePlayingbtn", Button("ContinuePlayingbtn", box));
		foreach (string name in pointers)
		{
			var g = Go(name, t, false);
			Tween<TweenPosition>(g);
			Set(name, g);
			if (name == "trailBtnClickParent")
				Set("trailBtnClickText", Add<Text>("trailBtnClickText", g));
		}
	}

	// ---- prefabs ----

	static GameObject NotificationCanvas()
	{
		var canvas = Go("NotificationCanvas", null, true, null, typeof(GraphicRaycaster));

		var n = Add<NotificationManager>("NotificationManager", canvas);
		n.notificaitonObj = Go("notificaitonObj", n, false);
		Tween<TweenPosition>(n.notificaitonObj).tweenGroup = 1;
		var hide = Tween<TweenPosition>(n.notificaitonObj);
		hide.tweenGroup = 2;
		OnFinished(hide, n, "OnTweenFinished");
		n.notificationText = Add<Text>("notificationText", n.notificaitonObj);
		n.tweenDuration = 1;
		n.notificationStayDuration = 3;

		// Every child of the dialog manager is hidden at rest: a shown child means a dialog is open.
		var d = Add<DialogManager>("DialogManager", canvas);
		d.BlockerBg = Go("BlockerBg", d, false);
		d.dialogObj = Go("dialogObj", d, false);
		d.HeadingText = Add<Text>("HeadingText", d.dialogObj);
		d.descText = Add<Text>("descText", d.dialogObj);
		d.blockerUI = Go("blockerUI", d.dialogObj, false);
		d.ok_cancelBtnObj = Go("ok_cancelBtnObj", d.dialogObj, false);
		d.friendInviteParent = Go("friendInviteParent", d.dialogObj, false);
		d.friendImage = Add<Image>("friendImage", d.friendInviteParent);
		d.inviteText = Add<Text>("inviteText", d.friendInviteParent);
		d.buttonPanulUI = (RectTransform)Go("buttonPanulUI", d.dialogObj).transform;
		var buttons = new List<ButtonPrefabMap>();
		foreach (DialogButtonType type in Enum.GetValues(typeof(DialogButtonType)))
		{
			var b = Button(type.ToString(), d.buttonPanulUI);
			b.SetActive(false);
			buttons.Add(new ButtonPrefabMap { name = type, prefabRect = (RectTransform)b.transform });
		}
		d.buttonPrefabMap = buttons.ToArray();
		d.particleObj = Go("particleObj", canvas, false, null, typeof(ParicalAnimation));

		var toast = Go("ToastManager", canvas, true, null, typeof(Image), typeof(CanvasGroup));
		Tween<TweenPosition>(toast);
		Add<Text>("toastText", toast);
		toast.AddComponent<ToastManagerScript>();

		var w = Add<WaitingForServerUI>("WaitingForServerUI", canvas);
		w.waitingParentObj = Go("waitingParentObj", w, false);
		w.waitingText = Add<Text>("waitingText", w.waitingParentObj);
		Add<WebViewManager>("WebViewManager", canvas, false);
		return canvas;
	}

	static GameObject MatchMakingCanvas()
	{
		var c = Add<MatchMakingController>("MatchMakingCanvas");
		var m = Add<MatchMakingScreen>("matchMakingScript", c, false);
		m.avatarSprites = new[] { Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f)) };
		m.waitingObj = Go("waitingObj", m, false);
		var invite = Add<InviteFriendNewUI>("inviteScreenObj", m, false);
		invite.scrollRect = Add<ScrollRect>("scrollRect", invite);
		invite.listParent = invite.scrollRect.content.gameObject;
		invite.prefab = Prefab("Prefabs/InviteFrienItemUI");
		invite.LoginPannel = Go("LoginPannel", invite, false);
		m.fbInviteScreen = invite;
		m.inviteScreenObj = invite.gameObject;
		c.matchMakingScript = m;

		var t = Add<TournamentController>("tournamentScript", c, false);
		t.parentScreen = Add<TournamentParentScreen>("parentScreen", t, false);
		t.parentScreen.scrollRect = Add<ScrollRect>("scrollRect", t.parentScreen);
		t.parentScreen.TournamentPrefab = Prefab("Prefabs/TournamentInfo");
		t.parentScreen.rulesObj = Go("rulesObj", t.parentScreen, false, null, typeof(TournamentRule));
		t.parentScreen.rulesObj.GetComponent<TournamentRule>().ruleElement = new List<GameObject> { Go("rule1", t.parentScreen.rulesObj, false, null, typeof(TournamentElement)),
			Go("rule2", t.parentScreen.rulesObj, false, null, typeof(TournamentElement)), Go("rule3", t.parentScreen.rulesObj, false, null, typeof(TournamentElement)) };
		t.tournamentEnterScreenScript = Add<TournamentEnterScreen>("tournamentEnterScreenScript", t, false);
		t.tournamentEnterScreenScript.winText = Tween<TweenValue>(Go("winText", t.tournamentEnterScreenScript, true, null, typeof(Text))).GetComponent<Text>();
		t.tournamentEnterScreenScript.commonCardText = Tween<TweenValue>(Go("commonCardText", t.tournamentEnterScreenScript, true, null, typeof(Text))).GetComponent<Text>();
		t.tournamentEnterScreenScript.crossArray = new[] { Go("cross1", t.tournamentEnterScreenScript, false), Go("cross2", t.tournamentEnterScreenScript, false), Go("cross3", t.tournamentEnterScreenScript, false) };
		t.tournamentEnterScreenScript.progressSlider = Tween<TweenSlider>(Go("progressSlider", t.tournamentEnterScreenScript)).GetComponent<Slider>();
		t.tournamentEnterScreenScript.prizeInfo = Add<PrizeInfoScript>("prizeInfo", t.tournamentEnterScreenScript, false);
		c.tournamentScript = t;
		return c.gameObject;
	}

	/// <summary>
	/// A unit or spell as the battle spawns it: RedPlayer (plus ImmediateSpell for a spell), its sprite and animator,
	/// and the tagged children RedPlayer looks up: health bar with ten dots, level and health texts, attach
	/// points and the card-info display.
	/// </summary>
	static GameObject Character(string name, bool spell)
	{
		var g = Go(name, null, true, null, typeof(SpriteRenderer), typeof(Animator), typeof(RedPlayer), typeof(AnimationController));
		if (spell)
			g.AddComponent<ImmediateSpell>();
		var p = g.GetComponent<RedPlayer>();
		p.attackPointBack = Go("attachpointback", g, true, "attachpointback").transform;
		p.attackPointFront = Go("attachpointfront", g, true, "attachpointfront").transform;
		p.healthBar = Go("healthBar", g, true, "healthbar");
		for (int i = 0; i < 10; i++)
			Go("dot" + i, p.healthBar, true, null, typeof(SpriteRenderer));
		p.healthBarSprite = Go("healthBarSprite", p.healthBar);
		p.levelTextMesh = Add<TextMesh>("levelText", Go("levelTextCanvas", p.healthBar), true, "charleveltext");
		p.healthText = Add<TextMesh>("healthText", p.healthBar, true, "healthtext");
		p.cardInfoSpawnedScript = Add<ShowCardIndexSpawned>("cardInfo", g, true, "showcardinfo");
		p.cardInfoSpawnedScript.combinationNameText = Add<TextMesh>("combinationNameText", p.cardInfoSpawnedScript);
		p.animationController = g.GetComponent<AnimationController>();
		return g;
	}

	// ---- scene 1: the battle ("royale") ----

	static void Royale()
	{
		var gm = Add<GameManager>("GameManager");
		var zero = Go("cameraObj_zeroAngle", null, true, "MainCamera", typeof(Camera));
		var rotated = Go("cameraObj_rotateAngle", null, false, "MainCamera", typeof(Camera));
		gm.cameraObj_zeroAngle = zero;
		gm.cameraObj_rotateAngle = rotated;
		Add<NordaVelViewController>("NordaVelViewController");

		// Lanes 1-3 run along x; the player's buildings (FORWARD) stand at z = 0, the opponent's at the lane's end.
		for (int i = 0; i < 6; i++)
		{
			var b = Add<Building>("building" + (i + 1), null, true, "building");
			b.gameObject.AddComponent<BoxCollider>();
			b.Id = i + 1;
			b.directionEnum = i < 3 ? DirectionEnum.FORWARD : DirectionEnum.BACKWARD;
			b.m_tag = "building";
			b.transform.position = new Vector3((i % 3 - 1) * 3f, 0f, i < 3 ? 0f : GameConst.TOTAL_LANE_DIST / 1000f);
			b.selectedObj = Go("selectedObj", b, false);
		}

		// The HUD (GamePlayUI's parent) is hidden at the result; the result dialog and the score panel it moves up stay.
		var canvas = Go("Canvas", null, true, null, typeof(GraphicRaycaster));
		var ui = Add<GamePlayUI>("GamePlayUI", Go("hud", canvas));
		gm.gamePlayUI = ui;
		ui.cameraTween1 = Tween<TweenOrthoSize>(zero);
		ui.cameraTween2 = Tween<TweenOrthoSize>(rotated);
		ui.spellToggleGroup = Add<ToggleGroup>("spellToggleGroup", ui);
		ui.scorePanelTween = Tween<TweenPosition>(Go("scorePanel", ui));
		ui.myScoreText = Add<Text>("myScoreText", ui.scorePanelTween);
		ui.opponentScoreText = Add<Text>("opponentScoreText", ui.scorePanelTween);
		ui.resultDialog = Go("resultDialog", canvas, false);
		ui.winnerObj = Go("winnerObj", ui.resultDialog, false);
		ui.LoserObj = Go("LoserObj", ui.resultDialog, false);
		ui.drawObj = Go("drawObj", ui.resultDialog, false);
		ui.finalScore = Add<Text>("finalScore", ui.resultDialog);
		ui.chipsWon = Add<Text>("chipsWon", Go("chipsWonFrame", ui.resultDialog));
		ui.chestImage = Add<Image>("chestImage", ui.resultDialog, false);
		ui.resultCardInfoParent = Go("resultCardInfoParent", ui.resultDialog);
		Many("handRow", ui.resultCardInfoParent, 6, (n, p) =>
		{
			var r = Add<ResultCardPlayedScript>(n, p);
			r.hand_Name = Add<Text>("hand_Name", r);
			r.usedCount_my = Add<Text>("usedCount_my", r);
			r.usedCount_opp = Add<Text>("usedCount_opp", r);
			return r;
		});
		ui.winPartical = Go("winPartical", ui.resultDialog);
		Go("particle", ui.winPartical, false);
		ui.homeBtn = OnClick(Button("homeBtn", ui.resultDialog), ui, "OnMenuClicked");
		ui.rematchBtn = OnClick(Button("rematchBtn", ui.resultDialog), ui, "onRematchClicked");
		ui.networkLoadingObj = Go("networkLoadingObj", ui, false, null, typeof(Image));
		ui.notEnoughExiler = Go("notEnoughExiler", ui, false, null, typeof(CanvasGroup));
		Tween<TweenCanavasAlpha>(ui.notEnoughExiler);
		ui.notEnoughExilerText = Add<Text>("notEnoughExilerText", ui.notEnoughExiler);
		ui.chatHolderObj = Go("chatHolderObj", ui, false);
		ui.gameOverText = Go("gameOverText", ui, false);
		ui.cardInfoPanel = Go("cardInfoPanel", ui, false);
		ui.wantoToPlayAgainObj = Go("wantoToPlayAgainObj", ui.resultDialog, false);
		ui.wantsToPlayAgainArrow = Go("wantsToPlayAgainArrow", ui.resultDialog, false);

		// Six card tiles the player picks from, and the tile showing the next card.
		ui.characterToSpawnParent = Go("characterToSpawnParent", ui);
		PlayerUIScript Tile(string n, object parent)
		{
			var t = Go(n, parent, true, null, typeof(Toggle), typeof(PlayerUIScript));
			Tween<TweenPosition>(t);
			Add<Text>("timeTakenText", Go("timeTaken", t));
			var tile = t.GetComponent<PlayerUIScript>();
			tile.SelectedObj = Go("SelectedObj", t, false);
			tile.playerToSpawnImage = Go("playerToSpawnImage", t, true, null, typeof(RawImage), typeof(SpriteSheetScript)).GetComponent<RawImage>();
			return tile;
		}
		for (int i = 0; i < 6; i++)
			Tile("card" + (i + 1), ui.characterToSpawnParent);
		ui.nextCharacterToBeAvailable = Tile("nextCharacterToBeAvailable", ui);
		ui.selectedCharacterUI = Add<CharacterSelecterUI>("selectedCharacterUI", ui);

		ui.spellUIParent = Go("spellUIParent", ui);
		Many("spellItem", ui.spellUIParent, 3, (n, p) => Add<SpellitemUI>(n, p));
		ui.addCharacterUIParent = Go("addCharacterUIParent", ui);
		Many("addCharacterItem", ui.addCharacterUIParent, 2, (n, p) => Add<AddCharacterItemUI>(n, p));
		var spells = Add<SpellActivatedParent>("spellActivateParentScript", ui);
		foreach (string lane in new[] { "center", "left", "right", "opponentcenter", "opponentleft", "opponentright" })
			typeof(SpellActivatedParent).GetField(lane + "SpellActivateScript").SetValue(spells, Many(lane + "Spell", spells, 2, (n, p) =>
			{
				var s = Go(n, p, true, null, typeof(Image));
				Go("timer", s, true, null, typeof(Image));
				return s.AddComponent<SpellActivateUI>();
			}));
		ui.spellActivateParentScript = spells;

		// The phrase template stays in the scene, its button sending the phrase shown (the copy) to the chat script.
		var chat = Add<PdmUIScript>("chatUIScript", ui);
		var phrase = Add<PdmElement>("charprefab", chat, false);
		phrase.messageText = Add<Text>("messageText", phrase);
		OnClick(phrase.gameObject, chat, "onPdmClicked").GetComponent<ButtonClick>().argument = phrase.gameObject;
		chat.charprefab = phrase.gameObject;
		chat.parentGrid = Go("parentGrid", chat, false);
		GameObject Bubble(string n, string finished)
		{
			var b = Go(n, chat, false, null, typeof(CanvasGroup));
			OnFinished(Tween<TweenCanavasAlpha>(b), chat, finished);
			Add<Text>("text", b);
			return b;
		}
		chat.myChatObj = Bubble("myChatObj", "OnMyChatTweenAlphaFinished");
		chat.opponentChatObj = Bubble("opponentChatObj", "OnOpponentChatTweeAlphaFinished");
		ui.chatUIScript = chat;
		ui.tutorialUIScript = Add<TutorialUI>("tutorialUIScript", ui, false);
		ui.tutorialUIScript.hand = Go("hand", ui.tutorialUIScript, false);
		ui.gameStartingParentScript = Add<GameStartingInfo>("gameStartingParentScript", ui);
		ui.gameStartingParentScript.messageText = Add<Text>("messageText", Go("message", ui.gameStartingParentScript));
		ui.gameStartingText = Add<Text>("gameStartingText", ui.gameStartingParentScript);
	}
}

/// <summary>
/// Stands in for a button's "On Click" list that the scenes fill in the inspector: Click calls the method on the
/// target, active or not, as Unity's persistent listeners do, with the argument object when one is set.
/// </summary>
public class ButtonClick : MonoBehaviour
{
	public MonoBehaviour target;
	public string method;
	public UnityEngine.Object argument;

	public void Click() { target.GetType().GetMethod(method).Invoke(target, argument ? new object[] { argument } : null); }
}

/// <summary>
/// Stands in for a tween's "On Finished" list that the scenes fill in the inspector: when the tween, played
/// forward, reaches its end, the method is sent to this object (as NGUI's onFinished would call it).
/// </summary>
public class TweenFinished : MonoBehaviour
{
	public UITweener tween;
	public string method;
	public bool reverse;
	bool playing;

	void LateUpdate()
	{
		if (tween.enabled)
			playing = true;
		else if (playing)
		{
			playing = false;
			if (reverse ? tween.tweenFactor <= 0f : tween.tweenFactor >= 1f)
				SendMessage(method);
		}
	}
}
