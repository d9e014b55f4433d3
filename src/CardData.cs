using UnityEngine;

/// <summary>
/// カードデータクラス（現在デッキを構成しているカード）
/// </summary>
public class CardData : MonoBehaviour {

	public CardMaster ThisMaster;

	public bool Paralyzed;
	public bool Playing;
	public bool Locked;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init( CardMaster Master ){
		ThisMaster = Master;
	}
}
