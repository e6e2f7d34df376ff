// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): sign-in that is always refused. Not Unity's.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static ISocialPlatform s_active;

		/// <summary>The platform the calls below go to; PlayGamesPlatform.Activate() sets it.</summary>
		public static ISocialPlatform Active
		{
			get
			{
				if (s_active == null)
				{
					s_active = new Local();
				}
				return s_active;
			}
			set { s_active = value; }
		}

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ReportProgress(string _achievementID, double _progress, Action<bool> _callback)
		{
			Active.ReportProgress(_achievementID, _progress, _callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> _callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string _achievementID, double _progress, Action<bool> _callback);
		void ShowAchievementsUI();
	}

	/// <summary>A local user whose sign-in is always refused: authenticated stays false.</summary>
	public class LocalUser : ILocalUser
	{
		public bool authenticated
		{
			get { return false; }
		}

		public void Authenticate(Action<bool> _callback)
		{
			Debug.Log("Social (stand-in): sign-in refused");
			if (_callback != null)
			{
				_callback(false);
			}
		}
	}

	/// <summary>The platform Social uses until another is made active. Nobody signs in, so
	/// progress reports fail and the achievements UI is never shown.</summary>
	public class Local : ISocialPlatform
	{
		private readonly LocalUser m_localUser = new LocalUser();

		public ILocalUser localUser
		{
			get { return m_localUser; }
		}

		public void ReportProgress(string _achievementID, double _progress, Action<bool> _callback)
		{
			Debug.Log("Social (stand-in): progress not reported: " + _achievementID + " " + _progress);
			if (_callback != null)
			{
				_callback(false);
			}
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Social (stand-in): achievements UI not shown");
		}
	}
}
