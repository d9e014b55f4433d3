/*
 * Drives the title scene: it shows gold, play cost and best score, opens the preparation,
 * dictionary, config, ad and confirmation panels, and starts a run. A run starts through GoToMain,
 * which checks the selected dungeon's cost against gold, sends a shortfall to
 * OpenMainConfirmPanel, and otherwise deducts the cost, saves, sets EndingScene and loads the main
 * scene asynchronously. PlayCost is shared state: SetLabels and GoToMain recompute it from
 * DungeonCombo's selected dungeon, and OpenMainConfirmPanel reads it. Dictionary grids are filled
 * by coroutines that add one entry every 0.01 seconds and restart when their panel reopens.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class title : MonoBehaviour {

	public static title instance;

	/// <summary>
	/// Set by EndScene once loading begins; GoToMain and OpenMainConfirmPanel return at once while
	/// it is true, so a run cannot be started twice.
	/// </summary>
	public bool EndingScene;



	[Header ("Prefabs")]
	public GameObject CardPrefab;
	public GameObject BasicCardPrefab;
	public GameObject EmptyCardPrefab;
	public GameObject HeroPrefab;
	public GameObject EnemyIconPrefab;
	public GameObject EmptyEnemyIconPrefab;


	[Header ("Target GameObjects")]
	public GameObject NowLoadingScreen;
	public Text LblGold;
	public Text LblCost;
	public Text LblBestScore;
	public UILoader PreparePanel;
	public RawImage HeroImage;
	public Text LblHeroName;
	public Text LblHeroDesc;
	public GameObject HeroScreen;
	public GameObject ConfigScreen;
	public Slider BGMSlider;
	public Slider SESlider;
	public GameObject Tutorial8;
	public GameObject Tutorial10;
	public GameObject DictPanel;
	public GameObject EnemyDictPanel;
	public GridLayoutGroup DictList;
	public GridLayoutGroup EnemyDictList;
	public Text LblDictInfo;
	public Text LblAlert;
	public GameObject BtnAd;
	public GameObject BtnRanking;
	public GameObject DefaultCards;
	public GridLayoutGroup DefaultCardsGrid;
	public Text LblDict;
	public Text LblDictEnemy;
	public Text LblUserAnalytics;
	public GameObject BtnAchive;
	public GameObject MainConfirmScreen;
	public RawImage HeroImageConfirm;
	public Text LblConfirmHero;
	public Text LblConfirmCards;
	public GameObject BtnHelp;
	public GameObject MonsterInfoPanel;
	public RawImage MonsterImage;
	public Text MonsterName;
	public Text MonsterDesc;
	public ComboBox DungeonCombo;

	public GameObject PRPanel;
	public RawImage PRImage;

	[Header ("SE")]
	public AudioClip SEBuy;
	public AudioClip SETap;
	public AudioClip SECancel;
	public AudioClip SEGold;



	private int PlayCost;
	/// <summary>
	/// Handles of the running dictionary fills, kept so that reopening a panel can stop the earlier
	/// fill.
	/// </summary>
	private Coroutine DictLoading, EnemyDictLoading;





    void Awake () {
		//check masterdata initialized
        if (GameData.instance == null) {
            // Without GameData the scene cannot read masters or user data, so the init scene is
            // loaded instead.
            Application.LoadLevel("init");
        }
		instance = this;
	}

	void Start () {
		LocalPushHelper.RemoveAllLocalNotifications ();

		// Sliders use the same scale as UserData's volume getters, which also feed the sound
		// effects and BGM source.
		BGMSlider.value = UserData.instance.BGMVolume ();
		SESlider.value = UserData.instance.SEVolume ();

		Debug.Log ("GameData.AdEnable()" + GameData.AdEnable ());
		// The ad button shows only while the user has not finished an ad (OpenAd clears AdVisible)
		// and ads are enabled.
		if (UserData.instance.Data.AdVisible && GameData.AdEnable ()) {
			BtnAd.SetActive (true);
			// Bounces the button's x from 35 to -35 over one second; SetAdPos receives each value
			// and keeps y at -140.
			iTween.ValueTo (this.gameObject, iTween.Hash (
				"from", 35,
				"to", -35,
				"time", 1,
				"easetype", iTween.EaseType.easeOutBounce,
				"onupdate", "SetAdPos"));
		}

		BtnRanking.SetActive (true);
		BtnAchive.SetActive (true);

		// Tutorial 10 shows only when check 10 passes and check 9 does not, and it is marked ended
		// straight away so it appears once.
		if (UserData.instance.TutorialCheck (10) && !UserData.instance.TutorialCheck (9)) {
			Tutorial10.SetActive (true);
			UserData.instance.TutorialEnd (10);
		}
		// The help button follows the same GameData.AdEnable switch as the ad button.
		BtnHelp.SetActive (GameData.AdEnable ());

		if (GameData.LinkEnable ()) {
			OpenPRPanel ();
		}
	}
	
	void Update () {
	}


	void OnEnable () {
		SetLabels ();
	}

	void SetAdPos(float val) {
		BtnAd.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (val, -140);
	}


	/// <summary>
	/// Called to start a run: returns if the scene is already ending, and when gold is short it
	/// routes to OpenMainConfirmPanel, which flashes the alert instead of starting.
	/// </summary>
	public void GoToMain () {
		if (EndingScene) {
			return;
		}

		// Cost comes from the dungeon currently selected in DungeonCombo, not from the stored last
		// dungeon.
		PlayCost = UserData.instance.ThisPlayCost (Masters.instance.Dungeons[DungeonCombo.SelectedIndex]);
		if (PlayCost > UserData.instance.Data.Gold) {
			OpenMainConfirmPanel ();
			return;
		}
		SetLblAlertAlpha (0);
		// A paid run plays the buy sound and a free one the tap sound.
		if (PlayCost > 0) {
			PlayBuy ();
		} else {
			PlayTap ();
		}
		// Remembers the chosen dungeon both in memory and by id in the saved data.
		UserData.instance.LastDungeon = Masters.instance.Dungeons[DungeonCombo.SelectedIndex];
		UserData.instance.Data.LastDungeon = UserData.instance.LastDungeon.Data.id;

		PlayCost = UserData.instance.ThisPlayCost (UserData.instance.LastDungeon);
		// Gold is deducted and saved before the scene loads, so the cost stays paid even if the
		// main scene is left early.
		UserData.instance.Data.Gold -= PlayCost;
		GameData.instance.SaveUser ();

		PlayCost = 0;
		SetLabels ();

		// Sets EndingScene and shows the loading screen before the async load, blocking further
		// taps while main loads.
		EndScene ();

		Application.LoadLevelAsync ("main");
	}
	/// <summary>
	/// Red with the given alpha; it is also the onupdate target that iTween calls while fading the
	/// alert out.
	/// </summary>
	void SetLblAlertAlpha (float val) {
		LblAlert.color = new Color (1,0,0, val);
	}

	void EndScene () {
		EndingScene = true;
		NowLoadingScreen.SetActive (true);
	}


	/// <summary>
	/// Refreshes the header labels and, as a side effect, writes the combo box's dungeon into
	/// UserData and PlayCost; called from OnEnable and after gold changes.
	/// </summary>
	public void SetLabels () {
		// OnEnable can run before user data is ready, so nothing is shown until it is.
		if (UserData.instance == null) {
			return;
		}

		// N0 adds group separators and no decimals, e.g. 12345 becomes 12,345 in an English
		// culture.
		LblGold.text = UserData.instance.Data.Gold.ToString("N0");
		HeroMaster Hero = Masters.instance.HeroByID (UserData.instance.Data.LastHero);

		UserData.instance.LastDungeon = Masters.instance.Dungeons[DungeonCombo.SelectedIndex];
		UserData.instance.Data.LastDungeon = UserData.instance.LastDungeon.Data.id;
		PlayCost = UserData.instance.ThisPlayCost (UserData.instance.LastDungeon);
		// Cost is shown as a negative number, e.g. 150 becomes -150; a zero or negative cost
		// leaves the label blank.
		if (PlayCost > 0) {
			LblCost.text = (-PlayCost).ToString("N0");
		} else {
			LblCost.text = string.Empty;
		}
		// Best score is followed by F, e.g. 23 shows as 23F.
		LblBestScore.text = UserData.instance.Data.BestScore.ToString() + "F";
	}

	public void OpenPrepare () {
		PlayTap ();
		PreparePanel.Open (null);

		// Tutorial 8 is shown the first time its check passes and is marked ended at once.
		if (UserData.instance.TutorialCheck (8)) {
			Tutorial8.SetActive (true);
			UserData.instance.TutorialEnd (8);
		}
	}


	/// <summary>
	/// Clears the grid, sizes it for all cards at 8 per row and 107 px per row, then refills it in
	/// a coroutine.
	/// </summary>
	public void OpenDict () {
		Useful.RemoveAllChildren (DictList.gameObject);
		DictPanel.SetActive (true);
		int CardsNum = Masters.instance.Cards.Length;
		// One spare row is added: 50 cards give ceil(6.25)=7 plus 1 = 8 rows, so size 700 x 856
		// and position (350, -428), half the width and minus half the height.
		int RowsNum = Mathf.CeilToInt (CardsNum / 8f) + 1;
		DictList.GetComponent<RectTransform> ().sizeDelta = new Vector2 (700, RowsNum * 107);
		DictList.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (350, -RowsNum * 53.5f);

		// Stopping the old fill keeps it from adding more entries to the grid that was just
		// cleared.
		if (DictLoading != null) StopCoroutine (DictLoading);
		DictLoading = StartCoroutine (_LoadDictCard ());
	}

	/// <summary>
	/// Counts unlocked cards first so the label is right before any entry appears, then adds one
	/// entry per card in master order.
	/// </summary>
	IEnumerator _LoadDictCard () {
		// When true every card counts as unlocked; it is fixed at false here.
		bool TestMode = false;
		int Gained = 0;
		foreach (var Master in Masters.instance.Cards) {
			if (UserData.instance.DictCheck (Master.Data.id) || TestMode) {
				Gained++;
			}
		}
		LblDict.text = Gained + "/" + Masters.instance.Cards.Length;
		foreach (var Master in Masters.instance.Cards) {
			if (UserData.instance.DictCheck (Master.Data.id) || TestMode) {
				GameObject PrefabCard = Instantiate (BasicCardPrefab);
				CardData Data = PrefabCard.AddComponent<CardData>();
				Data.Init (Master);
				PrefabCard.GetComponent<Card>().Init (Data);
				PrefabCard.GetComponent<Card>().ThisType = Card.Types.NONE;
				// Removing the Button keeps dictionary cards from being tapped, and type NONE
				// marks them as display only.
				Destroy (PrefabCard.GetComponent<Button>());
				PrefabCard.transform.parent = DictList.transform;
				PrefabCard.transform.localScale = Vector3.one;
			} else {
				GameObject obj = Instantiate (EmptyCardPrefab);
				obj.transform.parent = DictList.transform;
				obj.transform.localScale = Vector3.one;
			}
			// Waits between entries so the grid fills gradually rather than in a single frame.
			yield return new WaitForSeconds (0.01f);
		}
	}

	/// <summary>
	/// Same layout as OpenDict but with 7 icons per row and 100 px rows: 30 enemies give
	/// ceil(4.29)=5 plus 1 = 6 rows, 700 x 600 at (350, -300).
	/// </summary>
	public void OpenDictEnemy () {
		Useful.RemoveAllChildren (EnemyDictList.gameObject);
		EnemyDictPanel.SetActive (true);
		int EnemyNum = Masters.instance.Enemys.Length;
		int RowsNum = Mathf.CeilToInt (EnemyNum / 7f) + 1;
		EnemyDictList.GetComponent<RectTransform> ().sizeDelta = new Vector2 (700, RowsNum * 100);
		EnemyDictList.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (350, -RowsNum * 50);

		if (EnemyDictLoading != null) StopCoroutine (EnemyDictLoading);
		EnemyDictLoading = StartCoroutine (_LoadDictEnemy ());
	}

	/// <summary>
	/// Mirrors _LoadDictCard for enemies, using EnemyDictCheck, MonsterIcon.Init and empty icons
	/// for locked entries.
	/// </summary>
	IEnumerator _LoadDictEnemy () {
		bool TestMode = false;
		int Gained = 0;
		foreach (var Master in Masters.instance.Enemys) {
			if (UserData.instance.EnemyDictCheck (Master.Data.id) || TestMode) {
				Gained++;
			}
		}
		LblDictEnemy.text = Gained + "/" + Masters.instance.Enemys.Length;
		foreach (var Master in Masters.instance.Enemys) {
			if (UserData.instance.EnemyDictCheck (Master.Data.id) || TestMode) {
				GameObject PrefabEnemy = Instantiate (EnemyIconPrefab);
				PrefabEnemy.GetComponent<MonsterIcon> ().Init (Master);
				PrefabEnemy.transform.parent = EnemyDictList.transform;
				PrefabEnemy.transform.localScale = Vector3.one;
			} else {
				GameObject obj = Instantiate (EmptyEnemyIconPrefab);
				obj.transform.parent = EnemyDictList.transform;
				obj.transform.localScale = Vector3.one;
			}
			yield return new WaitForSeconds (0.01f);
		}
	}

	/// <summary>
	/// Shows an enemy's image, name, description and capture cards; Scale is a percentage, so 150
	/// draws the icon at 1.5.
	/// </summary>
	public void OpenMonsterInfo (EnemyMaster ThisMaster) {
		StartCoroutine( ThisMaster.SetIcon (MonsterImage, ThisMaster.Data.Scale / 100f) );
		MonsterName.text = ThisMaster.ThisName ();
		MonsterDesc.text = ThisMaster.ThisDesc ();
		MonsterDesc.text += "\n" + (GameData.IsJp()? "固有ドロップ： ":"Drop Card: ");
		// Equal capture ids list one card; otherwise both are joined with a slash.
		if (ThisMaster.Data.Capture == ThisMaster.Data.Capture2) {
			string CardName = Masters.instance.CardByID (ThisMaster.Data.Capture).ThisName();
			// Cards not yet in the card dictionary are hidden as ????.
			if (!UserData.instance.DictCheck(ThisMaster.Data.Capture)) {
				CardName = "????";
			}
			MonsterDesc.text += CardName;
		} else {
			string Card1 = Masters.instance.CardByID (ThisMaster.Data.Capture).ThisName();
			if (!UserData.instance.DictCheck(ThisMaster.Data.Capture)) {
				Card1 = "????";
			}
			MonsterDesc.text += Card1 + " / ";
			string Card2 = Masters.instance.CardByID (ThisMaster.Data.Capture2).ThisName();
			if (!UserData.instance.DictCheck(ThisMaster.Data.Capture2)) {
				Card2 = "????";
			}
			MonsterDesc.text += Card2;
		}
		MonsterInfoPanel.SetActive (true);
	}
		
	/// <summary>
	/// Lists a hero's starting cards in the prepare panel's grid, sorted by ascending Data.Order.
	/// </summary>
	public void OpenDefaultCards (HeroMaster Master) {
		// When the inspector fields are empty, the grid and container are taken from the
		// PreparePanel found in the scene.
		if (DefaultCards == null) {
			DefaultCards = FindObjectOfType<PreparePanel> ().DefaultCards;
		}
		if (DefaultCardsGrid == null) {
			DefaultCardsGrid = FindObjectOfType<PreparePanel> ().DefaultCardGrids.GetComponent<GridLayoutGroup> ();
		}
		DefaultCards.SetActive (true);
		Useful.RemoveAllChildren (DefaultCardsGrid.gameObject);
		List<CardMaster> MasterList = Master.DefaultCards ().OrderBy (c => c.Data.Order).ToList();

		foreach (var Master2 in MasterList) {
			GameObject PrefabCard = Instantiate (BasicCardPrefab);
			CardData Data = PrefabCard.AddComponent<CardData>();
			Data.Init (Master2);
			PrefabCard.GetComponent<Card>().Init (Data);
			PrefabCard.GetComponent<Card>().ThisType = Card.Types.NONE;
			Destroy (PrefabCard.GetComponent<Button>());
			PrefabCard.transform.parent = DefaultCardsGrid.transform;
			PrefabCard.transform.localScale = Vector3.one;
		}
	}

	public void SetUserAnalytics () {
		LblUserAnalytics.text = UserData.instance.AnalyticsString ();
	}

	/// <summary>
	/// With too little gold it flashes the alert and stops; otherwise it fills the dungeon combo,
	/// reselects the last dungeon and builds the confirmation text.
	/// </summary>
	public void OpenMainConfirmPanel () {
		if (EndingScene) {
			return;
		}
		if (PlayCost > UserData.instance.Data.Gold) {
			SetLblAlertAlpha (1);
			// Alert stays fully visible for 3 seconds, then fades linearly to 0 over 2 seconds.
			iTween.ValueTo (this.gameObject, iTween.Hash (
				"from", 1,
				"to", 0,
				"delay", 3,
				"time", 2,
				"easetype", iTween.EaseType.linear,
				"onupdate", "SetLblAlertAlpha"));
			PlayCancel ();
			return;
		}

		List<ComboBoxItem> Items = new List<ComboBoxItem>();
		int i = 0;
		int CurrentCombo = 0;
		// DungeonCombo.Items must have at least as many entries as Masters.instance.Dungeons,
		// since captions are written by matching index.
		foreach (var Master in Masters.instance.Dungeons) {
			ComboBoxItem Item = DungeonCombo.Items[i];
			Item.Caption = Master.ThisName() + Master.ThisDesc();
			// Wraps the word Insane in a dark red rich-text color tag.
			Item.Caption = Item.Caption.Replace ("Insane", "<color=#900>Insane</color>");
			// Selects the dungeon whose id equals the saved LastDungeon; with no match index 0
			// stays selected.
			if (UserData.instance.Data.LastDungeon == Master.Data.id) {
				CurrentCombo = i;
			}
			i++;
		}
		PlayTap ();
		MainConfirmScreen.SetActive (true);
		DungeonCombo.SelectedIndex = CurrentCombo;

		HeroMaster Hero = Masters.instance.HeroByID (UserData.instance.Data.LastHero);
		StartCoroutine (Hero.SetIcon (HeroImageConfirm));
		LblConfirmHero.text = Hero.ThisName ();

		LblConfirmCards.text = (GameData.IsJp()? "追加カード：":"Additional Cards: ");
		// Selected card ids become their names joined by commas, or a none text when nothing was
		// added.
		if (UserData.instance.Data.SelectedCards.Count > 0) {
			List<string> CardNames = new List<string>();
			foreach (var CardId in UserData.instance.Data.SelectedCards) {
				CardMaster Card = Masters.instance.CardByID (CardId);
				CardNames.Add (Card.ThisName ());
			}
			LblConfirmCards.text += string.Join (", ", CardNames.ToArray ());
		} else {
			LblConfirmCards.text += (GameData.IsJp()? "なし":"None");
		}
		// Cost shown here is PlayCost as last computed, by SetLabels or GoToMain.
		LblConfirmCards.text += "\n\n" + (GameData.IsJp()? "費用：<color=red>"+PlayCost+"</color>金貨":"Cost: <color=red>"+PlayCost+"</color>Gold");
		LblConfirmCards.text += "\n" + (GameData.IsJp()? "このデッキで開始しますか？":"Are you sure you start challenge with this deck?");
	}
	public void CloseMainConfirmPanel () {
		MainConfirmScreen.SetActive (false);
		PlayCancel ();
	}



	/// <summary>
	/// Web players open the help page through the page's window.open; Android, iPhone and the
	/// Windows editor use OpenURL; other platforms do nothing.
	/// </summary>
	public void OpenHelp () {
		string link = "https://help.example/guide/pub";
		switch (Application.platform) {
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.OSXWebPlayer:
			Application.ExternalCall("window.open('"+link+"')");
			break;
		case RuntimePlatform.Android:
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.WindowsEditor:
			Application.OpenURL(link);
			break;
		}
	}



	/// <summary>
	/// Each sound plays once at the origin at the current SE volume.
	/// </summary>
	public void PlayBuy () {
		AudioSource.PlayClipAtPoint (SEBuy, Vector3.zero, UserData.instance.SEVolume());
	}
	public void PlayTap () {
		AudioSource.PlayClipAtPoint (SETap, Vector3.zero, UserData.instance.SEVolume());
	}
	public void PlayCancel () {
		AudioSource.PlayClipAtPoint (SECancel, Vector3.zero, UserData.instance.SEVolume());
	}
	public void PlayGold () {
		AudioSource.PlayClipAtPoint (SEGold, Vector3.zero, UserData.instance.SEVolume());
	}



	/// <summary>
	/// Slider 0 to 1 is stored as 0 to 100 rounded up, e.g. 0.423 becomes 43, and applied at once
	/// to this object's AudioSource.
	/// </summary>
	public void SetBGMVolume (Slider vol) {
		UserData.instance.Data.BGMVolume = Mathf.CeilToInt (vol.value * 100);
		this.GetComponent<AudioSource> ().volume = UserData.instance.BGMVolume ();
	}
	/// <summary>
	/// Stored only; the next sound reads it through UserData.SEVolume. Neither volume is saved
	/// until CloseConfig.
	/// </summary>
	public void SetSEVolume (Slider vol) {
		UserData.instance.Data.SEVolume = Mathf.CeilToInt (vol.value * 100);
	}

	/// <summary>
	/// Clears the list of ended tutorials in memory; the change is written when SaveUser next runs.
	/// </summary>
	public void SetTutorialReset () {
		UserData.instance.Data.TutorialEnded.Clear ();
		PlayGold ();
		LblDictInfo.text = GameData.IsJp()? "チュートリアルをリセットしました。": "Tutorial Reset complete.";
	}
	/// <summary>
	/// Replaces the in-memory user data with a fresh StoredData, deletes the saved user and
	/// restarts from the init scene.
	/// </summary>
	public void SetResetUserData () {
		PlayGold ();
		UserData.instance.Data = new UserData.StoredData ();
		GameData.instance.DeleteUser ();
		Application.LoadLevel ("init");
	}

	/// <summary>
	/// Closing config is the point where volume and tutorial changes are saved.
	/// </summary>
	public void CloseConfig () {
		ConfigScreen.SetActive (false);
		PlayCancel ();
		GameData.instance.SaveUser ();
	}

	/// <summary>
	/// Shows an ad with the game paused; only a finished view pays out.
	/// </summary>
	public void OpenAd () {
		ShowOptions options = new ShowOptions();
		options.pause = true;
		options.resultCallback = result => {
			// A finished view grants 10 gold once, hides the ad button for good through AdVisible,
			// saves and refreshes labels; skipped or failed views change nothing.
			if (result == ShowResult.Finished) {
				UserData.instance.Data.AdVisible = false;
				UserData.instance.Data.Gold += 10;
				GameData.instance.SaveUser ();
				BtnAd.SetActive (false);
				PlayGold ();
				SetLabels ();
			}
		};
		Advertisement.Show(null, options);
	}

	public void OpenRanking () {
		GameData.instance.ShowRanking ();
	}

	public void OpenAchieve () {
		Social.ShowAchievementsUI ();
	}





	private void OpenPRPanel () {
		StartCoroutine (LoadPRImage ());
	}

	/// <summary>
	/// Downloads the banner image and shows the panel at the image's native size only when the
	/// download had no error.
	/// </summary>
	IEnumerator LoadPRImage () {
		WWW w = new WWW (GameData.BannerImg ());
		yield return w;
		if (w.error == null) {
			PRImage.texture = w.texture;
			PRImage.SetNativeSize ();
			PRPanel.SetActive (true);
		}
	}

	/// <summary>
	/// Opens GameData's link using the same per-platform choice as OpenHelp.
	/// </summary>
	public void OpenPRURL () {
		string link = GameData.URLLink ();
		switch (Application.platform) {
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.OSXWebPlayer:
			Application.ExternalCall("window.open('"+link+"')");
			break;
		case RuntimePlatform.Android:
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.WindowsEditor:
			Application.OpenURL(link);
			break;
		}
	}
}
