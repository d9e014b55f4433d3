/*
 * Holds the player's saved profile in one serializable struct and offers the reads and updates the
 * rest of the game makes on it. Other scripts reach it through the static instance set in Awake,
 * so Awake must run before any of them call in. Init fills in collections that may be null without
 * touching existing data, while Reset rebuilds a fresh profile. Methods that record progress add
 * to the struct, often save through GameData and report achievements through Unity's Social API.
 * AnalyticsString reads the same counters back into one rich-text report.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UserData : MonoBehaviour {

	public const string SAVEPATH = "userdata";

	public static UserData instance;
	/// <summary>
	/// Data is a field, not a property, so statements like Data.Gold = 0 change the stored struct
	/// in place; copying it into a local first would lose the change.
	/// </summary>
	public StoredData  Data;
	public DungeonMaster LastDungeon;

	[System.Serializable]
	public struct StoredData
	{
		public string UniqueKey;
		public int Gold;
		public List<string> SelectedCards;
		public string LastHero;
		public int BGMVolume;
		public int SEVolume;
		public List<int> TutorialEnded;
		public int BestScore;
		public List<string> CardDict;
		public List<string> EnemyDict;
		public bool AdVisible;

		public int DefeatFloor;
		public int ChallengeCount;

		/// <summary>
		/// The eight DefeatFloor/ChallengeCount pairs (unnumbered, then 1 to 7) are filled by
		/// AddPlayRecord and shown in AnalyticsString in the same order as
		/// Masters.instance.Dungeons[0] to [7].
		/// </summary>
		public int DefeatFloor1;
		public int ChallengeCount1;
		public int DefeatFloor2;
		public int ChallengeCount2;
		public int DefeatFloor3;
		public int ChallengeCount3;
		public int DefeatFloor4;
		public int ChallengeCount4;
		public int DefeatFloor5;
		public int ChallengeCount5;
		public int DefeatFloor6;
		public int ChallengeCount6;
		public int DefeatFloor7;
		public int ChallengeCount7;

		/// <summary>
		/// PlayedHero, HeroFloorSum and HeroFloorMax are keyed by hero ID, and AddPlayRecord adds a
		/// key to all three at once, so AnalyticsString can index the other two by any PlayedHero
		/// key.
		/// </summary>
		public Dictionary<string, int> PlayedHero;
		public Dictionary<string, int> HeroFloorSum;
		public Dictionary<string, int> HeroFloorMax;
		public List<RecentHistory> RecentHero;

		public string LastDungeon;

	}

	[System.Serializable]
	public struct RecentHistory
	{
		public string dungeon;
		public string hero;
		public string killer;
		public int floor;
	}

	// Use this for initialization
	void Awake () {
		instance = this;
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Only these five collections are created here; SelectedCards, TutorialEnded and CardDict are
	/// left as they are.
	/// </summary>
	public void Init(){
		if (Data.EnemyDict == null) Data.EnemyDict = new List<string>();
		if (Data.PlayedHero == null) Data.PlayedHero = new Dictionary<string, int>();
		if (Data.HeroFloorSum == null) Data.HeroFloorSum = new Dictionary<string, int>();
		if (Data.HeroFloorMax == null) Data.HeroFloorMax = new Dictionary<string, int>();
		if (Data.RecentHero == null) Data.RecentHero = new List<RecentHistory>();
	}

	/// <summary>
	/// LastDungeon is not reset here and keeps whatever value it held.
	/// </summary>
	public void Reset() {
		Data.UniqueKey = Useful.GenerateKey();
		Data.Gold = 0;
		Data.SelectedCards = new List<string>();
		Data.TutorialEnded = new List<int>();
		Data.LastHero = "H0000001";
		Data.BGMVolume = 100;
		Data.SEVolume = 100;
		Data.BestScore = 0;
		Data.CardDict = new List<string>();
		Data.EnemyDict = new List<string>();
		Data.AdVisible = false;

		Data.DefeatFloor = Data.DefeatFloor1 = Data.DefeatFloor2 = Data.DefeatFloor3 = Data.DefeatFloor4 = Data.DefeatFloor5 = Data.DefeatFloor6 = Data.DefeatFloor7 = 0;
		Data.ChallengeCount = Data.ChallengeCount1 = Data.ChallengeCount2 = Data.ChallengeCount3 = Data.ChallengeCount4 = Data.ChallengeCount5 = Data.ChallengeCount6 = Data.ChallengeCount7 = 0;

		Data.PlayedHero = new Dictionary<string, int>();
		Data.HeroFloorSum = new Dictionary<string, int>();
		Data.HeroFloorMax = new Dictionary<string, int>();
		Data.RecentHero = new List<RecentHistory>();
	}

	public float BGMVolume()
	{
		// Stored as a whole percent, so 100 gives 1.0 and 50 gives 0.5.
		return Data.BGMVolume / 100f;
	}
	public float SEVolume()
	{
		return Data.SEVolume / 100f;
	}

	/// <summary>
	/// The last hero's cost is always counted; card prices are added only when a dungeon is passed
	/// and its NoAdd is 0, so the default null argument yields the hero cost alone.
	/// </summary>
	public int ThisPlayCost(DungeonMaster Target = null)
	{
		int rc = 0;
		rc += Masters.instance.HeroByID(Data.LastHero).Data.Cost;
		if(Target != null && Target.Data.NoAdd == 0) foreach(var elem in Data.SelectedCards)
		{
			rc+= Masters.instance.CardByID(elem).Data.Price;
		}
		return rc;
	}

	public bool TutorialCheck(int i)
	{
		// Returns true while tutorial i has not been marked ended.
		if(Data.TutorialEnded.Contains(i)) return false;
		return true;
	}

	public void TutorialEnd(int i)
	{
		// An already-ended tutorial returns before saving, so repeat calls write nothing.
		if(Data.TutorialEnded.Contains(i)) return;
		Data.TutorialEnded.Add(i);
		GameData.instance.SaveUser();
	}

	public void AddDict(string key)
	{
		if(Data.CardDict.Contains(key)) return;
		Data.CardDict.Add(key);
		GameData.instance.SaveUser();

		// The thresholds are checked independently, so every card added at or past a threshold
		// reports that achievement again, along with all lower ones.
		if(Data.CardDict.Count >= 100)
		{
			UnityEngine.Social.ReportProgress("ACHIEVEMENT_ID_100_CARDS", 100.0, (bool result) => { });
		}

		if(Data.CardDict.Count >= 200)
		{
			UnityEngine.Social.ReportProgress("ACHIEVEMENT_ID_200_CARDS", 100.0, (bool result) => { });
		}

		if(Data.CardDict.Count >= 239)
		{
			UnityEngine.Social.ReportProgress("ACHIEVEMENT_ID_ALL_KNOWN_CARDS", 100.0, (bool result) => { });
		}

		if(Data.CardDict.Count >= 326)
		{
			UnityEngine.Social.ReportProgress("ACHIEVEMENT_ID_ALL_CARDS", 100.0, (bool result) => { });
		}

	}

	public void AddDictEnemy(string key)
	{
		// Same add-once-then-save pattern as AddDict, without achievement reports.
		if(Data.EnemyDict.Contains(key)) return;
		Data.EnemyDict.Add(key);
		GameData.instance.SaveUser();
	}

	public bool DictCheck(string key)
	{
		return Data.CardDict.Contains(key);
	}
	public bool EnemyDictCheck(string key)
	{
		return Data.EnemyDict.Contains(key);
	}

	public void AddPlayRecord(string hero, string killer, int floor, string dungeon, DungeonMaster Master)
	{
		RecentHistory history;
		// Two dungeon IDs can share one counter pair; an ID not listed updates no pair but still
		// counts toward hero stats and history below.
		switch(dungeon)
		{
		case "D0000001":
		case "D0000007":
			instance.Data.DefeatFloor += floor;
			instance.Data.ChallengeCount++;
			break;
		case "D0000002":
			instance.Data.DefeatFloor1 += floor;
			instance.Data.ChallengeCount1++;
			break;
		case "D0000003":
		case "D0000008":
			instance.Data.DefeatFloor2 += floor;
			instance.Data.ChallengeCount2++;
			break;
		case "D0000004":
		case "D0000010":
			instance.Data.DefeatFloor3 += floor;
			instance.Data.ChallengeCount3++;
			break;
		case "D0000005":
		case "D0000009":
			instance.Data.DefeatFloor4 += floor;
			instance.Data.ChallengeCount4++;
			break;
		case "D0000006":
		case "D0000011":
			instance.Data.DefeatFloor5 += floor;
			instance.Data.ChallengeCount5++;
			break;
		case "D0000012":
		case "D0000013":
			instance.Data.DefeatFloor6 += floor;
			instance.Data.ChallengeCount6++;
			break;
		case "D0000014":
		case "D0000015":
			instance.Data.DefeatFloor7 += floor;
			instance.Data.ChallengeCount7++;
			break;
		}

		// First play of a hero creates its entry in all three dictionaries, keeping their keys in
		// step for the increments that follow.
		if(!instance.Data.PlayedHero.ContainsKey(hero))
		{
			instance.Data.PlayedHero[hero] = 0;
			instance.Data.HeroFloorSum[hero] = 0;
			instance.Data.HeroFloorMax[hero] = 0;
		}
		instance.Data.PlayedHero[hero]++;
		instance.Data.HeroFloorSum[hero] += floor;
		// For example, floors 3 then 7 then 5 give a sum of 15, a maximum of 7 and a play count of
		// 3.
		instance.Data.HeroFloorMax[hero] = Mathf.Max(instance.Data.HeroFloorMax[hero], floor);

		history = new RecentHistory();
		history.hero = hero;
		history.killer = killer;
		history.floor = floor;
		history.dungeon = dungeon;
		instance.Data.RecentHero.Add(history);
		// Dropping the first entry after adding keeps the ten most recent plays once the list
		// reaches ten, oldest at the front.
		if(instance.Data.RecentHero.Count > 10)
		{
			instance.Data.RecentHero = instance.Data.RecentHero.Skip(1).ToList();
		}

		UnityEngine.Social.ReportProgress("ACHIEVEMENT_ID_SAVE_THE_WORLD", 100.0, (bool result) => { });

		// This checks the first pair's ChallengeCount whatever dungeon was played.
		if(Master.Data.AndroidAchive != string.Empty && instance.Data.ChallengeCount >= 100)
		{
			UnityEngine.Social.ReportProgress(Master.Data.AndroidAchive, 100.0, (bool result) => { });
		}
	}

	public string AnalyticsString()
	{
		// Builds a Unity rich-text report whose labels switch between Japanese and English through
		// GameData.IsJp.
		string s = string.Empty, fmt;

		// A zero play count yields 0 instead of dividing; otherwise the result is rounded, so 25
		// floors over 4 plays gives 6.
		int average = instance.Data.ChallengeCount > 0 ? Mathf.RoundToInt((float)instance.Data.DefeatFloor / (float)instance.Data.ChallengeCount) : 0;

		// Dungeons[0] supplies the heading for the unnumbered pair, and each later block uses the
		// index matching its pair's number.
		s = "<color=#FFD700>["+ Masters.instance.Dungeons[0].ThisName() +"]</color>";
		fmt = GameData.IsJp() ? "<color=#F99>踏破総階数:</color>{0} <color=#99F>プレイ回数:</color>{1} <color=#FF9>平均クリア階層:</color>{2}F" : "<color=#F99>Cleared Floor Sum:</color>{0} <color=#99F>Played Count:</color>{1} <color=#FF9>Cleared Floor Average:</color>{2}F";
		s += string.Format(fmt, instance.Data.DefeatFloor, instance.Data.ChallengeCount, average);

		average = instance.Data.ChallengeCount1 > 0 ? Mathf.RoundToInt((float)instance.Data.DefeatFloor1 / (float)instance.Data.ChallengeCount1) : 0;
		s += "\n\n<color=#FFD700>["+ Masters.instance.Dungeons[1].ThisName() +"]</color>";
		s += string.Format(fmt, instance.Data.DefeatFloor1, instance.Data.ChallengeCount1, average);

		average = instance.Data.ChallengeCount2 > 0 ? Mathf.RoundToInt((float)instance.Data.DefeatFloor2 / (float)instance.Data.ChallengeCount2) : 0;
		s += "\n\n<color=#FFD700>["+ Masters.instance.Dungeons[2].ThisName() +"]</color>";
		s += string.Format(fmt, instance.Data.DefeatFloor2, instance.Data.ChallengeCount2, average);

		average = instance.Data.ChallengeCount3 > 0 ? Mathf.RoundToInt((float)instance.Data.DefeatFloor3 / (float)instance.Data.ChallengeCount3) : 0;
		s += "\n\n<color=#FFD700>["+ Masters.instance.Dungeons[3].ThisName() +"]</color>";
		s += string.Format(fmt, instance.Data.DefeatFloor3, instance.Data.ChallengeCount3, average);

		average = instance.Data.ChallengeCount4 > 0 ? Mathf.RoundToInt((float)instance.Data.DefeatFloor4 / (float)instance.Data.ChallengeCount4) : 0;
		s += "\n\n<color=#FFD700>["+ Masters.instance.Dungeons[4].ThisName() +"]</color>";
		s += string.Format(fmt, instance.Data.DefeatFloor4, instance.Data.ChallengeCount4, average);

		average = instance.Data.ChallengeCount5 > 0 ? Mathf.RoundToInt((float)instance.Data.DefeatFloor5 / (float)instance.Data.ChallengeCount5) : 0;
		s += "\n\n<color=#FFD700>["+ Masters.instance.Dungeons[5].ThisName() +"]</color>";
		s += string.Format(fmt, instance.Data.DefeatFloor5, instance.Data.ChallengeCount5, average);

		average = instance.Data.ChallengeCount6 > 0 ? Mathf.RoundToInt((float)instance.Data.DefeatFloor6 / (float)instance.Data.ChallengeCount6) : 0;
		s += "\n\n<color=#FFD700>["+ Masters.instance.Dungeons[6].ThisName() +"]</color>";
		s += string.Format(fmt, instance.Data.DefeatFloor6, instance.Data.ChallengeCount6, average);

		average = instance.Data.ChallengeCount7 > 0 ? Mathf.RoundToInt((float)instance.Data.DefeatFloor7 / (float)instance.Data.ChallengeCount7) : 0;
		s += "\n\n<color=#FFD700>["+ Masters.instance.Dungeons[7].ThisName() +"]</color>";
		s += string.Format(fmt, instance.Data.DefeatFloor7, instance.Data.ChallengeCount7, average);

		if(this.Data.PlayedHero.Count > 0)
		{
			s += "\n\n<color=#FFD700>"+ (GameData.IsJp() ? "[ヒーロー履歴]" : "[Hero History]" ) +"</color>";
			foreach(string key in this.Data.PlayedHero.Keys)
			{
				HeroMaster master = Masters.instance.HeroByID(key);
				int average_f = this.Data.PlayedHero[key] > 0 ? Mathf.RoundToInt((float)this.Data.HeroFloorSum[key] / (float)this.Data.PlayedHero[key]) : 0;
				// Placeholders are ordered differently from the arguments: the line prints floor
				// sum ({3}, {4}) first, then play count ({1}, {2}), average ({5}, {6}) and best
				// floor ({7}, {8}).
				s += string.Format("\n<color=#9F9>{0}</color> <color=#F99>{3}:</color>{4} <color=#99F>{1}:</color>{2} <color=#FF9>{5}:</color>{6} <color=#F9F>{7}:</color>{8}",
				                   master.ThisName(), GameData.IsJp() ? "プレイ回数" : "Played Count", this.Data.PlayedHero[key],
				                   GameData.IsJp() ? "踏破総階数" : "Cleared Floor Sum", this.Data.HeroFloorSum[key],
				                   GameData.IsJp() ? "平均クリア階層" : "Cleared Floor Average", average_f,
				                   GameData.IsJp() ? "最高記録" : "Best Floor", this.Data.HeroFloorMax[key]);
			}
		}

		if(this.Data.RecentHero.Count > 0)
		{
			s += "\n\n<color=#FFD700>"+ (GameData.IsJp() ? "[直近の履歴]" : "[Recent History]") +"</color>";
			// ToList copies the history, so reversing it lists the newest play first without
			// reordering the stored list.
			List<RecentHistory> R = instance.Data.RecentHero.ToList<RecentHistory>();
			R.Reverse();
			foreach(RecentHistory history in R)
			{
				DungeonMaster masterD = Masters.instance.DungeonByID(history.dungeon);
				// An unknown dungeon ID falls back to the first dungeon for the name and end-floor
				// check.
				if(masterD == null) masterD = Masters.instance.Dungeons.FirstOrDefault();

				// A run counts as conquered only when the dungeon has a positive EndFloor and the
				// recorded floor reached it; otherwise a death line is written.
				if(masterD.Data.EndFloor > 0 && history.floor >= masterD.Data.EndFloor)
				{
					s += string.Format(GameData.IsJp() ? "\n<color=#9F9>{0}</color>は<color=#99F>{1}</color>を制覇した。" : "\n<color=#9F9>{0}</color> had conquered <color=#F99>{1}</color>.", 
					            Masters.instance.HeroByID(history.hero).ThisName(),
					            masterD.ThisName());
				}
				else
				{
					// The death line shows floor + 1, so a recorded floor of 4 prints as 5F.
					s += string.Format(GameData.IsJp() ? "\n<color=#9F9>{0}</color>は<color=#99F>{3}</color>の<color=#F9F>{1}F</color>で<color=#F99>{2}</color>に殺されました。" : "\n<color=#9F9>{0}</color> had slain by <color=#F99>{2}</color> at <color=#99F>{3}</color> <color=#F9F>{1}F</color>.", 
					            Masters.instance.HeroByID(history.hero).ThisName(),
					            history.floor + 1,
					            Masters.instance.EnemyByID(history.killer).ThisName(),
					            masterD.ThisName());
				}
			}
		}

		return s;
	}
}
