/*
 * Queues actions from any thread and runs them on Unity's main thread in Update; AddAction needs
 * Awake to have set instance first.
 */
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
			List<Action> Actions;
			// Copy and clear under the lock, then run outside it; actions added meanwhile wait for
			// the next frame.
			lock (ActionList) {
				Actions = new List<Action> (ActionList);
				ActionList.Clear();
			}
			Actions.ForEach ((Action act) => {
				act();
			});
		}
	}

	public static void AddAction (Action Act) {
		lock (instance.ActionList) {
			instance.ActionList.Add (Act);
		}
	}
}
