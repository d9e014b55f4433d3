using UnityEngine;

public class TitleEventListener : MonoBehaviour {

	//タイトルのスクリプトのイベント名（複数）
	public string[] EventName;


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void OnClickEvent()
	{

		foreach(string Event in EventName){
			title.instance.SendMessage(Event);
		}
		
	}
}
