// Stand-in for the game's Unity scenes and prefabs: the plainest objects that let every job of the scripts run.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {

	public static void Register () {
		Engine.RegisterScene ("init", Init);
		Engine.RegisterScene ("title", Title);
		Engine.RegisterScene ("main", MainScene);
	}

	static void Init () {
		GameObject kept = new GameObject ("GameData");
		kept.AddComponent<GameData> ();
		kept.AddComponent<UserData> ();
		kept.AddComponent<AsyncManager> ();
		kept.AddComponent<PushNotificationsAndroid> ();
		new GameObject ("Masters").AddComponent<Masters> ();
		new GameObject ("init").AddComponent<init> ().NextScene = "title";
	}

	static void Title () {
		GameObject go = new GameObject ("title");
		go.AddComponent<AudioSource> ();
		title t = go.AddComponent<title> ();
		t.CardPrefab = CardPrefab (false, true);
		t.BasicCardPrefab = CardPrefab (true, false);
		t.EmptyCardPrefab = Label (Engine.NewPrefab ("EmptyCard"), "?");
		t.EmptyCardPrefab.AddComponent<EmptyCard> ();
		t.HeroPrefab = Engine.NewPrefab ("Hero");
		Fill (t.HeroPrefab.AddComponent<HeroGrid> (), "ThisMaster");
		t.EnemyIconPrefab = Engine.NewPrefab ("MonsterIcon");
		t.EnemyIconPrefab.AddComponent<MonsterIcon> ();
		Child (t.EnemyIconPrefab, "Icon").AddComponent<RawImage> ();
		t.EmptyEnemyIconPrefab = Label (Engine.NewPrefab ("EmptyMonsterIcon"), "?");
		// DefaultCards and DefaultCardsGrid stay empty: title finds them in the PreparePanel.
		Fill (t, "DefaultCards", "DefaultCardsGrid");
		Nest (go, "DictPanel", "DictList", "LblDict");
		Nest (go, "EnemyDictPanel", "EnemyDictList", "LblDictEnemy");
		Nest (go, "MonsterInfoPanel", "MonsterImage", "MonsterName", "MonsterDesc");
		Nest (go, "MainConfirmScreen", "HeroImageConfirm", "LblConfirmHero", "LblConfirmCards", "DungeonCombo");
		Nest (go, "ConfigScreen", "BGMSlider", "SESlider");
		Nest (go, "PRPanel", "PRImage");
		Hide (go, "NowLoadingScreen", "HeroScreen", "ConfigScreen", "Tutorial8", "Tutorial10", "DictPanel", "EnemyDictPanel",
			"BtnAd", "BtnRanking", "BtnAchive", "MainConfirmScreen", "BtnHelp", "MonsterInfoPanel", "PRPanel");
		Label (t.NowLoadingScreen, "Now Loading...");
		Label (t.Tutorial8, "Tutorial 8: add cards to your deck.");
		Label (t.Tutorial10, "Tutorial 10: your first run is over; gold buys cards and heroes.");
		Label (t.BtnAd, "Ad: +10 gold");
		Label (t.BtnRanking, "Ranking");
		Label (t.BtnAchive, "Achievements");
		Label (t.BtnHelp, "Help");
		t.LblAlert.color = new Color (1, 0, 0, 0);
		TextByLang alert = t.LblAlert.gameObject.AddComponent<TextByLang> ();
		alert.BodyJp = "金貨が足りません";
		alert.BodyEn = "Not enough gold.";
		t.PreparePanel.PrefabPath = "PreparePanel";
		Engine.RegisterPrefab ("PreparePanel", PreparePanel (t.CardPrefab, t.HeroPrefab));
		t.DungeonCombo.Items = Masters.instance.Dungeons.Select (d => new ComboBoxItem ()).ToArray ();
		t.DungeonCombo.gameObject.AddComponent<Text> ();
		Label (Child (t.MainConfirmScreen, "LblConfirmGold"), "").AddComponent<SetValueOnEnable> ().ThisType = SetValueOnEnable.ObjectType.USER_GOLD;
		Label (Child (go, "BtnExit"), "Exit").AddComponent<DestroyWhenPlatform> ().DestroyTargets = new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer };
		Label (Child (go, "BtnStart"), "Start").AddComponent<TitleEventListener> ().EventName = new[] { "OpenMainConfirmPanel" };
	}

	static GameObject PreparePanel (GameObject card, GameObject hero) {
		GameObject go = Engine.NewPrefab ("PreparePanel");
		PreparePanel p = go.AddComponent<PreparePanel> ();
		p.CardPrefab = card;
		p.HeroPrefab = hero;
		Fill (p);
		Nest (go, "HeroScreen", "HeroList");
		Nest (go, "DefaultCards", "DefaultCardGrids");
		p.DefaultCardGrids.AddComponent<GridLayoutGroup> ();
		Hide (go, "HeroScreen", "DefaultCards");
		return go;
	}

	static void MainScene () {
		GameObject go = new GameObject ("BattleData");
		BattleData b = go.AddComponent<BattleData> ();
		b.CardPrefab = CardPrefab (false, false);
		b.PopTextPrefab = Engine.NewPrefab ("PopText");
		b.PopTextPrefab.AddComponent<Text> ();
		b.PopTextPrefab.AddComponent<PopText> ();
		b.EffectIconPrefab = Engine.NewPrefab ("EffectIcon");
		b.EffectIconPrefab.AddComponent<RawImage> ();
		b.EffectIconPrefab.AddComponent<EffectIcon> ();
		Fill (b);
		Fill (b.PlayerBattler, "Hero", "ThisMaster");
		Fill (b.EnemyBattler, "Hero", "ThisMaster");
		Hide (go, "TreasureCards");

		main m = new GameObject ("main").AddComponent<main> ();
		Fill (m, "DialogPrefab", "DialogTarget");
		ClickEventListener help = Label (m.BtnHelp, "Help").AddComponent<ClickEventListener> ();
		help.TargetObjectClass = m;
		help.TargetEventName = "OpenHelp";
		GameObject banner = new GameObject ("Banner");
		banner.AddComponent<DialogFadeout> ();
		Label (Child (banner, "LblDungeonName"), "").AddComponent<SetValueOnEnable> ().ThisType = SetValueOnEnable.ObjectType.DUNGEON_NAME;
	}

	// A card: its lock, the inside that moves (back, icon, name), the disabled cover and the price.
	static GameObject CardPrefab (bool button, bool price) {
		GameObject go = Engine.NewPrefab ("Card");
		Fill (go.AddComponent<Card> (), "ThisCard", price ? "" : "LblPrice");
		if (button) {
			go.AddComponent<Button> ();
		}
		Nest (go, "CardInside", "BackImage", "IconImage", "CardName");
		Hide (go, "Locked", "Disabled");
		Label (go.GetComponent<Card> ().Locked, "Locked");
		Label (go.GetComponent<Card> ().Disabled, "Disabled");
		return go;
	}

	/// <summary>
	/// A child named after each empty GameObject, Component or AudioClip field of the script, holding what the field asks for.
	/// </summary>
	static void Fill (MonoBehaviour script, params string[] skip) {
		foreach (FieldInfo f in script.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			if (skip.Contains (f.Name) || f.GetValue (script) != null) {
				continue;
			}
			if (f.FieldType == typeof (AudioClip)) {
				AudioClip clip = new AudioClip ();
				clip.name = f.Name;
				f.SetValue (script, clip);
			} else if (f.FieldType == typeof (GameObject) || typeof (Component).IsAssignableFrom (f.FieldType)) {
				GameObject c = Child (script.gameObject, f.Name);
				f.SetValue (script, f.FieldType == typeof (GameObject) ? c : typeof (Transform).IsAssignableFrom (f.FieldType) ? c.transform : (object)c.AddComponent (f.FieldType));
			}
		}
	}

	static GameObject Child (GameObject parent, string name) {
		GameObject go = new GameObject (name);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject Label (GameObject go, string text) {
		(go.GetComponent<Text> () ?? go.AddComponent<Text> ()).text = text;
		return go;
	}

	static GameObject Named (GameObject root, string name) {
		return Player.Tree (root).First (g => g.name == name);
	}

	static void Nest (GameObject root, string parent, params string[] children) {
		foreach (string c in children) {
			Named (root, c).transform.parent = Named (root, parent).transform;
		}
	}

	static void Hide (GameObject root, params string[] names) {
		foreach (string n in names) {
			Named (root, n).SetActive (false);
		}
	}
}
