/*
 * Static wrappers that forward clearing and scheduling of local notifications to
 * PushNotificationsAndroid.instance, doing nothing while that instance is null.
 */
using UnityEngine;

public class LocalPushHelper : ScriptableObject {

	public static void RemoveAllLocalNotifications () {
		if (PushNotificationsAndroid.instance != null) {
			PushNotificationsAndroid.instance.clearLocalNotifications ();
		}
	}

	public static void AddLocalNotification (string body, int second) {
		if (PushNotificationsAndroid.instance != null) {
			PushNotificationsAndroid.instance.scheduleLocalNotification (body, second);
		}
	}
}
