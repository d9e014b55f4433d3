/*
 * Tests single parts of the game outside whole-screen flows: the alert text in another language,
 * gold on the confirm screen, buttons per platform, the save helper, the app-state client, the
 * per-frame action queue and the tick clock. Most tests open a Game so that engine state and the
 * save file start fresh, and the file is deleted at the end.
 */
using System;
using GooglePlayGames.Native;
using LitJson;
using UnityEngine;
using Xunit;

public class PartsTests {

	[Fact]
	public void AlertTextFollowsTheLanguage () {
		// Engine.Language is static and shared, so the finally block sets English again for the
		// tests after it, which run one at a time.
		Engine.Language = SystemLanguage.Japanese;
		try {
			// The saved hero costs 3 gold and the save holds too little, so opening the start
			// panel is refused and shows the alert in Japanese.
			using (Game g = TitleTests.Saved (u => u.Data.LastHero = "H0000002")) {
				Assert.Contains ("title/LblAlert: 金貨が足りません", g.Do ("send title OpenMainConfirmPanel"));
			}
		} finally {
			Engine.Language = SystemLanguage.English;
		}
	}

	[Fact]
	public void StartButtonOpensTheConfirmScreenWithTheGoldOfNow () {
		using (Game g = new Game ()) {
			UserData.instance.Data.Gold = 10;
			Assert.Contains ("title/MainConfirmScreen/LblConfirmGold: 10", g.Do ("send BtnStart OnClickEvent"));
			// The label is read each time the panel opens: after closing and reopening, 1234 shows
			// with a thousands separator.
			UserData.instance.Data.Gold = 1234;
			Assert.Contains ("title/MainConfirmScreen/LblConfirmGold: 1,234", g.Do ("send title CloseMainConfirmPanel", "send BtnStart OnClickEvent"));
		}
	}

	[Fact]
	public void ExitButtonIsGoneOnAndroid () {
		using (Game g = new Game ()) {
			Assert.DoesNotContain ("BtnExit", g.Do ());
		}
	}

	[Fact]
	public void HelpButtonInTheBattleOpensTheHelpPage () {
		using (Game g = new Game ()) {
			g.Do ("send BtnStart OnClickEvent", "send title GoToMain", "wait 2", "send BtnHelp ClickEvent");
			Assert.Contains ("[OpenURL] https://docs.google.com/", g.Output.ToString ());
		}
	}

	[Fact]
	public void SaveitHelperGivesBackWhatItSaved () {
		using (new Game ()) {
			SaveitHelper.Savedata ("slot1", "deck", new[] { "C0000001", "C1000007" });
			SaveitHelper.Savedata ("slot1", "hero", "H0000002");
			Assert.Equal ("[\"C0000001\",\"C1000007\"]", ((JsonData)SaveitHelper.Loaddata ("slot1", "deck")).ToJson ());
			PreviewLabs.PlayerPrefs.FilePath = PreviewLabs.PlayerPrefs.FilePath;	// read the file again
			Assert.Equal ("[\"C0000001\",\"C1000007\"]", ((JsonData)SaveitHelper.Loaddata ("slot1", "deck")).ToJson ());
			Assert.Equal ("H0000002", SaveitHelper.Loaddata ("slot1", "hero").ToString ());
			// A slot that was never written gives null, not an error.
			Assert.Null (SaveitHelper.Loaddata ("slot2", "deck"));
		}
	}

	[Fact]
	public void AppStateClientRefusesEveryCallWithItsMessage () {
		UnsupportedAppStateClient c = new UnsupportedAppStateClient ("no app state here");
		Assert.Equal ("no app state here", Assert.Throws<NotImplementedException> (() => c.LoadState (0, null)).Message);
		Assert.Equal ("no app state here", Assert.Throws<NotImplementedException> (() => c.UpdateState (0, new byte[0], null)).Message);
		Assert.Throws<ArgumentNullException> (() => new UnsupportedAppStateClient (null));
	}

	[Fact]
	public void AsyncManagerRunsEachAddedActionOnceInTheNextFrame () {
		using (new Game ()) {
			int ran = 0;
			AsyncManager.AddAction (() => ran++);
			Assert.Equal (0, ran);
			Engine.Frame ();
			Engine.Frame ();
			// After two frames the action has run once, so it is dropped after it runs.
			Assert.Equal (1, ran);
			// an action that adds another, and one that throws, still run once each
			int thrown = 0;
			// The inner action is added while the outer one runs, so three frames leave room for
			// it to run later. The throwing action must neither stop the others nor run twice.
			AsyncManager.AddAction (() => AsyncManager.AddAction (() => ran++));
			AsyncManager.AddAction (() => { thrown++; throw new InvalidOperationException (); });
			Engine.Frame ();
			Engine.Frame ();
			Engine.Frame ();
			Assert.Equal (2, ran);
			Assert.Equal (1, thrown);
		}
	}

	[Fact]
	public void UsefulTickCountsWholeSeconds () {
		DateTime t = new DateTime (2026, 12, 18, 13, 0, 0);
		// Ticks one second apart differ by exactly 1.
		Assert.Equal (1, Useful.Tick (t.AddSeconds (1)) - Useful.Tick (t));
	}
}
