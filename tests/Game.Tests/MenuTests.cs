/*
 * Runs the main menu end to end. Buttons are pressed by name, keys go through Host, and panel
 * changes are observed as "panel:clip" entries in m_clips, whose order some tests check. Progress,
 * purchases and saves are set through Model.Instance or PlayerPrefs before Open builds the menu.
 * Each test then checks what the menu derives from that state: Continue, acts, shop and minigame
 * locks. Open(false) leaves the first-launch popup in place, which lets the tests check that the
 * popup takes input before the menu does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The main menu (scene mainmenu) driven through its buttons, keys and its Animators' clip events
public class MenuTests : GameTest
{
	/// <summary>
	/// Waits for the chapter panel's show clip, not just the press, so later checks see the panel
	/// in place.
	/// </summary>
	void ToChapters()
	{
		Press("play");
		Until(() => m_clips.Contains("chapter_select:show"));
	}

	/// <summary>
	/// Presses at _from, moves the pointer in ten equal steps of a tenth of _dx, releases, then
	/// allows two seconds for the scroll to settle. With -440, each step is 44 pixels to the left.
	/// </summary>
	static void DragScreen(Vector3 _from, float _dx)
	{
		Host.mousePosition = _from;
		Host.mouseHeld = true;
		Host.Frame();
		for (int i = 1; i <= 10; i++)
		{
			Host.mousePosition = _from + new Vector3(_dx * i / 10, 0, 0);
			Host.Frame();
		}
		Host.mouseHeld = false;
		Seconds(2);
	}

	/// <summary>
	/// Starts on the first thumbnail and pulls 440 pixels left, which brings the second chapter to
	/// the centre.
	/// </summary>
	void DragToChapter2() { DragScreen(m_menu.m_chapterScroll.thumbnails[0].position, -440); }

	[Fact]
	public void J1_FirstLaunchPopupThenSavedProgressShowsContinueMinigamesAndHidesVIP()
	{
		// Open(false) keeps the first-launch popup. With no progress, Continue is hidden, VIP and
		// Shop are shown, and minigame 1 is locked with its unlock text and a label alpha of 0.3.
		Mainmenu menu = Open(false);
		GenericPopup popup = Object.FindObjectOfType<GenericPopup>();
		Assert.Equal(LocalizationManager.Instance.GetLocalString("ID_MINIGAME_DESCRIPTION"), popup.txtDescription.text);
		Assert.False(menu.m_btnContinue.activeSelf);
		Assert.True(menu.m_btnVIP.activeSelf && menu.m_btnShop.activeSelf);
		Assert.False(menu.btnMinigame1.interactable);
		Assert.Equal("CHAPTER 2\nACT 1", menu.txtMinigame1Unlock.text);
		Assert.True(menu.txtMinigame3Unlock.gameObject.activeSelf);
		Assert.Equal(0.3f, menu.btnMinigame1Text.alpha);

		// the popup lies over the menu: Play does not reach its button until the popup is closed
		Press("play");
		Seconds(1);
		// No clip was recorded, so the press never reached the menu's Play button.
		Assert.Empty(m_clips);
		Press("confirm");
		Until(() => popup == null);
		Press("play");
		Until(() => m_clips.Contains("main:hide"));

		// Reaching chapter 2 act 2, enabling chapter 2 and buying VIP opens minigame 1 and hides
		// VIP, while minigame 2 stays locked.
		Model.Instance.UpdateSavedAct(2, 2);
		Model.Instance.EnableChapter(2);
		Model.Instance.VIPBought();
		menu = Open();
		Assert.True(menu.m_btnContinue.activeSelf);
		Assert.False(menu.m_btnVIP.activeSelf);
		Assert.True(menu.btnMinigame1.interactable);
		Assert.False(menu.txtMinigame1Unlock.gameObject.activeSelf);
		Assert.Equal(1.0f, menu.btnMinigame1Text.alpha);
		Assert.False(menu.btnMinigame2.interactable);
		Assert.True(Model.Instance.IsMinigameUnlocked("minigame_connect4"));
	}

	[Fact]
	public void J2_PlayShowsChaptersDragSelectsOneActsFollowProgressUnboughtShowsShop()
	{
		// Progress is stored as chapter index times three plus act index, so 1 means chapter 1 act
		// 2 was reached: acts 1 and 2 are open and act 3 is not.
		PlayerPrefs.SetInt("saved_progress", 1);
		Mainmenu menu = Open();
		ToChapters();
		Assert.True(m_clips.IndexOf("main:hide") < m_clips.IndexOf("chapter_select:show"));
		Assert.Equal("CHAPTER 1", menu.m_txtChapter.text);
		Assert.True(menu.m_btnAct1.interactable && menu.m_btnAct2.interactable);
		Assert.False(menu.m_btnAct3.interactable);
		// Chapter 1 needs no purchase, so its shop button stays hidden.
		Assert.False(menu.m_btnChapterShop.gameObject.activeSelf);

		DragToChapter2();
		Assert.Equal("CHAPTER 2", menu.m_txtChapter.text);
		// Chapter 2 is not bought, so the shop button replaces the act buttons and the thumbnail
		// uses its locked sprite.
		Assert.True(menu.m_btnChapterShop.gameObject.activeSelf);
		Assert.False(menu.m_btnAct1.gameObject.activeSelf);
		Assert.Equal("chapter2_locked", menu.m_chapterScroll.thumbnails[1].GetComponent<Image>().sprite.name);
		// the scroll settles with chapter 2 centred
		Assert.InRange(menu.m_chapterScroll.thumbnails[1].position.x, 630, 650);
	}

	[Fact]
	public void J5_SettingsToggleMusicAndSfxKeptAndMainMenuFromALevelSaves()
	{
		Open();
		Press("settings");
		SettingsMenu settings = Object.FindObjectOfType<SettingsMenu>();
		Press("music", settings);
		Press("sfx", settings);
		Assert.False(Model.Instance.IsMusicEnabled());
		Assert.False(Model.Instance.IsSFXEnabled());
		Assert.Equal("checkbox_off", settings.chkMusic.GetComponent<Image>().sprite.name);
		Assert.Equal("checkbox_off", settings.chkSFX.GetComponent<Image>().sprite.name);
		// The menu music is found by clip name among the sound manager's sources; turning music
		// off mutes it.
		AudioSource music = SoundManager.Instance.GetComponents<AudioSource>().First(s => s.clip != null && s.clip.name == "music_outside");
		Assert.True(music.mute);
		Press("back", settings);
		Until(() => settings == null);

		Press("settings");
		settings = Object.FindObjectOfType<SettingsMenu>();
		// Reopened, the checkbox still reads off, so the setting is kept in the model. Pressing
		// music again unmutes the same source.
		Frames(1);
		Assert.Equal("checkbox_off", settings.chkMusic.GetComponent<Image>().sprite.name);
		Press("music", settings);
		Assert.False(music.mute);
		Assert.Equal("checkbox_on", settings.chkMusic.GetComponent<Image>().sprite.name);

		// From a level, settings then mainmenu returns to the menu, writes the act save with the
		// current scene, and makes Continue show.
		Level level = StartAct(1, 2);
		ClickUi(level.m_settingsButton);
		Press("mainmenu", Object.FindObjectOfType<SettingsMenu>());
		Until(() => Object.FindObjectOfType<Mainmenu>() != null);
		Assert.Contains("c1a2_kids_room", PlayerPrefs.GetString("c1a2_save"));
		Assert.True(Object.FindObjectOfType<Mainmenu>().m_btnContinue.activeSelf);
	}

	[Fact]
	public void J6_CreditsLinksUnlockClearSaveAndCloseNoBuyAllLevels()
	{
		Open();
		Press("credits");
		CreditsMenu credits = Object.FindObjectOfType<CreditsMenu>();
		Press("studio_one", credits);
		Press("team_member", credits);
		Press("publisher", credits);
		// Each link press opens one URL, and the URLs are recorded in press order.
		Assert.Equal(new[] { "http://studio-one.example/", "http://studio-one.example/team-member", "https://play.google.com/store/apps/dev?id=0000000000000000000" }, Application.openedURLs);
		Press("unlock_levels", credits);
		// Unlocking the levels sets progress to 8, which by the same reckoning is chapter 3 act 3.
		Assert.Equal(8, Model.Instance.GetProgress());
		// buying every level is not offered here: unlocking the levels buys no chapter
		Assert.False(credits.transform.Find("buy_all_levels").gameObject.activeSelf);
		Assert.Null(B("buy_all_levels", credits));
		// Clearing the save drops progress back to 0. After the panel closes, chapters 2 and 3
		// stay disabled and ads stay enabled.
		Press("clear_save", credits);
		Assert.Equal(0, Model.Instance.GetProgress());
		Press("back", credits);
		Until(() => credits == null);
		Assert.False(Model.Instance.IsChapterEnabled(2) || Model.Instance.IsChapterEnabled(3));
		Assert.True(Model.Instance.IsAdsEnabled());
		// closed: the menu takes the back key again
		Host.PressKey(KeyCode.Escape);
		Frames(1);
		Assert.Equal(1, Application.quitCount);
	}

	[Fact]
	public void J9_MinigameButtonsFadeToTheirScenesWithBackReplayAndExit()
	{
		string[] scenes = { "minigame_connect4", "minigame_sticksstones", "minigame_music" };
		for (int i = 0; i < 3; i++)
		{
			// OpenMinigame returns a MinigameConnect4 for every index, and its connect4, sticks
			// and musicGame fields line up with the scenes array.
			MinigameConnect4 minigame = OpenMinigame(i + 1);
			Assert.Equal(scenes[i], SceneManager.GetActiveScene().name);
			Assert.Equal(scenes[i], minigame.minigameScene);
			// the scene holds its game, joined to the minigame
			Assert.NotNull(new MonoBehaviour[] { minigame.connect4, minigame.sticks, minigame.musicGame }[i]);
			// Only the first minigame goes through back and replay. Back leaves the minigame's
			// Animator in its show state. Replay reloads the same scene and destroys the old
			// component, so the component is looked up again.
			if (i == 0)
			{
				Press("back");
				Assert.True(minigame.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("show"));
				Press("replay");
				Until(() => minigame == null);
				Assert.Equal(scenes[0], SceneManager.GetActiveScene().name);
				minigame = Object.FindObjectOfType<MinigameConnect4>();
			}
			Press("exit");
			Until(() => Object.FindObjectOfType<Mainmenu>() != null);
			Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
		}
	}

	[Fact]
	public void J11_EscapeClosesPopupsGoesBackFromChaptersAndMinigamesThenQuits()
	{
		Open(false);
		// Each Escape removes only the top layer, in turn the popup, settings, then chapter select
		// back to main, and none of them quits.
		Host.PressKey(KeyCode.Escape);
		Until(() => Object.FindObjectOfType<GenericPopup>() == null);
		Assert.Equal(0, Application.quitCount);

		Press("settings");
		Host.PressKey(KeyCode.Escape);
		Until(() => Object.FindObjectOfType<SettingsMenu>() == null);
		Assert.Equal(0, Application.quitCount);

		ToChapters();
		Host.PressKey(KeyCode.Escape);
		Until(() => m_clips.Contains("main:show"));
		Assert.Equal(0, Application.quitCount);

		// the minigames panel hides as its back button hides it; the chapter panel is left alone
		Press("minigames");
		Until(() => m_clips.Contains("minigames:show"));
		// Clearing the clips makes the exact order below hold only what this Escape caused; the
		// chapter panel's clips do not appear.
		m_clips.Clear();
		Host.PressKey(KeyCode.Escape);
		Until(() => m_clips.Contains("main:show"));
		Assert.Equal(new[] { "minigames:hide", "main:show" }, m_clips);
		// With only the main panel left, Escape quits the game.
		Host.PressKey(KeyCode.Escape);
		Frames(1);
		Assert.Equal(1, Application.quitCount);

		// back from a level's end to the chapter select: Escape goes to the main menu, not out of the game
		Mainmenu.TO_LEVEL_SELECT = true;
		Open();
		Host.PressKey(KeyCode.Escape);
		Until(() => m_clips.Contains("main:show"));
		Assert.Equal(1, Application.quitCount);
	}

	void StartActThree()
	{
		ToChapters();
		Press("act_3");
	}

	[Fact]
	public void J12_RatePopupBeforeChapterOneActThreeOnlyOnce()
	{
		// Saving chapter 1 act 3 opens act 3. The rate popup shows before any level exists, and
		// yes opens Utils.rateMeURL before the act loads in its backyard scene.
		Model.Instance.UpdateSavedAct(1, 3);
		Open();
		StartActThree();
		Until(() => Object.FindObjectOfType<RatePopup>() != null);
		RatePopup rate = Object.FindObjectOfType<RatePopup>();
		Assert.True(Level.Instance == null);
		Press("yes", rate);
		Assert.Equal(new[] { Utils.rateMeURL }, Application.openedURLs);
		Until(() => Level.Instance != null && Level.Instance.IsLoaded(), 20);
		Assert.Equal("c1a3_backyard", Level.m_currentScene);

		ClickUi(Level.Instance.m_settingsButton);
		Press("mainmenu", Object.FindObjectOfType<SettingsMenu>());
		Ready();
		StartActThree();
		// Waits for either the level or a popup, so the wait ends whichever appears. No popup
		// shows, because rate was already asked.
		Until(() => Level.Instance != null && Level.Instance.IsLoaded() || Object.FindObjectOfType<RatePopup>() != null, 20);
		Assert.Null(Object.FindObjectOfType<RatePopup>());
	}

	// ---- rules ----

	[Fact]
	public void Rules_ChapterReachedOrNotAndContinueFollowsTheSave()
	{
		// chapter 2 bought but not reached: no acts, no shop, the "finish chapter 1" text, a disabled thumbnail
		PlayerPrefs.SetString("c1a1_save", "{\"scene\":\"c1a1_housefront\"}");
		Model.Instance.EnableChapter(2);
		Mainmenu menu = Open();
		// A c1a1 save string alone is enough to show Continue.
		Assert.True(menu.m_btnContinue.activeSelf);
		ToChapters();
		DragToChapter2();
		Assert.False(menu.m_btnAct1.gameObject.activeSelf || menu.m_btnChapterShop.gameObject.activeSelf);
		Assert.True(menu.m_txtChapterLocked.gameObject.activeSelf);
		Assert.Equal("Finish chapter 1 to unlock this chapter.", menu.m_txtChapterLocked.text);
		Assert.Equal("chapter2_disabled", menu.m_chapterScroll.thumbnails[1].GetComponent<Image>().sprite.name);

		// chapter 1 done: every act of chapter 1 open; a save in chapter 3, not bought, has no Continue
		Model.Instance.UpdateSavedAct(2, 1);
		menu = Open();
		ToChapters();
		Assert.True(menu.m_btnAct3.interactable);
		// With a chapter 3 save and chapter 3 not bought, Continue is hidden.
		Model.Instance.UpdateSavedAct(3, 1);
		Assert.False(Open().m_btnContinue.activeSelf);
	}

	[Fact]
	public void Rules_RateNoOpensNothingAndTheActGoesOn()
	{
		Model.Instance.UpdateSavedAct(1, 3);
		Open();
		StartActThree();
		Until(() => Object.FindObjectOfType<RatePopup>() != null);
		// No still marks rate as asked and opens no URL, and the act loads just as it does after
		// yes.
		Press("no", Object.FindObjectOfType<RatePopup>());
		Until(() => Level.Instance != null && Level.Instance.IsLoaded(), 20);
		Assert.Empty(Application.openedURLs);
		Assert.True(Model.Instance.IsRatemeAsked());
	}
}
