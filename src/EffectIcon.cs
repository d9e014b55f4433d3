/*
 * Shows a CardMaster's icon on this object's RawImage and, while the pointer is over it, replaces
 * the battle tips text with the master's quoted name and description, restoring BattleData's
 * current tooltip on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EffectIcon : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
	
	public CardMaster ThisMaster;

	void Start () {
	}
	
	void Update () {
	}

	public void Init(CardMaster Master){
		ThisMaster = Master;
		StartCoroutine(ThisMaster.SetIcon(GetComponent<UnityEngine.UI.RawImage>()));
	}

	public void OnPointerEnter(PointerEventData e){
		BattleData.instance.TipsText.text = "\"" + ThisMaster.ThisName () + "\" : " + ThisMaster.ThisDesc();
	}
	public void OnPointerExit(PointerEventData e){
		BattleData.instance.TipsText.text = BattleData.instance.CurrentTooltip ();
	}
}
