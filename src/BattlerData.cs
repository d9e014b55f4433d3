/*
 * Holds one combatant's battle state, for the player (Hero set) or an enemy (ThisMaster set), and
 * turns the cards around it into combat numbers. Cards are child CardData objects under the Hands,
 * Piles, Useds, NowPlayed and LastPlayed containers, and almost every rule counts a card id in one
 * of them. On the player side, BeforeAct resets guard, clears some ailments and moves NowPlayed
 * records into LastPlayed (unless StopTime is set). PlayCardBasic and Acted then build value, rate
 * and base, which the Real* properties multiply together. On the enemy side, action timers count
 * down, and EnemyAttack chains up to three attack coroutines against a target before starting the
 * caller's coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class BattlerData : MonoBehaviour {
	
	[Header("Base Info")]
	public int HP = 10;
	/// <summary>
	/// Acted recomputes this from the deck each time and never lets it fall below 10.
	/// </summary>
	public int MaxHP = 10;
	/// <summary>
	/// Multipliers for the matching values. The Real* properties compute value × rate × base, so a
	/// rate set to 0 by a card zeroes that output whatever the value is.
	/// </summary>
	public int AttackRate = 1;
	public int MagicRate = 1;
	public int GuardRate = 1;
	public int HealRate = 1;
	public int DamageRate = 1;
	/// <summary>
	/// Flat values. Acted resets Attack, Magic and Heal to 0 but leaves Guard, which BeforeAct
	/// resets instead.
	/// </summary>
	public int Attack = 0;
	public int Magic = 0;
	public int Guard = 0;
	public int Heal = 0;
	/// <summary>
	/// Used as 0/1 gates in the Real* products. While a base is 0, the matching Real value is 0
	/// however large the value or rate. Flat equipment bonuses therefore only count once some
	/// played or held card sets the base to 1.
	/// </summary>
	public int AttackBase = 0;
	public int MagicBase = 0;
	public int GuardBase = 0;
	public int HealBase = 0;

	[Header("Ailments")]
	//毒
	public int PoisonDamage = 0;
	/// <summary>
	/// GetPlayerPoison adds to PoisonDamage and resets this to 5. GetEnemyPoison sets it to 5 times
	/// its rate. StateText shows poison only while both fields are above 0.
	/// </summary>
	public int PoisonTurn = 0;
	//封印
	public int Sealed = 0;
	//出血
	public int Bleed = 0;
	//過負荷
	public int StopTime = 0;
	//石化
	public int Petrify = 0;
	//盲目
	public int Blind = 0;
	//沈黙
	public int Silent = 0;
	//魅了
	public int Temptation = 0;

	[Header("For Player Info")]
	//所持してるヒーローのIDデータ
	public HeroMaster Hero;
	//装備しているデッキ
	public CardData[] Decks;
	/// <summary>
	/// Cleared by Acted right after the MaxHP recalculation.
	/// </summary>
	public bool EquipsRemoved;
	//最後に受けたダメージ
	public int LastDamaged;
	//最後に受けた回復の値
	public int LastHealed;
	//最後に受けたガード値
	public int LastGuard;
	//Countsで減らす前のアタック値
	public int LastRealAttack;
	//Countsで減らす前のマジック値
	public int LastRealMagic;
	//Countsで減らす前のガード値
	public int LastRealGuard;
	//Countsで減らす前のヒール値
	public int LastRealHeal;
	//スタンしているか
	public bool Stuned;
	//消費や廃棄で消えたカードのカウント
	public int LostCards;
	//直前の戦闘で消えたカードのカウント
	public int LastLostCards;

	[Header("For Enemy Info")]
	//所持してるエネミーのIDデータ
	public EnemyMaster ThisMaster;
	//敵の攻撃までの時間
	public int ActTime1;
	/// <summary>
	/// ActTime1 to 3 count down to the enemy's three attack slots. EnemyTurn(n) gives each slot's
	/// reload value, and 0 marks a slot the master does not use.
	/// </summary>
	public int ActTime2;
	public int ActTime3;
	/// <summary>
	/// Set from the floor rank in SetEnemyDefaultParam. It is added, multiplied by the slot length,
	/// to each attack's positive base damage.
	/// </summary>
	public int DamageBonus;
	//弱体バフ
	public int Weaken;
	/// <summary>
	/// Weaken on this enemy lowers each hit it deals, but never below 1. GuardZeroTurn above 0
	/// makes an enemy's RealGuard 0.
	/// </summary>
	public int WeakenTurn;
	public int GuardZeroTurn;

	/// <summary>
	/// Each container's children are the CardData objects the list and count helpers read. A
	/// missing container reads as an empty list.
	/// </summary>
	[Header("Target GameObjects")]
	//手札のカード
	public GameObject Hands;
	//山札のカード
	public GameObject Piles;
	//使用済みのカード
	public GameObject Useds;
	//ターン開始時にあったカード
	public GameObject LastPlayed;
	//現在発動中のカード
	public GameObject NowPlayed;
	//シャッフル中のカード
	public GameObject Shuffling;

	void Start () {

	}

	//毎フレーム処理
	void Update () {
	}

	/// <summary>
	/// Prefers the hero's name, then the enemy's, and returns an empty string when neither master
	/// is set. Every battle log line here starts with this name.
	/// </summary>
	public string ThisName() {
		
		if (Hero != null) {
			return Hero.ThisName();
		}

		if (ThisMaster != null) {
			return ThisMaster.ThisName();
		}

		return string.Empty;
	}

	/// <summary>
	/// Player action end
	/// </summary>
	public void Acted() {
		//アタックとマジックの値をリセット
		Attack = AttackBase = Magic = MagicBase = 0;
		// Attack, magic and heal rates return to 1 here. Guard rate is only set when C2000017
		// carries the last guard over, or by later multipliers, so otherwise it keeps what
		// BeforeAct and played cards left.
		AttackRate = MagicRate = 1;
		Heal = HealBase = 0;
		HealRate = 1;
		// Kept so that HP can be shifted by the same amount MaxHP moves at the end.
		int OldMaxHP = MaxHP;
		// MaxHP is rebuilt from a base of 10 every time. It is held in double so the power
		// multipliers below can exceed int range before it is capped.
		double NewMaxHP = 10;
		//直前のガード値を引き継ぐ
		if (CountLastPlayed("C2000017") > 0 && LastGuard > 0) {
			// Replaces Guard rather than adding to it, and sets base and rate to 1. With LastGuard
			// 12, Guard starts at 12 before the additive bonuses below.
			Guard = LastGuard;
			GuardBase = GuardRate = 1;
		}
		//直前の回復値を引き継ぐ
		if (CountLastPlayed("C3000015") > 0 && LastHealed > 0) {
			Heal += LastHealed;
			HealBase = 1;
		}
		//攻撃力＋２
		Attack += CountEquip("C1000001") * 2;
		//魔法力＋１
		Magic += CountEquip("C1000002") * 1;
		//防御力＋３
		Guard += CountEquip("C1000004") * 3;
		//HP回復量＋２
		Heal += CountEquip("C1000005") * 2;
		// CountEquip counts copies in hand, pile and used cards. An equipped card adds its bonus
		// wherever it sits in the deck.
		Attack += CountEquip("C2000001") * 4;
		Magic += CountEquip("C2000002") * 2;
		Guard += CountEquip("C2000004") * 5;
		Heal += CountEquip("C2000005") * 4;
		//攻撃力＋２
		Attack += CountEquip("C2000006") * 2;
		Heal += CountEquip("C1000006") * 1;
		// Scales with damage taken. Two copies in LastPlayed and LastDamaged 5 add 2 × 5 × 3 = 30
		// attack and open the attack gate.
		if (CountLastPlayed("C3000026") > 0 && LastDamaged > 0) {
			Attack += CountLastPlayed("C3000026") * LastDamaged * 3;
			AttackBase = 1;
		}
		if (CountHands("C4000012") > 0 && LastDamaged > 0) {
			Attack += CountHands("C4000012") * LastDamaged;
			AttackBase = 1;
		}
		//アタック効果が２倍のエリア
		if (CountHands("C2000007") > 0) {
			// Holding any copy opens the attack gate and adds one attack per copy. The flat
			// equipment attack bonuses then show up through RealAttack.
			AttackBase = 1;
			Attack += CountHands("C2000007");
		}
		//マジック効果が２倍のエリア
		if (CountHands("C2000008") > 0) {
			MagicBase = 1;
			Magic += CountHands("C2000008");
		}
		//回復効果が２倍のエリア
		if (CountHands("C2000009") > 0) {
			HealBase = 1;
			Heal += CountHands("C2000009");
		}
		//防御効果が2倍のエリア
		if (CountHands("C2000010") > 0) {
			GuardBase = 1;
			Guard += CountHands("C2000010");
		}
		// The outer count checks only skip work. Each block adds its per-copy amount to all four
		// values without touching any base gate.
		if (CountEquip("C2000101") > 0) {
			Attack += CountEquip ("C2000101") * 1;
			Magic += CountEquip ("C2000101") * 1;
			Heal += CountEquip ("C2000101") * 1;
			Guard += CountEquip ("C2000101") * 1;
		}
		if (CountEquip("C3000101") > 0) {
			Attack += CountEquip ("C3000101") * 2;
			Magic += CountEquip ("C3000101") * 2;
			Heal += CountEquip ("C3000101") * 2;
			Guard += CountEquip ("C3000101") * 2;
		}
		if (CountEquip("C4000101") > 0) {
			Attack += CountEquip ("C4000101") * 4;
			Magic += CountEquip ("C4000101") * 4;
			Heal += CountEquip ("C4000101") * 4;
			Guard += CountEquip ("C4000101") * 4;
		}
		if (CountEquip("C4000047") > 0) {
			Attack += CountEquip("C4000047") * 3;
			Magic += CountEquip("C4000047") * 3;
			Heal += CountEquip("C4000047") * 3;
			Guard += CountEquip("C4000047") * 3;
		}
		if (CountEquip("C5000102") > 0) {
			Attack += CountEquip("C5000102") * 7;
			Magic += CountEquip("C5000102") * 7;
			Heal += CountEquip("C5000102") * 7;
			Guard += CountEquip("C5000102") * 7;
		}
		//アタックとマジック
		if (CountHands("C5000025") > 0) {
			AttackBase = MagicBase = 1;
			Attack += CountHands("C5000025") * 1;
			Magic += CountHands("C5000025") * 1;
		}
		//ヒールとガード
		if (CountHands("C5000026") > 0) {
			GuardBase = HealBase = 1;
			Guard += CountHands("C5000026") * 1;
			Heal += CountHands("C5000026") * 1;
		}

		//攻撃力＋５
		Attack += CountEquip("C3000001") * 5;
		//魔法力＋２
		Magic += CountEquip("C3000001") * 2;
		//攻撃力＋３０
		Attack += CountHands("C1300007") * 30;
		//魔法力＋３０
		Magic += CountHands("C1300007") * 30;
		//魔法力＋４
		Magic += CountEquip("C3000002") * 4;
		//防御力＋７
		Guard += CountEquip("C3000004") * 7;
		//回復量＋６
		Heal += CountEquip("C3000005") * 6;

		//ガードを無効化
		if (CountEquip("C1200016") > 0) {
			// Each copy adds 100 attack. GuardRate 0 then zeroes RealGuard, and the later
			// multipliers in this method leave 0 at 0.
			Attack += CountEquip("C1200016") * 100;
			GuardRate = 0;
		}
		//回復を無効化
		if (CountEquip("C1200022") > 0) {
			Magic += CountEquip("C1200022") * 100;
			HealRate = 0;
		}
		//アタック効果が２倍以上
		if (CountHands("C3000007") > 0) {
			// Rates grow exponentially with the copies held. Three copies multiply AttackRate by
			// 2^3 = 8, on top of whatever rate is already there.
			AttackRate *= Useful.IntPow(2, CountHands("C3000007"));
		}
		//マジック効果が２倍以上
		if (CountHands("C3000008") > 0) {
			MagicRate *= Useful.IntPow(2, CountHands("C3000008"));
		}
		//回復効果が２倍以上
		if (CountHands("C3000010") > 0) {
			HealRate *= Useful.IntPow(2, CountHands("C3000010"));
		}
		if (CountEquip("C5000101") > 0) {
			MagicRate *= Useful.IntPow(2, CountEquip("C5000101"));
			HealRate *= Useful.IntPow(2, CountEquip("C5000101"));
		}
		if (CountEquip("C5000103") > 0) {
			AttackRate *= Useful.IntPow(2, CountEquip("C5000103"));
			MagicRate *= Useful.IntPow(2, CountEquip("C5000103"));
		}
		if (CountHands("C5000120") > 0) {
			AttackRate *= Useful.IntPow(2, CountHands("C5000120"));
			MagicRate *= Useful.IntPow(2, CountHands("C5000120"));
			GuardRate *= Useful.IntPow(2, CountHands("C5000120"));
			HealRate *= Useful.IntPow(2, CountHands("C5000120"));
		}
		//攻撃力＋9
		Attack += CountEquip("C4000001") * 9;
		//魔法力＋５
		Magic += CountEquip("C4000002") * 5;
		//回復量＋７
		Heal += CountEquip("C4000002") * 7;
		//回復量＋６
		Heal += CountEquip("C4000003") * 6;
		//防御力＋１０
		Guard += CountEquip("C4000004") * 10;
		Attack += CountEquip("C5000106") * 20;
		Magic += CountEquip("C5000107") * 15;
		Heal += CountEquip("C5000108") * 25;
		Guard += CountEquip("C5000109") * 30;
		Attack += CountEquip("C1400010") * 30;
		Magic += CountEquip("C1400011") * 25;
		if (CountHands("C4000007") > 0) {
			Attack += 5;
			AttackBase = 1;
		}
		if (CountHands("C4000008") > 0) {
			Magic += 5;
			MagicBase = 1;
		}
		if (CountHands("C4000009") > 0) {
			Guard += 5;
			GuardBase = 1;
		}
		if (CountHands("C4000010") > 0) {
			Heal += 5;
			HealBase = 1;
		}

		//HPを増やすモノ
		NewMaxHP += CountEquip("C1000003") * 6;
		// Each listed id adds a fixed amount per copy to the base of 10. Two C1000003 and one
		// C1000004 give 10 + 12 + 1 = 23.
		NewMaxHP += CountEquip("C1000004") * 1;
		NewMaxHP += CountEquip("C1000005") * 2;
		NewMaxHP += CountEquip("C2000003") * 12;
		NewMaxHP += CountEquip("C2000004") * 3;
		NewMaxHP += CountEquip("C2000005") * 2;
		NewMaxHP += CountEquip("C2000006") * 2;
		NewMaxHP += CountEquip("C1000006") * 1;
		NewMaxHP += CountEquip("C3000006") * 6;
		NewMaxHP += CountEquip("C3000003") * 16;
		NewMaxHP += CountEquip("C3000004") * 5;
		NewMaxHP += CountEquip("C3000005") * 5;
		NewMaxHP += CountEquip("C4000003") * 24;
		NewMaxHP += CountEquip("C4000004") * 7;
		NewMaxHP += CountEquip("C5000110") * 30;
		NewMaxHP += CountEquip("C5000114") * 50;
		// 生命力強化魔法
		double BaseMaxHP = NewMaxHP;
		// BaseMaxHP keeps the additive total for the check below. One C3000032 and one C5000006
		// turn 23 into 23 × 2 × 3 = 138.
		if(CountEquip("C3000032") > 0) {
			NewMaxHP *= Useful.IntPow(2, CountEquip("C3000032"));
		}
		if(CountEquip("C5000006") > 0) {
			NewMaxHP *= Useful.IntPow(3, CountEquip("C5000006"));
		}
		// A total that ends up below the additive sum is replaced with int.MaxValue, the same
		// value used when the total exceeds int range.
		if(NewMaxHP < BaseMaxHP) {
			NewMaxHP = int.MaxValue;
		}
		EquipsRemoved = false;
		// Doubles above int.MaxValue are capped before the cast to int.
		MaxHP = NewMaxHP > int.MaxValue ? int.MaxValue : (int)NewMaxHP;
		// Sets the floor of 10 on MaxHP. The upper bound is MaxHP itself.
		MaxHP = Useful.IntRange(10, MaxHP, MaxHP);
		// When MaxHP changes, HP moves by the same difference but stays at least 1. MaxHP 20 → 30
		// with HP 15 gives 25, while MaxHP 30 → 10 with HP 5 gives 1 instead of −15.
		if (OldMaxHP != MaxHP)
			HP = Useful.IntRange(1, HP + MaxHP - OldMaxHP, MaxHP);
		// The final clamp also covers the path where MaxHP did not change.
		HP = Useful.IntRange(0, HP, MaxHP);
		//覚醒(HP100%)
		if (CountHands ("C3000102") > 0 && HP == MaxHP) {
			// Checked after HP is settled, so the full-HP test uses the new MaxHP. Each copy
			// doubles all four rates.
			AttackRate *= Useful.IntPow (2, CountHands ("C3000102"));
			MagicRate *= Useful.IntPow (2, CountHands ("C3000102"));
			GuardRate *= Useful.IntPow (2, CountHands ("C3000102"));
			HealRate *= Useful.IntPow (2, CountHands ("C3000102"));
		}
		//覚醒(HP50%以下)
		if (CountHands ("C3000103") > 0 && HP <= Mathf.FloorToInt (MaxHP * 0.5f)) {
			// The threshold rounds down: MaxHP 45 gives 22. At HP 22 or less, every rate is
			// tripled per copy.
			AttackRate *= Useful.IntPow (3, CountHands ("C3000103"));
			MagicRate *= Useful.IntPow (3, CountHands ("C3000103"));
			GuardRate *= Useful.IntPow (3, CountHands ("C3000103"));
			HealRate *= Useful.IntPow (3, CountHands ("C3000103"));
		}
	}

	/// <summary>
	/// While StopTime is above 0 nothing here runs. Guard, ailments and the LastPlayed records all
	/// stay as they were.
	/// </summary>
	public void BeforeAct() {
		//スタン効果だったら判定飛ばす
		if (StopTime > 0) {
		} else {
			//使用前に初期化する項目
			Guard = GuardBase = 0;
			// Guard is reset here rather than in Acted, so Acted's guard bonuses stack on a value
			// cleared at this point.
			GuardRate = 1;
			//何かを戦闘冒頭で解放するエリア
			if (CountHands("C1000006") > 0 || CountHands("C3000012") > 0 || CountHands("C4000041") > 0) {
				// Any one listed card in hand clears poison. C4000041 appears in every clearing
				// condition here, so it also clears bleed, seal, petrify and paralysis.
				PoisonDamage = PoisonTurn = 0;
			}
			if (CountHands("C2000005") > 0 || CountHands("C4000041") > 0) {
				Bleed = 0;
			}
			if (CountHands("C3000005") > 0 || CountHands("C4000041") > 0) {
				Sealed = 0;
			}
			if (CountHands("C4000004") > 0 || CountHands("C4000041") > 0) {
				Petrify = 0;
			}
			//麻痺解除
			if (CountHands("C3000106") > 0 || CountHands("C4000041") > 0) {
				// Walks the visible Card components under BattleData's hand object rather than
				// HandCards. It re-runs Init on each card it unparalyzes so the card refreshes
				// from its data.
				foreach (Card c in BattleData.instance.CardHands.GetComponentsInChildren<Card>()) {
					if (c.ThisCard.Paralyzed) {
						c.ThisCard.Paralyzed = false;
						c.Init(c.ThisCard);
					}
				}
			}
			//手札を捨てない前に直前のデータをIDで入れ替え
			MoveNowPlayedToLast();
		}
	}
		
	/// <summary>
	/// Attack int
	/// </summary>
	/// <returns>The attack.</returns>
	public int RealAttack {
		// Multiplies value, rate and the 0/1 base gate in double. Blind caps any positive result
		// at 1, and a stunned hero gets 0. If the int cast comes out negative, int.MaxValue is
		// returned instead.
		get {
			// Attack 7, AttackRate 4 and AttackBase 1 give 28. The same with AttackBase 0 gives 0.
			double v = Attack * AttackRate * AttackBase;
			if (Blind > 0 && v > 0)
				v = 1;
			if (Hero != null && Stuned && v > 0)
				v = 0;
			return (int)v < 0 ? int.MaxValue : (int)v;
		}
	}

	/// <summary>
	/// Magic int
	/// </summary>
	/// <returns>The magic.</returns>
	public int RealMagic {
		// Same scheme as RealAttack, with Silent in place of Blind.
		get {
			double v = Magic * MagicRate * MagicBase;
			if (Silent > 0 && v > 0)
				v = 1;
			if (Hero != null && Stuned && v > 0)
				v = 0;
			return (int)v < 0 ? int.MaxValue : (int)v;
		}
	}

	/// <summary>
	/// Guard int
	/// </summary>
	/// <returns>The guard.</returns>
	public int RealGuard {
		get {
			// Enemies ignore the Guard fields entirely. They use the master's guard value, or 0
			// while GuardZeroTurn is active.
			if(ThisMaster != null) {
				if (GuardZeroTurn > 0)
					return 0;
				return ThisMaster.Data.Guard;
			}
			// Player guard has no ailment cap; only stun zeroes it.
			double v = Guard * GuardRate * GuardBase;
			if (Hero != null && Stuned && v > 0)
				v = 0;
			return (int)v < 0 ? int.MaxValue : (int)v;
		}
	}

	/// <summary>
	/// Heal int
	/// </summary>
	/// <returns>The heal.</returns>
	public int RealHeal {
		// Heal has no ailment cap here. Bleed is handled in Healed, where healing becomes damage.
		get {
			double v = Heal * HealRate * HealBase;
			if (Hero != null && Stuned && v > 0)
				v = 0;
			return (int)v < 0 ? int.MaxValue : (int)v;
		}
	}

	/// <summary>
	/// 山札情報
	/// </summary>
	/// <returns>The cards.</returns>
	public CardData[] PileCards() {
		// Each card-list method returns an empty array when its container is unset, so the count
		// helpers need no null checks.
		if (Piles == null)
			return new CardData[0];
		return Piles.GetComponentsInChildren<CardData>();
	}

	/// <summary>
	/// 手札情報
	/// </summary>
	/// <returns>The cards.</returns>
	public CardData[] HandCards() {
		if (Hands == null)
			return new CardData[0];
		return Hands.GetComponentsInChildren<CardData>();
	}
	/// <summary>
	/// 使用済み情報
	/// </summary>
	/// <returns>The cards.</returns>
	public CardData[] UsedCards() {
		if (Useds == null)
			return new CardData[0];
		return Useds.GetComponentsInChildren<CardData>();
	}
	/// <summary>
	/// 全情報を取得
	/// </summary>
	/// <returns>The cards.</returns>
	public CardData[] AllCards() {
		// Lists pile, then hand, then used cards. NowPlayed and LastPlayed records are left out,
		// matching CountEquip.
		return PileCards()
			.Concat(HandCards())
			.Concat(UsedCards())
			.ToArray();
	}

	/// <summary>
	/// ターン開始前にあったカード情報
	/// </summary>
	/// <returns>The cards.</returns>
	public CardData[] LastPlayedCards() {
		if (LastPlayed == null)
			return new CardData[0];
		return LastPlayed.GetComponentsInChildren<CardData>();
	}

	/// <summary>
	/// プレイ中のカード情報
	/// </summary>
	/// <returns>The cards.</returns>
	public CardData[] NowPlayedCards() {
		if (NowPlayed == null)
			return new CardData[0];
		return NowPlayed.GetComponentsInChildren<CardData>();
	}

	/// <summary>
	/// 山札からカードを引く処理
	/// </summary>
	/// <returns>The card.</returns>
	public CardData DrawCard() {
		// Returns null when the pile is empty. It does not move used cards back into the pile.
		if (PileCards().Length > 0) {
			// Takes the first pile child in hierarchy order; the shuffle methods arrange that
			// order.
			var c = PileCards().FirstOrDefault();
			if (c != null) {
				// Reparenting appends the card as the last child of the hand.
				c.transform.parent = Hands.transform;
				// Any earlier paralysis is cleared on every draw and set again only while Petrify
				// is above 0. Locked is also cleared.
				c.Paralyzed = false;
				//石化状態なら麻痺させる
				if (Petrify > 0)
					c.Paralyzed = true;
				c.Locked = false;
				UserData.instance.AddDict (c.ThisMaster.Data.id);
				return c;
			}
		}
		return null;
	}
	/// <summary>
	/// カードをシャッフルして山に移す
	/// </summary>
	public void ShuffleUsedToPile() {
		// Used and pile cards are merged and sorted by a random key per card.
		var cs = UsedCards ().Concat(PileCards ()).ToList ();
		cs = cs.OrderBy((CardData x) => Random.Range(0f, 1f)).ToList ();
		foreach (var c in cs) {
			// Every card moves out to Shuffling first and then back, so all of them are appended
			// to Piles in the shuffled order. Moving them straight into Piles would leave cards
			// already there in their old positions.
			c.transform.parent = Shuffling.transform;
		}
		foreach (var c in cs) {
			c.transform.parent = Piles.transform;
		}

	}
	/// <summary>
	/// カードをシャッフル
	/// </summary>
	public void ShufflePile() {
		// Same two-step reparenting as ShuffleUsedToPile, but over the pile only. GetPlayerTrap
		// calls this after adding trap cards.
		var cs = PileCards ().ToList ();
		cs = cs.OrderBy((CardData x) => Random.Range(0f, 1f)).ToList ();
		foreach (var c in cs) {
			c.transform.parent = Shuffling.transform;
		}
		foreach (var c in cs) {
			c.transform.parent = Piles.transform;
		}
	}

	/// <summary>
	/// 敵を初期化数値で初期化
	/// </summary>
	public void SetEnemyDefaultParam(int Floor, DungeonMaster Master){
		// Enemy HP is the master HP scaled by the dungeon's HPBase percentage. HP 80 with HPBase
		// 150 gives 120.
		HP = MaxHP = Mathf.RoundToInt (ThisMaster.Data.HP * Master.Data.HPBase / 100);
		// All three timers start full, and a slot the master does not use gets 0.
		ActTime1 = EnemyTurn (1);
		ActTime2 = EnemyTurn (2);
		ActTime3 = EnemyTurn (3);
		PoisonDamage = PoisonTurn = Weaken = WeakenTurn = GuardZeroTurn = 0;
		Stuned = false;

		// If the player holds C1300010 when the enemy is set up, every active timer gets one extra
		// turn and the enemy starts stunned. Unused slots stay at 0.
		if(BattleData.instance.PlayerBattler && BattleData.instance.PlayerBattler.CountHands("C1300010") > 0) {
			//スタン
			ActTime1 = ActTime1 > 0 ? ActTime1 + 1 : 0;
			ActTime2 = ActTime2 > 0 ? ActTime2 + 1 : 0;
			ActTime3 = ActTime3 > 0 ? ActTime3 + 1 : 0;
			Stuned = true;
		}


		// Beyond floor 100 the stats scale with rank. Floor 250 gives rank 2, so an enemy with HP
		// 120 becomes (120 + 120) × 4 × 2 = 1920, with DamageBonus 40 and DamageRate 3.
		if(Floor > 100) {
			int rank = GetFloorRank(Floor);
			// 100階毎に+60
			HP = MaxHP = (HP + 60 * rank) * 4 * rank;
			// 100階毎に被ダメ+20
			DamageBonus = 20 * rank;
			// 100階毎にダメージ倍率+1
			DamageRate = rank + 1;
		}
	}

	/// <summary>
	/// フロアの100毎に1ずつ増加
	/// </summary>
	/// <returns>The floor rank.</returns>
	public int GetFloorRank(int Floor) {
		if (Floor <= 100)
			return 0;
		// Floors 101 to 199 give 1, and 200 gives 2. Floor 100 and below give 0, so the floor >
		// 100 branches never see rank 0.
		return Mathf.FloorToInt (Floor / 100f);
	}

	/// <summary>
	/// 敵の攻撃ターンを減らす
	/// </summary>
	public void EnemyTurnCounts(){
		// Each timer drops by one and never goes below 0, including unused slots already at 0.
		ActTime1 = Mathf.Max (0,ActTime1 - 1);
		ActTime2 = Mathf.Max (0,ActTime2 - 1);
		ActTime3 = Mathf.Max (0,ActTime3 - 1);
	}

	/// <summary>
	/// 敵が攻撃する時
	/// </summary>
	public bool CanAttackByEnemy(){
		// True when any active slot has counted down. An unused slot's 0 does not count, because
		// EnemyTurn returns 0 for it.
		return ((ActTime1 <= 0 && EnemyTurn(1) > 0) || (ActTime2 <= 0 && EnemyTurn(2) > 0)  || (ActTime3 <= 0 && EnemyTurn(3) > 0));
	}

	/// <summary>
	/// Runs slots 1, 2 and 3 in order, each waiting for the previous attack coroutine's callback.
	/// Coroutine is started on this component only after every due slot has finished.
	/// </summary>
	public void EnemyAttack(BattlerData Target, IEnumerator Coroutine) {
		EnemyAct1 (Target, Coroutine);
	}
	//エネミーの動作１
	private void EnemyAct1(BattlerData Target, IEnumerator Coroutine) {
		int damage = 0;
		// A due slot attacks and reloads its timer only in the completion callback. A slot that is
		// not due passes straight to the next slot.
		if(ActTime1 <= 0 && EnemyTurn(1) > 0) {
			damage = ThisMaster.Data.Dmg1;
			// The floor bonus applies only to positive base damage. Dmg1 12, DamageBonus 40, slot
			// length 3 and DamageRate 3 give (12 + 40 × 3) × 3 = 396, while a zero-damage ailment
			// attack stays 0.
			if(DamageBonus > 0 && damage > 0) {
				// フロアによるダメージボーナスを付与する
				damage += DamageBonus * EnemyTurn(1);
				damage *= DamageRate;
			}
			StartCoroutine (_EnemyAttack (Target, damage, ThisMaster.Data.Add1, ThisMaster.Data.Val1, ThisMaster.IsMagic (1), () => {
				ActTime1 = EnemyTurn (1);
				EnemyAct2 (Target, Coroutine);
			}));
		}else{
			EnemyAct2(Target, Coroutine);
		}
	}

	//エネミーの動作２
	private void EnemyAct2(BattlerData Target, IEnumerator Coroutine) {
		int damage = 0;
		if(ActTime2 <= 0 && EnemyTurn(2) > 0) {
			damage = ThisMaster.Data.Dmg2;
			if(DamageBonus > 0 && damage > 0){
				damage += DamageBonus * EnemyTurn(2);
				damage *= DamageRate;
			}
			StartCoroutine (_EnemyAttack (Target, damage, ThisMaster.Data.Add2, ThisMaster.Data.Val2, ThisMaster.IsMagic (2), () => {
				ActTime2 = EnemyTurn (2);
				EnemyAct3 (Target, Coroutine);
			}));
		}else{
			EnemyAct3(Target, Coroutine);
		}
	}

	//エネミーの動作３
	private void EnemyAct3(BattlerData Target, IEnumerator Coroutine) {
		int damage = 0;
		if(ActTime3 <= 0 && EnemyTurn(3) > 0) {
			damage = ThisMaster.Data.Dmg3;
			if(DamageBonus > 0 && damage > 0){
				damage += DamageBonus * EnemyTurn(3);
				damage *= DamageRate;
			}
			StartCoroutine (_EnemyAttack (Target, damage, ThisMaster.Data.Add3, ThisMaster.Data.Val3, ThisMaster.IsMagic (3), () => {
				ActTime3 = EnemyTurn (3);
				AfterEnemyAct (Coroutine);
			}));
		}else{
			AfterEnemyAct(Coroutine);
		}
	}
	//エネミーの全動作が終わった時の処理
	private void AfterEnemyAct(IEnumerator Coroutine) {
		// Stun lasts through the enemy's whole action sequence and is cleared here before the
		// caller's coroutine starts.
		Stuned = false;
		StartCoroutine (Coroutine);
	}

	// 敵の攻撃処理
	private IEnumerator _EnemyAttack(BattlerData Target, int damage, string add, int addvalue, bool IsMagic, System.Action OnEnd) {

		// Only reflect or counter turns ailments off. A hit reduced to 0 below still applies its
		// ailment.
		bool EnableAilment = true;
		// Reductions run in order, and later ones can override earlier ones. Two C5000104 copies
		// divide by 4, so 30 becomes 7.5 and rounds to 8.
		if (Target.CountEquip("C5000104") > 0) {
			damage = Mathf.RoundToInt((float)(damage) / Useful.IntPow(2, Target.CountEquip("C5000104")));
		}
		// Copies in NowPlayed and LastPlayed add into one exponent.
		if(Target.CountNowPlayed("C4000019") > 0 || Target.CountLastPlayed("C4000019") > 0) {
			damage = Mathf.RoundToInt((float)(damage) / Useful.IntPow(2, Target.CountNowPlayed("C4000019") + Target.CountLastPlayed("C4000019")));
		}
		if(Target.CountNowPlayed("C2000035") > 0 && IsMagic) {
			damage = 0;
		}
		if(Target.CountHands("C5000111") > 0 && IsMagic) {
			damage = Mathf.RoundToInt((float)(damage) / Useful.IntPow(4, Target.CountHands("C5000111")));
		}
		// After the divisions, any remaining positive damage becomes exactly 10. This raises a
		// small hit of 3 as well as lowering a large one.
		if (Target.CountNowPlayed("C3000029") > 0 && damage > 0) {
			damage = 10;
		}
		if (Target.CountNowPlayed("C4000016") > 0 || Target.CountNowPlayed("C2000031") > 0) {
			damage = 0;
		}
		// Holding C1300026 blocks the hit when NowPlayed holds six or more records.
		if (Target.CountHands("C1300026") > 0 && Target.NowPlayedCards().Length >= 6) {
			damage = 0;
		}

		//ダメージが出るものは計算
		if (damage > 0) {
			//攻撃音出す
			EnemyAttackSound (IsMagic);
			//ダメージを受ける演出
			BattleData.instance.PlayerCharaShake ();
			// 重力系
			if (add == "Gravity") {
				// Gravity ignores the damage number and takes addvalue percent of the target's
				// current HP.
				Target.GravityDamaged (addvalue);
			} else if (IsMagic) {
				//弱体化分防御力を下げる
				if (Weaken > 0 && Target.CountHands("C4000047") > 0) {
					// Weaken lowers the hit but never below 1: damage 5 with Weaken 10 gives 1. On
					// the magic path this needs C4000047 in the target's hand; on the physical
					// path it always applies.
					damage = Useful.IntRange (1, damage - Weaken, damage);
				}
				//反射するやつ
				if (Target.CountNowPlayed("C4000020") > 0) {
					// 反射したら状態異常は無効
					EnableAilment = false;
					//ポップアップを出す
					Target.Popup (GameData.IsJp () ? "反射!" : "Reflect!");
					//ワンクッション
					yield return new WaitForSeconds (0.3f);
					// Reflected magic damages this enemy, not the target, and skips guard.
					MagicDamaged (damage);
				}else if (Target.CountHands("C3000009") > 0 || Target.CountEquip("C4000029") > 0){
					Target.AttackDamaged (damage);
				}else{
					Target.MagicDamaged (damage);
				}
				yield return new WaitForSeconds (0.3f);
			} else {
				//弱体化分攻撃力を下げる
				if (Weaken > 0) {
					damage = Useful.IntRange (1, damage - Weaken, damage);
				}
				//カウンターするやつ
				if (Target.CountNowPlayed("C4000034") > 0) {
					// カウンターしたら状態異常は無効
					EnableAilment = false;
					//ポップアップを出す
					Target.Popup (GameData.IsJp () ? "カウンター!" : "Counter!");
					//ワンクッション
					yield return new WaitForSeconds (0.3f);
					// A countered hit goes through this enemy's AttackDamaged, so the enemy's
					// RealGuard, taken from its master, reduces it.
					AttackDamaged (damage);
				}else if (Target.CountNowPlayed("C3000029") > 0) {
					// C3000029 sends physical hits through MagicDamaged, which skips guard.
					Target.MagicDamaged (damage);
				}else{
					Target.AttackDamaged (damage);
				}
				yield return new WaitForSeconds (0.3f);
			}

		}

		//状態異常をプレイヤーに付与
		if (EnableAilment) {
			switch (add) {
			case "Poison":
				// Poison strength grows by 5 per floor rank, so floor 250 adds 10 to addvalue.
				int rank = GetFloorRank(BattleData.instance.Floor);
				// Each Get* method returns its own wait: 0 when resisted and 0.3 seconds when
				// applied, so a resisted ailment adds no delay.
				yield return new WaitForSeconds (Target.GetPlayerPoison (this, addvalue + rank * 5));
				break;
			case "Tumble":
				yield return new WaitForSeconds (Target.GetPlayerTumble (this));
				break;
			case "Paralyze":
				yield return new WaitForSeconds (Target.GetPlayerParalyze (this));
				break;
			case "Suicide":
				//攻撃音出す
				BattleData.instance.PlayAttack ();
				// Suicide deals this enemy's full current HP to itself as magic damage.
				MagicDamaged (HP);
				yield return new WaitForSeconds (0.3f);
				break;
			case "Curse":
				yield return new WaitForSeconds (Target.GetPlayerCurse (this, addvalue));
				break;
			case "Rust":
				yield return new WaitForSeconds (Target.GetPlayerRust (this));
				break;
			case "Bleed":
				yield return new WaitForSeconds (Target.GetPlayerBleed (this));
				break;
			case "Stun":
				yield return new WaitForSeconds (Target.GetPlayerStun (this));
				break;
			case "Blind":
				yield return new WaitForSeconds (Target.GetPlayerBlind (this));
				break;
			case "Silent":
				yield return new WaitForSeconds (Target.GetPlayerSilent (this));
				break;
			case "Petrify":
				yield return new WaitForSeconds (Target.GetPlayerPetrify (this));
				break;
			case "Seal":
				yield return new WaitForSeconds (Target.GetPlayerSeal (this));
				break;
			case "Lure":
				yield return new WaitForSeconds (Target.GetPlayerLure (this));
				break;
			case "Death":
				yield return new WaitForSeconds (Target.GetPlayerDeath (this, addvalue));
				break;
			case "Heal":
				// HP吸収
				addvalue = Mathf.RoundToInt((float)(addvalue) / (float)ThisMaster.Data.HP * MaxHP);
				Healed (addvalue);
				yield return new WaitForSeconds (0.3f);
				break;
			case "Trap":
				yield return new WaitForSeconds (Target.GetPlayerTrap (this, addvalue));
				break;
			}
		}

		// Labels are refreshed even when no damage or ailment happened.
		BattleData.instance.SetLabels ();
		//ワンクッション
		yield return null;
		// OnEnd runs one frame after the labels update and chains to the next slot.
		if (OnEnd != null)
			OnEnd ();
	}

	//プレイヤーに状態異常を付与
	//毒
	public float GetPlayerPoison (BattlerData User, int val){
		// The poison-to-heal card takes priority over immunity: val × 5 is healed instead, which
		// Healed turns into damage while Bleed is active.
		if(CountHands("C3000012") > 0) {
			// 猛毒無効化の状態なら猛毒をHeal処理
			BattleData.instance.PlayHeal();
			Healed(val * 5);
		}else if (CountHands("C1000006") > 0 || ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：毒+" + val, ThisName() + " Resist: Poison +" + val);
		}else{
			BattleData.instance.PlayAilment ();
			// Poison strength stacks, but the turn count is reset to 5 rather than extended.
			PoisonDamage += val;
			PoisonTurn = 5;
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "毒" : "Poison") + " +" + val + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "毒: 毎ターンダメージ" : "Poison: Damage each turn.";
			BattleData.instance.AddBattleLog (ThisName() + " 毒+" + val, ThisName() + " Poison +" + val);
			return 0.3f;
		}
		return 0f;
	}

	public float GetEnemyPoison (BattlerData User, int val){
		// The rate is 2 per copy of C4000044 held by the user. Two copies give rate 4, so val 3
		// adds 12 poison over 20 turns. The popup and log still show val before scaling.
		int rate = User.CountHands("C4000044") > 0 ? 2 * User.CountHands("C4000044") : 1;
		PoisonDamage += val * rate;
		PoisonTurn = 5 * rate;
		BattleData.instance.PlayAilment ();
		Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "毒" : "Poison") + " +" + val + "</color>");
		BattleData.instance.SetLabels ();
		BattleData.instance.AddBattleLog (ThisName() + " 毒+" + val, ThisName() + " Poison+" + val);
		return 0.3f;
	}

	//転倒
	public float GetPlayerTumble(BattlerData User){
		// Resisted by C3000006 or general immunity. Otherwise each hand card is moved to Useds
		// through Discard and its visual is removed.
		if (CountHands("C3000006") > 0  || ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：転倒(手札を全て捨て札にする)", ThisName() + " Resist: Tumble(Discard all hands)");
		}else{
			foreach (var c in HandCards()) {
				Discard (c);
				BattleData.instance.RemoveCardFromVisual(c);
			}
			BattleData.instance.PlayAttack ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "転倒" : "Tumble") + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "転倒: 手札を全て捨て札にする" : "Tumble: Discard all hands.";
			BattleData.instance.AddBattleLog (ThisName() + " 転倒(手札を全て捨て札にする)", ThisName() + " Tumble(Discard all hands)");
			return 0.3f;
		}
		return 0f;
	}

	//麻痺
	public float GetPlayerParalyze(BattlerData User){
		// Paralyzes only the cards in hand now. Cards drawn later are unaffected unless Petrify is
		// set.
		if (CountHands("C2000006") > 0  || ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：麻痺(現在の手札がプレイ不可になる)", ThisName() + " Resist: Paralyze(Disable all hands)");
		}else{
			foreach (var c in HandCards()) {
				c.Paralyzed = true;
				BattleData.instance.ResetCardVisual(c);
			}
			BattleData.instance.PlayAilment ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "麻痺" : "Paralyze") + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "麻痺: 現在の手札がプレイ不可になる" : "Paralyze: Disable all hands.";
			BattleData.instance.AddBattleLog (ThisName() + " 麻痺(現在の手札がプレイ不可になる)", ThisName() + " Paralyze(Disable all hands)");
			return 0.3f;
		}
		return 0f;
	}

	//呪い
	public float GetPlayerCurse(BattlerData User, int val){
		if (CountHands("C4000004") > 0  || ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：呪い+" + val + "(山札に呪いカードを加えられる)", ThisName() + " Resist: Curse +" + val + "(Add Curse card to deck)");
		}else{
			// Adds val copies of card C9900002 through BattleData. With val 0 nothing is added,
			// but the popup still shows.
			for (int i = 0; i < val; i++) {
				var card = Masters.instance.CardByID("C9900002");
				BattleData.instance.AddNewCardToPile(card);
			}
			BattleData.instance.PlayAilment ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "呪い" : "Curse") + " +" + val + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "呪い: 山札に呪いカードを加えられる" : "Curse: Add Curse card to deck.";
			BattleData.instance.AddBattleLog (ThisName() + " 呪い+" + val + "(山札に呪いカードを加えられる)", ThisName() + " Curse +" + val + "(Add Curse card to deck)");
			return 0.3f;
		}
		return 0f;
	}

	//腐食
	public float GetPlayerRust(BattlerData User){
		// Rust destroys the hand cards outright and counts them in LostCards, unlike Tumble, which
		// only discards them.
		if (CountHands("C3000003") > 0   || ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：腐食(手札をデッキから破棄する)", ThisName() + " Resist: Rust(Trash all hands from deck)");
		}else{
			foreach (var c in HandCards()) {
				LostCards++;
				GameObject.Destroy(c.gameObject);
				BattleData.instance.RemoveCardFromVisual(c);
			}
			BattleData.instance.PlayAilment ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "腐食" : "Rust") + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "腐食: 手札をデッキから破棄する" : "Rust: Trash all hands from deck.";
			BattleData.instance.AddBattleLog (ThisName() + " 腐食(手札をデッキから破棄する)", ThisName() + " Rust(Trash all hands from deck)");
			return 0.3f;
		}
		return 0f;
	}

	//盲目
	public float GetPlayerBlind(BattlerData User){
		if (CountHands("C5000113") > 0  || ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：盲目(アタック値が1以下になる)", ThisName() + " Resist: Blind(Attack becomes 1)");
		}else{
			// Blind, Silent and Bleed are each set to 3 rather than stacked when they land again.
			Blind = 3;
			BattleData.instance.PlayAilment ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "盲目" : "Blind") + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "盲目: アタック値が1以下になる" : "Blind: Attack becomes 1.";
			BattleData.instance.AddBattleLog (ThisName() + " 盲目(アタック値が1以下になる)", ThisName() + " Blind(Attack becomes 1)");
			return 0.3f;
		}
		return 0f;
	}
	//沈黙
	public float GetPlayerSilent(BattlerData User){
		if (CountHands("C5000112") > 0   || ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：沈黙(マジック値が1以下になる)", ThisName() + " Resist: Silent(Magic becomes 1)");
		}else{
			Silent = 3;
			BattleData.instance.PlayAilment ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "沈黙" : "Silent") + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "沈黙: マジック値が1以下になる" : "Silent: Magic becomes 1.";
			BattleData.instance.AddBattleLog (ThisName() + " 沈黙(マジック値が1以下になる)", ThisName() + " Silent(Magic becomes 1)");
			return 0.3f;
		}
		return 0f;
	}
	//出血
	public float GetPlayerBleed(BattlerData User){
		if (CountHands("C2000005") > 0  || ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：出血(HP回復せず、代わりにダメージを受ける)", ThisName() + " Resist: Bleed(Healing is now dealing damage instead)");
		}else{
			Bleed = 3;
			BattleData.instance.PlayAilment ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "出血" : "Bleed") + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "出血: HP回復せず、代わりにダメージを受ける" : "Bleed: Healing is now dealing damage instead.";
			BattleData.instance.AddBattleLog (ThisName() + " 出血(HP回復せず、代わりにダメージを受ける)", ThisName() + " Bleed(Healing is now dealing damage instead)");
			return 0.3f;
		}
		return 0f;
	}
	//スタン
	public float GetPlayerStun(BattlerData User, int value = 1){
		// Stun checks only general immunity; no single card in hand resists it.
		if (ImmuneToAilment()) {
			BattleData.instance.AddBattleLog(ThisName() + " 無効化：スタン(アクションが全て0になる)", ThisName() + " Resist: Stun(Actions become 0.)");
			return 0f;
		} 
		// For a hero, Stuned makes every Real* value 0 until the enemy's sequence ends.
		this.Stuned = true;
		BattleData.instance.PlayAilment();
		Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "スタン" : "Stun") + "</color>");
		BattleData.instance.TipsText.text = GameData.IsJp () ? "スタン: アクションが全て0になる" : "Stun: Actions become 0.";
		BattleData.instance.AddBattleLog (ThisName() + " スタン(アクションが全て0になる)", ThisName() + " Stun(Actions become 0.)");
		return 0.3f;
	}
	//石化
	public float GetPlayerPetrify(BattlerData User){
		if (CountHands("C4000003") > 0 || ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：石化(新しく引く手札が全て使用不可になる)", ThisName() + " Resist: Petrified(Disable all cards you draw)");
		}else{
			// Petrify is a flag that DrawCard reads. BeforeAct clears it when C4000004 or C4000041
			// is in hand.
			Petrify = 1;
			BattleData.instance.PlayAilment ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "石化" : "Petrified") + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "石化: 新しく引く手札が全て使用不可になる" : "Petrified: Disable all cards you draw.";
			BattleData.instance.AddBattleLog (ThisName() + " 石化(新しく引く手札が全て使用不可になる)", ThisName() + " Petrified(Disable all cards you draw)");
			return 0.3f;
		}
		return 0f;
	}
	//封印
	public float GetPlayerSeal(BattlerData User, int val = 1){
		if (CountHands("C3000005") > 0  || ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：封印(新しいカードを引けなくなる)", ThisName() + " Resist: Seal(You can't draw new cards)");
		}else{
			// Sealed takes val directly, which defaults to 1. _EnemyAttack calls this without a
			// value.
			Sealed = val;
			BattleData.instance.PlayAilment ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "封印" : "Seal") + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "封印: 新しいカードを引けなくなる" : "Seal: You can't draw new cards.";
			BattleData.instance.AddBattleLog (ThisName() + " 封印(新しいカードを引けなくなる)", ThisName() + " Seal(You can't draw new cards)");
			return 0.3f;
		}
		return 0f;
	}
	//魅了
	public float GetPlayerLure(BattlerData User, int val = 1){
		if (ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：魅了(自分にダメージを与える)", ThisName() + " Resist: Temptation(You attack yourself.)");
		}else{
			// Temptation likewise takes val, defaulting to 1, and only general immunity resists
			// it.
			Temptation = val;
			BattleData.instance.PlayAilment ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "魅了" : "Temptation") + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "魅了: 自分にダメージを与える" : "Temptation: You attack yourself.";
			BattleData.instance.AddBattleLog (ThisName() + " 魅了(自分にダメージを与える)", ThisName() + " Temptation(You attack yourself)");
			return 0.3f;
		}
		return 0f;
	}
	//即死
	public float GetPlayerDeath(BattlerData User, int val = 0){
		// The kill threshold uses integer arithmetic before rounding: MaxHP 50 and val 30 give 50
		// × 30 / 100 = 15, so HP 15 or less is removed through MagicDamaged(HP). With val 0, only
		// HP 0 qualifies.
		if (ImmuneToAilment()) {
			BattleData.instance.AddBattleLog(ThisName() + " 無効化：即死", ThisName() + " Resist: Death");
		} else if(HP <= Mathf.RoundToInt(MaxHP * val /100)){
			BattleData.instance.PlayAilment ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "即死" : "Death") + "</color>");
			MagicDamaged(HP);
			BattleData.instance.TipsText.text = GameData.IsJp () ? "即死: 自分にダメージを与える" : "Death";
			BattleData.instance.AddBattleLog (ThisName() + " 即死(自分にダメージを与える)", ThisName() + " Death");
			return 0.3f;
		}
		return 0f;
	}
	//罠
	public float GetPlayerTrap (BattlerData User, int val){
		// Resisted by the same C3000006 that resists Tumble. The trap cards come from
		// Masters.TrapCard, and the pile is then shuffled, which mixes them in with the rest.
		if (CountHands("C3000006") > 0  || ImmuneToAilment()){
			BattleData.instance.AddBattleLog (ThisName() + " 無効化：罠+" + val + "(山札に罠カードを加えられる)", ThisName() + " Resist: Trap +" + val + "(Add Trap card to deck)");
		}else{
			for (int i = 0; i < val; i++) {
				BattleData.instance.AddNewCardToPile(Masters.instance.TrapCard());
			}
			BattleData.instance.PlayAilment ();
			Popup ("<color=#FF00FF>" + (GameData.IsJp () ? "罠" : "Trap") + " +" + val + "</color>");
			BattleData.instance.TipsText.text = GameData.IsJp () ? "罠: 山札に罠カードを加えられる" : "Trap: Add Trap card to deck.";
			BattleData.instance.AddBattleLog (ThisName() + " 罠+" + val + "(山札に罠カードを加えられる)", ThisName() + " Trap +" + val + "(Add Trap card to deck)");
			ShufflePile();
			return 0.3f;
		}
		return 0f;
	}

	/// <summary>
	/// Conditions are checked in a fixed order, and the first match grants immunity. The LastReal*
	/// conditions compare the action values recorded in those fields.
	/// </summary>
	public bool ImmuneToAilment() {
		//　不撓不屈
		if(CountNowPlayed("C1000024") > 0) {
			return true;
		}
		// 魔法遮断
		if(CountHands("C4000041") > 0) {
			return true;
		}
		//攻撃が使えなかった そして ガードが使えた そして 回復も使えた
		if (CountHands ("C1300022") > 0 && LastRealAttack == 0 && LastRealMagic == 0 && LastRealGuard > 0 && LastRealHeal > 0){
			// C1300022 in hand grants immunity only when attack and magic were both 0 while guard
			// and heal were both positive.
			return true;
		}
		D.L("不撓不屈：　" + "C1300030" + ": " + CountNowPlayed("C1300030") + " A"+ LastRealAttack + " M"+ LastRealMagic + " G"+ LastRealGuard + " H"+ LastRealHeal);
		// Same pattern, with C1300030 among the current played records.
		if (CountNowPlayed ("C1300030") > 0 && 
			LastRealAttack == 0 && LastRealMagic == 0 && LastRealGuard > 0 && LastRealHeal > 0) {
			return true;
		}
		//生贄
		if (CountNowPlayed("C1300031") > 0 && CountLastPlayed("C1300031") == 0) {
			// C1300031 protects only when it appears in NowPlayed without also being in
			// LastPlayed.
			return true;
		}
		//沈黙の聖戦
		if (CountNowPlayed ("C1300032") > 0 && 
			LastRealAttack == 0 && LastRealMagic == 0 && LastRealGuard == 0 && LastRealHeal == 0) {
			// C1300032 needs all four recorded values to be 0.
			return true;
		}
		return false;
	}

	//敵の攻撃音
	public void EnemyAttackSound(bool IsMagic){
		if (!IsMagic) {
			BattleData.instance.PlayAttack ();
		} else {
			BattleData.instance.PlayMagic ();
		}
	}

	//エネミーの各ターンから行動時間を算出する
	public int EnemyTurn(int key){
		// Returns 0 for players and for unused slots. Active slots get the master turn plus the
		// dungeon's EnemySpeed, never below 1: Turn1 2 with EnemySpeed −3 gives 1, and Turn1 0
		// stays 0 whatever the speed.
		if (ThisMaster == null) return 0;
		//マスターデータから行動時間を算出
		switch (key) {
		case 1:
			if (ThisMaster.Data.Turn1 == 0) {
				return 0;
			} else {
				return Useful.IntRange (1, ThisMaster.Data.Turn1 + BattleData.instance.ThisDungeon.Data.EnemySpeed, int.MaxValue);
			}
		case 2:
			if (ThisMaster.Data.Turn2 == 0) {
				return 0;
			} else {
				return Useful.IntRange (1, ThisMaster.Data.Turn2 + BattleData.instance.ThisDungeon.Data.EnemySpeed, int.MaxValue);
			}
		case 3:
			if (ThisMaster.Data.Turn3 == 0) {
				return 0;
			} else {
				return Useful.IntRange (1, ThisMaster.Data.Turn3 + BattleData.instance.ThisDungeon.Data.EnemySpeed, int.MaxValue);
			}
		default:
			return 0;
		}
	}

	//行動遅延
	public void BeStuned(int val){
		// The delay is added only to active slots, so unused ones stay at 0 and never become due.
		if (EnemyTurn(1) > 0){
			ActTime1 += val;
		}
		if (EnemyTurn(2) > 0){
			ActTime2 += val;
		}
		if (EnemyTurn(3) > 0){
			ActTime3 += val;
		}
	}

	//最も早い行動の攻撃タイム
	public int EnemyLastTurn(){
		int[] times = {ActTime1,ActTime2,ActTime3};
		// Finds the soonest pending attack among the positive timers. {0, 3, 2} gives 2; when all
		// are 0, FirstOrDefault yields 0.
		var result = times.Where (i => {return i > 0;}).OrderBy (i => {return i;});
		return result.FirstOrDefault ();
	}

	public string EnemyLastTurnList(){
		if (ThisMaster == null) return string.Empty;
		List<string> res = new List<string>();
		// Lists the timers of the slots the master defines, checked by raw Turn value rather than
		// EnemyTurn, and joins them with commas, for example "2,5".
		if (ThisMaster.Data.Turn1 > 0){
			res.Add(ActTime1.ToString());
		}

		if (ThisMaster.Data.Turn2 > 0){
			res.Add(ActTime2.ToString());
		}

		if (ThisMaster.Data.Turn3 > 0){
			res.Add(ActTime3.ToString());
		}
		return string.Join(",", res.ToArray());
	}
	
	//指定のカードを手札から捨て札に加える
	public void Discard(CardData ThisCard){
		// Playing is cleared, and Useds receives the card as its last child.
		ThisCard.Playing = false;
		ThisCard.transform.parent = Useds.transform;
	}

	/// <summary>
	/// カードを使用済みに登録か廃棄に
	/// </summary>
	/// <param name="ThisCard">This card.</param>
	public void PutUsedByUsing(CardData ThisCard, bool ActionEnable){
		// Checked top to bottom; the first match wins. Each destroying branch needs ActionEnable
		// and adds to LostCards. The return-to-pile branch and the default ignore ActionEnable, so
		// a card whose action was disabled still goes back to the pile or to Useds.
		if (ThisCard.ThisMaster.Data.OnceOnly != 0 && ActionEnable){
			LostCards++;
			GameObject.Destroy(ThisCard.gameObject);
			//一回きりのカードはすべて破棄
		}else if (CountNowPlayed ("C2000028") > 0 && ActionEnable) {
			LostCards++;
			GameObject.Destroy(ThisCard.gameObject);
			//使い捨てのエリアの効果が発揮されるなら必ず破棄
		}else if (CountNowPlayed ("C3000020") > 0 && ActionEnable) {//バリア！
			LostCards++;
			GameObject.Destroy(ThisCard.gameObject);
		}else if(CountNowPlayed ("C1400003") > 0 && ActionEnable) {//複製の獣
			//魔法防御状態でプレイしたカードを消す
			LostCards++;
			GameObject.Destroy(ThisCard.gameObject);
		}else if (CountHands ("C5000119") > 0 && ActionEnable) {
			//再降誕の儀
			LostCards++;
			GameObject.Destroy(ThisCard.gameObject);
		}else if (CountHands ("C1400002") > 0 && ActionEnable) {
			//消え去りし魔導の顕現
			LostCards++;
			GameObject.Destroy(ThisCard.gameObject);
		}else if (BattleData.instance.EnemyBattler.ThisMaster.HasErosion() && ActionEnable && !ImmuneToAilment()) {
			//浸食するもの
			LostCards++;
			// Erosion on the current enemy destroys played cards unless the player is immune. It
			// reads BattleData's enemy master, so that enemy must be set.
			GameObject.Destroy(ThisCard.gameObject);
		}else if (CountNowPlayed("C2000045") > 0 || CountEquip("C4000107") > 0 || CountHands("C3000104") > 0) {
			ThisCard.Playing = false;
			//使用済みではなく山札に戻す処理に代わる
			ThisCard.transform.parent = Piles.transform;
		}else{
			ThisCard.Playing = false;
			ThisCard.transform.parent = Useds.transform;
		}
	}

	//プレイ中のデータを作成
	public void AddNowPlaying(CardData ThisCard){
		// NowPlayed holds fresh GameObjects with their own CardData built from the same master,
		// not the played card itself. Moving or destroying the card afterwards leaves these
		// records in place.
		var g = new GameObject ();
		g.AddComponent <CardData> ().Init (ThisCard.ThisMaster);
		g.transform.parent = NowPlayed.transform;
		// The name only labels the record in the hierarchy; lookups go by the CardData id.
		g.name = "Played-" + ThisCard.ThisMaster.Data.id;
	}

	//カードをプレイした時のパラメータ変動
	public void PlayCardBasic(CardData ThisCard){
		// Applies only the effects listed here by id; any other id changes nothing. Cards that set
		// a base open that stat's gate. The others only add value or multiply rate, so they show
		// in Real* only once something else sets the base.
		switch (ThisCard.ThisMaster.Data.id) {
		case "C0000001":
			AttackBase = 1;
			Attack += 1;
			break;
		case "C0000002":
			MagicBase = 1;
			Magic += 1;
			break;
		case "C0000003":
			HealBase = 1;
			Heal += 1;
			break;
		case "C0000004":
			GuardBase = 1;
			Guard += 1;
			break;
		case "C0000005":
			AttackBase = 1;
			Attack += 1;
			MagicBase = 1;
			Magic += 1;
			break;
		case "C0000006":
			AttackBase = 1;
			Attack += 1;
			HealBase = 1;
			Heal += 1;
			break;
		case "C0000007":
			AttackBase = 1;
			Attack += 1;
			GuardBase = 1;
			Guard += 1;
			break;
		case "C0000008":
			MagicBase = 1;
			Magic += 1;
			HealBase = 1;
			Heal += 1;
			break;
		case "C0000009":
			MagicBase = 1;
			Magic += 1;
			GuardBase = 1;
			Guard += 1;
			break;
		case "C0000010":
			HealBase = 1;
			Heal += 1;
			GuardBase = 1;
			Guard += 1;
			break;
		case "C0000011":
			AttackBase = 1;
			Attack += 1;
			MagicBase = 1;
			Magic += 1;
			HealBase = 1;
			Heal += 1;
			break;
		case "C0000012":
			AttackBase = 1;
			Attack += 1;
			MagicBase = 1;
			Magic += 1;
			GuardBase = 1;
			Guard += 1;
			break;
		case "C0000013":
			AttackBase = 1;
			Attack += 1;
			HealBase = 1;
			Heal += 1;
			GuardBase = 1;
			Guard += 1;
			break;
		case "C0000014":
			MagicBase = 1;
			Magic += 1;
			HealBase = 1;
			Heal += 1;
			GuardBase = 1;
			Guard += 1;
			break;
		case "C0000015":
			AttackBase = 1;
			Attack += 1;
			MagicBase = 1;
			Magic += 1;
			HealBase = 1;
			Heal += 1;
			GuardBase = 1;
			Guard += 1;
			break;
		case "C0000016":
			AttackBase = 1;
			Attack += 5;
			MagicBase = 1;
			Magic += 5;
			HealBase = 1;
			Heal += 5;
			GuardBase = 1;
			Guard += 5;
			break;
		case "C1000007":
			Attack += 10;
			break;
		case "C1000008":
			Magic += 7;
			break;
		case "C1000009":
			Heal += 8;
			break;
		case "C1000010":
			Guard += 8;
			break;
		case "C1000011":
			HealBase = 1;
			Heal += 1;
			break;
		case "C1000019":
			HealBase = 1;
			Heal += 1;
			break;
		case "C2000013":
			// Rate cards multiply, so two plays of C2000013 in one turn make AttackRate 4 until
			// Acted resets it to 1.
			AttackRate *= 2;
			break;
		case "C2000014":
			MagicRate *= 2;
			break;
		case "C2000015":
			Heal += 20;
			break;
		case "C2000016":
			Guard += 20;
			break;
		case "C2000021":
			Attack += 20;
			break;
		case "C2000022":
			Magic += 15;
			break;
		case "C2000023":
			HealRate *= 2;
			break;
		case "C3000013":
			Attack += 30;
			break;
		case "C3000014":
			Magic += 24;
			break;
		case "C3000016":
			Guard += 35;
			break;
		case "C3000037":
			AttackBase = 1;
			Attack += 80;
			break;
		case "C3000025":
			MagicBase = 1;
			Magic += 50;
			break;
		case "C4000013":
			AttackRate *= 3;
			break;
		case "C4000014":
			MagicRate *= 3;
			break;
		case "C4000015":
			// The heal value scales with the current MaxHP.
			Heal += MaxHP;
			break;
		case "C4000021":
			Attack += 40;
			break;
		case "C4000022":
			Magic += 30;
			break;
		case "C5000117":
			Attack += 60;
			break;
		case "C5000116":
			Magic += 50;
			break;
		case "C1000025":
			AttackBase = 1;
			Attack += 25;
			break;
		case "C1000026":
			MagicBase = 1;
			Magic += 20;
			break;
		case "C4000026":
			// Adds half the enemy's MaxHP, rounded down by integer division: MaxHP 25 adds 12.
			Magic += Mathf.FloorToInt(BattleData.instance.EnemyBattler.MaxHP / 2);
			break;
		case "C1000016":
			HealBase = 1;
			Heal += 10;
			break;
		case "C2000032":
			HealBase = 1;
			Heal += MaxHP;
			break;
		case "C1000017":
			AttackRate *= 2;
			break;
		case "C1000018":
			MagicRate *= 2;
			break;
		case "C3000040":
			Attack += 25;
			AttackBase = 1;
			break;
		case "C3000041":
			Magic += 20;
			MagicBase = 1;
			break;
		case "C3000042":
			Heal += 25;
			HealBase = 1;
			break;
		case "C3000043":
			Guard += 30;
			GuardBase = 1;
			break;
		case "C3000044":
			Attack += 20;
			Magic += 15;
			AttackBase = 1;
			MagicBase = 1;
			break;
		case "C3000045":
			Heal += 20;
			Guard += 20;
			HealBase = 1;
			GuardBase = 1;
			break;
		case "C3000046":
			AttackRate *= 2;
			MagicRate *= 2;
			HealRate *= 2;
			GuardRate *= 2;
			break;
		case "C3000049":
			AttackRate *= 3;
			GuardRate *= 3;
			break;
		case "C3000050":
			MagicRate *= 3;
			HealRate *= 3;
			break;
		case "C1200005":
			AttackBase = 1;
			Attack += 1;
			MagicBase = 1;
			Magic += 1;
			AttackRate *= 2;
			MagicRate *= 2;
			// Sets the rate to 0 instead of multiplying it, so healing output stays 0 until Acted
			// resets HealRate to 1.
			HealRate = 0;
			break;
		case "C1200006":
			AttackBase = 1;
			Attack += 1;
			MagicBase = 1;
			Magic += 1;
			AttackRate *= 2;
			MagicRate *= 2;
			GuardRate = 0;
			break;
		case "C1200008":
			Heal += 8;
			Magic += 8;
			MagicBase = 1;
			HealBase = 1;
			break;
		case "C1200009":
			Attack += 15;
			Guard += 15;
			AttackBase = 1;
			GuardBase = 1;
			break;
		case "C1200010":
			Attack += 10;
			Guard += 10;
			AttackBase = 1;
			GuardBase = 1;
			Heal += 10;
			Magic += 10;
			MagicBase = 1;
			HealBase = 1;
			break;
		}
	}

	/// <summary>
	/// 直前カードに対象のIDが含まれてる数
	/// </summary>
	/// <returns><c>true</c>, if last played was containd, <c>false</c> otherwise.</returns>
	/// <param name="id">Identifier.</param>
	public bool ContainLastPlayed(string id){
		// True when at least one LastPlayed record has the id.
		return LastPlayedCards().Where(c => { return c.ThisMaster.Data.id == id; }).Count() > 0;
	}

	/// <summary>
	/// 現在のカードに対象のIDが含まれてる数
	/// </summary>
	/// <returns><c>true</c>, if last played was containd, <c>false</c> otherwise.</returns>
	/// <param name="id">Identifier.</param>
	public bool ContainNowPlayed(string id){
		return NowPlayedCards().Where(c => { return c.ThisMaster.Data.id == id; }).Count() > 0;
	}

	public int CountLastPlayed (string id) {
		// Each Count helper fetches the child array again on every call, so Acted's many calls
		// each rescan the containers.
		return LastPlayedCards().Where(c => { return c.ThisMaster.Data.id == id; }).Count();
	}

	public int CountNowPlayed (string id) {
		return NowPlayedCards ().Where (c => { return c.ThisMaster.Data.id == id; }).Count ();
	}

	public int CountEquip (string id) {
		// Equipment counts span hand, pile and used cards. A card works from anywhere in the deck,
		// but not when its only presence is a played record.
		int hand = HandCards ().Where (c => { return c.ThisMaster.Data.id == id; }).Count ();
		int pile = PileCards ().Where (c => { return c.ThisMaster.Data.id == id; }).Count ();
		int used = UsedCards ().Where (c => { return c.ThisMaster.Data.id == id; }).Count ();
		return hand + pile + used;
	}

	public int CountHands (string id) {
		return HandCards ().Where (c => { return c.ThisMaster.Data.id == id; }).Count ();
	}
	
	public int CountNowPlayEvent () {
		// Counts Type 1 records with ForceToUse 1. The skill counter below takes Type 1 with both
		// ForceToUse and OnceOnly at 0, and the equip counter takes Type 2.
		return NowPlayedCards ().Where (c => { return c.ThisMaster.Data.Type == 1 && c.ThisMaster.Data.ForceToUse == 1; }).Count ();
	}
	
	public int CountNowPlayEquip () {
		return NowPlayedCards ().Where (c => { return c.ThisMaster.Data.Type == 2; }).Count ();
	}
	
	public int CountNowPlaySkill () {
		return NowPlayedCards ().Where (c => { return c.ThisMaster.Data.Type == 1 && c.ThisMaster.Data.ForceToUse == 0 && c.ThisMaster.Data.OnceOnly == 0; }).Count ();
	}
	
	//プレイヤーが攻撃を受ける
	public void AttackDamaged(int damage){
		// Guard reduces physical hits but never below 1. Damage 10 with RealGuard 4 takes 6; with
		// RealGuard 20 it takes 1.
		damage = Useful.IntRange (1, damage - RealGuard, damage);
		// LastDamaged accumulates across hits of every kind, and Acted reads it for the
		// damage-scaling cards.
		LastDamaged += damage;
		HP = Useful.IntRange (0, HP - damage, MaxHP);
		BattleData.instance.AddBattleLog (ThisName() + " <color=#F99>HP -" + damage + "</color>", ThisName() + " <color=#F99>HP -" + damage + "</color>");
		Popup ("<color=red>-" + damage + "</color>");
		// Resurrect runs after HP is lowered, so a lethal hit can be undone.
		Resurrect ();
	}

	//プレイヤーが魔法を受ける
	public void MagicDamaged(int damage){
		// Magic damage skips guard and logs the full amount.
		BattleData.instance.AddBattleLog (ThisName() + " <color=#09F>HP -" + damage + "</color>", ThisName() + " <color=#09F>HP -" + damage + "</color>");
		LastDamaged += damage;
		HP = Useful.IntRange (0, HP - damage, MaxHP);
		Popup ("<color=#09F>-" + damage + "</color>");
		Resurrect ();
	}

	public void GravityDamaged(int rate) {
		// Takes a percentage of current HP, rounded: HP 75 at 50% loses 38.
		int damage = Mathf.RoundToInt((float)HP * rate / 100);
		BattleData.instance.AddBattleLog(ThisName() + " HP -" + damage + "(" + rate + "%)", ThisName() + " HP -" + damage + "(" + rate + "%)");
		LastDamaged += damage;
		HP = Useful.IntRange (0, HP - damage, MaxHP);
		Popup ("<color=#F9F>-" + damage + "</color>");
		Resurrect ();
	}

	//プレイヤーが毒のダメージを受ける
	public void PoisonDamaged(int damage){
		BattleData.instance.AddBattleLog (ThisName() + " 毒ダメージ -" + damage, ThisName() + " Poison Damage -" + damage);
		LastDamaged += damage;
		// Poison clamps HP to at least 1, so it cannot finish off a combatant by itself.
		HP = Useful.IntRange (1, HP - damage, MaxHP);
		Popup ("<color=#090>-" + damage + "</color>");
		Resurrect ();
	}

	//蘇生処理
	private void Resurrect () {
		// Revival needs C4000023 in either played list. It sets HP to 1 and can trigger on every
		// lethal hit while the record remains.
		if(CountNowPlayed("C4000023") > 0 || CountLastPlayed("C4000023") > 0) {
			if(HP <= 0) {
				//ポップアップを出す
				Popup ("<color=#00FF00>" + (GameData.IsJp () ? "蘇生" : "Resurrection") + "</color>");
				BattleData.instance.AddBattleLog (ThisName()  + " 蘇生", ThisName()  + " Resurrect");
				HP = 1;
			}
		}
	}

	//プレイヤーが回復する
	public void Healed(int amount){
		// Bleed turns healing into magic damage of the same amount.
		if (Bleed > 0) {
			MagicDamaged (amount);
		} else {
			// Any result below the current HP, such as from a negative amount or an overflowing
			// sum clamped to 0, is replaced by MaxHP.
			double NewHP = Useful.IntRange (0, HP + amount, MaxHP);
			BattleData.instance.AddBattleLog (ThisName() + " HP +" + amount, ThisName() + " HP +" + amount);
			if (NewHP < HP)
				NewHP = MaxHP;
			HP = (int)NewHP;
			//ポップアップを出す
			Popup ("<color=#00FF00>+" + amount + "</color>");
		}
	}

	//本体にポップアップを出す判定
	public void Popup (string body) {
		// Routes by whether an enemy master is set, so any battler without one uses the player
		// popup.
		if (ThisMaster == null) {
			//ポップアップを出す
			BattleData.instance.PopupPlayer (body);
		} else {
			//ポップアップを出す
			BattleData.instance.PopupEnemy (body);
		}
	}

	//LastPlayedにNowPlayedのカードを移動させる
	private void MoveNowPlayedToLast() {
		//Lastは掃除
		Useful.RemoveAllChildren (LastPlayed);
		//NowPlayedのカードを出す
		var cards = NowPlayedCards ();
		// LastPlayed is emptied first and then receives every record, so NowPlayed ends empty and
		// LastPlayed holds exactly the previous turn's records.
		foreach (var c in cards) {
			c.transform.parent = LastPlayed.transform;
		}
	}

	public string StateText() {
		// Builds one colored line per active state. An enemy shows its own master traits, while
		// the player's list shows the current enemy's Melt, Erosion and Sticky traits.
		string states = string.Empty;
		if (PoisonDamage > 0 && PoisonTurn > 0)
			states += "<color=#090>" + (GameData.IsJp () ? "毒" : "Poison") + " " + PoisonDamage + "/" + PoisonTurn + "turn</color>\n";
		if (Bleed > 0)
			states += "<color=#900>" + (GameData.IsJp () ? "出血" : "Bleed") + " " + Bleed + "turn</color>\n";
		if (Sealed > 0)
			states += "<color=#990>" + (GameData.IsJp () ? "封印" : "Sealed") + "</color>\n";
		if (Stuned)
			states += "<color=#099>" + (GameData.IsJp () ? "スタン中" : "In Stuned") + "</color>\n";
		if (Weaken > 0 && WeakenTurn > 0)
			states += "<color=#33F>" + (GameData.IsJp () ? "弱体" : "Weaken") + " " + Weaken + "/" + WeakenTurn + "turn</color>\n";
		if (GuardZeroTurn > 0)
			states += "<color=#909>" + (GameData.IsJp () ? "ガードブレイク" : "Guard Break") + " " + GuardZeroTurn + "turn</color>\n";
		if (Petrify > 0)
			states += "<color=#999>" + (GameData.IsJp () ? "石化" : "Petrified") + "</color>\n";
		if (Blind > 0)
			states += "<color=#fff>" + (GameData.IsJp () ? "盲目" : "Blind") + " " + Blind + "turn</color>\n";
		if (Silent > 0)
			states += "<color=#fff>" + (GameData.IsJp () ? "沈黙" : "Silent") + " " + Silent + "turn</color>\n";
		if (Temptation > 0)
			states += "<color=#f9f>" + (GameData.IsJp () ? "魅了" : "Temptation") + " </color>\n";

		if (ThisMaster != null) {
			if (ThisMaster.HasDamageLimit())
				states += "<color=#fff>" + (GameData.IsJp () ? "ダメージ上限" : "Damage Limit") + "</color>\n";
			if (ThisMaster.HasMagicGuard())
				states += "<color=#fff>" + (GameData.IsJp () ? "魔法防御" : "Magic Guard") + "</color>\n";
			if (ThisMaster.IsReflectMagic())
				states += "<color=#fff>" + (GameData.IsJp () ? "魔法反射" : "Magic Reflect") + "</color>\n";
		} else if (BattleData.instance.EnemyBattler.ThisMaster != null) {
			if (BattleData.instance.EnemyBattler.ThisMaster.HasMelt())
				states += "<color=#fff>" + (GameData.IsJp () ? "溶解(手札を破棄)" : "Melt(Trash Hands.)") + "</color>\n";
			if (BattleData.instance.EnemyBattler.ThisMaster.HasErosion())
				states += "<color=#fff>" + (GameData.IsJp () ? "浸食(プレイしたカードを破棄)" : "Erosion(Trash Played.)") + "</color>\n";
			if (BattleData.instance.EnemyBattler.ThisMaster.HasSticky())
				states += "<color=#fff>" + (GameData.IsJp () ? "ねばねば(手札が使用不可になる)" : "Sticky(Disable Hands.)") + "</color>\n";
		}
		return states;
	}

	/// <summary>
	/// アクションカードの枚数
	/// </summary>
	/// <returns>The hands.</returns>
	public int CountActionCard () {
		// Deck-wide count over hand, pile and used cards for Type 0. The three counters below do
		// the same for Types 1, 2 and 3.
		return
			HandCards().Where(c => { return c.ThisMaster.Data.Type == 0; }).Count() +
			PileCards().Where (c => { return c.ThisMaster.Data.Type == 0; }).Count() +
			UsedCards().Where (c => { return c.ThisMaster.Data.Type == 0; }).Count();
	}

	/// <summary>
	/// スキルカードの枚数
	/// </summary>
	/// <returns>The skill card.</returns>
	public int CountSkillCard () {
		return
			HandCards().Where(c => { return c.ThisMaster.Data.Type == 1; }).Count() +
			PileCards().Where (c => { return c.ThisMaster.Data.Type == 1; }).Count() +
			UsedCards().Where (c => { return c.ThisMaster.Data.Type == 1; }).Count();
	}

	/// <summary>
	/// 装備カードの枚数
	/// </summary>
	/// <returns>The equip card.</returns>
	public int CountEquipCard () {
		return
			HandCards().Where(c => { return c.ThisMaster.Data.Type == 2; }).Count() +
			PileCards().Where (c => { return c.ThisMaster.Data.Type == 2; }).Count() +
			UsedCards().Where (c => { return c.ThisMaster.Data.Type == 2; }).Count();
	}
	/// <summary>
	/// トラブルカードの枚数
	/// </summary>
	/// <returns>The trouble card.</returns>
	public int CountTroubleCard () {
		return
			HandCards().Where(c => { return c.ThisMaster.Data.Type == 3; }).Count() +
			PileCards().Where (c => { return c.ThisMaster.Data.Type == 3; }).Count() +
			UsedCards().Where (c => { return c.ThisMaster.Data.Type == 3; }).Count();
	}
}
