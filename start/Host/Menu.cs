// The host's part: the main menu scene, its popups and the minigame scenes (what the editor's
// scene files and prefab assets hold: objects, fields, buttons wired to their handlers, clip events),
// built in code with blank art. Layout (canvas pixels from the centre): the main menu's buttons in the
// bottom-left band, the minigames' in the bottom-right band, the chapter select above them.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers the main menu scene, five popup prefabs and three minigame scenes, each built in code
/// with blank art. The main menu scene puts a Mainmenu on the canvas and three animated panels
/// inside a CanvasLimiter-bounded area: the main buttons, the chapter select with its scrolling
/// thumbnails and act buttons, and the minigame buttons. Each of these buttons is wired to a
/// Mainmenu handler. Every popup starts from the root that Popup builds (a stretched rectangle with
/// a dimmed background and a hide clip) and adds its own component and buttons.
/// </summary>
public static class Menu
{
	public static void Register()
	{
		Host.RegisterScene("mainmenu", BuildMainmenu);
		Host.RegisterPrefab("prefabs/generic_popup", BuildGenericPopup);
		Host.RegisterPrefab("prefabs/settings_menu", BuildSettings);
		Host.RegisterPrefab("prefabs/credits_menu", BuildCredits);
		Host.RegisterPrefab("prefabs/rate_menu", BuildRate);
		Host.RegisterPrefab("prefabs/cross_promo_start", BuildCrossPromoStart);
		// All three minigame scenes use MinigameConnect4 as their menu; each _fill stores its game
		// in a different field of it.
		Minigame("minigame_connect4", minigame => minigame.connect4 = Minigames.Connect4(null, true));
		Minigame("minigame_sticksstones", minigame => minigame.sticks = Minigames.LukeGame(null, true));
		// The music game is given the menu's parent, the canvas, where the other two are given
		// null.
		Minigame("minigame_music", minigame => minigame.musicGame = Minigames.MusicGame(minigame.transform.parent));
	}

	/// <summary>Registers a minigame scene: MinigameConnect4 with its back, replay and exit buttons; _fill adds the game itself and joins it.</summary>
	public static void Minigame(string _scene, Action<MinigameConnect4> _fill)
	{
		Host.RegisterScene(_scene, () =>
		{
			Build.Camera("Main Camera");
			Canvas canvas = Build.Canvas("canvas", null, true);
			MinigameConnect4 minigame = Stretch(Build.Ui("minigame_menu", canvas.transform)).gameObject.AddComponent<MinigameConnect4>();
			// minigameScene records the same name the scene is registered under.
			minigame.minigameScene = _scene;
			Build.Animator(minigame.gameObject, ("show", 0.5f, "OnShowAnimationComplete", null), ("hide", 0.5f, "OnHideAnimationComplete", null));
			// back sits on the canvas, while replay and exit are children of the minigame menu
			// object that the show and hide clips belong to.
			Build.Button("back", canvas.transform, -560, 300, minigame.OnBackPressed);
			// the end panel's buttons sit below the game, which takes clicks over the middle of the screen
			Build.Button("replay", minigame.transform, -120, -300, minigame.OnReplayPressed, 200, 80);
			Build.Button("exit", minigame.transform, 120, -300, minigame.OnExitPressed, 200, 80);
			_fill?.Invoke(minigame);
		});
	}

	static RectTransform Stretch(RectTransform _rect)
	{
		// Anchors at both corners with zero size and position make the rect fill its parent,
		// replacing the 100 by 100 size Build.Ui gives by default.
		_rect.anchorMin = Vector2.zero;
		_rect.anchorMax = Vector2.one;
		_rect.sizeDelta = Vector2.zero;
		_rect.anchoredPosition = Vector2.zero;
		return _rect;
	}

	/// <summary>A screen panel shown and hidden by its Animator, whose clips' events tell AnimatedObject their names.</summary>
	static Animator Panel(string _name, Transform _parent)
	{
		GameObject panel = Stretch(Build.Ui(_name, _parent)).gameObject;
		panel.AddComponent<AnimatedObject>();
		return Build.Animator(panel, ("show", 0.5f, "OnAnimationComplete", "show"), ("hide", 0.5f, "OnAnimationComplete", "hide"));
	}

