using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class GameData : MonoBehaviour {

	// Static
	public static GameData instance;

	// Property
	public string Version = string.Empty;
	public bool Prepare;
	public bool DebugMode;
    public bool iOSGameCenterLogin;
	public SystemLanguage Lang;

	// Master Server Data
	public Dictionary<string,string> ServerData = new Dictionary<string, string>();

	void Awake(){
		Lang = Application.systemLanguage;

		instance = this;
		DontDestroyOnLoad ( gameObject );
	}

	// Use this for initialization
	void Start () {
		LoadUser ();

		#if UNITY_ANDROID
        // GooglePlay Game Service
		GooglePlayGames.PlayGamesPlatform.Activate();
		Social.localUser.Authenticate( ProcessAuth );
        #endif
	}

    private void ProcessAuth(bool auth)
    {
        iOSGameCenterLogin = auth;
    }

    public void ShowRanking()
    {
        Social.ShowLeaderboardUI();
    }

    public void ReportScore( DungeonMaster dungeon , int score )
    {
        if( dungeon.Data.AndroidLeader != string.Empty ){
            Social.ReportScore( score, dungeon.Data.AndroidLeader, (bool success) => {});
        }
    }

	private void LoadUser(){
		UserData.instance.Reset ();
		string _UserData = Useful.LoadJson(UserData.SAVEPATH);
		if (_UserData != null) {
			UserData.instance.Data = JsonMapper.ToObject<UserData.StoredData> (_UserData);
		}
		UserData.instance.Init ();	// 足りない項目を埋める

		StartCoroutine (LoadServerJson ());
	}

	IEnumerator LoadServerJson(){
		WWW w = new WWW ("http://cdn.example/ddd-rpg/data/Server.dat");
		yield return w;
		if (w.isDone && string.IsNullOrEmpty (w.error)) {
			ServerData = JsonMapper.ToObject<Dictionary<string,string>> (w.text);
		}
		if (ServerData != null && ServerData.ContainsKey ("AdEnable")) {
			Debug.Log (ServerData ["AdEnable"]);
		}
		Prepare = true;
	}

	public static bool AdEnable(){
		if( instance == null ) return false;
		if (instance.ServerData == null)
			return false;
		if (!instance.ServerData.ContainsKey ("AdEnable"))
			return false;

		return (instance.ServerData ["AdEnable"] != "false");
	}
	public static bool LinkEnable(){
		if( instance == null ) return false;
		if (instance.ServerData == null)
			return false;
		if (!instance.ServerData.ContainsKey ("LinkEnable"))
			return false;

		return (instance.ServerData ["LinkEnable"] != "false");
	}
	public static string BannerImg(){
		if( instance == null ) return string.Empty;
		if (instance.ServerData == null)
			return string.Empty;
		if (!instance.ServerData.ContainsKey ("BannerImg"))
			return string.Empty;

		return instance.ServerData ["BannerImg"];
	}
	public static string URLLink(){
		if( instance == null ) return string.Empty;
		if (instance.ServerData == null)
			return string.Empty;
		if (!instance.ServerData.ContainsKey ("URLLink"))
			return string.Empty;

		return instance.ServerData ["URLLink"];
	}

	public void SaveUser(){
		Useful.SaveJson (UserData.SAVEPATH, UserData.instance.Data);
	}

	public void DeleteUser(){
		Useful.DeleteSave (UserData.SAVEPATH);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public static bool IsJp () {
		if (instance != null) {
			return (instance.Lang == SystemLanguage.Japanese);
		} else {
			return (Application.systemLanguage == SystemLanguage.Japanese);
		}
	}
}
