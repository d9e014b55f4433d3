/*
 * Holds one dungeon's master record as loaded from JSON, with enemy-selection parameters and
 * per-platform leaderboard and achievement ids, and returns its name or description in the
 * language GameData.IsJp selects.
 */
using UnityEngine;

/// <summary>
/// ダンジョンマスタ
/// </summary>
public class DungeonMaster : MonoBehaviour {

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
        public int EnemySpeed;
        public int RankRange;
        public int EnemyRange;
        public int EndFloor;
        public int MapColor;
        public int NoAdd;
        public int HPBase;
        public string AndroidLeader;
        public string AndroidAchive;
        public string iOSLeader;
        public string iOSAchive;
    }

	/// <summary>
	/// Both getters fall back to the _en fields for every non-Japanese language.
	/// </summary>
	public string ThisName(){
		return GameData.IsJp () ? Data.Name : Data.Name_en;
	}

	public string ThisDesc(){
		return GameData.IsJp () ? Data.Desc : Data.Desc_en;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
