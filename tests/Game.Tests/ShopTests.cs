using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class ShopTests : GameTest
{
	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindAnyObjectByType<T>(); }

	/// <summary>The hints' 60 s run on the wall clock (DateTime.Now): moves their start back as if _seconds had passed.</summary>
	static void ClockPasses(double _seconds)
	{
		// GetField returns null if the private field is renamed, so the next line then throws.
		FieldInfo start = typeof(Model).GetField("m_pointsOfInterestTime", BindingFlags.NonPublic | BindingFlags.Instance);
		start.SetValue(Model.Instance, ((DateTime)start.GetValue(Model.Instance)).AddSeconds(-_seconds));
	}

	static HintMenu OpenHints(Level _level)
	{
		ClickUi(_level.m_limitedCanvas.Find("hint_button"));
		Frames(1);
		return Find<HintMenu>();
	}

	/// <summary>Launches the main menu and closes the first launch's minigame popup.</summary>
	static Mainmenu Launch()
	{
		SceneManager.LoadScene("mainmenu");
		// LoadScene completes in a later frame, so wait before looking for the popup.
		Frames(3);
		ClickUi(Find<GenericPopup>().txtButton);
		// Destroyed Unity objects compare equal to null, which is what ends this wait.
		Until(() => Find<GenericPopup>() == null);
		return Find<Mainmenu>();
	}

	static ShopMenu OpenShop(Component _button)
	{
		ClickUi(_button);
		Frames(1);
		return Find<ShopMenu>();
	}

	static void Close(ShopMenu _shop)
	{
		ClickUi(_shop.transform.Find("btn_back"));
		Until(() => _shop == null);
	}

	[Fact]
	public void J7_ShopSellsOnlyWhenPaidAndVIPUnlocksEverything()
	{
		UnityPurchasing.prices["noads"] = 1.99m;
		UnityPurchasing.prices["chapter2"] = 2.99m;
		UnityPurchasing.prices["chapter3"] = 2.99m;
		UnityPurchasing.prices["vippackage"] = 4.99m;
		Mainmenu menu = Launch();
		// 4.99 / (1.99 + 2.99 + 2.99) = 4.99 / 7.97 ≈ 0.626, shown as 62, so the percentage is cut
		// down, not rounded.
		Assert.Equal("ALL FOR 62% OF THE PRICE", menu.m_txtVIPSaving.GetComponent<UnityEngine.UI.Text>().text);

		// chapter select, scrolled to chapter 2: locked behind the shop
		ClickUi(menu.m_mainmenuAnimator.transform.Find("play"));
		Seconds(1.2f);
		Vector3 from = menu.m_chapterScroll.transform.position;
		// A 440 pixel drag to the left moves the scroll by one chapter.
		Drag(Camera.main.ScreenToWorldPoint(from), Camera.main.ScreenToWorldPoint(from + new Vector3(-440, 0, 0)));
		Seconds(2);
		Assert.Equal("CHAPTER 2", menu.m_txtChapter.text);
		Assert.True(menu.m_btnChapterShop.gameObject.activeSelf);

		ShopMenu shop = OpenShop(menu.m_btnChapterShop);
		Assert.Equal("$2.99", shop.txtChapter2Price.text);
		Assert.Equal("$4.99", shop.txtVIPPrice.text);
		ClickUi(shop.txtChapter2Price);
		// Payments are refused until paymentsAllowed is set, and a refused buy unlocks nothing.
		Assert.Equal("PaymentDeclined", shop.txtMessage.text);
		Close(shop);
		Assert.False(Model.Instance.IsChapterEnabled(2));
		Assert.True(menu.m_btnChapterShop.gameObject.activeSelf);

		UnityPurchasing.paymentsAllowed = true;
		shop = OpenShop(menu.m_btnChapterShop);
		ClickUi(shop.txtVIPPrice);
		Assert.Equal("", shop.txtMessage.text);
		// After VIP is bought, its button hides while the shop is still open.
		Assert.False(shop.btnVIP.activeSelf);
		Close(shop);
		Assert.True(Model.Instance.IsChapterEnabled(2) && Model.Instance.IsChapterEnabled(3));
		// VIP also removes ads, not only the chapters.
		Assert.False(Model.Instance.IsAdsEnabled());
		Assert.False(menu.m_btnChapterShop.gameObject.activeSelf);
	}

	/// <summary>A sign-in platform that refuses everyone and counts what the game asks of it.</summary>
	class Refusing : UnityEngine.SocialPlatforms.ISocialPlatform, UnityEngine.SocialPlatforms.ILocalUser
	{
		public int signIns, reports, achievementsShown;
		public UnityEngine.SocialPlatforms.ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return false; } }
		public void Authenticate(Action<bool> _callback) { signIns++; _callback(false); }
		public void ReportProgress(string _id, double _progress, Action<bool> _callback) { reports++; _callback(false); }
		public void ShowAchievementsUI() { achievementsShown++; }
	}

	[Fact]
	public void J8_AchievementsSignInIsRefusedAndNothingIsReported()
	{
		Mainmenu menu = Launch();
		// A plain launch keeps Play Games as the platform and sets GPIgnoreSignin to 1.
		Assert.IsType<GooglePlayGames.PlayGamesPlatform>(Social.Active);
		Assert.Equal(1, PlayerPrefs.GetInt("GPIgnoreSignin"));

		Refusing platform = new Refusing();
		// Swapping the platform routes the achievements button's sign-in to the refusing stub.
		Social.Active = platform;
		ClickUi(menu.m_btnAchievements.transform);
		Assert.Equal(1, platform.signIns);
		// A refused sign-in never opens the achievements UI.
		Assert.Equal(0, platform.achievementsShown);

		Model.Instance.ChapterComplete();
		Assert.Equal(1, Model.Instance.GetSavedChapter());
		// Completing a chapter while signed out reports nothing to the platform.
		Assert.Equal(0, platform.reports);
	}

	/// <summary>Quits and launches again: a new player on the same save.</summary>
	static void Relaunch()
	{
		// Resets the host but keeps PlayerPrefs, so the earlier launch's save carries over.
		Host.Reset();
		GameHost.Register();
		SceneManager.LoadScene("mainmenu");
		Frames(3);
	}

	static void CloseMoreGames(CrossPromoMoreGames _moreGames)
	{
		ClickUi(_moreGames.btnBack);
		Until(() => _moreGames == null);
	}

	[Fact]
	public void J10_CrossPromotionStartScreenSliderMoreGamesAndAfterTheCredits()
	{
		Mainmenu menu = Launch();
		// The start cross-promo is not shown on the first launch.
		Assert.Null(Find<CrossPromoScreen>());
		Assert.Equal("placeholder_game", Find<CrossPromoSlider>().sliderImages[0].sprite.name);

		ClickUi(menu.m_mainmenuAnimator.transform.Find("cross_promo_slider"));
		Frames(2);
		CrossPromoMoreGamesItem game = Find<CrossPromoMoreGamesItem>();
		Assert.Equal("Placeholder Game", game.title.text);
		ClickUi(game);
		Assert.Equal(new[] { "https://example.com/placeholder-game" }, Application.openedURLs);
		CloseMoreGames(Find<CrossPromoMoreGames>());

		Relaunch();
		CrossPromoScreen promo = Find<CrossPromoScreen>();
		Assert.Equal("placeholder_game", promo.thumbnail.sprite.name);
		Assert.False(Model.Instance.HasShownStartCrossPromo());
		ClickUi(promo.btnBack);
		Until(() => promo == null);
		// The start promo counts as shown only once it has been closed.
		Assert.True(Model.Instance.HasShownStartCrossPromo());

		// the game's end: the credits, then more games once
		Mainmenu.TO_CREDITS = true;
		Relaunch();
		Assert.NotNull(Find<CreditsMenu>());
		CloseMoreGames(Find<CrossPromoMoreGames>());
		Mainmenu.TO_CREDITS = true;
		Relaunch();
		Assert.NotNull(Find<CreditsMenu>());
		// After the credits, more games shows only the first time.
		Assert.Null(Find<CrossPromoMoreGames>());
	}

	[Fact]
	public void J17_PointsOfInterestShowHintsForSixtySecondsAndWalkthroughOpensTheActVideo()
	{
		GameObject hint = null;
		Level level = PlayScene(1, 2, "c1a2_hints", _scene => { hint = Build.Obj("hint_lamp", _scene.transform, 2, 0); _scene.hintObjects = new[] { hint }; });
		Assert.False(hint.activeSelf);

		HintMenu menu = OpenHints(level);
		ClickUi(menu.btnPointsOfInterest);
		Until(() => menu == null);
		Frames(1);
		Assert.True(hint.activeSelf);

		menu = OpenHints(level);
		// The countdown may tick once between opening the menu and reading it, so 60 or 59.
		Assert.Matches(@"^POINTS OF INTEREST \((60|59)\)$", menu.txtPointsOfInterest.text);
		Assert.False(menu.btnPointsOfInterest.interactable);
		// Moves the start back instead of waiting 60 real seconds.
		ClockPasses(60);
		Frames(1);
		Assert.False(hint.activeSelf);
		Assert.Equal("POINTS OF INTEREST", menu.txtPointsOfInterest.text);
		Assert.True(menu.btnPointsOfInterest.interactable);

		// With SFX off beforehand, opening the walkthrough must leave both sound settings as they
		// were.
		Model.Instance.ToggleSFX();
		ClickScreen(menu.btnWalkthrough.transform.position);
		Assert.Equal(new[] { "https://www.youtube.com/embed/20fpqyMZkg8" }, Application.openedURLs);
		Assert.True(Model.Instance.IsMusicEnabled());
		Assert.False(Model.Instance.IsSFXEnabled());
	}

	[Fact]
	public void ShopRules_InALevelRestoreUnlocksNothingAndEscapeClosesOnlyTheShop()
	{
		Level level = StartAct(1, 2);
		ClickUi(level.m_settingsButton);
		Frames(1);
		SettingsMenu settings = Find<SettingsMenu>();
		ShopMenu shop = OpenShop(settings.btnShop.transform);
		// No price is set in this test, so this is what the shop shows without one.
		Assert.Equal("$0.99", shop.txtChapter3Price.text);

		// Restore with nothing bought unlocks nothing and leaves VIP on sale.
		ClickUi(shop.transform.Find("btn_restore"));
		Assert.False(Model.Instance.IsChapterEnabled(2));
		Assert.True(shop.btnVIP.activeSelf);

		// Each Escape closes only the topmost menu, so the shop goes first and the settings stay
		// open.
		Host.PressKey(KeyCode.Escape);
		Until(() => shop == null);
		Assert.True(settings != null);
		Host.PressKey(KeyCode.Escape);
		Until(() => settings == null);
	}
}
