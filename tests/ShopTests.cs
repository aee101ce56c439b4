// The shop and gems tabs through the stand-in server and billing. Each test sets the
// player's gems on the server (with a money push, as the server sends) so its prices decide the outcome.
using System;
using System.IO;
using System.Linq;
using EngineHost;
using GameServer;
using Xunit;

/// <summary>
/// xUnit gives the class one shared Game, so the player's gems, coins and cards carry over from
/// test to test. Tests that depend on a balance set it with SetGems first; the offer and video
/// tests instead read the current values and check the differences.
/// </summary>
public class ShopTests : IClassFixture<Game>
{
	readonly Game game;

	public ShopTests(Game game)
	{
		this.game = game;
		// Waits until an InAppUIScript object exists, so no test taps shop controls before the
		// shop UI has loaded.
		Game.Until(() => Host.Find<InAppUIScript>() != null);
	}

	void SetGems(long gems)
	{
		// The gem count is changed under the server's lock before the push is sent.
		lock (Game.Server)
			game.Player.Gems = gems;
		// Single throws unless the player has exactly one session, so a leftover or missing
		// session fails here.
		Game.Server.PushMoney(Game.Server.Sessions().Single(s => s.Player == game.Player));
		// Waiting for the displayed value makes sure the client has applied the push before any
		// price is tapped; SetGems(100), for example, waits for GemsText  "100".
		Game.Until(() => Host.Screen().Contains("GemsText  \"" + gems + "\""));
	}

	static bool Shows(string text) => Host.Screen().Contains(text);

	/// <summary>Too few gems: the buy-gems dialog, whose button opens the gems tab.</summary>
	static void BuyGemsDialog(string text)
	{
		// The description must match exactly, leading space included, as in the chest test.
		Game.Until(() => Shows("HeadingText  \"Buy Gems\"") && Shows("descText  \"" + text + "\""));
		Game.Tap("DialogManager", "onBuyGemsClick");
		Game.Until(() => Shows("gemsStoreBtnToggle  (on)") && !Shows("HeadingText  \"Buy Gems\""));
	}

	[Fact]
	public void GemsAreNotGrantedUnpaidNorForARefusedReceipt()
	{
		SetGems(100);
		Game.Tap("MainMenu", "OnGemsBtnToggleChanged", "true");
		Game.Until(() => Shows("productName  \"80 Gems\"") && Shows("priceText  \"0.99\""));
		// Exactly one screen line may list the 80-gem product.
		Assert.Single(Host.Screen().Split('\n'), l => l.Contains("productName  \"80 Gems\""));
		Game.Tap("0.99", "OnBuyClicked");
		Game.Until(() => Shows("notificationText  \"Purchase failed: User canceled\""));

		TextWriter log = Game.Server.Log;
		var stanzas = new StringWriter();
		// Server stanzas are copied into this writer while the receipt is delivered; the finally
		// block puts the original log back even if the wait throws.
		Game.Server.Log = TextWriter.Synchronized(stanzas);
		try {
			Prime31.GoogleIAB.completePurchaseForTest("gems_80");
			Game.Until(() => stanzas.ToString().Contains("type=\"error\" id=\"PaymentRecieptTask"));
			// Lets the host run a little longer, so the client can handle the refusal before the
			// checks below.
			Host.RunFor(1);
		} finally {
			Game.Server.Log = log;
		}
		string refusal = stanzas.ToString().Split('\n').Single(l => l.Contains("type=\"error\" id=\"PaymentRecieptTask"));
		Assert.DoesNotContain("code=\"409\"", refusal);
		// No "GoogleIAB consume" line may be logged, and the gems must stay at 100 on the server
		// and on screen.
		Assert.DoesNotContain(Host.Log, l => l.StartsWith("GoogleIAB consume"));
		Assert.Equal(100, game.Player.Gems);
		Assert.Contains("GemsText  \"100\"", Host.Screen());
	}

	[Fact]
	public void CoinsAreBoughtWithGems()
	{
		SetGems(100);
		long coins = game.Player.Coins;
		Game.Tap("MainMenu", "OnStoreBtnToggleChanged", "true");
		Game.Until(() => Shows("productName  \"1000 Coins\""));
		Game.Tap("60", "OnBuyClicked");
		Game.Until(() => Shows("descText  \" Do you want to convert 60 gems to 1,000 coins?\""));
		Game.Tap("DialogManager", "OnOkPressed");
		// 100 - 60 leaves 40 gems. The coin total is formatted with N0 to match the grouped figure
		// on screen.
		Game.Until(() => Shows("GemsText  \"40\"") && Shows("ChipsText  \"" + (coins + 1000).ToString("N0") + "\""));
		Assert.Equal(coins + 1000, game.Player.Coins);

		Game.Tap("500", "OnBuyClicked");
		Game.Tap("DialogManager", "OnOkPressed");
		// A 500-gem item with only 40 gems left gets the buy-gems dialog, and the balance stays at
		// 40.
		BuyGemsDialog("Not enough gems");
		Assert.Equal(40, game.Player.Gems);
	}

