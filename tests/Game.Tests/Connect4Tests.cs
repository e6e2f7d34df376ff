using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class Connect4Tests : GameTest
{
	// Pieces placed since child _from: each must sit on top of its column (the heights _h grow); returns "prefab@column"
	static List<string> Landed(PuzzleC2A1Connect4 _game, int[] _h, int _from)
	{
		List<string> names = new List<string>();
		for (int i = _from; i < _game.transform.childCount; i++)
		{
			Transform piece = _game.transform.GetChild(i);
			// IndexOf needs the exact x of a column, so a piece between columns fails.
			int column = System.Array.IndexOf(_game.columns, piece.localPosition.x);
			Assert.True(column >= 0, "piece off the columns");
			// h counts pieces per column, so each new piece must sit on the next row up.
			Assert.Equal(_game.rows[_h[column]++], piece.localPosition.y);
			names.Add(piece.name.Replace("(Clone)", "@") + column);
		}
		return names;
	}

	// The player clicks a lane; returns the pieces that landed (the player's, then Sam's answer unless the game ended)
	static List<string> Drop(PuzzleC2A1Connect4 _game, int[] _h, int _column)
	{
		int from = _game.transform.childCount;
		Click(_game.laneButtons[_column].gameObject);
		List<string> landed = Landed(_game, _h, from);
		Assert.Equal("piece_player@" + _column, landed[0]);
		return landed;
	}

	static bool Over(PuzzleC2A1Connect4 _game) { return _game.laneButtons.All(l => !l.gameObject.activeSelf); }

	// Plays lanes until the game ends or _columns run out (null: always the first lane shown)
	static List<string> Play(PuzzleC2A1Connect4 _game, params int[] _columns)
	{
		int[] h = new int[7];
		List<string> all = new List<string>();
		Frames(1);
		// The first laneButtons.Length + 1 children are not pieces. Any piece after them was
		// placed before the first drop.
		all.AddRange(Landed(_game, h, _game.laneButtons.Length + 1));
		for (int i = 0; !Over(_game) && (_columns.Length == 0 || i < _columns.Length); i++)
		{
			List<string> landed = Drop(_game, h, _columns.Length == 0 ? System.Array.FindIndex(_game.laneButtons, l => l.gameObject.activeSelf) : _columns[i]);
			// A drop lands two pieces unless the player's piece ended the game.
			Assert.True(landed.Count == 2 ? landed[1].StartsWith("piece_sam@") : Over(_game), "Sam answers each move until the end");
			all.AddRange(landed);
		}
		return all;
	}

	[Fact]
	public void J39_Connect4AgainstSamMinigameThenStory()
	{
		// the minigame: Sam opens, blocks the player's three and wins; MinigameConnect4 shows its menu 3 s later
		Random.InitState(3);
		MinigameConnect4 minigame = OpenMinigame(1);
		Assert.Equal("piece_sam@1", Play(minigame.connect4).Last());
		Assert.Equal(1, PlayerPrefs.GetInt("minigame_connect4"));
		Assert.Equal(1, minigame.connect4.sfxConnect4Win.playCount);
		Animator menu = minigame.GetComponent<Animator>();
		// The menu shows between 2.8 and 3.1 seconds after the win.
		Seconds(2.8f);
		Assert.False(menu.GetCurrentAnimatorStateInfo(0).IsName("show"));
		Seconds(0.3f);
		Assert.True(menu.GetCurrentAnimatorStateInfo(0).IsName("show"));

		// the story: the player's win completes the event, blocks input, then zooms out to the lounge where Sam gives his reward
		Scenes.Level("c2a1_lounge", 30, scene => Build.Add<PuzzleC2A1Connect4Post>("sam", scene.transform));
		// With this seed, playing the first lane shown wins for the player.
		Random.InitState(16);
		Level level = PlayScene(2, 1, "c2a1_connect4", scene => Minigames.Connect4(scene.transform, false));
		Assert.Equal("piece_player@0", Play(Object.FindAnyObjectByType<PuzzleC2A1Connect4>()).Last());
		Assert.True(Model.Instance.IsEventComplete("event_puzzle_connect4"));
		Assert.True(level.m_blockInputLayer.activeSelf);
		Seconds(2.8f);
		Assert.Equal("c2a1_connect4", Level.m_currentScene);
		Until(() => Level.m_currentScene == "c2a1_lounge");
		Assert.False(level.m_blockInputLayer.activeSelf);
		Frames(2);
		// Two frames after arriving, input is blocked again for Sam's reward dialogue.
		Assert.True(level.m_blockInputLayer.activeSelf);
		Until(() => level.m_conversationSpeech.IsPlayingDialogue("dialogue_sam_play_win"), 1);
		Assert.Empty(Model.Instance.GetInventory());
		Until(() => Model.Instance.GetInventory().Count == 2);
		Assert.Equal(new[] { "item_c2a1_recipe", "item_c2a1_measuringcup_s" }, Model.Instance.GetInventory());
		Assert.False(level.m_blockInputLayer.activeSelf);
	}

	[Fact]
	public void Connect4_SamWinsBeforeBlockingBlocksThreesAFullColumnHidesItsLaneAFullBoardEnds()
	{
		// Sam holds three in column 5 while the player holds three in column 1: he takes his own win
		Random.InitState(0);
		PuzzleC2A1Connect4 game = OpenMinigame(1).connect4;
		Assert.Equal("piece_sam@5", Play(game, 1, 1, 1).Last());
		Assert.True(Over(game));

		// the player's three in column 0 are blocked on top, which fills it: its lane hides, the others stay
		Random.InitState(1);
		game = OpenMinigame(1).connect4;
		List<string> moves = Play(game, 0, 0, 0, 0);
		Assert.Equal(new[] { "piece_player@0", "piece_sam@0" }, moves.Skip(moves.Count - 2));
		Assert.Equal(new[] { false, true, true, true, true, true, true }, game.laneButtons.Select(l => l.gameObject.activeSelf));

		// a board filled without a four ends the game as Sam's win does: no win sound, the minigame's end 3 s later
		Random.InitState(10);
		MinigameConnect4 minigame = OpenMinigame(1);
		// 42 pieces fill the 6 × 7 board: the 21 moves here and Sam's 21 answers.
		Assert.Equal(42, Play(minigame.connect4, 0, 2, 0, 3, 2, 4, 4, 3, 3, 2, 2, 1, 4, 5, 3, 0, 5, 0, 6, 6, 6).Count);
		Assert.True(Over(minigame.connect4));
		Assert.Equal(0, minigame.connect4.sfxConnect4Win.playCount);
		Assert.False(EndShown(minigame));
		Until(() => EndShown(minigame), 3.2f);
	}
}

