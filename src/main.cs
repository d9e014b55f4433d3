/*
 * Main scene controller: returns to the init scene when game data is absent, clears local
 * notifications on start and on resume, and on pause schedules one reminder an hour later naming
 * the current floor in Japanese or English. The help button is shown only when ads are enabled.
 */
using UnityEngine;

public class main : MonoBehaviour {

	[Header("Prefabs")]
	public GameObject DialogPrefab;
	[Header("Target GameObjects")]
	public GameObject DialogTarget;

	public GameObject BtnHelp;

	void Awake(){
		if(GameData.instance == null){
			Application.LoadLevelAsync("init");
			return;
		}
	}

	// Use this for initialization
	void Start () {

		LocalPushHelper.RemoveAllLocalNotifications();
		BtnHelp.SetActive(GameData.AdEnable());
		
	}
	void OnApplicationPause(bool pause){
		if(pause){
			LocalPushHelper.RemoveAllLocalNotifications();
			LocalPushHelper.AddLocalNotification((GameData.IsJp() ? BattleData.instance.Floor + "Fで冒険が中断されています。続きをプレイされてみてはいかがでしょうか。" : "Your adventure is pausing at " + BattleData.instance.Floor + "F. Would you like to continue challenging?"), 3600);

		}else{
			LocalPushHelper.RemoveAllLocalNotifications();
		}
		
	}

	// Update is called once per frame
	void Update () {
	}

	

	/// <summary>
	/// Web players open the help page through a browser window call, while the editor, iOS and
	/// Android use Application.OpenURL.
	/// </summary>
	public void OpenHelp(){
		string url = "https://docs.google.com/document/d/YOUR_HELP_DOCUMENT_ID/pub";

		// Any other platform matches no case, so nothing is opened.
		switch(Application.platform){
		case RuntimePlatform.OSXWebPlayer:
		case RuntimePlatform.WindowsWebPlayer:
			Application.ExternalCall ("window.open('" + url + "')");
			break;

		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
			Application.OpenURL(url);
			break;
		}
	}
}
