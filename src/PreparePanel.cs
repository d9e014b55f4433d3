/*
 * Runs a preparation screen that shows the user's last hero and builds two card rows, one from the
 * selected cards and one from the stock cards still buyable. Adding or removing a card, or picking
 * a hero, changes UserData first, asks title to refresh its labels, and then redraws the affected
 * part, so the display follows the stored data. A separate hero screen is filled when opened and
 * hidden again once a hero is chosen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PreparePanel : MonoBehaviour {
    /// <summary>
    /// Points to the most recently enabled panel.
    /// </summary>
    public static PreparePanel instance;
    public Text LblHeroName;
    public Text LblHeroDesc;
    public RawImage HeroImage;
    public GridLayoutGroup AddCards;
    public GridLayoutGroup AddStock;
    public GridLayoutGroup HeroList;
    public GameObject DefaultCards;
    public GameObject DefaultCardGrids;

    [Header("Prefabs")]
    public GameObject CardPrefab;
    public GameObject HeroPrefab;
    public GameObject HeroScreen;

	void Start () {
		
	}
	
	void Update () {
		
	}

    /// <summary>
    /// Refreshing here rather than in Start updates the panel each time its object is reactivated.
    /// </summary>
    public void OnEnable()
    {
        instance = this;
        SetHeroInfo();
        SetSelectedCardInfo();
    }

    private void SetHeroInfo()
    {
        HeroMaster Hero = Masters.instance.HeroByID(UserData.instance.Data.LastHero);
        // The icon loads in a coroutine on this panel, so it can finish after the name and
        // description are set.
        StartCoroutine(Hero.SetIcon(HeroImage));
        LblHeroName.text = Hero.ThisName();
        LblHeroDesc.text = Hero.ThisDesc();
    }

    public void SetSelectedCardInfo()
    {
        // Both rows are emptied first so that repeated calls do not stack duplicate cards.
        Useful.RemoveAllChildren(AddCards.gameObject);
        Useful.RemoveAllChildren(AddStock.gameObject);
        // Each card takes 80 units of width, and the position shifts by half the width; for
        // example, 3 cards give a width of 240 and x of 120.
        AddCards.GetComponent<RectTransform>().sizeDelta = new Vector2(80 * UserData.instance.Data.SelectedCards.Count, 100);
        AddCards.GetComponent<RectTransform>().anchoredPosition = new Vector2(40 * UserData.instance.Data.SelectedCards.Count, -50);
        foreach(string s in UserData.instance.Data.SelectedCards)
        {
            GameObject Newguy = Instantiate(CardPrefab);
            Card NewCard = Newguy.GetComponent<Card>();
            CardData NewData = Newguy.AddComponent<CardData>();
            NewData.Init(Masters.instance.CardByID(s));
            NewCard.Init(NewData);
            // Cards in this row are typed REMOVE, and those in the stock row are typed ADD.
            NewCard.ThisType = Card.Types.REMOVE;
            Newguy.transform.parent = AddCards.transform;
            Newguy.transform.localScale = Vector2.one;
        }

        // The stock list is computed from the current selection, so its contents change after
        // every add or remove.
        AddStock.GetComponent<RectTransform>().sizeDelta = new Vector2(80 * Masters.instance.StockBuyableCards(UserData.instance.Data.SelectedCards).Count, 100);
        AddStock.GetComponent<RectTransform>().anchoredPosition = new Vector2(40 * Masters.instance.StockBuyableCards(UserData.instance.Data.SelectedCards).Count, -50);
        foreach (CardMaster CM in Masters.instance.StockBuyableCards(UserData.instance.Data.SelectedCards))
        {
            GameObject Newguy = Instantiate(CardPrefab);
            Card NewCard = Newguy.GetComponent<Card>();
            CardData NewData = Newguy.AddComponent<CardData>();
            NewData.Init(CM);
            NewCard.Init(NewData);
            NewCard.ThisType = Card.Types.ADD;
            Newguy.transform.parent = AddStock.transform;
            Newguy.transform.localScale = Vector2.one;
        }
    }

    public void AddCard(CardData ThisCard)
    {
        title.instance.PlayBuy();
        // Only the master id is stored, and the rows are rebuilt from these ids.
        UserData.instance.Data.SelectedCards.Add(ThisCard.ThisMaster.Data.id);
        title.instance.SetLabels();
        SetSelectedCardInfo();
    }

    public void RemoveCard(CardData ThisCard)
    {
        title.instance.PlayCancel();
        UserData.instance.Data.SelectedCards.Remove(ThisCard.ThisMaster.Data.id);
        title.instance.SetLabels();
        SetSelectedCardInfo();
    }

    public void OpenHero()
    {
        // The hero list is rebuilt from scratch each time it opens.
        Useful.RemoveAllChildren(HeroList.gameObject);
        foreach(HeroMaster Hero in Masters.instance.Heros)
        {
            GameObject NewGrid = Instantiate(HeroPrefab);
            NewGrid.GetComponent<HeroGrid>().Init(Hero);
            NewGrid.transform.parent = HeroList.transform;
            NewGrid.transform.localScale = Vector3.one;
        }
        HeroScreen.SetActive(true);
    }

    public void SelectHero(HeroMaster Master)
    {
        title.instance.PlayTap();
        HeroScreen.SetActive(false);
        // Only the id is saved; SetHeroInfo then looks the hero up again by that id.
        UserData.instance.Data.LastHero = Master.Data.id;
        title.instance.SetLabels();
        SetHeroInfo();
    }

    public void CloseUI()
    {
        // Destroys the whole panel object, not just this component.
        Destroy(this.gameObject);
    }
}
