/*
 * Runs one dungeon run in the battle scene. Awake either restores an interrupted run from the
 * saved "battle" JSON or starts a new one, builds the player's card pile and sets HP, and Start
 * launches StartFloor. From there control passes through coroutines: StartFloor picks the floor's
 * enemy and saves, StartTurn draws cards and opens input, OnClickAct runs Act to resolve the
 * player's cards, the enemy attacks, and EndTurn ticks status turns and loops back to StartTurn. A
 * defeated enemy leads to Victory and a treasure choice, and AddTreasure advances the floor. Death
 * or passing EndFloor leads to EndRun, which records the run, deletes the save and loads the title
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// バトル（メインシーン）の進行管理
/// </summary>
public class BattleData : MonoBehaviour {

	/// <summary>
	/// Set in every Awake, even when Awake returns early because GameData.instance is missing.
	/// </summary>
	public static BattleData instance;

	[Header ("Prefabs")]
	public GameObject CardPrefab;
	public GameObject PopTextPrefab;
	public GameObject EffectIconPrefab;

	[Header ("Battlers")]
	public BattlerData PlayerBattler;
	public BattlerData EnemyBattler;

	[Header ("Target GameObjects")]
	public GameObject CardHands;
	public GameObject TreasureCards;
	public GameObject EffectIcons;
	public GameObject PlayerPopup;
	public GameObject EnemyPopup;
	public RawImage HeroImage;
	public RawImage EnemyImage;
	public Text TipsText;
	public Text LblFloor;
	public Text LblPlayerHP;
	public Text LblEnemyName;
	public Text LblEnemyHP;
	public Text LblEnemyTurn;
	public Text LblPlayerState;
	public Text LblEnemyState;
	public Text LblDeck;
	public Text LblBattleLog;

	[Header ("SE")]
	public AudioClip SEPutCard;
	public AudioClip SEAttack;
	public AudioClip SEMagic;
	public AudioClip SEHeal;
	public AudioClip SEAilment;

	public bool Controllable;
	public int Floor;
	public DungeonMaster ThisDungeon;

	/// <summary>
	/// Chosen once per run and saved with it, so a resumed run passes the same seed to EnemyByFloor
	/// on every floor.
	/// </summary>
	private int Seed;
	/// <summary>
	/// Flipped on every ShakePlayer update, so the hero image alternates between the left and right
	/// of its anchor.
	/// </summary>
	private float ShakeSign = 1;
	/// <summary>
	/// Holds at most the last 8 entries; AddBattleLog drops the oldest.
	/// </summary>
	private List<string> BattleLog = new List<string> ();

	// 中断データ
	[System.Serializable]
	public struct SavedBattle
	{
		/// <summary>
		/// Holds ids rather than objects. SaveBattle writes this at the start of each floor, so a
		/// resumed run restarts that floor with the HP the player had when it began.
		/// </summary>
		public string Dungeon;
		public string Hero;
		public int Floor;
		public int HP;
		public int Seed;
		public List<string> Deck;
	}

	void Awake () {
		instance = this;
		// Without GameData nothing is loaded, and Start returns for the same reason.
		if (GameData.instance == null) {
			return;
		}

		string json = Useful.LoadJson ("battle");
		SavedBattle Saved = new SavedBattle ();
		List<CardMaster> Deck;
		if (json != null) {
			// 中断したバトルを再開
			Saved = JsonMapper.ToObject<SavedBattle> (json);
			ThisDungeon = Masters.instance.DungeonByID (Saved.Dungeon);
			PlayerBattler.Hero = Masters.instance.HeroByID (Saved.Hero);
			Floor = Saved.Floor;
			Seed = Saved.Seed;
			Deck = Saved.Deck.Select (id => Masters.instance.CardByID (id)).ToList ();
		} else {
			ThisDungeon = UserData.instance.LastDungeon;
			PlayerBattler.Hero = Masters.instance.HeroByID (UserData.instance.Data.LastHero);
			Floor = 1;
			// The int overload of Random.Range excludes the maximum, so the seed is 0 to 99999.
			Seed = Random.Range (0, 100000);
			Deck = PlayerBattler.Hero.DefaultCards ();
			// If NoAdd is zero, the player's selected cards are added on top of the hero's default
			// cards; any other value uses the defaults only.
			if (ThisDungeon.Data.NoAdd == 0) {
				Deck.AddRange (UserData.instance.Data.SelectedCards.Select (id => Masters.instance.CardByID (id)));
			}
		}
		foreach (CardMaster Master in Deck) {
			AddNewCardToPile (Master);
		}
		// Shuffled once, after every card object exists under the pile.
		PlayerBattler.ShufflePile ();
		// 装備からMaxHPを求めてからHPを決める
		PlayerBattler.Acted ();
		PlayerBattler.HP = json != null ? Saved.HP : PlayerBattler.MaxHP;
	}

	void Start () {
		if (GameData.instance == null) {
			return;
		}
		StartCoroutine (PlayerBattler.Hero.SetIcon (HeroImage));
		StartCoroutine (StartFloor ());
	}

	void Update () {
	}

	IEnumerator StartFloor () {
		// 前のフロアのカードを山札に戻す
		foreach (CardData c in PlayerBattler.HandCards ()) {
			PlayerBattler.Discard (c);
		}
		// Used cards and the discarded hand go back into the pile, so each floor starts from the
		// whole deck.
		PlayerBattler.ShuffleUsedToPile ();
		Useful.RemoveAllChildren (CardHands);
		Useful.RemoveAllChildren (PlayerBattler.NowPlayed);
		Useful.RemoveAllChildren (PlayerBattler.LastPlayed);

		EnemyBattler.ThisMaster = Masters.instance.EnemyByFloor (Floor, Seed, ThisDungeon.Data.RankRange, ThisDungeon.Data.EnemyRange);
		EnemyBattler.SetEnemyDefaultParam (Floor, ThisDungeon);
		StartCoroutine (EnemyBattler.ThisMaster.SetIcon (EnemyImage, EnemyBattler.ThisMaster.Data.Scale / 100f));
		LblEnemyName.text = EnemyBattler.ThisName ();
		AddBattleLog (Floor + "F " + EnemyBattler.ThisName () + "が現れた", Floor + "F " + EnemyBattler.ThisName () + " appears");
		// Saved after the enemy is chosen but before any turn. Resuming therefore replays this
		// floor from its start.
		SaveBattle ();
		SetLabels ();
		yield return new WaitForSeconds (0.5f);

		if (EnemyBattler.ThisMaster.IsFirstStrike ()) {
			// 先制攻撃
			EnemyBattler.ActTime1 = 0;
			// StartTurn() is only created here, not started. It is handed to EnemyAttack, just as
			// Act hands over EndTurn().
			EnemyBattler.EnemyAttack (PlayerBattler, StartTurn ());
		} else {
			StartCoroutine (StartTurn ());
		}
	}

	IEnumerator StartTurn () {
		// 破棄したカードが消えるのを待つ
		yield return null;
		// Death from the enemy's attack or from poison in EndTurn surfaces here, since both paths
		// lead back into StartTurn.
		if (PlayerBattler.HP <= 0) {
			StartCoroutine (EndRun ());
			yield break;
		}

		// 封印中は引けない
		if (PlayerBattler.Sealed > 0) {
			// Each sealed turn skips drawing entirely and uses up one count.
			PlayerBattler.Sealed--;
		} else {
			// Draws until the hand holds 5 cards. For example, 2 locked cards kept from last turn
			// mean 3 draws. When both pile and used cards are empty, DrawCard gives null and the
			// hand stays short.
			while (PlayerBattler.HandCards ().Length < 5) {
				if (PlayerBattler.PileCards ().Length == 0) {
					PlayerBattler.ShuffleUsedToPile ();
				}
				CardData c = PlayerBattler.DrawCard ();
				if (c == null) {
					break;
				}
				AddCardVisual (c);
			}
		}
		PlayerBattler.BeforeAct ();
		PlayerBattler.Acted ();

		// 強制使用のカードは選択済みにする
		foreach (Card v in CardHands.GetComponentsInChildren<Card> ()) {
			// Forced cards are preselected unless paralyzed or already selected. SelectUseCard
			// then refuses to deselect them.
			if (v.ThisCard.ThisMaster.Data.ForceToUse != 0 && !v.ThisCard.Paralyzed && !v.ThisCard.Playing) {
				v.OnCardSelect ();
			}
		}
		// Input opens only here. OnClickAct and EndRun close it.
		Controllable = true;
		TipsText.text = CurrentTooltip ();
		SetLabels ();
	}

	/// <summary>
	/// 行動ボタン
	/// </summary>
	public void OnClickAct () {
		if (!Controllable) {
			return;
		}
		// Cleared before Act starts, so further taps while the action resolves are ignored.
		Controllable = false;
		TipsText.text = CurrentTooltip ();
		StartCoroutine (Act ());
	}

	IEnumerator Act () {
		BattlerData P = PlayerBattler, E = EnemyBattler;
		// Captured before the cards are applied. The same list later moves these cards to the used
		// pile and excludes them from the discard step.
		List<CardData> Played = P.HandCards ().Where (c => c.Playing).ToList ();
		foreach (CardData c in Played) {
			P.PlayCardBasic (c);
			P.AddNowPlaying (c);
			AddBattleLog (P.ThisName () + " " + c.ThisMaster.ThisName (), P.ThisName () + " " + c.ThisMaster.ThisName ());
		}
		// The totals are read once, after all played cards have been applied, and are kept in the
		// Last* fields.
		int Attack = P.RealAttack, Magic = P.RealMagic, Heal = P.RealHeal;
		P.LastRealAttack = Attack;
		P.LastRealMagic = Magic;
		P.LastRealGuard = P.LastGuard = P.RealGuard;
		P.LastRealHeal = P.LastHealed = Heal;

		// Attack, magic and heal resolve in that order. Each is skipped when its total is zero,
		// and each adds a 0.3 s pause when it applies.
		if (Attack > 0) {
			PlayAttack ();
			E.AttackDamaged (LimitDamage (Attack));
			yield return new WaitForSeconds (0.3f);
		}
		if (Magic > 0) {
			PlayMagic ();
			if (E.ThisMaster.IsReflectMagic ()) {
				E.Popup (GameData.IsJp () ? "反射!" : "Reflect!");
				// A reflected spell hits the player for the full Magic total, without LimitDamage.
				P.MagicDamaged (Magic);
			} else if (E.ThisMaster.HasMagicGuard ()) {
				// 魔法防御：魔法もガードで減る
				E.AttackDamaged (LimitDamage (Magic));
			} else {
				E.MagicDamaged (LimitDamage (Magic));
			}
			yield return new WaitForSeconds (0.3f);
		}
		if (Heal > 0) {
			PlayHeal ();
			P.Healed (Heal);
			yield return new WaitForSeconds (0.3f);
		}

		foreach (CardData c in Played) {
			P.PutUsedByUsing (c, true);
		}
		// 使わずロックもしていないカードは捨てる（溶解なら破棄）、ロックしたカードは手札に残る（ねばねばなら使用不可）
		foreach (CardData c in P.HandCards ().Except (Played)) {
			if (c.Locked) {
				if (E.ThisMaster.HasSticky ()) {
					c.Paralyzed = true;
				}
			} else if (E.ThisMaster.HasMelt ()) {
				// Melted cards are destroyed rather than discarded, and LostCards counts them.
				P.LostCards++;
				Destroy (c.gameObject);
			} else {
				P.Discard (c);
			}
		}
		P.Stuned = false;
		// All hand visuals are destroyed, and only the locked cards that stay in hand are shown
		// again.
		Useful.RemoveAllChildren (CardHands);
		foreach (CardData c in P.HandCards ().Where (c => c.Locked)) {
			AddCardVisual (c);
		}
		SetLabels ();

		// Enemy death is checked only after the whole action has resolved.
		if (E.HP <= 0) {
			StartCoroutine (Victory ());
		} else {
			// 敵のターン
			P.LastDamaged = 0;
			E.EnemyTurnCounts ();
			// When the enemy cannot attack this turn, EndTurn runs directly.
			if (E.CanAttackByEnemy ()) {
				E.EnemyAttack (P, EndTurn ());
			} else {
				StartCoroutine (EndTurn ());
			}
		}
	}

	// ダメージ上限：最大HPの1割まで
	int LimitDamage (int damage) {
		if (EnemyBattler.ThisMaster.HasDamageLimit ()) {
			return Mathf.Min (damage, Mathf.Max (1, EnemyBattler.MaxHP / 10));
		}
		return damage;
	}

	IEnumerator EndTurn () {
		BattlerData P = PlayerBattler, E = EnemyBattler;
		// Poison deals damage only while the player is alive and both its turns and its damage are
		// positive. Its turns still tick down otherwise.
		if (P.HP > 0 && P.PoisonTurn > 0 && P.PoisonDamage > 0) {
			P.PoisonDamaged (P.PoisonDamage);
			yield return new WaitForSeconds (0.3f);
		}
		// 状態異常のターン経過
		P.PoisonTurn = Mathf.Max (0, P.PoisonTurn - 1);
		// Example: PoisonTurn 1 drops to 0 here, and PoisonDamage is cleared with it.
		if (P.PoisonTurn == 0) {
			P.PoisonDamage = 0;
		}
		P.Bleed = Mathf.Max (0, P.Bleed - 1);
		P.Blind = Mathf.Max (0, P.Blind - 1);
		P.Silent = Mathf.Max (0, P.Silent - 1);
		E.WeakenTurn = Mathf.Max (0, E.WeakenTurn - 1);
		if (E.WeakenTurn == 0) {
			E.Weaken = 0;
		}
		E.GuardZeroTurn = Mathf.Max (0, E.GuardZeroTurn - 1);
		SetLabels ();
		// Always loops to StartTurn, which ends the run if HP has reached 0.
		StartCoroutine (StartTurn ());
	}

	/// <summary>
	/// Controllable stays false from OnClickAct. The run continues only through AddTreasure once a
	/// treasure is chosen.
	/// </summary>
	IEnumerator Victory () {
		EnemyMaster Enemy = EnemyBattler.ThisMaster;
		AddBattleLog (Enemy.ThisName () + "を倒した", Enemy.ThisName () + " is defeated");
		UserData.instance.AddDictEnemy (Enemy.Data.id);
		yield return new WaitForSeconds (0.5f);

		// 固有ドロップとドロップカードから宝物を選ぶ
		List<CardMaster> Treasures = new List<CardMaster> { Enemy.CaptureItem () };
		// The second capture item is offered only when it differs from the first, which avoids two
		// copies of the same item. Floor drops follow, chosen by floor and the enemy's BGMNo.
		if (Enemy.Data.Capture2 != Enemy.Data.Capture) {
			Treasures.Add (Enemy.CaptureItem2 ());
		}
		Treasures.AddRange (Masters.instance.DropCards (Floor, Enemy.Data.BGMNo));
		foreach (CardMaster Master in Treasures) {
			GameObject go = Useful.AddNewUI (CardPrefab, TreasureCards.transform);
			CardData Data = go.AddComponent<CardData> ();
			Data.Init (Master);
			go.GetComponent<Card> ().Init (Data);
			go.GetComponent<Card> ().ThisType = Card.Types.TREASURE;
		}
		TreasureCards.SetActive (true);
		TipsText.text = CurrentTooltip ();
	}

	public void AddTreasure (CardMaster Master) {
		PlayPutCard ();
		// The treasure goes into the pile, not the hand, so it can be drawn from the next floor
		// on.
		AddNewCardToPile (Master);
		UserData.instance.AddDict (Master.Data.id);
		AddBattleLog (Master.ThisName () + "をデッキに加えた", Master.ThisName () + " joins the deck");
		Useful.RemoveAllChildren (TreasureCards);
		TreasureCards.SetActive (false);

		Floor++;
		// Example: with EndFloor 10, clearing floor 10 makes Floor 11, which is greater than 10,
		// so the run ends as conquered.
		if (Floor > ThisDungeon.Data.EndFloor) {
			StartCoroutine (EndRun ());
		} else {
			StartCoroutine (StartFloor ());
		}
	}

	IEnumerator EndRun () {
		Controllable = false;
		// 踏破階数（死んだ階は含まない）
		int Cleared = Floor - 1;
		if (Floor > ThisDungeon.Data.EndFloor) {
			TipsText.text = GameData.IsJp () ? ThisDungeon.ThisName () + "を制覇した！" : "You have conquered " + ThisDungeon.ThisName () + "!";
		} else {
			TipsText.text = GameData.IsJp () ? Floor + "Fで力尽きた…" : "You fell at " + Floor + "F...";
		}
		UserData.instance.AddPlayRecord (PlayerBattler.Hero.Data.id, EnemyBattler.ThisMaster.Data.id, Cleared, ThisDungeon.Data.id, ThisDungeon);
		UserData.instance.Data.BestScore = Mathf.Max (UserData.instance.Data.BestScore, Cleared);
		GameData.instance.ReportScore (ThisDungeon, Cleared);
		// Gold earned equals the number of floors cleared.
		UserData.instance.Data.Gold += Cleared;
		UserData.instance.Data.AdVisible = true;
		UserData.instance.TutorialEnd (9);
		GameData.instance.SaveUser ();
		// The save is deleted, so the next Awake starts a new run instead of resuming.
		Useful.DeleteSave ("battle");
		yield return new WaitForSeconds (2f);
		Application.LoadLevel ("title");
	}

	void SaveBattle () {
		SavedBattle Saved = new SavedBattle ();
		Saved.Dungeon = ThisDungeon.Data.id;
		Saved.Hero = PlayerBattler.Hero.Data.id;
		Saved.Floor = Floor;
		Saved.HP = PlayerBattler.HP;
		Saved.Seed = Seed;
		Saved.Deck = PlayerBattler.AllCards ().Select (c => c.ThisMaster.Data.id).ToList ();
		Useful.SaveJson ("battle", Saved);
	}

	public bool SelectUseCard (CardData ThisCard) {
		// 操作できない時と、強制使用のカードを外す時は選べない
		return Controllable && !(ThisCard.Playing && ThisCard.ThisMaster.Data.ForceToUse != 0);
	}

	public string CurrentTooltip () {
		// The treasure prompt takes priority. With neither the treasure panel nor control active,
		// the tooltip is empty.
		if (TreasureCards.activeSelf) {
			return GameData.IsJp () ? "宝物を選んでください（2回タップでデッキに加わります）" : "Choose a treasure: tap it twice to add it to your deck.";
		}
		if (Controllable) {
			return GameData.IsJp () ? "使うカードを選んで行動してください（下へドラッグでロック）" : "Choose the cards to use, then act. Drag a card down to lock it.";
		}
		return string.Empty;
	}

	public void SetLabels () {
		BattlerData P = PlayerBattler, E = EnemyBattler;
		LblFloor.text = Floor + "F / " + ThisDungeon.Data.EndFloor + "F";
		LblPlayerHP.text = "HP " + P.HP + "/" + P.MaxHP;
		LblEnemyHP.text = "HP " + E.HP + "/" + E.MaxHP;
		LblEnemyTurn.text = (GameData.IsJp () ? "行動まで " : "Acts in ") + E.EnemyLastTurnList ();
		LblPlayerState.text = P.StateText ();
		LblEnemyState.text = E.StateText ();
		LblDeck.text = string.Format (GameData.IsJp () ? "アクション{0} スキル{1} 装備{2} トラブル{3}" : "Action {0} Skill {1} Equip {2} Trouble {3}",
		                              P.CountActionCard (), P.CountSkillCard (), P.CountEquipCard (), P.CountTroubleCard ());
		// Effect icons are rebuilt from scratch on every call, from the cards played this turn and
		// last turn.
		Useful.RemoveAllChildren (EffectIcons);
		foreach (CardData c in P.NowPlayedCards ().Concat (P.LastPlayedCards ())) {
			Useful.AddNewUI (EffectIconPrefab, EffectIcons.transform).GetComponent<EffectIcon> ().Init (c.ThisMaster);
		}
	}

	public void AddBattleLog (string jp, string en) {
		BattleLog.Add (GameData.IsJp () ? jp : en);
		if (BattleLog.Count > 8) {
			BattleLog.RemoveAt (0);
		}
		LblBattleLog.text = string.Join ("\n", BattleLog.ToArray ());
	}

	void AddCardVisual (CardData ThisCard) {
		Card v = Useful.AddNewUI (CardPrefab, CardHands.transform).GetComponent<Card> ();
		v.Init (ThisCard);
		v.ThisType = Card.Types.USE_CARD;
		// The lock overlay mirrors the card's Locked flag, which matters for the locked cards Act
		// shows again.
		v.Locked.SetActive (ThisCard.Locked);
	}

	public void RemoveCardFromVisual (CardData ThisCard) {
		foreach (Card v in CardHands.GetComponentsInChildren<Card> ()) {
			// Matches by reference to the CardData, so only the visual of that card object
			// changes.
			if (v.ThisCard == ThisCard) {
				Destroy (v.gameObject);
			}
		}
	}

	public void ResetCardVisual (CardData ThisCard) {
		foreach (Card v in CardHands.GetComponentsInChildren<Card> ()) {
			if (v.ThisCard == ThisCard) {
				v.Init (ThisCard);
			}
		}
	}

	public void AddNewCardToPile (CardMaster Master) {
		GameObject go = new GameObject ("Card-" + Master.Data.id);
		go.AddComponent<CardData> ().Init (Master);
		// The pile consists of the children of Piles, so creating the object here is enough to put
		// the card in the deck.
		go.transform.parent = PlayerBattler.Piles.transform;
	}

	public void PlayerCharaShake () {
		// iTween calls ShakePlayer by name with values running from 10 down to 0 over 0.3 s.
		iTween.ValueTo (gameObject, iTween.Hash ("from", 10, "to", 0, "time", 0.3f, "onupdate", "ShakePlayer"));
	}

	void ShakePlayer (float value) {
		ShakeSign = -ShakeSign;
		// The sign flip makes the image jump between +value and -value as value shrinks, ending at
		// 0.
		HeroImage.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (ShakeSign * value, 0);
	}

	public void PopupPlayer (string body) {
		Useful.AddNewUI (PopTextPrefab, PlayerPopup.transform).GetComponent<Text> ().text = body;
	}

	public void PopupEnemy (string body) {
		Useful.AddNewUI (PopTextPrefab, EnemyPopup.transform).GetComponent<Text> ().text = body;
	}

	public void PlayPutCard () {
		// Each sound plays at the origin at the user's SE volume.
		AudioSource.PlayClipAtPoint (SEPutCard, Vector3.zero, UserData.instance.SEVolume ());
	}
	public void PlayAttack () {
		AudioSource.PlayClipAtPoint (SEAttack, Vector3.zero, UserData.instance.SEVolume ());
	}
	public void PlayMagic () {
		AudioSource.PlayClipAtPoint (SEMagic, Vector3.zero, UserData.instance.SEVolume ());
	}
	public void PlayHeal () {
		AudioSource.PlayClipAtPoint (SEHeal, Vector3.zero, UserData.instance.SEVolume ());
	}
	public void PlayAilment () {
		AudioSource.PlayClipAtPoint (SEAilment, Vector3.zero, UserData.instance.SEVolume ());
	}
}
