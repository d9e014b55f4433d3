/*
 * Drives whole battles through the Game harness and checks what they put on screen and in the
 * battle state. Each test either starts from the title or uses Resume to write a saved battle and
 * restart into it. It then sends commands such as send, click, press, enter, exit and wait through
 * g.Do, whose returned text is the screen the asserts search. B, Hand, Enemy and Play all work on
 * the shared BattleData.instance, so they are only usable once a battle has loaded.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests {

	/// <summary>
	/// Read on every use rather than cached, so it always gives whatever instance is current,
	/// including after g.Restart.
	/// </summary>
	static BattleData B { get { return BattleData.instance; } }

	/// <summary>
	/// A run left mid-way and started again: the deck is just these cards, so five of them are the whole hand.
	/// </summary>
	static Game Resume (string dungeon, int floor, int hp, params string[] deck) {
		Game g = new Game ();
		BattleData.SavedBattle s = new BattleData.SavedBattle ();
		s.Dungeon = dungeon;
		s.Hero = "H0000001";
		s.Floor = floor;
		s.HP = hp;
		s.Seed = 1;
		s.Deck = deck.ToList ();
		// The save has to exist before Restart for the run to resume from it; every resumed test
		// shares hero H0000001 and seed 1.
		Useful.SaveJson ("battle", s);
		g.Restart ();
		return g;
	}

	/// <summary>
	/// The path of the first card in hand with this id, as the player shows and takes it.
	/// </summary>
	static string Hand (string id) {
		Transform hands = B.CardHands.transform;
		// The index is the card's position among the CardHands children at the moment of the call.
		// A path goes stale once the hand is dealt again, which is why it is fetched afresh after
		// each turn; First throws when no card in hand has the id, stopping the test there.
		return "BattleData/CardHands/" + Enumerable.Range (0, hands.childCount).First (i => hands.GetChild (i).GetComponent<Card> ().ThisCard.ThisMaster.Data.id == id);
	}

	static void Enemy (string id) {
		B.EnemyBattler.ThisMaster = Masters.instance.EnemyByID (id);
		// Changes the foe inside the running battle; the HP asserts after each swap depend on the
		// defaults being applied for the current Floor and dungeon once the new master is set.
		B.EnemyBattler.SetEnemyDefaultParam (B.Floor, B.ThisDungeon);
	}

	[Fact]
	public void ARunStartsInThePickedDungeonWithTheHeroAndTheChosenCards () {
		// Both dungeons start with 5 gold and one chosen card, so the last two asserts show the
		// difference: in dungeon 0 the card joins and the gold drops from 5 to 4.
		foreach (int dungeon in new[] { 0, 2 }) {
			using (Game g = new Game ()) {
				UserData.instance.Data.Gold = 5;
				UserData.instance.Data.SelectedCards.Add ("C1000016");
				// Start, choose the dungeon by its index in the combo, then leave the title; the
				// screen after the last command is what the asserts read.
				string screen = g.Do ("send BtnStart OnClickEvent", "set DungeonCombo " + dungeon, "send title GoToMain");
				Game.AllIn (screen, "BattleData/LblFloor: 1F / 5F",
					"BattleData/LblEnemyName: Puddle Slime",
					"BattleData/LblEnemyHP: HP 10/10",
					"BattleData/LblEnemyTurn: Acts in 2",
					"BattleData/LblPlayerHP: HP 10/10",
					"BattleData/HeroImage: [hero1.png]");
				Assert.Contains ("Banner/LblDungeonName: " + (dungeon == 0 ? "Mossy Cave" : "Barehand Crypt"), screen);
				Assert.Equal (5, B.CardHands.GetComponentsInChildren<Card> ().Length);
				// D0000003 has NoAdd: the chosen card stays out and costs nothing
				Assert.Equal (dungeon == 0 ? 1 : 0, B.PlayerBattler.AllCards ().Count (c => c.ThisMaster.Data.id == "C1000016"));
				Assert.Equal (dungeon == 0 ? 4 : 5, UserData.instance.Data.Gold);
			}
		}
	}

	[Fact]
	public void CardsAreChosenByTapDragAndHoverAndForcedCardsComeChosen () {
		using (Game g = Resume ("D0000001", 1, 10, "C0000001", "C0000002", "C0000003", "C0000004", "C1000019")) {
			string forced = Hand ("C1000019"), strike = Hand ("C0000001"), spark = Hand ("C0000002"), aid = Hand ("C0000003");
			// With no command sent, the forced card already shows as chosen, and tapping it does
			// not take it back out.
			Assert.Contains (forced + "/CardInside: (moved 0,10)", g.Do ());
			Assert.Contains (forced + "/CardInside: (moved 0,10)", g.Do ("send " + forced + " ClickEvent"));
			Assert.Contains (strike + "/CardInside: (moved 0,10)", g.Do ("send " + strike + " ClickEvent"));
			Assert.DoesNotContain (strike + "/CardInside: (moved", g.Do ("send " + strike + " ClickEvent"));
			// Holding the press and entering a card chooses it, and the hover puts its tip text on
			// screen.
			Assert.Contains (spark + "/CardInside: (moved 0,10)", g.Do ("press", "enter " + spark));
			Assert.Contains ("BattleData/TipsText: \"Spark\" : Magic +1.", g.Do ());
			// Leaving a card with 40 while pressed locks it; leaving with 900 and then releasing
			// leaves no Locked label.
			string screen = g.Do ("exit " + aid + " 40");
			Assert.Contains (aid + "/Locked: Locked", screen);
			Assert.True (B.PlayerBattler.HandCards ().Single (c => c.ThisMaster.Data.id == "C0000003").Locked);
			Assert.DoesNotContain (aid + "/Locked", g.Do ("exit " + aid + " 900", "release"));
			B.Controllable = false;
			Assert.DoesNotContain (strike + "/CardInside: (moved", g.Do ("send " + strike + " ClickEvent"));
		}
	}

	[Fact]
	public void ActingHitsTheEnemyHealsGuardsAndTheEnemyAnswersOnItsTurn () {
		using (Game g = Resume ("D0000001", 1, 5, "C0000001", "C0000001", "C0000002", "C0000003", "C0000004")) {
			// Chooses every card by position, so the choice does not depend on the order the deck
			// was dealt in.
			for (int i = 0; i < 5; i++) {
				g.Do ("send BattleData/CardHands/" + i + " ClickEvent");
			}
			B.OnClickAct ();
			Assert.Contains ("BattleData/EnemyPopup/PopText(Clone): <color=red>-2</color>", g.Player.Show ());
			string screen = g.Do ("wait 2");
			// Enemy HP going from 10 to 7 matches the two logged hits of 2 and 1. The hero rises
			// from 5 to 6 while the enemy's count drops from 2 to 1, so it has not struck yet.
			Game.AllIn (screen, "BattleData/LblEnemyHP: HP 7/10",
				"BattleData/LblPlayerHP: HP 6/10",
				"BattleData/LblEnemyTurn: Acts in 1",
				"Puddle Slime <color=#F99>HP -2</color>",
				"Puddle Slime <color=#09F>HP -1</color>");
			Assert.Contains ("[sound] SEAttack", g.Output.ToString ());
			Assert.Equal (5, B.EffectIcons.transform.childCount);
			Assert.Equal (5, B.CardHands.transform.childCount);
			g.Do ("enter BattleData/EffectIcons/0");
			Assert.Contains ("BattleData/TipsText: Choose the cards", g.Do ("exit BattleData/EffectIcons/0"));

			// 2ターン目：ガード1だけで受けると2ダメージが1になる。選ばなかったカードは捨て札へ
			screen = g.Do ("send " + Hand ("C0000004") + " ClickEvent", "send BattleData OnClickAct", "wait 2");
			// HP going from 6 to 5 is that reduced hit, and the count is back at 2 after the enemy
			// acted.
			Game.AllIn (screen, "BattleData/LblPlayerHP: HP 5/10",
				"BattleData/LblEnemyTurn: Acts in 2");
			Assert.Equal (5, B.PlayerBattler.HandCards ().Length);
			Assert.Equal (0, B.PlayerBattler.UsedCards ().Length + B.PlayerBattler.PileCards ().Length);
		}
	}

	[Fact]
	public void LockedCardsStayInHandAndTheRestIsDiscarded () {
		using (Game g = Resume ("D0000001", 1, 10, "C0000001", "C0000002", "C0000003", "C0000004", "C0000005")) {
			BattlerData p = B.PlayerBattler;
			CardData locked = p.HandCards ()[0], brace = p.HandCards ().Single (c => c.ThisMaster.Data.id == "C0000004");
			g.Do ("press", "exit " + Hand (locked.ThisMaster.Data.id) + " 40", "release");
			brace.Playing = true;
			B.OnClickAct ();
			// Of five cards only the locked one stays; the other four, the played brace among
			// them, go to used.
			Assert.Equal (new[] { locked }, p.HandCards ());
			Assert.Equal (4, p.UsedCards ().Length);
			Assert.Contains (brace, p.UsedCards ());
			Assert.Contains ("/Locked: Locked", g.Do ("wait 1"));
			Assert.Equal (5, p.HandCards ().Length);
			Assert.True (locked.Locked);
		}
	}

	[Fact]
	public void AilmentsSealBleedAndPoisonRunOutTurnByTurn () {
		using (Game g = Resume ("D0000001", 1, 8, "C0000003", "C0000001", "C0000001", "C0000002", "C0000002")) {
			BattlerData p = B.PlayerBattler;
			p.Sealed = 1;
			p.Bleed = 1;
			p.PoisonDamage = 2;
			p.PoisonTurn = 1;
			Assert.Contains ("Bleed 1turn", g.Do ("send BattleData SetLabels"));
			p.HandCards ().Single (c => c.ThisMaster.Data.id == "C0000003").Playing = true;
			string screen = g.Do ("send BattleData OnClickAct", "wait 2");
			// 出血中の回復はダメージ、毒で2ダメージ、封印中は引けない
			Assert.Contains ("BattleData/LblPlayerHP: HP 5/10", screen);
			// Each ailment was set to last one turn, so afterwards no state label is left.
			Assert.DoesNotContain ("BattleData/LblPlayerState", screen);
			Assert.Empty (p.HandCards ());
			g.Do ("send BattleData OnClickAct", "wait 2");
			Assert.Equal (5, p.HandCards ().Length);
		}
	}

	[Fact]
	public void EnemyAbilitiesReflectMagicGuardDamageLimitStickyAndMelt () {
		using (Game g = Resume ("D0000001", 1, 10, "C0000002", "C0000002", "C0000001", "C1000025", "C0000003")) {
			BattlerData p = B.PlayerBattler, e = B.EnemyBattler;
			Enemy ("E0000006");
			// After each Enemy swap one turn is played, and the HP asserts are read against the
			// new foe.
			Play (g, "C0000002");
			Assert.Equal (9, p.HP);
			Assert.Equal (28, e.HP);
			Enemy ("E0000005");
			Play (g, "C0000002", "C0000002");
			Assert.Equal (23, e.HP);
			Enemy ("E0000008");
			Play (g, "C1000025");
			Assert.Equal (35, e.HP);
			Enemy ("E0000004");
			string strike = Hand ("C0000001");
			Assert.Contains ("BattleData/CardHands/0/Disabled: Disabled", g.Do ("press", "exit " + strike + " 40", "release", "send BattleData OnClickAct", "wait 2"));
			Enemy ("E0000007");
			Play (g);
			Assert.Equal (new[] { "C0000001" }, p.AllCards ().Select (c => c.ThisMaster.Data.id));
		}
	}

	/// <summary>
	/// Marks the first matching card not yet marked, so a repeated id marks a second copy; with no
	/// ids it only ends a turn. First throws when the hand lacks an unmarked card with that id.
	/// </summary>
	static void Play (Game g, params string[] ids) {
		foreach (string id in ids) {
			B.PlayerBattler.HandCards ().First (c => c.ThisMaster.Data.id == id && !c.Playing).Playing = true;
		}
		g.Do ("send BattleData OnClickAct", "wait 2");
	}

	[Fact]
	public void VictoryAddsTheEnemyToTheDictionaryAndATreasureTappedTwiceJoinsTheDeck () {
		using (Game g = Resume ("D0000001", 1, 10, "C1000025", "C0000001", "C0000001", "C0000002", "C0000003")) {
			Play (g, "C1000025");
			string screen = g.Do ();
			Assert.Contains ("Puddle Slime is defeated", screen);
			Assert.Contains ("E0000001", UserData.instance.Data.EnemyDict);
			Assert.Contains ("BattleData/TipsText: Choose a treasure", screen);
			Card[] treasures = B.TreasureCards.GetComponentsInChildren<Card> ();
			Assert.Equal (7, treasures.Length);
			Assert.Equal ("C0000001", treasures[0].ThisCard.ThisMaster.Data.id);
			string chosen = treasures[3].ThisCard.ThisMaster.Data.id;
			int before = B.PlayerBattler.AllCards ().Count (c => c.ThisMaster.Data.id == chosen);
			// Two taps on the same treasure take it; the wait then moves the run to floor 2.
			screen = g.Do ("click TreasureCards/3", "click TreasureCards/3", "wait 1");
			Assert.Contains ("BattleData/LblFloor: 2F / 5F", screen);
			// Five cards plus the treasure make six, and that count survives a restart from the
			// save.
			Assert.Equal (6, B.PlayerBattler.AllCards ().Length);
			Assert.Equal (before + 1, B.PlayerBattler.AllCards ().Count (c => c.ThisMaster.Data.id == chosen));
			Assert.Contains (chosen, UserData.instance.Data.CardDict);
			g.Restart ();
			Assert.Contains ("BattleData/LblFloor: 2F / 5F", g.Do ());
			Assert.Equal (6, B.PlayerBattler.AllCards ().Length);
		}
	}

	[Fact]
	public void PastTheLastFloorTheDungeonIsConqueredAndTheRunEndsOnTheTitle () {
		using (Game g = Resume ("D0000001", 5, 10, "C1000025", "C0000001", "C0000001", "C0000002", "C0000003")) {
			Play (g, "C1000025");
			// Taking a treasure on the last of five floors ends the dungeon instead of moving on.
			Assert.Contains ("BattleData/TipsText: You have conquered Mossy Cave!", g.Do ("click TreasureCards/0", "click TreasureCards/0"));
			string screen = g.Do ("wait 2", "send title SetUserAnalytics");
			Game.AllIn (screen, "title/LblBestScore: 5F",
				"title/LblGold: 5",
				"had conquered <color=#F99>Mossy Cave</color>");
		}
	}

	[Fact]
	public void WhenTheHeroFallsTheRunIsRecordedAndTheTitleShowsIt () {
		using (Game g = Resume ("D0000001", 3, 1, "C0000002", "C0000002", "C0000002", "C0000002", "C0000002")) {
			// poison leaves him at 1 HP, but a poisoned hero brought to 0 by the enemy falls
			B.PlayerBattler.PoisonDamage = 2;
			B.PlayerBattler.PoisonTurn = 5;
			string screen = g.Do ("send BattleData OnClickAct", "send BattleData OnClickAct");
			Assert.Contains ("BattleData/TipsText: You fell at 3F...", screen);
			// A fallen run deletes its battle save, so Restart cannot resume it.
			Assert.False (Useful.ExistSave ("battle"));
			screen = g.Do ("wait 2", "send title SetUserAnalytics");
			// Falling at 3F records 2F, the last floor cleared, both as the best score and as the
			// reported leaderboard score.
			Game.AllIn (screen, "title/LblBestScore: 2F",
				"title/LblGold: 2",
				"title/BtnAd: Ad: +10 gold",
				"title/Tutorial10: ",
				"had slain by <color=#F99>Puddle Slime</color> at <color=#99F>Mossy Cave</color> <color=#F9F>3F</color>");
			Assert.Contains ("[social] ReportScore 2 LEADERBOARD_D0000001", g.Output.ToString ());
			g.Restart ();
			Assert.Contains ("title/LblBestScore: 2F", g.Do ());
		}
	}

	[Fact]
	public void ARunLeftMidWayResumesAtTheSavedFloorWithTheSavedDeckAndHP () {
		using (Game g = Resume ("D0000002", 3, 7, "C0000001", "C0000002", "C0000003", "C0000004", "C0000005", "C1000001")) {
			string screen = g.Do ();
			Game.AllIn (screen, "BattleData/LblFloor: 3F / 6F",
				"BattleData/LblPlayerHP: HP 7/10",
				"Banner/LblDungeonName: Amber Woods");
			// Sorted because the dealt order is shuffled; only the set of ids must match the save.
			Assert.Equal (new[] { "C0000001", "C0000002", "C0000003", "C0000004", "C0000005", "C1000001" }, B.PlayerBattler.AllCards ().Select (c => c.ThisMaster.Data.id).OrderBy (id => id));
			// shuffled back into the pile, the bottom card of six stays at the bottom about one time in six
			foreach (CardData c in B.PlayerBattler.HandCards ()) {
				B.PlayerBattler.Discard (c);
			}
			B.PlayerBattler.ShuffleUsedToPile ();
			int kept = 0;
			for (int i = 0; i < 300; i++) {
				CardData last = B.PlayerBattler.PileCards ().Last ();
				B.PlayerBattler.ShufflePile ();
				kept += B.PlayerBattler.PileCards ().Last () == last ? 1 : 0;
			}
			// 300 shuffles at one in six expect 50 keeps; 25 to 80 allows for chance but fails a
			// shuffle that always or never moves the last card.
			Assert.InRange (kept, 25, 80);
		}
	}

	[Fact]
	public void PausingSchedulesTheReminderWithTheFloorAndResumingClearsIt () {
		using (Game g = Resume ("D0000001", 4, 10, "C0000001", "C0000002", "C0000003", "C0000004", "C0000005")) {
			g.Do ("pause");
			// 3600 s is one hour, and the text names the floor the run paused on.
			Assert.EndsWith ("[push] schedule in 3600s: Your adventure is pausing at 4F. Would you like to continue challenging?", g.Output.ToString ().Trim ());
			g.Do ("resume");
			Assert.EndsWith ("[push] clear local notifications", g.Output.ToString ().Trim ());
		}
	}
}
