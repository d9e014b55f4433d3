using UnityEngine;

public class MonsterIcon : MonoBehaviour {

	public EnemyMaster ThisMaster;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init(EnemyMaster Master){
		ThisMaster = Master;
		transform.localScale = Vector3.one;
		StartCoroutine(Master.SetIcon(GetComponentInChildren<UnityEngine.UI.RawImage>(),0.75f));
	}
	public void OnClick(){
		if(title.instance != null){
			title.instance.OpenMonsterInfo(ThisMaster);
		}
	}
}
