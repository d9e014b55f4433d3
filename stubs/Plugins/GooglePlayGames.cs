// Stand-in for the Google Play Games plugin: Activate, the AppStateClient interface and the helpers it uses.
using System;

namespace GooglePlayGames {
	public static class PlayGamesPlatform {
		public static void Activate() {
			UnityEngine.Engine.Out.WriteLine("[gpg] activate");
		}
	}

	public interface AppStateClient {
		void LoadState(int slot, BasicApi.OnStateLoadedListener listener);
		void UpdateState(int slot, byte[] data, BasicApi.OnStateLoadedListener listener);
	}
}

namespace GooglePlayGames.BasicApi {
	public interface OnStateLoadedListener {
	}
}

namespace GooglePlayGames.OurUtils {
	public static class Misc {
		public static T CheckNotNull<T>(T value) {
			if (value == null)
				throw new ArgumentNullException("value");
			return value;
		}
	}
}