public class SoundManagerTests : GameTest
{
	[Fact]
	public void SoundManager_SettingsMissingClipsAndFadesInFrameTime()
	{
		SoundManager sound = SoundManager.Instance;
		AudioSource oneShot = sound.GetComponent<AudioSource>();
		sound.PlayOneShot("audio/sfx_safe_click");
		// A missing clip plays nothing.
		sound.PlayOneShot("audio/no_such_clip");
		PlayerPrefs.SetInt("sfx_enabled", 0);
		sound.PlayOneShot("audio/sfx_safe_click");
		// Only the first call played: the missing clip and the disabled setting added none.
		Assert.Equal(new[] { "sfx_safe_click" }, oneShot.oneShots.Select(c => c.name));

		sound.PlayMusic("music/music_outside");
		// Track 2 starts at volume 0.5.
		sound.PlayMusic("music/music_outside", 2, 0.5f);
		sound.PlayMusic("music/no_such_music", 1);
		AudioSource[] music = sound.GetComponents<AudioSource>().Skip(1).ToArray();
		Assert.Equal(new[] { true, false, true }, music.Select(m => m.isPlaying));
		Assert.True(music[0].loop);
		PlayerPrefs.SetInt("music_enabled", 0);
		sound.OnMusicSettingChanged();
		Assert.True(music.All(m => m.mute));

		// the extra tracks fade over a second; track 0 plays on until stopped
		sound.FadeOutExtraTracks();
		Seconds(0.5f);
		// Half of a one-second fade from 0.5 leaves about 0.25.
		Assert.InRange(music[2].volume, 0.2f, 0.3f);
		Seconds(0.6f);
		Assert.Equal(new[] { true, false, false }, music.Select(m => m.isPlaying));
		Assert.Equal(1.0f, music[0].volume);
		sound.StopMusicSourceImmediately(0);
		Assert.False(music[0].isPlaying);
	}
}
