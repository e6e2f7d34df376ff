// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): a platform whose sign-in is always refused. Not the real plugin.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public enum Gravity
	{
		TOP,
		BOTTOM,
		LEFT,
		RIGHT,
		CENTER_HORIZONTAL
	}

	public class PlayGamesClientConfiguration
	{
		private PlayGamesClientConfiguration()
		{
		}

		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	/// <summary>The Play Games platform: Activate() makes it Social.Active. Its local user never
	/// signs in, so progress reports get false and the achievements UI is not shown.</summary>
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform s_instance;

		private readonly LocalUser m_localUser = new LocalUser();

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new PlayGamesPlatform();
				}
				return s_instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration _configuration)
		{
			Log("initialized");
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			Log("activated");
			return Instance;
		}

		private PlayGamesPlatform()
		{
		}

		public ILocalUser localUser
		{
			get { return m_localUser; }
		}

		public void SetGravityForPopups(Gravity _gravity)
		{
			Log("popups at " + _gravity);
		}

		public void ReportProgress(string _achievementID, double _progress, Action<bool> _callback)
		{
			Log("progress not reported (not signed in): " + _achievementID + " " + _progress);
			if (_callback != null)
			{
				_callback(false);
			}
		}

		public void ShowAchievementsUI()
		{
			Log("achievements UI not shown (not signed in)");
		}

		private static void Log(string _message)
		{
			Debug.Log("PlayGamesPlatform (stand-in): " + _message);
		}
	}
}
