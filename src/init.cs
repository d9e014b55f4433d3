/*
 * Boot scene: turns vsync off, caps the frame rate at 30, starts analytics and ads, then polls
 * each frame until game data and masters are ready and loads "main" if a battle save exists,
 * otherwise NextScene, just once.
 */
using UnityEngine;

public class init : MonoBehaviour {

	public string NextScene;

	// Use this for initialization
	void Start () {
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 30;
		UnityEngine.Cloud.Analytics.UnityAnalytics.StartSDK("YOUR_ANALYTICS_PROJECT_ID");
		UnityEngine.Advertisements.Advertisement.Initialize("YOUR_ADS_GAME_ID",false);
	}
	bool MovingToNext;
	// Update is called once per frame
	void Update () {
		if(GameData.instance.Prepare && Masters.instance.Loaded && !MovingToNext){
			MovingToNext = true;
			D.L("go to next scene {0}", new object[] { NextScene });
			if(Useful.ExistSave("battle")){

				Application.LoadLevel ("main");
			}else{
				Application.LoadLevel(NextScene);
			}

		}
	}
}