	static void BuildMainmenu()
	{
		Build.Camera("Main Camera");
		Canvas canvas = Build.Canvas("canvas", null, true);
		// Mainmenu before ChapterScroll: its Start hands the scroll its callback
		Mainmenu menu = canvas.gameObject.AddComponent<Mainmenu>();
		menu.m_canvas = canvas;
		menu.m_limitedCanvas = Stretch(Build.Ui("limited", canvas.transform));
		// The limited area is stretched before CanvasLimiter is added, since the limiter's Awake
		// runs on AddComponent and insets these anchors.
		menu.m_limitedCanvas.gameObject.AddComponent<CanvasLimiter>();
		Transform limited = menu.m_limitedCanvas;

		menu.m_mainmenuAnimator = Panel("main", limited);
		Transform main = menu.m_mainmenuAnimator.transform;
		// The first row of main buttons runs from x -560 to -80 in steps of 120 at y -200; the
		// second row, at y -300, starts again at -560.
		Build.Button("play", main, -560, -200, menu.OnPlayPressed);
		menu.m_btnContinue = Build.Button("continue", main, -440, -200, menu.OnContinuePressed).gameObject;
		menu.m_btnMinigames = Build.Button("minigames", main, -320, -200, menu.OnMinigamesPressed).gameObject;
		Build.Button("settings", main, -200, -200, menu.OnSettingsPressed);
		Build.Button("credits", main, -80, -200, () => menu.OnCreditsPressed(true));
		menu.m_btnShop = Build.Button("shop", main, -560, -300, menu.OnShopPressed).gameObject;
		// The VIP button opens the shop through the same handler as the shop button.
		menu.m_btnVIP = Build.Button("vip", main, -440, -300, menu.OnShopPressed).gameObject;
		Text saving = Build.Text("vip_saving", menu.m_btnVIP.transform, 0, -20, 100, 20);
		menu.m_txtVIPSaving = saving.gameObject.AddComponent<LocalizedText>();
		menu.m_txtVIPSaving.localizationID = "ID_VIP_SAVING";
		menu.m_txtVIPSaving.numbers = new int[] { 0 };
		Button achievements = Build.Button("achievements", main, -320, -300, menu.OnAchievementsPressed);
		menu.m_btnAchievements = achievements.gameObject;
		menu.achievements = achievements.GetComponent<Image>();
		menu.achievementsIOS = Build.Blank(1, 1, "achievements_ios");
		ShopPrefabs.CrossPromoSlider(Build.Button("cross_promo_slider", main, -200, -300, menu.OnCrossPromoSliderPressed).gameObject);

		menu.m_chapterAnimator = Panel("chapter_select", limited);
		Transform chapters = menu.m_chapterAnimator.transform;
		menu.m_txtChapter = Build.Text("chapter_title", chapters, 0, 320);
		ChapterScroll scroll = Build.Ui("chapter_scroll", chapters, 0, 180, 1280, 200).gameObject.AddComponent<ChapterScroll>();
		menu.m_chapterScroll = scroll;
		// The scroll is given the root canvas, not the limited area.
		scroll.canvas = canvas;
		// the content's pivot is its left edge; thumbnail i sits 440 * i right of the first, which starts centred
		scroll.content = Build.Ui("content", scroll.transform, -200, 0, 1280, 200);
		scroll.content.pivot = new Vector2(0, 0.5f);
		scroll.thumbnailLayout = scroll.content.gameObject.AddComponent<HorizontalLayoutGroup>();
		scroll.thumbnailLayout.spacing = 40;
		scroll.thumbnails = new RectTransform[3];
		for (int i = 0; i < 3; i++)
		{
			Image image = Build.Image("chapter_" + (i + 1), scroll.content, 0, 0, 400, 200);
			RectTransform rect = image.rectTransform;
			rect.anchorMin = rect.anchorMax = new Vector2(0, 0.5f);
			// Anchored at the content's left edge, so x counts from there; the step of 440 is the
			// 400 width plus the layout's 40 spacing, giving centres at 200, 640 and 1080.
			rect.anchoredPosition = new Vector2(200 + 440 * i, 0);
			ChapterThumbnail thumbnail = image.gameObject.AddComponent<ChapterThumbnail>();
			thumbnail.chapter = i + 1;
			// Each thumbnail has normal, locked and disabled sprites, 4 by 2 units, named after
			// its chapter.
			thumbnail.spriteNormal = Build.Blank(4, 2, "chapter" + (i + 1));
			thumbnail.spriteLocked = Build.Blank(4, 2, "chapter" + (i + 1) + "_locked");
			thumbnail.spriteDisabled = Build.Blank(4, 2, "chapter" + (i + 1) + "_disabled");
			scroll.thumbnails[i] = rect;
		}
		// Each act button is stored both on Mainmenu and on the ChapterScroll.
		menu.m_btnAct1 = scroll.btnAct1 = Build.Button("act_1", chapters, -300, 20, menu.OnAct1Pressed, 200, 80);
		menu.m_btnAct2 = scroll.btnAct2 = Build.Button("act_2", chapters, 0, 20, menu.OnAct2Pressed, 200, 80);
		menu.m_btnAct3 = scroll.btnAct3 = Build.Button("act_3", chapters, 300, 20, menu.OnAct3Pressed, 200, 80);
		// The locked text shares the act buttons' row at y 20, centred where act_2 sits.
		menu.m_txtChapterLocked = Build.Text("chapter_locked", chapters, 0, 20, 600, 40);
		menu.m_btnChapterShop = Build.Button("chapter_shop", chapters, 0, -70, menu.OnChapterShopPressed, 200, 60);
		Build.Button("chapter_back", chapters, -560, 320, menu.OnChapterBackPressed, 100, 40);

		menu.m_minigamesAnimator = Panel("minigames", limited);
		// MinigameButton's tuples are unpacked into Mainmenu's button, text group and unlock text
		// fields; the three buttons sit at x 140, 300 and 460.
		Transform minigames = menu.m_minigamesAnimator.transform;
		(menu.btnMinigame1, menu.btnMinigame1Text, menu.txtMinigame1Unlock) = MinigameButton("minigame_1", minigames, 140, menu.OnMinigame1Pressed);
		(menu.btnMinigame2, menu.btnMinigame2Text, menu.txtMinigame2Unlock) = MinigameButton("minigame_2", minigames, 300, menu.OnMinigame2Pressed);
		(menu.btnMinigame3, menu.btnMinigame3Text, menu.txtMinigame3Unlock) = MinigameButton("minigame_3", minigames, 460, menu.OnMinigame3Pressed);
		Build.Button("minigames_back", minigames, 560, -300, menu.OnMinigamesBackPressed);
	}