	[Fact]
	public void CardXpIsBoughtWithGems()
	{
		SetGems(100);
		Card card = game.Player.Cards.Single(c => c.Id == 3);
		int count = card.Count;
		Game.Tap("InAppUIScript", "OnCharacterClicked", "characterItem1");
		Game.Until(() => Shows("oneXpPriceText  \"20\"") && Shows("multipleXpPriceText  \"180\""));
		Game.Tap("characterInfoScript", "onPurchaseOneXpClicked", "false");
		// 100 - 20 leaves 80 gems, and the card's count rises by one.
		Game.Until(() => Shows("GemsText  \"80\"") && Shows("currentXpText  \"" + (count + 1) + "/"));
		Assert.Equal(count + 1, card.Count);

		// The other four cards cost 160 gems together.
		Game.Tap("InAppUIScript", "OnCharacterClicked", "characterItem1");
		// Passing "true" asks for the multiple purchase, which costs more than the 80 gems left,
		// so the dialog appears and the gems are unchanged.
		Game.Tap("characterInfoScript", "onPurchaseOneXpClicked", "true");
		BuyGemsDialog("Buy gems to purchase cards");
		Assert.Equal(80, game.Player.Gems);
	}

	[Fact]
	public void ChestIsBoughtWithGemsAndOpened()
	{
		SetGems(300);
		long coins = game.Player.Coins;
		int cards = game.Player.Cards.Sum(c => c.Count);
		Game.Tap("InAppUIScript", "OnChestClicked", "chestItem1");
		Game.Until(() => Shows("CoinCountText  \"120 - 180\""));
		Game.Tap("chestInfoScript", "onBuyClicked");
		// Golden chest: 250 gems; it holds 150 coins, 2 gems and 15 cards.
		Game.Until(() => Shows("openChestSuccessInfo") && Shows("GemsText  \"52\""));
		Assert.Equal(coins + 150, game.Player.Coins);
		Assert.Equal(cards + 15, game.Player.Cards.Sum(c => c.Count));
		Game.Tap("SubScreenPopUps", "OnCrossClicked");

		// 100 gems is below the chest's price, so the buy is refused and the balance stays at 100.
		SetGems(100);
		Game.Tap("InAppUIScript", "OnChestClicked", "chestItem1");
		Game.Tap("chestInfoScript", "onBuyClicked");
		BuyGemsDialog(" Buy gems to purchase chest");
		Assert.Equal(100, game.Player.Gems);
	}

	[Fact]
	public void OfferPushedByTheServerShowsInTheShop()
	{
		long gems = game.Player.Gems, coins = game.Player.Coins;
		Assert.StartsWith("offer sent", Game.Server.Command(new[] { "offer", game.Player.Account, "20", "gold" }));
		// 22 is the command's 20 plus the golden chest's 2 gems, and the 150 coins below are the
		// chest's coins.
		Game.Until(() => Shows("openChestSuccessInfo") && Shows("GemsText  \"" + (gems + 22) + "\""));
		Assert.Equal(gems + 22, game.Player.Gems);
		Assert.Equal(coins + 150, game.Player.Coins);
		Game.Tap("SubScreenPopUps", "OnCrossClicked");
	}

	[Fact]
	public void VideoAndOfferWallButtonsAreRefusedWithoutAnAdNetworkAndTheMenuVideoIsRewarded()
	{
		long gems = game.Player.Gems;
		// No video button is on screen, yet tapping its handler must still show the not-available
		// toast.
		Assert.DoesNotContain("videoAdBtn", Host.Screen());
		Game.Tap("InAppUIScript", "OnVideoAdBtnClick");
		Game.Until(() => Shows("toastText  \"This feature is not available for this version\""));
		Game.Tap("InAppUIScript", "OnTapJoyBtnClick");
		Game.Tap("MenuPanel", "WatchVedio");
		Game.Until(() => Shows("GemsText  \"" + (gems + 2) + "\""));   // data.xml's videogems
		Assert.Equal(gems + 2, game.Player.Gems);
	}
}
