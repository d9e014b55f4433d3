// Stand-in for the iTween plugin: ValueTo sends linear values from "from" to "to" to the "onupdate" method.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeOutBounce }

	float from, to, time, delay, elapsed;
	string onupdate;

	public static Hashtable Hash(params object[] args) {
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i]] = args[i + 1];
		return h;
	}

	// The ease key ("easetype") is accepted and ignored: the values are always linear.
	public static void ValueTo(GameObject target, Hashtable args) {
		var t = target.AddComponent<iTween>();
		t.from = Convert.ToSingle(args["from"]);
		t.to = Convert.ToSingle(args["to"]);
		t.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 0f;
		t.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		t.onupdate = (string)args["onupdate"];
	}

	void Update() {
		elapsed += Time.deltaTime;
		if (elapsed < delay)
			return;
		float p = time > 0f ? (elapsed - delay) / time : 1f;
		if (p >= 1f) {
			gameObject.SendMessage(onupdate, to);
			Destroy(this);
		} else {
			gameObject.SendMessage(onupdate, from + (to - from) * p);
		}
	}
}
