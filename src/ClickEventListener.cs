/*
 * Calls the public parameterless method named TargetEventName on TargetObjectClass by reflection
 * when ClickEvent runs.
 */
using UnityEngine;

public class ClickEventListener : MonoBehaviour {

	public object TargetObjectClass;
	public string TargetEventName;

	void Start () {
	}

	void Update () {
	}

	public void ClickEvent(){
		TargetObjectClass.GetType().GetMethod(TargetEventName).Invoke(TargetObjectClass, null);
	}

}
