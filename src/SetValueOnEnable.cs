/*
 * Refreshes a UI Text with the player's gold or the current dungeon's name every time the object
 * is enabled, picking the value by the inspector-chosen ObjectType.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetValueOnEnable : MonoBehaviour {

	public Text tx;
	public ObjectType ThisType = new ObjectType();

	public enum ObjectType
	{
		USER_GOLD,
		DUNGEON_NAME,
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable()
	{
		init();
	}

	void init()
	{
		tx = GetComponent<Text>();

		switch(ThisType)
		{
		case ObjectType.USER_GOLD: 
			// "N0" adds group separators and no decimals, so 12345 shows as "12,345" under an
			// English-style culture.
			tx.text = UserData.instance.Data.Gold.ToString("N0");
			break;
		case ObjectType.DUNGEON_NAME: 
			tx.text = BattleData.instance.ThisDungeon.ThisName();
			break;
		}
	}
}
