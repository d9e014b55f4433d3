using UnityEngine;

public class DialogFadeout : MonoBehaviour {

	RectTransform rect;

	// Use this for initialization
	void Start () {
		rect = this.GetComponent<RectTransform>();
		Startup = Time.realtimeSinceStartup;
	}
	float Startup;

	// Update is called once per frame
	void Update () {
		if(Time.realtimeSinceStartup > Startup + 3){
			rect.Translate (new Vector3(-1000f * 0.31f * Time.deltaTime,0,0));
		}
		if(Time.realtimeSinceStartup > Startup + 4){
			Destroy (this.gameObject);
		}
	}
}
