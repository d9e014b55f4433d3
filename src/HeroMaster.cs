/*
 * Holds one playable hero's master record and turns its id fields into card masters through
 * Masters.instance: a starting deck, a shape-shift card and a friend-gift card. SetIcon hides the
 * target, downloads the hero's sprite once per component, then shows it at native size scaled by
 * 1.5.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ヒーローマスタ
/// </summary>
public class HeroMaster : MonoBehaviour {

    public StoredData Data;
    [System.Serializable]
    public struct StoredData
    {
        public string id;
        public string Name;
        public string Desc;
        public string Name_en;
        public string Desc_en;
        public string Image;
        public int Cost;
        public string ShapeShifter;
        public string FriendGift;
        public string DefaultCards;
    }

    private Texture2D LoadedIconTexture;

	public string ThisName(){
		return GameData.IsJp () ? Data.Name : Data.Name_en;
	}

	public string ThisDesc(){
		return GameData.IsJp () ? Data.Desc : Data.Desc_en;
	}

	public List<CardMaster> DefaultCards(){
		List<CardMaster> list = new List<CardMaster> ();
		// DefaultCards is a comma-separated id list. A repeated id adds the same card twice, and
		// an unknown id adds a null entry.
		string[] ids = Data.DefaultCards.Split(',');
        // Each id gets a random key from 0 to 98, so the deck order changes on each call. Ids with
        // equal keys keep their listed order because OrderBy is stable.
        ids = ids.OrderBy((string id) => Random.Range(0, 99)).ToArray();
        foreach ( string id in ids ) {
			CardMaster c = Masters.instance.CardByID (id);
			list.Add (c);
		}
		return list;
	}

    public CardMaster ShapeShiftCard()
    {
        return Masters.instance.CardByID(Data.ShapeShifter);
    }

    public CardMaster FriendGiftCard()
    {
        return Masters.instance.CardByID(Data.FriendGift);
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
    public IEnumerator SetIcon( UnityEngine.UI.RawImage Target )
    {
        Target.texture = null;
        Target.color = new Color(0f, 0f, 0f, 0f);
        yield return null;
        if(LoadedIconTexture==null){
            Debug.Log("HeroMaster SetIcon Get WWW");
            WWW w = new WWW( "http://cdn.example/assets/monsters/" + Data.Image );
            yield return w;
            Debug.Log("HeroMaster SetIcon Finish WWW");
            LoadedIconTexture = w.texture;
        }
        Debug.Log("HeroMaster Setting Icon");
        Target.texture = LoadedIconTexture;
        Target.SetNativeSize();
        Target.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        Target.color = new Color(1f, 1f, 1f, 1f);
    }
}
