using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>The hints' 60 s run on the wall clock (DateTime.Now): moves their start back as if _seconds had passed.</summary>
	static void ClockPasses(double _seconds)
	{
		FieldInfo start = typeof(Model).GetField("m_pointsOfInterestTime", BindingFlags.NonPublic | BindingFlags.Instance);
		start.SetValue(Model.Instance, ((DateTime)start.GetValue(Model.Instance)).AddSeconds(-_seconds));
	}

	static HintMenu OpenHints(Level _level)
	{
		ClickUi(_level.m_limitedCanvas.Find("hint_button"));
		Frames(1);
		return UnityEngine.Object.FindAnyObjectByType<HintMenu>();
	}

	/// <summary>Launches the main menu and closes the first launch's minigame popup.</summary>
	static Mainmenu Launch()
	{
		SceneManager.LoadScene("mainmenu");
		Frames(3);
		ClickUi(UnityEngine.Object.FindAnyObjectByType<GenericPopup>().txtButton);
		Until(() => UnityEngine.Object.FindAnyObjectByType<GenericPopup>() == null);
		return UnityEngine.Object.FindAnyObjectByType<Mainmenu>();
	}

	static ShopMenu OpenShop(Component _button)
	{
		ClickUi(_button);
		Frames(1);
		return UnityEngine.Object.FindAnyObjectByType<ShopMenu>();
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
		Assert.Equal("ALL FOR 62% OF THE PRICE", menu.m_txtVIPSaving.GetComponent<UnityEngine.UI.Text>().text);

		// chapter select, scrolled to chapter 2: locked behind the shop
		ClickUi(menu.m_mainmenuAnimator.transform.Find("play"));
		Seconds(1.2f);
		Vector3 from = menu.m_chapterScroll.transform.position;
		Drag(Camera.main.ScreenToWorldPoint(from), Camera.main.ScreenToWorldPoint(from + new Vector3(-440, 0, 0)));
		Seconds(2);
		Assert.Equal("CHAPTER 2", menu.m_txtChapter.text);
		Assert.True(menu.m_btnChapterShop.gameObject.activeSelf);

		ShopMenu shop = OpenShop(menu.m_btnChapterShop);
		Assert.Equal("$2.99", shop.txtChapter2Price.text);
		Assert.Equal("$4.99", shop.txtVIPPrice.text);
		ClickUi(shop.txtChapter2Price);
		Assert.Equal("PaymentDeclined", shop.txtMessage.text);
		Close(shop);
		Assert.False(Model.Instance.IsChapterEnabled(2));
		Assert.True(menu.m_btnChapterShop.gameObject.activeSelf);

		UnityPurchasing.paymentsAllowed = true;
		shop = OpenShop(menu.m_btnChapterShop);
		ClickUi(shop.txtVIPPrice);
		Assert.Equal("", shop.txtMessage.text);
		Assert.False(shop.btnVIP.activeSelf);
		Close(shop);
		Assert.True(Model.Instance.IsChapterEnabled(2) && Model.Instance.IsChapterEnabled(3));
		Assert.False(Model.Instance.IsAdsEnabled());
		Assert.False(menu.m_btnChapterShop.gameObject.activeSelf);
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
		Assert.Matches(@"^POINTS OF INTEREST \((60|59)\)$", menu.txtPointsOfInterest.text);
		Assert.False(menu.btnPointsOfInterest.interactable);
		ClockPasses(60);
		Frames(1);
		Assert.False(hint.activeSelf);
		Assert.Equal("POINTS OF INTEREST", menu.txtPointsOfInterest.text);
		Assert.True(menu.btnPointsOfInterest.interactable);

		Model.Instance.ToggleSFX();
		ClickScreen(menu.btnWalkthrough.transform.position);
		Assert.Equal(new[] { "https://www.youtube.com/embed/20fpqyMZkg8" }, Application.openedURLs);
		Assert.True(Model.Instance.IsMusicEnabled());
		Assert.False(Model.Instance.IsSFXEnabled());
	}
}
