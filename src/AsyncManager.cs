using UnityEngine;
using System;
using System.Collections.Generic;

public class AsyncManager : MonoBehaviour {

	public static AsyncManager instance;

	private List<Action> ActionList = new List<Action> ();

	void Awake () {
		instance = this;
	}

	void Start () {
	}

	void Update () {
		if (ActionList.Count > 0) {
			ActionList.ForEach ((Action act) => {
				act();
			});
			ActionList.Clear();
		}
	}

	public static void AddAction (Action Act) {
		instance.ActionList.Add (Act);
	}
}
