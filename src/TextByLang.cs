using UnityEngine;

public class TextByLang : MonoBehaviour {

	[Multiline]
	public string BodyJp;

	[Multiline]
	public string BodyEn;

	// Use this for initialization
	void Start () {
	}
	void OnEnable(){
		GetComponent<UnityEngine.UI.Text>().text = GameData.IsJp() ? BodyJp : BodyEn;

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
