/*
 * Wraps one card's master record, which the master loader fills from JSON, and derives display
 * values from it. Name and description come in the language GameData.IsJp picks, a tint comes from
 * Type and its flag fields, and a flag reports a delayed effect. SetIcon is a coroutine that
 * downloads the icon once per component and reuses the cached texture afterwards.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// カードマスタ
/// </summary>
public class CardMaster : MonoBehaviour {

    public StoredData Data;
    [System.Serializable]
    public struct StoredData
    {
        public string id;
        public int Rarity;
        public int Type;
        public string Name;
        public string Desc;
        public string Name_en;
        public string Desc_en;
        public string CardText;
        public string Image;
        public int Order;
		public int CanBuy;
		public int BuyCount;
		public int Price;
		public int InHand;
		public int OnceOnly;
		public int ForceToUse;
		public int DelayEffect;
    }

    private Texture LoadedIconTexture;

	public string ThisName(){
		return GameData.IsJp () ? Data.Name : Data.Name_en;
	}

	public string ThisDesc(){
		return GameData.IsJp () ? Data.Desc : Data.Desc_en;
	}

	public Color ThisCardColor(){
		// For Type 1, ForceToUse is checked before OnceOnly, so a card with both flags gets the
		// yellow tint. Types -1 and 0 and any unlisted value fall back to white.
		switch( this.Data.Type ){
		case -1 :
			return Color.white;
		case 0 :
			return Color.white;
		case 1:
			if (this.Data.ForceToUse != 0) {
				return new Color (1f, 1f, .5f);
			} else if (this.Data.OnceOnly != 0) {
				return new Color (1f, .5f, 1f);
			} else {
				return new Color (0.5f,1f,1f);
			}
		case 2:
			if (this.Data.InHand != 0) {
				return new Color (0.5f, 1f, 0.5f);
			} else {
				return new Color (0.5f, 0.5f, 0.5f);
			}
		case 3:
			return new Color(1f,0.5f,0.5f);
		default:
			return Color.white;
		}
	}

	public bool DelayCard(){
		return ( this.Data.DelayEffect!=0 );
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public IEnumerator SetIcon( UnityEngine.UI.RawImage Target ){
		yield return null;
		if( LoadedIconTexture == null ){
			WWW w = new WWW( "http://cdn.example/assets/icons/" + Data.Image );
			yield return w;
			LoadedIconTexture = w.texture;
		}
		Target.texture = LoadedIconTexture;
		// Point filtering is set on the shared cached texture, so it applies to every image that
		// shows this icon.
		Target.texture.filterMode = FilterMode.Point;
	}
}
