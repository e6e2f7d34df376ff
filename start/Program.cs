// The start program: the host's part (what the Unity player does), and no more.
// It opens the main menu and plays as a player would, through pointer clicks: Play, chapter 1,
// Act 2 (unlocking the acts first from the credits menu when the save has not reached act 2),
// and stops once the act's first scene shows. What the game logs on the way goes to the console.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	const float c_frame = 1.0f / 30.0f;
	const int c_maxFrames = 30 * 30;

	public static int Main(string[] _args)
	{
		Host.resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		Host.prefsPath = Path.Combine(AppContext.BaseDirectory, "playerprefs.json");
		GameHost.Register();
		try
		{
			Play();
			Console.WriteLine("Start: chapter 1 act 2 shows its first scene, " + Level.m_currentScene + ".");
			return 0;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("Start: failed: " + e);
			return 1;
		}
	}

	static void Play()
	{
		Console.WriteLine("Start: save file " + Host.prefsPath);
		OpenMainmenu();
		if (!Find("act_2").interactable)
		{
			Console.WriteLine("Start: act 2 is locked in this save: credits, unlock levels, back, then open the game again");
			Click("credits");
			Until("the credits", () => Find("unlock_levels") != null);
			Click("unlock_levels");
			Click("back");
			Until("the credits to close", () => UnityEngine.Object.FindObjectOfType<CreditsMenu>() == null);
			OpenMainmenu();
		}

		AnimatedObject chapterSelect = Find("act_1").transform.parent.GetComponent<AnimatedObject>();
		bool shown = false;
		chapterSelect.onAnimationCallback += _clip => shown |= _clip == "show";
		Click("play");
		Until("the chapter select", () => shown);
		Click("chapter_1");
		Until("chapter 1's act 2", () => Find("act_2") != null && Find("act_2").interactable);
		Click("act_2");
		Until("the act's first scene", () => Level.Instance != null && Level.Instance.IsLoaded() && Level.m_currentScene == "c1a2_kids_room");
	}

	/// <summary>Loads the scene mainmenu and closes what shows over it on a launch: the minigame popup or the cross-promotion.</summary>
	static void OpenMainmenu()
	{
		Console.WriteLine("Start: loading the scene mainmenu");
		SceneManager.LoadScene("mainmenu");
		Frames(3);
		if (UnityEngine.Object.FindObjectOfType<GenericPopup>() != null)
		{
			Console.WriteLine("Start: closing the minigame popup");
			Click("confirm");
			Until("the popup to close", () => UnityEngine.Object.FindObjectOfType<GenericPopup>() == null);
		}
		CrossPromoScreen promo = UnityEngine.Object.FindObjectOfType<CrossPromoScreen>();
		if (promo != null)
		{
			Console.WriteLine("Start: closing the cross-promotion");
			Until("the cross-promotion's back button", () => promo.btnBack.interactable);
			Click("back");
			Until("the cross-promotion to close", () => promo == null);
		}
	}

	static Button Find(string _name)
	{
		Graphic graphic = FindGraphic(_name);
		return graphic != null ? graphic.GetComponent<Button>() : null;
	}

	/// <summary>The active UI element of that name in the scene.</summary>
	static Graphic FindGraphic(string _name)
	{
		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
		{
			foreach (Graphic graphic in root.GetComponentsInChildren<Graphic>())
			{
				if (graphic.name == _name)
				{
					return graphic;
				}
			}
		}
		return null;
	}

	/// <summary>After a frame (what has just opened lays itself out), presses and releases the mouse on a UI element, a frame each.</summary>
	static void Click(string _name)
	{
		Host.Frame(c_frame);
		Graphic graphic = FindGraphic(_name);
		if (graphic == null)
		{
			throw new Exception("nothing to click called " + _name);
		}
		Console.WriteLine("Start: click " + _name);
		Host.mousePosition = graphic.transform.position;
		Host.mouseHeld = true;
		Host.Frame(c_frame);
		Host.mouseHeld = false;
		Host.Frame(c_frame);
	}

	static void Frames(int _count)
	{
		Host.Frames(_count, c_frame);
	}

	/// <summary>Runs frames until the condition holds; fails after 30 s of frames.</summary>
	static void Until(string _what, Func<bool> _condition)
	{
		for (int i = 0; !_condition(); i++)
		{
			if (i >= c_maxFrames)
			{
				throw new Exception("timed out waiting for " + _what);
			}
			Host.Frame(c_frame);
		}
	}
}
