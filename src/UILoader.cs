/*
 * Opens a UI prefab under this object while the title screen's loading overlay is shown: the first
 * Open loads PrefabPath asynchronously from Resources, polling every 0.1 s, and caches it, while
 * later Opens reuse the cache. Each Open adds a fresh instance at zero position and size delta,
 * runs the optional callback, then hides the overlay.
 */
using UnityEngine;
using System.Collections;

public class UILoader : MonoBehaviour {

	public string PrefabPath;
	GameObject LoadedPrefab;
	System.Action LoadedFunction;
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void Open(System.Action LF = null)
	{
		title.instance.NowLoadingScreen.SetActive(true);
		LoadedFunction = LF;
		if(!LoadedPrefab){
			StartCoroutine(FirstLoad());
		}else{
			SetGO ();
		}
	}

	IEnumerator FirstLoad()
	{
		ResourceRequest rr = Resources.LoadAsync<GameObject>(PrefabPath);

		while(!rr.isDone){
			yield return new WaitForSeconds(0.1f);
		}

		
		LoadedPrefab = rr.asset as GameObject;
		SetGO ();

	}

	void SetGO()
	{
		GameObject ins = Useful.AddNewUI(LoadedPrefab,transform);
		RectTransform rect = ins.GetComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(0,0);
		rect.sizeDelta = new Vector2(0,0);
		if(LoadedFunction != null) LoadedFunction();
		title.instance.NowLoadingScreen.SetActive(false);

	}
}
