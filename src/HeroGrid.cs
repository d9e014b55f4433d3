/*
 * Fills one hero entry with a HeroMaster's icon, name, description and cost, and forwards its
 * buttons: selecting passes the master to PreparePanel, and opening the deck asks the title screen
 * to show that hero's default cards.
 */
using UnityEngine;

public class HeroGrid : MonoBehaviour {

	public UnityEngine.UI.RawImage HeroImage;
	public UnityEngine.UI.Text LblName;
	public UnityEngine.UI.Text LblDesc;
	public UnityEngine.UI.Text LblCost;
	
	public HeroMaster ThisMaster;

	// Use this for initialization
	void Start () {
	}

	public void Init(HeroMaster Master)
	{
		ThisMaster = Master;
		Master.StartCoroutine(Master.SetIcon(HeroImage));
		LblName.text = Master.ThisName();
		LblDesc.text = Master.ThisDesc ();
		LblCost.text = Master.Data.Cost.ToString ();
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void OnClickSelect()
	{
		PreparePanel.instance.SelectHero(ThisMaster);
	}

	public void OnOpenDeck()
	{
		title.instance.OpenDefaultCards(ThisMaster);
	}
}
