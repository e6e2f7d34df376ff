// The host's part: the three minigames' games (Connect 4, dots and boxes, music) as the minigame scenes and the
// story scenes that play them hold them, built in code with blank art.
using System.Linq;
using UnityEngine;

public static class Minigames
{
	/// <summary>The board: 7 columns, 6 rows, a lane button over each column, the two piece prefabs, the win sound.</summary>
	public static PuzzleC2A1Connect4 Connect4(Transform _parent, bool _minigame)
	{
		PuzzleC2A1Connect4 game = Build.Add<PuzzleC2A1Connect4>("connect4", _parent);
		game.m_minigame = _minigame;
		game.columns = Enumerable.Range(0, 7).Select(i => -4.5f + i * 1.5f).ToArray();
		game.rows = Enumerable.Range(0, 6).Select(i => -3.5f + i * 1.2f).ToArray();
		game.laneButtons = game.columns.Select((x, i) => Build.Clicker("lane_" + i, game.transform, x, 4.0f, 1.4f, 1, i)).ToArray();
		game.connect4PlayerPrefab = Host.BuildPrefab(() => Build.Obj("piece_player"));
		game.connect4SamPrefab = Host.BuildPrefab(() => Build.Obj("piece_sam"));
		game.sfxConnect4Win = Build.Add<AudioSource>("sfx_win", game.transform);
		game.sfxConnect4Win.playOnAwake = false;
		game.sfxConnect4Win.clip = Resources.Load<AudioClip>("audio/sfx_connect4_win");
		return game;
	}

	/// <summary>Luke's game: three by three dots two units apart; lines 0-5 run right, lines 6-11 down, each a unit from its first node.</summary>
	public static PuzzleC3A3LukeGame LukeGame(Transform _parent, bool _minigame)
	{
		PuzzleC3A3LukeGame game = Build.Add<PuzzleC3A3LukeGame>("luke_game", _parent);
		game.m_minigame = _minigame;
		game.lineParent = Build.Obj("lines", game.transform).transform;
		game.nodeParent = Build.Obj("nodes", game.transform).transform;
		game.squareNameParents = Build.Obj("names", game.transform).transform;
		game.lukeSprite = Build.Blank(1, 1, "luke");
		game.samSprite = Build.Blank(1, 1, "sam");
		GameObject[] lines = new GameObject[12];
		for (int i = 0; i < 12; i++)
		{
			lines[i] = i < 6 ? Build.Part("line", game.lineParent, false, -1 + 2 * (i % 2), 2 - 2 * (i / 2)) : Build.Part("line", game.lineParent, false, -2 + 2 * ((i - 6) % 3), 1 - 2 * ((i - 6) / 3));
		}
		for (int r = 0; r < 3; r++)
		{
			for (int c = 0; c < 3; c++)
			{
				PuzzleC3A3LukeGameNode node = Build.Clicker("node", game.nodeParent, -2 + 2 * c, 2 - 2 * r).gameObject.AddComponent<PuzzleC3A3LukeGameNode>();
				node.lines = new[] { r > 0 ? lines[6 + (r - 1) * 3 + c] : null, r < 2 ? lines[6 + r * 3 + c] : null, c > 0 ? lines[r * 2 + c - 1] : null, c < 2 ? lines[r * 2 + c] : null };
			}
		}
		game.lineIndices = new int[16];
		for (int s = 0; s < 4; s++)
		{
			int r = s / 2, c = s % 2;
			new[] { r * 2 + c, (r + 1) * 2 + c, 6 + r * 3 + c, 6 + r * 3 + c + 1 }.CopyTo(game.lineIndices, s * 4);
			Build.Part("name", game.squareNameParents, true, -1 + 2 * c, 1 - 2 * r);
		}
		return game;
	}

	/// <summary>The music game: the song, three columns that take clicks, the line the notes cross, the note prefab; the score in the scene's canvas.</summary>
	public static MinigameMusic MusicGame(Transform _canvas)
	{
		MinigameMusic game = Build.Add<MinigameMusic>("music_game");
		game.m_music = game.gameObject.AddComponent<AudioSource>();
		game.m_music.clip = Resources.Load<AudioClip>("music/music_minigame");
		game.m_txtScore = Build.Text("score", _canvas, 0, 300);
		ColliderClick[] columns = new ColliderClick[3];
		for (int i = 0; i < 3; i++)
		{
			columns[i] = Build.Clicker("column", game.transform, -2 + 2 * i, 0, 1.5f, 10, i);
			columns[i].gameObject.AddComponent<MusicColumn>();
		}
		game.column0 = columns[0];
		game.column1 = columns[1];
		game.column2 = columns[2];
		game.lineCollider = Build.Add<BoxCollider2D>("line", game.transform, 0, -3);
		game.lineCollider.size = new Vector2(6, 0.5f);
		game.lineCollider.transform.position += Vector3.forward;
		game.musicNotePrefab = Host.BuildPrefab(() =>
		{
			GameObject note = Build.Part("note", null, true);
			note.transform.position = Vector3.forward;
			note.AddComponent<BoxCollider2D>().size = new Vector2(1, 0.5f);
			note.AddComponent<MusicNote>();
			Build.Animator(note, ("success", 0.3f, null, null));
			return note;
		});
		return game;
	}
}
