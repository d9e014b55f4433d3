/*
 * Drives one card widget: Init copies a CardData's icon, colour, name, paralysed flag and price
 * into the UI, and pointer events route into ClickEvent, whose effect depends on ThisType. Use
 * cards toggle Playing through BattleData, treasure cards keep one raised card among their
 * siblings, and add/remove cards forward to PreparePanel. Raising and lowering is iTween calling
 * MoveCard by name with a value from 0 to 10 over 0.3 s.
 */
using UnityEngine;

using UnityEngine.EventSystems;

public class Card : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{

	[Header("Data")]
	public CardData ThisCard;
	public bool ThisIsTreasure;

	[Header("Target GameObjects")]
	public GameObject Locked;
	public RectTransform CardInside;
	public UnityEngine.UI.Image BackImage;
	public UnityEngine.UI.RawImage IconImage;
	public UnityEngine.UI.Text CardName;
	public GameObject Disabled;
	public UnityEngine.UI.Text LblPrice;


	void Start () {
	}

	Vector2 LastMousePos;
	/// <summary>
	/// These two fields form a debounce: ClickEvent clears the flag and sets the deadline, and
	/// Update restores the flag once realtime passes it; a click at 5.00 s ignores further clicks
	/// until after 5.10 s.
	/// </summary>
	bool EnableMouseDown = true;
	float StartEnableMouseDown;

	void Update () {
		if(EnableMouseDown == false){
			if(Time.realtimeSinceStartup > StartEnableMouseDown){
				EnableMouseDown = true;
			}
		}
	}

	public Types ThisType;

	public void Init(CardData Data){
		ThisCard = Data;
		StartCoroutine(ThisCard.ThisMaster.SetIcon(IconImage));
		BackImage.color = ThisCard.ThisMaster.ThisCardColor();
		CardName.text = ThisCard.ThisMaster.Data.CardText;
		if(Disabled != null){
			Disabled.gameObject.SetActive(ThisCard.Paralyzed);
		}
		if(LblPrice != null){
			LblPrice.text = ThisCard.ThisMaster.Data.Price.ToString();
		}
	}

	public void ClickEvent(){
		
		if(EnableMouseDown == false) return;
		
		Debug.Log ("OnClick " + ThisCard.ThisMaster.ThisName());
		
		EnableMouseDown = false;
		
		if(ThisType == Types.USE_CARD){
			if (ThisCard.Paralyzed) {
				return;
			}
			if(ThisCard.Locked) return;
			// Only when BattleData accepts the selection does the card flip Playing and slide up
			// to 10 or back down to 0.
			if(BattleData.instance.SelectUseCard(ThisCard)){
				BattleData.instance.PlayPutCard();
				ThisCard.Playing = !ThisCard.Playing;
				if(ThisCard.Playing){
					iTween.ValueTo(gameObject,iTween.Hash("from",0,"to",10,"time",0.3f,"onupdate","MoveCard"));
				}else{
					iTween.ValueTo(gameObject,iTween.Hash("from",10,"to",0,"time",0.3f,"onupdate","MoveCard"));
				}


			}
		}else if(ThisType == Types.TREASURE){
			// The parent's children include this card itself, hence the check; every other sibling
			// is lowered and unmarked.
			foreach(Card t in gameObject.transform.parent.GetComponentsInChildren<Card>()){
				if(t != this){
					t.SetNoTreasure();
				}
			}
			// A first click only raises and marks the card; a second click on the raised card
			// commits it as the treasure.
			if(ThisIsTreasure){
				BattleData.instance.AddTreasure (ThisCard.ThisMaster);
			}else{
				ThisIsTreasure = true;
				iTween.ValueTo(gameObject,iTween.Hash("from",0,"to",10,"time",0.3f,"onupdate","MoveCard"));
			}
			
		}else if(ThisType == Types.ADD){
			
			PreparePanel.instance.AddCard(ThisCard);
			
		}else if(ThisType == Types.REMOVE){
			
			PreparePanel.instance.RemoveCard(ThisCard);
		}
		
		
		StartEnableMouseDown = Time.realtimeSinceStartup + 0.1f;
		
	}

	//他のところから強制選択する
	public void OnCardSelect (){
		ThisCard.Playing = true;
		iTween.ValueTo(gameObject,iTween.Hash("from",0,"to",10,"time",0.3f,"onupdate","MoveCard"));
	}
	public void OffCardSelect(){
		ThisCard.Playing = false;
		iTween.ValueTo(gameObject,iTween.Hash("from",10,"to",0,"time",0.3f,"onupdate","MoveCard"));
	}





	//カーソルが入ったときにやる
	public void OnPointerEnter(PointerEventData eventData)
	{
		switch(ThisType){
			case Types.USE_CARD:
				// Holding the left button while sliding over use cards selects each one in turn,
				// subject to the click debounce.
				if(Input.GetMouseButton(0)){
					ClickEvent ();
				}
				break;
				
			default:
				break;
		}
		if(BattleData.instance!=null){
			BattleData.instance.TipsText.text = "\"" + ThisCard.ThisMaster.ThisName() + "\" : " + ThisCard.ThisMaster.ThisDesc();
		}
		if(title.instance != null){
			title.instance.LblDictInfo.text = "\"" + ThisCard.ThisMaster.ThisName() + "\" : " + ThisCard.ThisMaster.ThisDesc();
		}
	}

	 //カーソルが出たときにやる
	public void OnPointerExit(PointerEventData eventData)
	{
		// Leaving a use card with the button held locks it near the bottom edge and unlocks it
		// higher up: on a 1000 px tall screen y ≤ 70 locks, y ≥ 280 unlocks, and anything between
		// does nothing.
		if(BattleData.instance != null && Input.GetMouseButton (0) && ThisType == Types.USE_CARD && BattleData.instance.Controllable){
			if(eventData.position.y <= Screen.height * 0.07f) SetLockCard();
			if(eventData.position.y >= Screen.height * 0.28f) SetUnLockCard();

		}
	}


	void SetLockCard(){
		Locked.SetActive(true);
		if(ThisCard.Playing){
			OffCardSelect ();
		}
		BattleData.instance.PlayPutCard();
		ThisCard.Locked = true;
		D.L ("Lock");
	}
	void SetUnLockCard(){
		Locked.SetActive(false);
		BattleData.instance.PlayPutCard();
		ThisCard.Locked = false;
		D.L ("Unlock");
	}


	public void OnPointerDown(PointerEventData eventData)
	{
		
	}

	//クリックしたときの関数
	public void OnPointerClick(PointerEventData eventData)
	{
		switch(ThisType){
			case Types.TREASURE:
			case Types.ADD:
			case Types.REMOVE:
				ClickEvent ();
				break;
		}

	}



	//縦軸の動きをジワリさせるための関数
	public void MoveCard(float value){
		CardInside.anchoredPosition = new Vector2(CardInside.anchoredPosition.x ,value);
	}

	public void SetNoTreasure(){
		ThisIsTreasure = false;
		MoveCard(0);
	}




	public enum Types{ USE_CARD, TREASURE, NONE, ADD, REMOVE }

}