	static (Button, CanvasGroup, Text) MinigameButton(string _name, Transform _parent, float _x, UnityEngine.Events.UnityAction _onClick)
	{
		// Every minigame button is 140 by 80 on the row at y -200, with its label above the middle
		// and its unlock text below.
		Button button = Build.Button(_name, _parent, _x, -200, _onClick, 140, 80);
		Text label = Build.Text("label", button.transform, 0, 15, 140, 30);
		Text unlock = Build.Text("unlock", button.transform, 0, -20, 140, 40);
		// The label's CanvasGroup, not its Text, is what Mainmenu keeps as the button's text.
		return (button, label.gameObject.AddComponent<CanvasGroup>(), unlock);
	}

	/// <summary>A popup's root: stretched over its parent (the popup's Start does it again), with a background that takes the pointer.</summary>
	static RectTransform Popup(string _name, string _hideMethod = "OnAnimationHideComplete")
	{
		RectTransform root = Stretch(Build.Ui(_name, null));
		LevelPrefabs.Cover("background", root, new Color(0, 0, 0, 0.6f));
		// Only a hide clip is added here; every popup built in this file uses the default hide
		// method name.
		Build.Animator(root.gameObject, ("hide", 0.3f, _hideMethod, null));
		return root;
	}

	static GameObject BuildGenericPopup()
	{
		RectTransform root = Popup("generic_popup");
		GenericPopup popup = root.gameObject.AddComponent<GenericPopup>();
		// The description sits above the confirm button, whose label text is kept separately in
		// txtButton.
		popup.txtDescription = Build.Text("description", root, 0, 60, 800, 120);
		Button confirm = Build.Button("confirm", root, 0, -100, popup.OnConfirmPressed, 200, 80);
		popup.txtButton = Build.Text("label", confirm.transform);
		return root.gameObject;
	}

