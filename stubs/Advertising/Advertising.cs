// Stand-in for the ad network (Advertising, CrossPromoGame): no ads are shown; callbacks answer at once and the cross-promotion holds one blank placeholder game. Not the real SDK.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A game the cross-promotion advertises.</summary>
public class CrossPromoGame
{
	public string name;
	public string url;
	public Sprite sprite;
}

public class Advertising
{
	private static Advertising s_instance;

	private bool m_crossPromoLoaded;
	private readonly List<CrossPromoGame> m_crossPromoGames = new List<CrossPromoGame>();

	public static Advertising Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new Advertising();
			}
			return s_instance;
		}
	}

	private Advertising()
	{
	}

	/// <summary>Loads the cross-promotion: one blank placeholder game. IsCrossPromoLoaded() is true from then on.</summary>
	public void Initialize()
	{
		if (m_crossPromoLoaded)
		{
			return;
		}

		Sprite sprite = new Sprite();
		sprite.name = "placeholder_game";

		CrossPromoGame game = new CrossPromoGame();
		game.name = "Placeholder Game";
		game.url = "https://example.com/placeholder-game";
		game.sprite = sprite;

		m_crossPromoGames.Add(game);
		m_crossPromoLoaded = true;
		Debug.Log("Advertising (stand-in): cross-promotion loaded (1 placeholder game)");
	}

	public bool IsCrossPromoLoaded()
	{
		return m_crossPromoLoaded;
	}

	public List<CrossPromoGame> GetCrossPromoGames()
	{
		return new List<CrossPromoGame>(m_crossPromoGames);
	}

	public CrossPromoGame GetFullscreenPromo()
	{
		return m_crossPromoGames.Count > 0 ? m_crossPromoGames[0] : null;
	}

	/// <summary>No ad here: calls back at once with true.</summary>
	public void ShowAd(int _level, Transform _parent, Action<bool> _callback)
	{
		Debug.Log("Advertising (stand-in): no ad shown (level " + _level + ")");
		if (_callback != null)
		{
			_callback(true);
		}
	}

	/// <summary>No ad here: the reward is granted at once (true).</summary>
	public void ShowRewardedAd(Action<bool> _callback)
	{
		Debug.Log("Advertising (stand-in): no rewarded ad shown; reward granted");
		if (_callback != null)
		{
			_callback(true);
		}
	}
}
