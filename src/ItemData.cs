using UnityEngine;

public class ItemData : MonoBehaviour {

	public string UniqueKey = Useful.GenerateKey ();

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}


}
