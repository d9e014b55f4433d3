using UnityEngine;

public class ClickEventListener : MonoBehaviour {

	public object TargetObjectClass;
	public string TargetEventName;

	void Start () {
	}

	void Update () {
	}

	public void ClickEvent(){
	}

}
