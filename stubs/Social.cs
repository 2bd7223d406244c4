// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms; sign-in and leaderboard, plain stand-in).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public class LocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			// Always succeeds at once here, while a real platform may fail or ask the user.
			authenticated = true;
			if (callback != null) callback(true);
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get; } = new LocalUser();

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Console.WriteLine("leaderboard: " + board + " " + score);
			if (callback != null) callback(true);
		}
	}
}
