// Stand-in for Unity Ads, Unity Analytics and Social: print what they were asked; every ad plays to the end.
using System;
using System.Globalization;

namespace UnityEngine {
	// Sign-in, leaderboards and achievements: print what was asked; nobody is signed in, reports succeed.
	public static class Social {
		public static readonly LocalUser localUser = new LocalUser();

		public class LocalUser {
			public void Authenticate(Action<bool> callback) {
				Engine.Out.WriteLine("[social] Authenticate");
				callback(false);
			}
		}

		public static void ShowLeaderboardUI() { Engine.Out.WriteLine("[social] ShowLeaderboardUI"); }
		public static void ShowAchievementsUI() { Engine.Out.WriteLine("[social] ShowAchievementsUI"); }
		public static void ReportScore(long score, string board, Action<bool> callback) {
			Engine.Out.WriteLine("[social] ReportScore " + score + " " + board);
			callback(true);
		}
		public static void ReportProgress(string achievement, double progress, Action<bool> callback) {
			Engine.Out.WriteLine("[social] ReportProgress " + achievement + " " + progress.ToString(CultureInfo.InvariantCulture));
			callback(true);
		}
	}
}

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		public static void Initialize(string appId, bool testMode) { Engine.Out.WriteLine("[ads] Initialize " + appId + " " + testMode); }
		public static void Show(string zoneId, ShowOptions options) {
			Engine.Out.WriteLine("[ads] Show " + zoneId);
			// The callback runs at once, before Show returns, unlike Unity Ads, which calls it
			// only after the ad has closed.
			options?.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}

namespace UnityEngine.Cloud.Analytics {
	public static class UnityAnalytics {
		public static void StartSDK(string appId) { Engine.Out.WriteLine("[analytics] StartSDK " + appId); }
	}
}