	static GameCheckbox Checkbox(string _name, Transform _parent, float _x, UnityEngine.Events.UnityAction _onClick)
	{
		// Checkboxes share the row at y 120, each a 100 by 100 Button with a GameCheckbox and its
		// on and off sprites.
		GameCheckbox checkbox = Build.Button(_name, _parent, _x, 120, _onClick, 100, 100).gameObject.AddComponent<GameCheckbox>();
		checkbox.spriteOn = Build.Blank(1, 1, "checkbox_on");
		checkbox.spriteOff = Build.Blank(1, 1, "checkbox_off");
		return checkbox;
	}

	static GameObject BuildSettings()
	{
		RectTransform root = Popup("settings_menu");
		SettingsMenu settings = root.gameObject.AddComponent<SettingsMenu>();
		// Music on the left at x -120, sound effects on the right at 120.
		settings.chkMusic = Checkbox("music", root, -120, settings.OnMusicPressed);
		settings.chkSFX = Checkbox("sfx", root, 120, settings.OnSFXPressed);
		// shop, rate and mainmenu sit in one row at y -40, 240 apart.
		settings.btnShop = Build.Button("shop", root, -240, -40, settings.OnShopPressed, 200, 80).gameObject;
		settings.btnRate = Build.Button("rate", root, 0, -40, settings.OnRatePressed, 200, 80).gameObject;
		settings.btnMainmenu = Build.Button("mainmenu", root, 240, -40, settings.OnMainmenuPressed, 200, 80).gameObject;
		// back goes in the top-left corner, the same spot the other popups and the minigame scenes
		// use for theirs.
		Build.Button("back", root, -560, 300, settings.OnBackPressed);
		return root.gameObject;
	}

	static GameObject BuildCredits()
	{
		RectTransform root = Popup("credits_menu");
		CreditsMenu credits = root.gameObject.AddComponent<CreditsMenu>();
		Build.Button("back", root, -560, 300, credits.OnBackPressed);
		// Three buttons across the upper row at x -300, 0 and 300, and three more in the same
		// columns at y -150.
		Build.Button("studio_one", root, -300, 100, credits.OnDrarirelPressed, 200, 80);
		Build.Button("team_member", root, 0, 100, credits.OnTalvalorPressed, 200, 80);
		Build.Button("publisher", root, 300, 100, credits.OnWelrevelPressed, 200, 80);
		Build.Button("unlock_levels", root, -300, -150, credits.OnUnlockLevelsPressed, 200, 80);
		Build.Button("clear_save", root, 0, -150, credits.OnClearSavePressed, 200, 80);
		// built inactive: buying every level goes through the shop's purchase, which no player here passes
		Build.Button("buy_all_levels", root, 300, -150, credits.OnBuyAllLevels, 200, 80).gameObject.SetActive(false);
		return root.gameObject;
	}

	static GameObject BuildRate()
	{
		RectTransform root = Popup("rate_menu");
		RatePopup rate = root.gameObject.AddComponent<RatePopup>();
		// The description sits above a yes and no pair placed 300 apart.
		rate.txtDescription = Build.Text("description", root, 0, 60, 800, 120);
		Build.Button("yes", root, -150, -100, rate.OnYesPressed, 200, 80);
		Build.Button("no", root, 150, -100, rate.OnNoPressed, 200, 80);
		return root.gameObject;
	}

	static GameObject BuildCrossPromoStart()
	{
		RectTransform root = Popup("cross_promo_start");
		CrossPromoScreen promo = root.gameObject.AddComponent<CrossPromoScreen>();
		// Adds a 0.3-second back clip, with no method named, to the Animator that Popup created
		// alongside its hide clip.
		root.GetComponent<Animator>().AddClip("back", 0.3f);
		// The thumbnail is an 800 by 450 button, a 16:9 shape, centred on the screen.
		promo.thumbnail = Build.Button("thumbnail", root, 0, 0, promo.OnImageClick, 800, 450).GetComponent<Image>();
		// The loading image is created after the thumbnail, so it draws over it, and it ignores
		// raycasts so clicks still reach the thumbnail beneath.
		Image loading = Build.Image("loading", root, 0, 0, 100, 100);
		loading.raycastTarget = false;
		promo.loadingAnimation = loading.gameObject;
		promo.btnBack = Build.Button("back", root, -560, 300, promo.OnBackPressed);
		return root.gameObject;
	}
}
