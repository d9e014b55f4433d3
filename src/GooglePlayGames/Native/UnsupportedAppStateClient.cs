/*
 * Stands in for an app-state client where that feature is unavailable: loading or updating a slot
 * throws NotImplementedException carrying the message supplied at construction.
 */
namespace GooglePlayGames.Native {
internal class UnsupportedAppStateClient : AppStateClient {
    /// <summary>
    /// Used as the exception text for every call.
    /// </summary>
    private readonly string mMessage;

    internal UnsupportedAppStateClient(string message) {
        mMessage = GooglePlayGames.OurUtils.Misc.CheckNotNull<System.String>(message);
    }

    public void LoadState(int slot, GooglePlayGames.BasicApi.OnStateLoadedListener listener) {
      throw new System.NotImplementedException(mMessage);
    }

    public void UpdateState(int slot, byte[] data, GooglePlayGames.BasicApi.OnStateLoadedListener listener) {
        throw new System.NotImplementedException(mMessage);
    }
}
}
