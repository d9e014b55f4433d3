/*
 * Holds one enemy's master record and answers gameplay questions about it: its localized name and
 * description, the cards named by its two capture ids, whether each of its three attack slots is
 * magic, and whether its Ability list contains a keyword. Capture lookups go through
 * Masters.instance, so they resolve only after the card master has loaded. SetIcon hides the
 * target, downloads the sprite on first use, caches it on this component, then shows it mirrored
 * and scaled.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// エネミーマスタ
/// </summary>
public class EnemyMaster : MonoBehaviour {

    public StoredData Data;
    [System.Serializable]
    public struct StoredData
    {
        public string id;
        public int Rank;
        public string Name;
        public string Desc;
        public string Name_en;
        public string Desc_en;
        public string Image;
        public string Ability;
        public int HP;
        public int Guard;
        public int Dmg1;
        public int Dmg2;
        public int Dmg3;
		public int Turn1;
		public int Turn2;
		public int Turn3;
        public string Add1;
        public string Add2;
        public string Add3;
        public int Val1;
        public int Val2;
        public int Val3;
        public int Magic1;
        public int Magic2;
        public int Magic3;
        public string Capture;
        public string Capture2;
        public int Scale;
        public int BGMNo;
        public int EnemyRange;
        public string AndroidAchive;
        public string iOSAchive;
    }

    private Texture2D LoadedIconTexture;

	public string ThisName(){
		return GameData.IsJp () ? Data.Name : Data.Name_en;
	}

	public string ThisDesc(){
		return GameData.IsJp () ? Data.Desc : Data.Desc_en;
	}

    public CardMaster CaptureItem()
    {
        // Returns null when Capture matches no card id, because CardByID ends in FirstOrDefault.
        return Masters.instance.CardByID(Data.Capture);
    }

    public CardMaster CaptureItem2()
    {
        return Masters.instance.CardByID(Data.Capture2);
    }

    public bool IsMagic(int i)
    {
        // Slots are numbered 1 to 3, and any other index counts as not magic.
        switch (i)
        {
            case 1:
                return (Data.Magic1 != 0);
            case 2:
                return (Data.Magic2 != 0);
            case 3:
                return (Data.Magic3 != 0);
            default:
                return false;
        }
    }

    public bool IsFirstStrike()
    {
        return ContainAbilityKey("FirstStrike");
    }

    public bool IsReflectMagic()
    {
        return ContainAbilityKey("Reflect");
    }

    public bool HasMagicGuard()
    {
        return ContainAbilityKey("MagicGuard");
    }

    public bool HasMelt()
    {
        return ContainAbilityKey("Melt");
    }

    public bool HasDamageLimit()
    {
        return ContainAbilityKey("DamageLimit");
    }

    public bool HasSticky()
    {
        return ContainAbilityKey("Sticky");
    }

    public bool HasErosion()
    {
        return ContainAbilityKey("Erosion");
    }

    public bool ContainAbilityKey(string key)
    {
        // Matching is exact per comma-separated token. "FirstStrike,Melt" matches Melt, but
        // "FirstStrike, Melt" does not, because the leading space stays in the token.
        var array = Data.Ability.Split(',');
        return array.Contains(key);
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public IEnumerator SetIcon( UnityEngine.UI.RawImage Target , float Scale )
    {
        Target.texture = null;
        // The image stays fully transparent until the texture is ready, so no stale picture shows
        // during the download.
        Target.color = new Color(1f, 1f, 1f, 0f);
        yield return null;
        if( LoadedIconTexture == null ){
			WWW w = new WWW( "http://cdn.example/assets/monsters/" + Data.Image );
			yield return w;
			LoadedIconTexture = w.texture;
		}
		Target.texture = LoadedIconTexture;
        Target.SetNativeSize();
        Target.color = new Color(1f, 1f, 1f, 1f);
        // The negative X scale mirrors the sprite horizontally. With Scale 1 the result is (-1.5,
        // 1.5, 1), and it is applied after SetNativeSize, so it multiplies the texture's pixel
        // size.
        Target.transform.localScale = new Vector3(-1.5f* Scale, 1.5f* Scale, 1f);
	}
}
