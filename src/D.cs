/*
 * Debug helpers that log only when GameData.instance exists and DebugMode is on: Assert logs an
 * error on false, and L formats body with list when given.
 */
using UnityEngine;

public class D : ScriptableObject {

	public static void Assert (bool value, string comment = "") {
		if (GameData.instance == null) {
			return;
		}
		if (GameData.instance.DebugMode && !value) {
			Debug.LogError ("Assertion Error! " + comment);
		}
	}

	public static void L (string body, object[] list = null) {
		if (GameData.instance == null) {
			return;
		}
		if (GameData.instance.DebugMode) {
			if (list == null) {
				Debug.Log (body);
			} else {
				Debug.Log (string.Format (body, list));
			}
		}
	}
}
