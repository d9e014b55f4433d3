/*
 * Drives the title screen through Game the way a player would: typed commands, the printed screen,
 * the sound and service lines in Output, and the save file read again after Restart. Saved builds
 * a game that starts on an edited save. Names, Empties, Bucket and Hero turn screen or analytics
 * text into values that can be compared. Several tests check cost, gold and analytics with worked
 * numbers.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TitleTests {

	// Counts how often the loading screen was switched on.
	public class Seen : MonoBehaviour {
		public int Enabled;
		/// <summary>
		/// OnEnable runs each time the object turns active, so Enabled counts how often the loading
		/// screen came on after the component was added.
		/// </summary>
		void OnEnable () { Enabled++; }
	}

	// A game restarted on a save changed by edit.
	internal static Game Saved (Action<UserData> edit) {
		// The first Game seeds Random and owns the save file. The edit changes live data, SaveUser
		// writes it, and Restart reads it back as a fresh start.
		Game g = new Game ();
		edit (UserData.instance);
		GameData.instance.SaveUser ();
		g.Restart ();
		return g;
	}

	// The card texts shown in a grid, in order (a child goes by name, or by index among twins).
	static string[] Names (string screen, string grid) {
		// [^/]+ matches a single path segment, so only one level of children under the grid
		// counts. The capture runs to the end of the line because . stops at a newline.
		return Regex.Matches (screen, "/" + grid + "/[^/]+/CardInside/CardName: (.*)").Select (m => m.Groups[1].Value).ToArray ();
	}

	// How many empty entries ("?") a list shows.
	static int Empties (string screen, string list) {
		// An entry counts as empty only when its whole text is ? followed by a newline.
		return Regex.Matches (screen, "/" + list + "/[^/]+: \\?\n").Count;
	}

	[Fact]
	public void InitLoadsSaveAndServerThenTitleShowsLabelsAdHelpAndBanner () {
		using (Game g = new Game ()) {
			// A new save hides the ad button. It shows only after AdVisible is set and saved.
			Assert.DoesNotContain ("BtnAd", g.Do ());
			UserData.instance.Data.Gold = 1234;
			UserData.instance.Data.BestScore = 7;
			UserData.instance.Data.LastHero = "H0000002";
			UserData.instance.Data.AdVisible = true;
			GameData.instance.SaveUser ();
			g.Restart ();
			// LblCost -3 is the price of hero H0000002 shown as a deduction. The best score of 7
			// is shown with F after it.
			Game.AllIn (g.Do (), "title/LblGold: 1,234", "title/LblCost: -3", "title/LblBestScore: 7F", "title/BtnAd: Ad: +10 gold",
				"title/BtnHelp: Help", "title/PRPanel/PRImage: [banner.png]");

			string screen = g.Do ("send title OpenAd");
			Assert.Contains ("[ads] Show", g.Output.ToString ());
			// Watching the ad adds 10 gold, from 1234 to 1244, and hides the button. Both stay the
			// same after a restart, so the change was saved.
			Assert.Contains ("title/LblGold: 1,244", screen);
			Assert.DoesNotContain ("BtnAd", screen);
			g.Restart ();
			screen = g.Do ();
			Assert.Contains ("title/LblGold: 1,244", screen);
			Assert.DoesNotContain ("BtnAd", screen);
		}
	}

	[Fact]
	public void Tutorial10ShowsOnceAfterTutorial9 () {
		using (Game g = new Game ()) {
			Assert.DoesNotContain ("Tutorial10", g.Do ());
			UserData.instance.TutorialEnd (9);
			g.Restart ();
			// Ending tutorial 9 makes tutorial 10 show at the next start. Showing it once is
			// enough, because the start after that hides it.
			Assert.Contains ("title/Tutorial10: Tutorial 10", g.Do ());
			g.Restart ();
			Assert.DoesNotContain ("Tutorial10", g.Do ());
		}
	}

	[Fact]
	public void DeckLoadsThePanelAndTapsMoveCardsBetweenStockAndChosen () {
		using (Game g = new Game ()) {
			Seen loading = title.instance.NowLoadingScreen.AddComponent<Seen> ();
			string screen = g.Do ("send title OpenPrepare");
			// The loading screen came on once while the panel loaded and is off again once the
			// panel is ready.
			Assert.Equal (1, loading.Enabled);
			Assert.False (loading.gameObject.activeSelf);
			Game.AllIn (screen, "PreparePanel(Clone)/LblHeroName: Apprentice Swordsman", "PreparePanel(Clone)/LblHeroDesc: Starts with a balanced basic deck.",
				"PreparePanel(Clone)/HeroImage: [hero1.png]", "title/Tutorial8: ");
			Assert.Empty (Names (screen, "AddCards"));
			Assert.Equal (new[] { "A+10*", "H+10", "A+2", "HP+6", "Ax2" }, Names (screen, "AddStock"));

			// Tapping the first stock card, A+10*, moves it to the chosen list.
			screen = g.Do ("click PreparePanel/0/AddStock/0");
			Assert.Equal (new[] { "A+10*" }, Names (screen, "AddCards"));
			Assert.Equal (new[] { "H+10", "A+2", "HP+6", "Ax2" }, Names (screen, "AddStock"));
			// One chosen card costs the starting hero 1 gold, shown as -1. With nothing chosen the
			// cost label goes away.
			Assert.Contains ("title/LblCost: -1", screen);

			screen = g.Do ("click PreparePanel/0/AddCards/0");
			Assert.Empty (Names (screen, "AddCards"));
			Assert.Equal (5, Names (screen, "AddStock").Length);
			Assert.DoesNotContain ("LblCost", screen);

			g.Restart ();
			// Tutorial 8 was shown at the first open, so after the restart it is not shown again.
			Assert.DoesNotContain ("Tutorial8", g.Do ("send title OpenPrepare"));
		}
	}

	[Fact]
	public void HeroesAreListedPickedShownWithTheirDeckAndClosed () {
		using (Game g = new Game ()) {
			Game.AllIn (g.Do ("send title OpenPrepare", "send PreparePanel/0 OpenHero"), "HeroList/0/LblName: Apprentice Swordsman",
				"HeroList/1/LblName: Wandering Mage", "HeroList/1/LblCost: 3");

			// Picking the second hero stores it as LastHero, shows its name, picture and cost of
			// 3, and removes the hero list.
			string screen = g.Do ("send HeroList/1 OnClickSelect");
			Assert.Equal ("H0000002", UserData.instance.Data.LastHero);
			Game.AllIn (screen, "title/LblCost: -3", "PreparePanel(Clone)/LblHeroName: Wandering Mage", "PreparePanel(Clone)/HeroImage: [hero2.png]");
			Assert.DoesNotContain ("HeroList", screen);

			screen = g.Do ("send HeroList/1 OnOpenDeck");
			// The hero's fixed deck is listed in its own order, with repeats kept.
			Assert.Equal (new[] { "A+1", "M+1", "M+1", "M+1", "H+1", "G+1", "A+1 M+1", "M+1 H+1", "M+1 G+1", "A+2" }, Names (screen, "DefaultCardGrids"));
			Assert.DoesNotContain ("PreparePanel(Clone)", g.Do ("send PreparePanel/0 CloseUI"));
		}
	}

	[Fact]
	public void CardDictionaryShowsKnownCardsAndTellsOfTheOneEntered () {
		using (Game g = new Game ()) {
			UserData.instance.AddDict ("C0000001");
			UserData.instance.AddDict ("C0000005");
			string screen = g.Do ("send title OpenDict", "wait 1");
			// 2 of 32 cards are known. The two known cards show their names and the other 30
			// entries show ?.
			Assert.Contains ("title/DictPanel/LblDict: 2/32", screen);
			Assert.Equal (new[] { "A+1", "A+1 M+1" }, Names (screen, "DictList"));
			Assert.Equal (30, Empties (screen, "DictList"));
			// Entering slot 0 and then slot 4 leaves the info for the later one, the second known
			// card.
			Assert.Contains ("title/LblDictInfo: \"Rune Blade\" : Attack +1, Magic +1.\n", g.Do ("enter DictList/0", "enter DictList/4"));
		}
	}

	[Fact]
	public void EnemyDictionaryShowsKnownEnemiesAndTheirDropCards () {
		using (Game g = new Game ()) {
			UserData.instance.AddDictEnemy ("E0000001");
			UserData.instance.AddDictEnemy ("E0000002");
			UserData.instance.AddDict ("C0000001");
			UserData.instance.AddDict ("C0000005");
			string screen = g.Do ("send title OpenDictEnemy", "wait 1");
			Game.AllIn (screen, "title/EnemyDictPanel/LblDictEnemy: 2/21", "EnemyDictList/1/Icon: [enemy2.png]");
			// 2 of 21 enemies are known, so 19 entries show ?.
			Assert.Equal (19, Empties (screen, "EnemyDictList"));

			screen = g.Do ("send EnemyDictList/1 OnClick");
			// The known drop card is named and the unknown one is shown as ????.
			Game.AllIn (screen, "title/MonsterInfoPanel/MonsterName: Burrow Rat", "title/MonsterInfoPanel/MonsterImage: [enemy2.png]",
				"Drop Card: Rune Blade / ????");
			// one capture card named once
			Assert.EndsWith ("Drop Card: Strike", g.Do ("send EnemyDictList/0 OnClick").Split ('\n').First (l => l.Contains ("Drop Card")));
		}
	}

	[Fact]
	public void PlayRecordShowsTheAnalytics () {
		using (Game g = new Game ()) {
			UserData.instance.AddPlayRecord ("H0000001", "E0000001", 2, "D0000002", Masters.instance.Dungeons[1]);
			// The header starts with Mossy Cave, and the single record of 2 cleared floors counts
			// once for Amber Woods.
			Game.AllIn (g.Do ("send title SetUserAnalytics"), "title/LblUserAnalytics: <color=#FFD700>[Mossy Cave]</color>",
				"[Amber Woods]</color><color=#F99>Cleared Floor Sum:</color>2 <color=#99F>Played Count:</color>1");
		}
	}

	[Fact]
	public void StartRunRefusesWithoutGoldElseConfirmsAndPaysForThePickedDungeon () {
		using (Game g = Saved (u => {
			u.Data.LastHero = "H0000002";
			u.Data.SelectedCards.Add ("C1000007");
		})) {
			string screen = g.Do ("send title OpenMainConfirmPanel");
			// With no gold the panel stays closed, the alert shows, the cancel sound plays, and
			// the alert is gone after the wait.
			Assert.Contains ("title/LblAlert: Not enough gold.", screen);
			Assert.DoesNotContain ("MainConfirmScreen", screen);
			Assert.Contains ("[sound] SECancel", g.Output.ToString ());
			Assert.DoesNotContain ("LblAlert", g.Do ("wait 5"));

			UserData.instance.Data.Gold = 4;
			// 4 gold covers the hero's 3 plus 1 for the added card, so the confirm screen opens.
			Game.AllIn (g.Do ("send title OpenMainConfirmPanel"), "title/MainConfirmScreen/LblConfirmHero: Wandering Mage",
				"title/MainConfirmScreen/HeroImageConfirm: [hero2.png]", "Additional Cards: Gather Strength", "Cost: <color=red>4</color>Gold",
				"title/MainConfirmScreen/DungeonCombo: Mossy Cave [5 floors]");
			Assert.DoesNotContain ("MainConfirmScreen", g.Do ("send title CloseMainConfirmPanel"));

			// the third dungeon takes no extra cards: the hero's cost only
			screen = g.Do ("send title OpenMainConfirmPanel", "set DungeonCombo 2", "send title GoToMain");
			Assert.Contains ("Banner/LblDungeonName: Barehand Crypt", screen);
			Assert.Equal (1, UserData.instance.Data.Gold);
			Assert.Contains ("\"Gold\":1,", Useful.LoadJson ("userdata"));
			Assert.Contains ("[sound] SEBuy", g.Output.ToString ());
		}
		// opened for the third dungeon at 3 gold, then switched to the first, which costs 4
		using (Game g = Saved (u => {
			u.Data.LastHero = "H0000002";
			u.Data.SelectedCards.Add ("C1000007");
			u.Data.Gold = 3;
		})) {
			// The labels are set while dungeon 2 costs 3, which 3 gold covers. GoToMain checks
			// again at dungeon 0, so the run is refused, the panel stays open and the gold stays
			// at 3.
			g.Do ("set DungeonCombo 2", "send title SetLabels", "send title OpenMainConfirmPanel", "set DungeonCombo 0");
			string screen = g.Do ("send title GoToMain");
			Assert.Contains ("title/LblAlert: Not enough gold.", screen);
			Assert.Contains ("title/MainConfirmScreen", screen);
			Assert.Equal (3, UserData.instance.Data.Gold);
		}
	}

	[Fact]
	public void ConfigVolumesAreHeardAndKeptAfterClose () {
		using (Game g = new Game ()) {
			g.Do ("set BGMSlider 0.5", "send title SetBGMVolume BGMSlider", "set SESlider 0.25", "send title SetSEVolume SESlider", "send title CloseConfig");
			// The music volume reaches the AudioSource at once. The close sound is the last sound
			// played, at the new effects volume.
			Assert.Equal (0.5f, title.instance.GetComponent<AudioSource> ().volume);
			Assert.EndsWith ("[sound] SECancel volume 0.25", g.Output.ToString ().TrimEnd ());
			g.Restart ();
			// Both slider values are read back from the save after a restart.
			Assert.Equal (0.5f, title.instance.BGMSlider.value);
			Assert.Equal (0.25f, title.instance.SESlider.value);
		}
	}

	[Fact]
	public void ConfigResetsTutorialsAndUserData () {
		using (Game g = new Game ()) {
			UserData.instance.TutorialEnd (8);
			// The tutorial reset confirms in the info label and empties the list of ended
			// tutorials.
			Assert.Contains ("title/LblDictInfo: Tutorial Reset complete.", g.Do ("send title SetTutorialReset"));
			Assert.Empty (UserData.instance.Data.TutorialEnded);

			UserData.instance.Data.Gold = 99;
			GameData.instance.SaveUser ();
			// The user-data reset sets gold to 0 even though 99 was saved.
			Assert.Contains ("title/LblGold: 0", g.Do ("send title SetResetUserData"));
		}
	}

	[Fact]
	public void RankingAchievementsHelpAndPRLinkReachTheServices () {
		using (Game g = new Game ()) {
			g.Do ("send title OpenRanking", "send title OpenAchieve", "send title OpenHelp", "send title OpenPRURL");
			// Each button reaches its service or opens its link, as shown in Output.
			Game.AllIn (g.Output.ToString (), "[social] ShowLeaderboardUI", "[social] ShowAchievementsUI", "[OpenURL] https://help.example/guide/pub",
				"[OpenURL] https://pr.example/");
		}
	}

	[Fact]
	public void SaveKeepsRecordsThroughTheFile () {
		using (Game g = new Game ()) {
			UserData.instance.AddPlayRecord ("H0000002", "E0000002", 3, "D0000004", Masters.instance.Dungeons[3]);
			string before = UserData.instance.AnalyticsString ();
			string key = UserData.instance.Data.UniqueKey;
			GameData.instance.SaveUser ();
			g.Restart ();
			// UniqueKey and the whole analytics text survive a save and a restart.
			Assert.Equal (key, UserData.instance.Data.UniqueKey);
			Assert.Equal (before, UserData.instance.AnalyticsString ());
		}
	}

	[Fact]
	public void PlayCostIsTheHeroPlusChosenCardsUnlessTheDungeonTakesNone () {
		using (new Game ()) {
			UserData u = UserData.instance;
			u.Data.LastHero = "H0000002";
			u.Data.SelectedCards.AddRange (new[] { "C1000007", "C2000013" });
			// Hero 3 plus the two cards' 6 gives 9. D0000003 adds no cards, so the cost is 3. With
			// no dungeon given, the cost is also 3.
			Assert.Equal (9, u.ThisPlayCost (Masters.instance.DungeonByID ("D0000001")));
			Assert.Equal (3, u.ThisPlayCost (Masters.instance.DungeonByID ("D0000003")));
			Assert.Equal (3, u.ThisPlayCost ());
		}
	}

	/// <summary>
	/// Builds the text one dungeon bucket should show. The average is a whole number followed by F.
	/// </summary>
	static string Bucket (string dungeon, int sum, int count, int average) {
		return "[" + dungeon + "]</color><color=#F99>Cleared Floor Sum:</color>" + sum + " <color=#99F>Played Count:</color>" + count
			+ " <color=#FF9>Cleared Floor Average:</color>" + average + "F";
	}

	/// <summary>
	/// Builds the line one hero should show, including the hero's best floor.
	/// </summary>
	static string Hero (string name, int sum, int count, int average, int best) {
		return "\n<color=#9F9>" + name + "</color> <color=#F99>Cleared Floor Sum:</color>" + sum + " <color=#99F>Played Count:</color>" + count
			+ " <color=#FF9>Cleared Floor Average:</color>" + average + " <color=#F9F>Best Floor:</color>" + best;
	}

	[Fact]
	public void AnalyticsSharesBucketsAndRoundsHalvesToEven () {
		using (new Game ()) {
			DungeonMaster[] d = Masters.instance.Dungeons;
			UserData.instance.AddPlayRecord ("H0000001", "E0000001", 1, "D0000001", d[0]);
			// The record with id D0000007 is passed d[0], so it counts for Mossy Cave: 1+4=5 over
			// 2 plays, and the average of 2.5 shows as 2. Amber Woods has 3+4=7, and 3.5 shows as
			// 4. Both halves round to the even number.
			UserData.instance.AddPlayRecord ("H0000001", "E0000001", 4, "D0000007", d[0]);
			UserData.instance.AddPlayRecord ("H0000002", "E0000001", 3, "D0000002", d[1]);
			UserData.instance.AddPlayRecord ("H0000002", "E0000001", 4, "D0000002", d[1]);
			string s = UserData.instance.AnalyticsString ();
			// A dungeon with no plays still shows up, with 0 for everything. The swordsman's best
			// floor is 4.
			Game.AllIn (s, Bucket ("Mossy Cave", 5, 2, 2), Bucket ("Amber Woods", 7, 2, 4), Bucket ("Barehand Crypt", 0, 0, 0),
				Hero ("Apprentice Swordsman", 5, 2, 2, 4), Hero ("Wandering Mage", 7, 2, 4, 4));
		}
	}

	[Fact]
	public void RecentHistoryShowsTheLastTenNewestFirst () {
		using (new Game ()) {
			// Eleven records with cleared floors 0 to 10 are added. Only the last ten, floors 10
			// down to 1, are listed.
			for (int f = 0; f <= 10; f++) {
				UserData.instance.AddPlayRecord ("H0000001", "E0000001", f, "D0000001", Masters.instance.Dungeons[0]);
			}
			string conquered = "\n<color=#9F9>Apprentice Swordsman</color> had conquered <color=#F99>Mossy Cave</color>.";
			string slain = "\n<color=#9F9>Apprentice Swordsman</color> had slain by <color=#F99>Puddle Slime</color> at <color=#99F>Mossy Cave</color> <color=#F9F>{0}F</color>.";
			// Records with 5 or more cleared floors read as conquered, six of them. Floors 4 to 1
			// read as slain one floor higher, at 5F to 2F.
			string expected = "[Recent History]</color>" + string.Concat (Enumerable.Repeat (conquered, 6))
				+ string.Concat (new[] { 5, 4, 3, 2 }.Select (n => string.Format (slain, n)));
			Assert.EndsWith (expected, UserData.instance.AnalyticsString ());
		}
	}

	[Fact]
	public void BossFloorsGetTheirBosses () {
		using (new Game ()) {
			Masters m = Masters.instance;
			Assert.Equal ("E0000110", m.EnemyByFloor (10).Data.id);
			Assert.Equal ("E0000120", m.EnemyByFloor (20).Data.id);
			Assert.Equal ("E0000200", m.EnemyByFloor (100).Data.id);
			// Floor 110 gives the same boss as floor 10.
			Assert.Equal ("E0000110", m.EnemyByFloor (110).Data.id);
			// With the extra arguments, the same floors give different bosses, and floor 15 gives
			// a boss too.
			Assert.Equal ("E0000161", m.EnemyByFloor (100, 0, 0, 99).Data.id);
			Assert.Equal ("E0000120", m.EnemyByFloor (15, 0, 0, 99).Data.id);
		}
	}
}
