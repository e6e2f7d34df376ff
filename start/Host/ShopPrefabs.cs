// The host's part: the prefabs of the shop, the hint menu and the more-games list (what the editor's prefab assets hold), built in code.
using UnityEngine;
using UnityEngine.UI;

public static class ShopPrefabs
{
	public static void Register()
	{
		// Each of the three prefab paths is paired with the argument-free builder below that makes
		// its popup root.
		Host.RegisterPrefab("prefabs/shop_menu", BuildShopMenu);
		Host.RegisterPrefab("prefabs/hint_menu", BuildHintMenu);
		Host.RegisterPrefab("prefabs/more_games", BuildMoreGames);
	}

	/// <summary>The cross-promotion slider on a button: two game images (the second slides in), a loading sign, the swap clip.</summary>
	public static CrossPromoSlider CrossPromoSlider(GameObject _button)
	{
		CrossPromoSlider slider = _button.AddComponent<CrossPromoSlider>();
		// The second image starts 100 units along x from the first, the spot it slides in from,
		// and both are children of the button.
		slider.sliderImages = new[] { Build.Image("game_0", _button.transform), Build.Image("game_1", _button.transform, 100) };
		// With raycastTarget off, neither image catches the pointer, so a click over them still
		// reaches the button beneath.
		slider.sliderImages[0].raycastTarget = slider.sliderImages[1].raycastTarget = false;
		slider.loadingAnimation = Build.Obj("loading", _button.transform);
		// The animator goes on the button itself, the same object the slider sits on, with one
		// 3-second start_swapping clip that names OnSwap.
		Build.Animator(_button, ("start_swapping", 3.0f, "OnSwap", null));
		return slider;
	}

	/// <summary>A popup's root: stretched over its parent, a cover that holds the clicks beneath it, its hide clip.</summary>
	static T Popup<T>(string _name) where T : Component
	{
		// The root is built with no parent and zero size, then anchored from 0,0 to 1,1, so with
		// zero offsets its rect fills whatever parent it is later put under.
		RectTransform root = Build.Ui(_name, null, 0, 0, 0, 0);
		root.anchorMin = Vector2.zero;
		root.anchorMax = Vector2.one;
		// The cover is the first child, so every later button draws on top of it, and its 0.8
		// alpha dims what lies behind the popup.
		LevelPrefabs.Cover("background", root, new Color(0, 0, 0, 0.8f));
		Build.Animator(root.gameObject, ("hide", 0.3f, "OnAnimationHideComplete", null));
		return root.gameObject.AddComponent<T>();
	}

	/// <summary>
	/// This makes a 400 by 80 button centred at x 0 and height _y, and returns only the price label
	/// 120 units right of its centre, so a caller that needs the button must go through the label's
	/// parent.
	/// </summary>
	static Text Priced(string _name, Transform _parent, float _y, UnityEngine.Events.UnityAction _onClick)
	{
		Button button = Build.Button(_name, _parent, 0, _y, _onClick, 400, 80);
		return Build.Text("price", button.transform, 120, 0, 120, 40);
	}

	static GameObject BuildShopMenu()
	{
		ShopMenu shop = Popup<ShopMenu>("shop_menu");
		Transform root = shop.transform;
		// The four priced buttons stand 100 units apart, from 200 down to -100, with restore below
		// them at -200 and back at the top left.
		shop.txtChapter2Price = Priced("btn_chapter2", root, 200, shop.OnChapter2Pressed);
		shop.txtChapter3Price = Priced("btn_chapter3", root, 100, shop.OnChapter3Pressed);
		shop.txtNoAdsPrice = Priced("btn_noads", root, 0, shop.OnNoAdsPressed);
		shop.txtVIPPrice = Priced("btn_vip", root, -100, shop.OnVIPPressed);
		// The VIP button is reached as the price label's parent, because Priced hands back only
		// the label.
		shop.btnVIP = shop.txtVIPPrice.transform.parent.gameObject;
		Build.Button("btn_restore", root, 0, -200, shop.OnRestorePressed, 400, 60);
		Build.Button("btn_back", root, -560, 300, shop.OnBackPressed, 80, 80);
		shop.txtMessage = Build.Text("message", root, 0, 290, 600, 40);
		return shop.gameObject;
	}

	static GameObject BuildHintMenu()
	{
		HintMenu hint = Popup<HintMenu>("hint_menu");
		Transform root = hint.transform;
		hint.btnPointsOfInterest = Build.Button("btn_points_of_interest", root, 0, 100, hint.OnPointsOfInterestPressed, 400, 80);
		// This label is a child of the button and 20 units narrower than it, and its text is set
		// here rather than left empty.
		hint.txtPointsOfInterest = Build.Text("text", hint.btnPointsOfInterest.transform, 0, 0, 380, 40);
		hint.txtPointsOfInterest.text = "POINTS OF INTEREST";
		// Only the GameObject is kept for this description and for the walkthrough button and
		// text, unlike the label above, which keeps its Text.
		hint.txtPointsOfInterestDescription = Build.Text("description", root, 0, 40, 600, 40).gameObject;
		hint.btnWalkthrough = Build.Button("btn_walkthrough", root, 0, -60, hint.OnWalkthroughPressed, 400, 80).gameObject;
		hint.txtWalkthrough = Build.Text("walkthrough_description", root, 0, -120, 600, 40).gameObject;
		Build.Button("btn_back", root, -560, 300, hint.OnBackPressed, 80, 80);
		return hint.gameObject;
	}

	static GameObject BuildMoreGames()
	{
		CrossPromoMoreGames moreGames = Popup<CrossPromoMoreGames>("more_games");
		Transform root = moreGames.transform;
		moreGames.content = Build.Ui("content", root, 0, 0, 1000, 500);
		moreGames.btnBack = Build.Button("btn_back", root, -560, 300, moreGames.OnBackPressed, 80, 80);
		moreGames.loadingAnimation = Build.Image("loading", root, 0, 0, 80, 80).gameObject;
		moreGames.crossPromoItemPrefab = Host.BuildPrefab(() =>
		{
			// The item is built with a null parent and no click handler, so it stands alone until
			// it is placed, and the item component is its only behaviour.
			CrossPromoMoreGamesItem item = Build.Button("cross_promo_item", null, 0, 0, null, 300, 400).gameObject.AddComponent<CrossPromoMoreGamesItem>();
			item.thumbnail = Build.Image("thumbnail", item.transform, 0, 40, 280, 280);
			// The thumbnail takes no raycasts, so the pointer reaches the item's button beneath
			// it.
			item.thumbnail.raycastTarget = false;
			item.title = Build.Text("title", item.transform, 0, -160, 280, 40);
			return item.gameObject;
		});
		return moreGames.gameObject;
	}
}
