using UnityEngine;

public class DestroyWhenPlatform : MonoBehaviour {

	public RuntimePlatform[] DestroyTargets;

	// Use this for initialization
	void Start () {

		foreach(RuntimePlatform DT in DestroyTargets){
			Debug.Log (DT.ToString());
			if(Application.platform == DT){
				Destroy (this.gameObject);
			}
		}
		Debug.Log (Application.platform.ToString());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
