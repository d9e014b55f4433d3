// Stand-in for the Android local push notification plugin: prints what it is asked to do.
using UnityEngine;

public class PushNotificationsAndroid : MonoBehaviour {
	public static PushNotificationsAndroid instance;

	void Awake() {
		instance = this;
	}

	public void clearLocalNotifications() {
		Engine.Out.WriteLine("[push] clear local notifications");
	}

	public void scheduleLocalNotification(string body, int seconds) {
		Engine.Out.WriteLine("[push] schedule in " + seconds + "s: " + body);
	}
}
