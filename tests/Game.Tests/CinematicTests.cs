/*
 * Cinematics and chapter 1's scripted scenes are driven here by simulated taps and holds.
 * PlayIntro reaches the intro from the main menu's Act 1 button, and InLevel adds a cinematic to a
 * scene built for a level. The tests assert on typed dialogue text, one-shot sounds recorded on
 * the SoundManager's first AudioSource, transitions and the level's current scene. Line gives the
 * localized text so that partly typed dialogue can be checked as a prefix of it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CinematicTests : GameTest
{
	/// <summary>
	/// Tap clicks this screen point, and the hold tests press here.
	/// </summary>
	static readonly Vector3 Centre = new Vector3(640, 360, 0);

	static void Tap() { ClickScreen(Centre); }

	static string Line(string _id) { return LocalizationManager.Instance.GetLocalString(_id); }

	static bool SfxPlayed(string _name) { return SoundManager.Instance.GetComponent<AudioSource>().oneShots.Any(c => c.name == _name); }

	/// <summary>Chapter 1's Act 1 from the main menu's Act 1 button (its first-launch popups seen before): the intro cinematic first.</summary>
	static Cinematic PlayIntro()
	{
		PlayerPrefs.SetInt("knows_minigame", 1);
		Model.Instance.Load();
		Model.Instance.ShownStartCrossPromo();
		SceneManager.LoadScene("mainmenu");
		Until(() => Object.FindAnyObjectByType<Mainmenu>() != null);
		// One frame passes after the menu appears before its button is clicked.
		Frames(1);
		ClickUi(Object.FindAnyObjectByType<Mainmenu>().m_btnAct1);
		Assert.NotNull(Object.FindAnyObjectByType<TransitionStandard>());
		Until(() => SceneManager.GetActiveScene().name == "cinematic_intro");
		return Object.FindAnyObjectByType<Cinematic>();
	}

	static Cinematic InLevel(GameScene _scene)
	{
		Cinematic cinematic = Cinematics.Add(_scene.transform, string.Empty);
		cinematic.m_intro = false;
		return cinematic;
	}

	[Fact]
	public void J19_IntroTypesItsLinesWaitsForItsAnimationThenStartsActOne()
	{
		Cinematic cinematic = PlayIntro();
		Text mum = cinematic.m_dialogueBoxes[0].txtDialogue, luke = cinematic.m_dialogueBoxes[1].txtDialogue;
		Seconds(1.2f);
		// After 1.2 seconds nothing has been typed yet.
		Assert.Equal("", mum.text);
		Until(() => mum.text.Length > 5);
		string first = Line("ID_CINEMATIC_INTRO_MUM_1");
		// The text is typed a little at a time, so partway through it is a prefix of the line.
		Assert.True(mum.text.Length < first.Length && first.StartsWith(mum.text));
		Tap();
		// A tap while typing shows the whole line; the next tap moves to the second line.
		Assert.Equal(first, mum.text);
		Tap();
		Frames(3);
		Assert.True(mum.text.Length > 0 && Line("ID_CINEMATIC_INTRO_MUM_2").StartsWith(mum.text));
		Tap();
		Tap();
		// the car stops: its clip's event, not a click, moves the script on
		Assert.True(SfxPlayed("sfx_car_door"));
		// After the car's clip, taps move the script on again.
		Seconds(1.5f);
		Tap();
		Assert.Equal("", luke.text);
		Until(() => luke.text.Length > 0);
		Tap();
		Tap();
		Until(() => Object.FindAnyObjectByType<TransitionToLevel>() != null);
		Assert.Equal("act_overlay(Clone)", Object.FindAnyObjectByType<TransitionToLevel>().name);
		Until(() => Level.Instance != null && Level.Instance.IsLoaded());
		Assert.Equal("c1a1_housefront", Level.m_currentScene);
	}

	[Fact]
	public void J19_HoldingTheMouseTwoSecondsSkipsTheIntroAndFadesItsMusic()
	{
		Cinematic cinematic = PlayIntro();
		// The second AudioSource carries the music.
		AudioSource music = SoundManager.Instance.GetComponents<AudioSource>()[1];
		Assert.True(music.isPlaying && music.clip.name == "music_intro");
		Host.mousePosition = Centre;
		Host.mouseHeld = true;
		Seconds(1);
		// One second into the hold, the bar's alpha is near half.
		Assert.InRange(cinematic.m_holdProgressBar.color.a, 0.4f, 0.6f);
		Assert.Null(Object.FindAnyObjectByType<TransitionToLevel>());
		Seconds(1.1f);
		Host.mouseHeld = false;
		// After 2.1 seconds of holding, the skip has started the level transition.
		Assert.NotNull(Object.FindAnyObjectByType<TransitionToLevel>());
		Seconds(1.1f);
		// The music has faded out within 1.1 seconds.
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void J19_AScriptOpeningOnAnAnimationWaitsForItsClipBeforeItsNextLine()
	{
		string script = Path.Combine(Host.resourcesPath, "cinematics", "cinematic_test_opening.json");
		// The doubled braces escape the JSON braces for string.Format. The first node opens with
		// the pan animation on box 0, and the second types into box 1.
		string node = "{{\"dialogue_box_index\": {0}, \"delay\": 0, \"dialogue_id\": \"{1}\", \"animation\": \"{2}\", \"sfx\": \"\", \"close_box\": -1, \"play_next\": false, \"close_all\": false, \"fade_music\": false}}";
		File.WriteAllText(script, "{\"cinematic\": [" + string.Format(node, 0, "dialogue_cinematic_intro_luke", "pan") + "," + string.Format(node, 1, "dialogue_cinematic_funeral", "") + "]}");
		try
		{
			Cinematic cinematic = null;
			PlayScene(1, 2, "cinematic_test", scene =>
			{
				cinematic = Cinematics.Add(scene.transform, "cinematics/cinematic_test_opening");
				cinematic.m_intro = false;
				// The pan clip lasts 3 seconds and calls OnAnimationComplete at its end.
				Build.Animator(cinematic.gameObject, ("pan", 3.0f, "OnAnimationComplete", null));
			});
			// clicks during the opening clip move nothing on; its end shows the second line
			Text second = cinematic.m_dialogueBoxes[1].txtDialogue;
			for (int i = 0; i < 4; i++)
			{
				Seconds(0.3f);
				Tap();
			}
			// Four taps 0.3 seconds apart plus 0.6 seconds comes to 1.8 seconds, still inside the
			// 3-second clip.
			Seconds(0.6f);
			Assert.Equal("", second.text);
			Until(() => second.text.Length > 0);
		}
		finally
		{
			// The written script is removed even when an assert fails.
			File.Delete(script);
		}
	}

	[Fact]
	public void J19_LevelCinematicGoesOnToItsNextScene()
	{
		PlayScene(1, 2, "cinematic_test", scene => { InLevel(scene).m_nextScane = "c1a2_lounge"; });
		Assert.Equal("cinematic_test", Level.m_currentScene);
		Tap();
		Until(() => Level.m_currentScene == "c1a2_lounge");
	}

	[Fact]
	public void J19_GameCompleteCinematicCompletesTheChapterAndTheMenuShowsTheCredits()
	{
		Model.Instance.Load();
		Model.Instance.ShownEndCrossPromo();
		PlayScene(3, 3, "cinematic_end", scene => { InLevel(scene).m_isGameComplete = true; });
		Tap();
		Until(() => Object.FindAnyObjectByType<CreditsMenu>() != null);
		Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
		// Completing the game sets progress to 9.
		Assert.Equal(9, Model.Instance.GetProgress());
	}

	[Fact]
	public void J25_CarRadioPlaysAfterItsWaitAndFadesWhenTheIntroEnds()
	{
		AudioSource radio = PlayIntro().cinematicSFX[0].sfxCarRadio;
		Seconds(12);
		// The radio is still silent at 12 seconds and playing by 13.
		Assert.False(radio.isPlaying);
		Seconds(1);
		Assert.True(radio.isPlaying);
		Host.mouseHeld = true;
		Seconds(2.5f);
		Host.mouseHeld = false;
		// A 2.5-second hold skips the intro, and the radio is caught partway through fading.
		Assert.InRange(radio.volume, 0.2f, 0.8f);
		Seconds(1);
		Assert.False(radio.isPlaying);
	}

	[Fact]
	public void J25_KidsRoomUsesTheSuitcasesOnceAndCameraScrollStopsInput()
	{
		Scenes.Level("c1a1_kids_room", 17.8f, scene => Build.Add<CinematicKidsroom>("luggage", scene.transform));
		Scenes.Level("cinematic_scroll", 30, scene => Build.Add<CinematicCameraScroll>("scroll", scene.transform));
		Level level = StartAct(1, 1);
		Model.Instance.AddInventoryItem("item_suitcase_luke");
		Model.Instance.AddInventoryItem("item_suitcase_sam");
		level.TransitionToScene("c1a1_kids_room");
		Frames(2);
		// Entering the kids room uses both suitcases.
		Assert.Empty(Model.Instance.GetInventory());
		Assert.True(Model.Instance.IsItemUsed("item_suitcase_luke") && Model.Instance.IsItemUsed("item_suitcase_sam"));
		Model.Instance.AddInventoryItem("item_suitcase_sam");
		level.TransitionToScene("c1a1_kids_room");
		Frames(2);
		// A second visit leaves a newly given suitcase in the inventory, because they are used
		// only once.
		Assert.Equal(new[] { "item_suitcase_sam" }, Model.Instance.GetInventory());

		level.TransitionToScene("cinematic_scroll");
		Until(() => Level.m_currentScene == "cinematic_scroll");
		Frames(1);
		float x = level.GetCameraTransform().position.x;
		Drag(new Vector3(x, 0, 0), new Vector3(x + 5, 0, 0), 30);
		// A 5-unit drag moves the camera only about 1 unit while the scroll takes input.
		Assert.InRange(level.GetCameraTransform().position.x - x, 0.9f, 1.2f);
	}

	[Fact]
	public void J37_AClickOnTheGunShootsAndTheShotGoesOnToGrandpaFall()
	{
		Model.Instance.Load();
		Model.Instance.RatemeAsked();
		PuzzleShootingHunt hunt = null;
		PlayScene(1, 3, "c1a3_hunt", scene =>
		{
			hunt = Build.Add<PuzzleShootingHunt>("hunt", scene.transform);
			hunt.gunClick = Build.Clickable<ColliderClick>("gun_click", hunt.transform, 0, -2, 4, 3);
			hunt.gun = Build.Add<PuzzleShootingGunBop>("gun", hunt.transform, 0, -2);
			hunt.gun.distance = 0.2f;
			hunt.gunFlash = Build.Animator(Build.Obj("gun_flash", hunt.transform));
			hunt.m_huntshotCinematicPrefab = Host.BuildPrefab(() =>
			{
				GameObject shot = Build.Obj("huntshot");
				shot.AddComponent<CinematicHuntShot>();
				Build.Animator(shot, ("shot", 1.5f, "OnAnimationComplete", null)).defaultState = "shot";
				return shot;
			});
		});
		Click(hunt.gunClick.gameObject);
		Assert.True(SfxPlayed("sfx_gunshot"));
		// Right after a shot the gun is not ready, so the second click adds no second shot.
		Assert.False(hunt.gun.IsReadyToShoot());
		Click(hunt.gunClick.gameObject);
		Assert.Single(hunt.GetComponentsInChildren<CinematicHuntShot>());
		Assert.Equal("c1a3_hunt", Level.m_currentScene);
		// When the 1.5-second shot clip ends, play goes on to grandpa's fall.
		Until(() => Level.m_currentScene == "cinematic_grandpafall");
	}
}
