/*
 * Loads the four master tables from JSON text assets at startup and serves them as the lookup hub
 * for the rest of the game. Each table is loaded by its own coroutine, which builds one child
 * GameObject per record and then gathers those components into its array. A shared counter sets
 * Loaded once all four have reported, so callers should wait for Loaded before using any lookup.
 * Beyond id lookups, it picks floor enemies from rank rules and rolls card drops whose rarities
 * rise with certain cards the player holds or has played.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// マスタデータ管理
/// </summary>
public class Masters : MonoBehaviour {

	/// <summary>
	/// Set in Awake to the most recent instance, and kept across scene loads by DontDestroyOnLoad.
	/// </summary>
	public static Masters instance;

	// データロード終わった？
	public bool Loaded;
	// データ数
	private const int LoadMax = 4;
	// Load進捗
	private int LoadFinish = 0;

    [Header("Master List")]
    public CardMaster[] Cards;
    public EnemyMaster[] Enemys;
    public HeroMaster[] Heros;
    public DungeonMaster[] Dungeons;

	void Awake(){
		instance = this;
		DontDestroyOnLoad( gameObject );
	}

	// Use this for initialization
	void Start () {
		Init ();
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// The four coroutines run side by side and may finish in any order. Each one calls EndLoad
	/// once, and LoadMax must equal this count for Loaded to become true.
	/// </summary>
	void Init(){
		StartCoroutine ( LoadCardMaster () );
		StartCoroutine ( LoadEnemyMaster () );
		StartCoroutine ( LoadHeroMaster () );
		StartCoroutine ( LoadDungeonMaster () );
	}

	IEnumerator LoadCardMaster(){
		ResourceRequest req = Resources.LoadAsync<TextAsset>("Data/Card");
		// Polls once per frame until the asynchronous load completes. The same wait, parse and
		// instantiate steps repeat in each loader below.
		while( !req.isDone ){
			yield return null;
		}
		string json = (req.asset as TextAsset).text;
		CardMaster.StoredData[] Datas = JsonMapper.ToObject<CardMaster.StoredData[]> (json);
		foreach (CardMaster.StoredData Data in Datas) {
			GameObject obj = new GameObject ();
			CardMaster Master = obj.AddComponent<CardMaster> ();
			Master.Data = Data;
			obj.transform.parent = this.transform;
			obj.name = "CardMaster-" + Master.Data.id;
		}
		// Only CardMaster components are collected, so the other loaders' children under the same
		// parent stay out of this array.
		Cards = this.GetComponentsInChildren<CardMaster> ();
		EndLoad ();
	}

	IEnumerator LoadEnemyMaster(){
		ResourceRequest req = Resources.LoadAsync<TextAsset>("Data/Enemy");
		while( !req.isDone ){
			yield return null;
		}
		string json = (req.asset as TextAsset).text;
		EnemyMaster.StoredData[] Datas = JsonMapper.ToObject<EnemyMaster.StoredData[]> (json);
		foreach (EnemyMaster.StoredData Data in Datas) {
			GameObject obj = new GameObject ();
			EnemyMaster Master = obj.AddComponent<EnemyMaster> ();
			Master.Data = Data;
			obj.transform.parent = this.transform;
			obj.name = "EnemyMaster-" + Master.Data.id;
		}
		Enemys = this.GetComponentsInChildren<EnemyMaster> ();
		EndLoad ();
	}

	IEnumerator LoadHeroMaster(){
		ResourceRequest req = Resources.LoadAsync<TextAsset>("Data/Hero");
		while( !req.isDone ){
			yield return null;
		}
		string json = (req.asset as TextAsset).text;
		HeroMaster.StoredData[] Datas = JsonMapper.ToObject<HeroMaster.StoredData[]> (json);
		foreach (HeroMaster.StoredData Data in Datas) {
			GameObject obj = new GameObject ();
			HeroMaster Master = obj.AddComponent<HeroMaster> ();
			Master.Data = Data;
			obj.transform.parent = this.transform;
			obj.name = "HeroMaster-" + Master.Data.id;
		}
		Heros = this.GetComponentsInChildren<HeroMaster> ();
		EndLoad ();
	}

	IEnumerator LoadDungeonMaster(){
		ResourceRequest req = Resources.LoadAsync<TextAsset>("Data/Dungeon");
		while( !req.isDone ){
			yield return null;
		}
		string json = (req.asset as TextAsset).text;
		DungeonMaster.StoredData[] Datas = JsonMapper.ToObject<DungeonMaster.StoredData[]> (json);
		foreach (DungeonMaster.StoredData Data in Datas) {
			GameObject obj = new GameObject ();
			DungeonMaster Master = obj.AddComponent<DungeonMaster> ();
			Master.Data = Data;
			obj.transform.parent = this.transform;
			obj.name = "DungeonMaster-" + Master.Data.id;
		}
		Dungeons = this.GetComponentsInChildren<DungeonMaster> ();
		EndLoad ();
	}

	void EndLoad(){
		LoadFinish++;
		// For example, after three loaders LoadFinish is 3 and Loaded stays false, and the fourth
		// call sets it.
		if (LoadFinish >= LoadMax) {
			Loaded = true;
		}
	}

	public CardMaster CardByID( string id ){
        // Linear search by id. It returns null when nothing matches and the first match when ids
        // repeat.
        return Cards.Where((CardMaster m) => { return m.Data.id == id; }).FirstOrDefault();
	}

	public CardMaster TrapCard(){
        // Picks a random card among those with Type 3 and OnceOnly 1, or null if there are none.
        return Cards.Where( (CardMaster m) => { return (m.Data.Type == 3 && m.Data.OnceOnly == 1); }).OrderBy((CardMaster m) => { return Random.Range(0, 100); }).FirstOrDefault();
	}

    public HeroMaster HeroByID(string id)
    {
        return Heros.Where((HeroMaster m) => { return m.Data.id == id; }).FirstOrDefault();
    }

    public EnemyMaster EnemyByID(string id)
    {
        return Enemys.Where((EnemyMaster m) => { return m.Data.id == id; }).FirstOrDefault();
    }

    public DungeonMaster DungeonByID(string id)
    {
        return Dungeons.Where((DungeonMaster m) => { return m.Data.id == id; }).FirstOrDefault();
    }

	public DungeonMaster DungeonByName( string name ){
		// Matches the name and description joined in the current language, so the key for the same
		// dungeon changes with the language.
		return Dungeons.Where((DungeonMaster m) => { return m.ThisName()+m.ThisDesc() == name; }).FirstOrDefault();
	}

    public EnemyMaster EnemyByFloor(int ThisFloor,int Seed=0 , int range=0 , int enemyrange=0)
    {
        // An enemyrange of 99 hands selection to the boss-dungeon rules, and range is ignored.
        if (enemyrange == 99) {
			return EnemyByFloorBossDungeon (ThisFloor, Seed);
		}

        // Floors wrap every 100, and a multiple of 100 maps to 100. Floor 250 becomes 50, and
        // floor 200 becomes 100.
        int ModFloor = ThisFloor % 100;
        if (ModFloor == 0) ModFloor = 100;  // 割り切れたら最大

        // Only the ordering among candidates uses this seeded generator. The normal-floor rank
        // roll below uses Unity's global Random.
        System.Random r = new System.Random(Seed + ThisFloor);

        // Every tenth wrapped floor is a boss floor whose rank is the floor plus 100, and
        // EnemyRange must match exactly. Floor 30, for example, looks for rank 130.
        if ( ModFloor % 10 == 0 )
        {
            // Boss
            int ThisRank = ModFloor + 100;
            return Enemys.Where((EnemyMaster m) => { return m.Data.Rank == ThisRank && m.Data.EnemyRange == enemyrange; }).OrderBy((EnemyMaster m) => { return r.Next(0, 99); }).FirstOrDefault();
        }
        else
        {
            // Normal
            int ThisRank = Mathf.Min(Mathf.RoundToInt(ModFloor / 10), 10);
            // Integer Random.Range excludes its upper bound, so the rank falls between one below
            // the base and the base plus range. Floor 45 gives base 4 and, with range 0, a roll of
            // 3, 4 or 5.
            ThisRank = Random.Range(ThisRank - 1, ThisRank + 2 + range);
            ThisRank = Mathf.Max(1, ThisRank);
            ThisRank = Useful.IntRange(1, ThisRank, 10);

            // Enemies with EnemyRange 0 can appear in any range, and the rest appear only when
            // their EnemyRange equals enemyrange. Returns null when no enemy has the rolled rank.
            return Enemys.Where((EnemyMaster m) => { return (m.Data.Rank == ThisRank) && (enemyrange==m.Data.EnemyRange || m.Data.EnemyRange==0); }).OrderBy((EnemyMaster m) => { return r.Next(0, 99); }).FirstOrDefault();
        }
    }

    public EnemyMaster EnemyByFloorBossDungeon(int ThisFloor, int Seed = 0)
    {
        int ModFloor = ThisFloor % 100;
        if (ModFloor == 0) ModFloor = 100;  // 割り切れたら最大

        System.Random r = new System.Random(Seed + ThisFloor);

		// 最終ボスは固定
		if (ModFloor % 100 == 0) {
			// Floor 100 of each cycle always returns this fixed enemy id, found through EnemyByID.
			return EnemyByID ("E0000161");
		}

		{
			// これ以外は100階以上のボスから均等に選出
			int ThisRank = Mathf.CeilToInt (ModFloor / 10f)*10 + 100;

			return Enemys.Where ((EnemyMaster m) => {
				return (m.Data.Rank == ThisRank);
			}).OrderBy ((EnemyMaster m) => {
				return r.Next (0, 99);
			}).FirstOrDefault ();
		}
    }

    public List<CardMaster> DropCards(int ThisFloor, int BGMNo=1)
    {
		List<CardMaster> list = new List<CardMaster> ();
		// Six drop slots get one card each. The default rarities are 0, 0, 1, 1, then 1 or 2, then
		// 2 or 3, and each of the last two keeps its lower value about 75 percent of the time.
		int[] rare = { 0, 0, 1, 1, UnityEngine.Random.Range (0, 100) < 75 ? 1 : 2, UnityEngine.Random.Range (0, 99) < 75 ? 2 : 3 };
		
		bool OverKill = false;
		// Any of these conditions on the player's battler sets every slot to rarity 3 or 4 and
		// overrides the floor rules.
		if (BattleData.instance.PlayerBattler.CountNowPlayed ("C5000018") > 0) OverKill = true;				// ミミックケリ
		if (BattleData.instance.PlayerBattler.CountHands ("C1200020") > 0) OverKill = true;					// たからばこ
		if (BattleData.instance.PlayerBattler.CountNowPlayed ("C3000047") > 0 &&
			BattleData.instance.PlayerBattler.CountNowPlayed ("C3000048") > 0 ) OverKill = true;				// きょうのうんせい

		if (OverKill) {
			rare = new int[] {
				3, 3, 3, 4, 4, 4
			};
		} else {
			// This check comes before the ten-floor check, so floors divisible by 50 or BGMNo 3
			// use this table. Floor 100 therefore takes this branch, not the next one.
			if (ThisFloor % 50 == 0 || (BGMNo!=0 && BGMNo==3)) {
				rare = new int[] {
					2, 2, 3, 3, 0, 4
				};
				rare[4] = UnityEngine.Random.Range (0, 100) < 75 ? 3 : 4;
			} else if (ThisFloor % 10 == 0 || (BGMNo!=0 && BGMNo==2)) {
				rare = new int[] {
					1, 1, 2, 2, 0, 0
				};
				rare[4] = UnityEngine.Random.Range (0, 100) < 75 ? 2 : 3;
				rare[5] = UnityEngine.Random.Range (0, 99) < 75 ? 3 : 4;
			}
		}

		// CALO counts copies of these cards in hand or in play and raises only the last two slots.
		// Present raises the last four slots. Each result passes through Useful.IntRange with
		// bounds 0 and 4.
		int CALO = BattleData.instance.PlayerBattler.CountHands ("C3000033") + BattleData.instance.PlayerBattler.CountNowPlayed ("C1000022") + BattleData.instance.PlayerBattler.CountNowPlayed ("C2000038");
		int Present = BattleData.instance.PlayerBattler.CountHands ("C4000037");
		if (CALO > 0) {
			rare [4] = Useful.IntRange (0, rare [4] + CALO, 4);
			rare [5] = Useful.IntRange (0, rare [5] + CALO, 4);
		}
		if (Present > 0) {
			rare [2] = Useful.IntRange (0, rare [2] + Present, 4);
			rare [3] = Useful.IntRange (0, rare [3] + Present, 4);
			rare [4] = Useful.IntRange (0, rare [4] + Present, 4);
			rare [5] = Useful.IntRange (0, rare [5] + Present, 4);
		}
		
		// A rarity with no cards yields a null entry, so the list always has six elements, which
		// may include nulls or repeated cards.
		foreach (int rarity in rare) {
			list.Add ( 
				Cards.Where ((CardMaster m) => { return m.Data.Rarity == rarity; })
				.OrderBy ((CardMaster m) => { return UnityEngine.Random.Range(0, 99); })
				.FirstOrDefault ()
			);
		}
		return list;
    }

	// 購入可能リストを取得
	public List<CardMaster> BuyableCards(){
		List<CardMaster> list = Cards.Where ((CardMaster m) => {
			return (m.Data.CanBuy == 1);
		}).ToList();
		return list;
	}

	public List<CardMaster> StockBuyableCards( List<string> SelectedList ){
		List<CardMaster> list = Cards.Where ((CardMaster m) => {
			// Excludes cards whose ids are already in SelectedList. SelectedList is consulted only
			// for cards with CanBuy equal to 1.
			return (m.Data.CanBuy == 1) && (!SelectedList.Contains(m.Data.id));
		}).ToList();
		return list;
	}
}
