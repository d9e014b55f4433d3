/*
 * Floats a pop-up text upward and removes it: iTween drives PositionMove linearly from 0 to 100
 * over one second, pinning x to 0, and a coroutine destroys the object after that same second.
 */
using UnityEngine;
using System.Collections;

public class PopText : MonoBehaviour {

	public RectTransform rectra;

	// Use this for initialization
	void Start () {
		rectra = GetComponent<RectTransform>();

		iTween.ValueTo(gameObject,iTween.Hash("from",0,"to",100,"easetype",iTween.EaseType.linear,"time",1,"onupdate","PositionMove"));
		StartCoroutine (WaitForEnd());
	}

	IEnumerator WaitForEnd(){
		yield return new WaitForSeconds (1f);
		Destroy (this.gameObject);
	}

	// Update is called once per frame
	void Update () {
	}

	void PositionMove(float value)
	{
		rectra.anchoredPosition = new Vector2(0,value);
	}

}
