/*
 * Fills one shop or roulette reward tile from a RouletteShop.ItemConfig. UpdateState copies the
 * config into itemConfig and picks a rarity: it is looked up in Data for ships, weapons and
 * avatars, and taken from the config for every other type. It then colours and fills the
 * background and icon, destroys any previously spawned card, and lays the tile out in one of two
 * ways. Coins, crystals and experience get a "+amount" label beside the icon. Every other type
 * gets an "xN" count when the amount is above 1; ships and weapons also get a SelectCard built by
 * NewCard. A width asked for before any card exists is kept in toRewidth and applied when NewCard
 * builds the card.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour {
	[Header ("Item Data")]
	public RouletteShop.ItemConfig itemConfig;

	public bool isPrevisu;
	public bool animateCard;

	[Header("Card Config")]
	public Image            BG_roulette;
	public Image			card_BG;
	public Image			card_BG_bord;
	public Image            card_ICN;
	public Text             card_Desc;
    public Text             txt_exp;
    public GameObject       doubleCard;
	public SelectCard		cardPrefab;

	public SelectCard currentCard {
		get; private set;
	}

    /// <summary>
    /// -1 means no width has been asked for yet. Once set, the value is kept and reused by every
    /// card built later.
    /// </summary>
    float toRewidth = -1;
    public bool forceMyWidth {
        get { return currentCard ? currentCard.forceMyWidth : false; }
        set { if (currentCard) currentCard.forceMyWidth = value; }
    }

    public void forceWidth() {
        if (currentCard)
            currentCard.forceWidth();
    }

    /// <summary>
    /// With no card alive, the width is stored so that NewCard can apply it to the next card it
    /// builds.
    /// </summary>
    public void forceWidth(float w) {
        if (currentCard)
            currentCard.forceWidth(w);
        else
            toRewidth = w;
    }


    /// <summary>
    /// Builds a SelectCard from cardPrefab as a child of card_ICN and stretches it over the whole
    /// icon area. The card then replaces the plain icon image and the ship border, so both are
    /// hidden at the end. Its own gauge, usage icons and advanced button are switched off for the
    /// simple shop view.
    /// </summary>
    void NewCard(Data.WeaponType kind, int customLevel = -1, int customUpgrade = -1) {
        // Clears any inset left on the icon rect by an earlier layout, so the card fills the icon
        // area exactly.
        card_ICN.rectTransform.offsetMin = new Vector2(0, 0);
        card_ICN.rectTransform.offsetMax = new Vector2(0, 0);

        currentCard = Instantiate(cardPrefab, Vector3.zero, Quaternion.identity) as SelectCard;
        currentCard.transform.SetParent(card_ICN.transform);
        currentCard.transform.localScale = Vector3.one;
        currentCard.transform.localPosition = Vector3.zero;
        RectTransform rt = currentCard.GetComponent<RectTransform>();
        rt.anchorMax = Vector2.one;
        rt.anchorMin = Vector2.zero;
        rt.offsetMax = rt.offsetMin = Vector2.zero;

        currentCard.isPrevisu = animateCard;
        currentCard.isStaticPrevisu = !animateCard;
        currentCard.isSimpleCard = true;
        // The card sizes itself only when no explicit width was stored. Otherwise the stored width
        // is applied a few lines below.
        if (toRewidth == -1)
            currentCard.forceMyWidth = true;
        // A negative tier for this item makes the card show its next transformation.
        if (Data.GetItemTiers(kind, itemConfig.itemID) < 0)
            currentCard.showNextTransfo = true;
        currentCard.UpdateState(kind, itemConfig.itemID, customLevel, customUpgrade);
        currentCard.forceWidth(toRewidth);
        currentCard.icn_used_actifs.SetActive(false);
        currentCard.icn_used_ship.SetActive(false);
        currentCard.gauge.SetActive(false);
        // The level badge shows only for a positive custom level, so the default of -1 hides it.
        currentCard.pastilleLevel.gameObject.SetActive(customLevel > 0);
        currentCard.advBtn.enabled = false;
        card_ICN.enabled = false;
        card_BG_bord.enabled = false;

        BG_roulette.enabled = !isPrevisu;
    }


    /// <summary>
    /// customLevel and customUpgrade pass through to NewCard for ship and weapon cards; customLevel
    /// is also stored as itemConfig.itemLevel.
    /// </summary>
    public void UpdateState(RouletteShop.ItemConfig config, bool goodJob = false, int customLevel = -1, int customUpgrade = -1) {
        itemConfig.itemType     = config.itemType;
        itemConfig.itemID       = config.itemID;
        itemConfig.itemAmount   = config.itemAmount;
        itemConfig.itemLevel    = customLevel;
        if (     config.itemType == RouletteShop.ItemType.Ship
            || config.itemType == RouletteShop.ItemType.ActivWeapon
            || config.itemType == RouletteShop.ItemType.PassivWeapon
            || config.itemType == RouletteShop.ItemType.Avatar) {
            // These four types take their rarity from Data at tier 0. The result is written into
            // itemConfig and into the config argument as well.
            itemConfig.itemRarity = config.itemRarity = Data.getRarity(config.itemType, config.itemID, 0);
        } else {
            itemConfig.itemRarity   = config.itemRarity;
        }
        // Valid rarities run from 0 to 2. An out-of-range value only logs the type and id; the
        // tile is still built with it.
        if (itemConfig.itemRarity < 0 || itemConfig.itemRarity >= 3)
            Debug.LogError(config.itemType+" "+config.itemID);
        BG_roulette.enabled = !isPrevisu;

        if(isPrevisu) {
            card_BG.rectTransform.offsetMin = card_BG.rectTransform.offsetMax = Vector2.zero;
        }
        card_BG.sprite = Data.I.Lib.GetCardBG((int)config.itemType);
        card_BG_bord.color = card_BG.color = Data.I.Lib.GetRarityColor(itemConfig.itemRarity, SpritesLib.ColorFor.Card);
        card_ICN.sprite        = Data.I.Lib.Get(config.itemType, config.itemID);
        card_ICN.rectTransform.pivot = new Vector2(0.5f, 0.5f);

        // These types get the double-card backing unless goodJob is set.
        bool isSimpleItem = (itemConfig.itemType == RouletteShop.ItemType.Coins
                         || itemConfig.itemType == RouletteShop.ItemType.Crystals
                         || itemConfig.itemType == RouletteShop.ItemType.Consommable
                         || itemConfig.itemType == RouletteShop.ItemType.Exp
                         || itemConfig.itemType == RouletteShop.ItemType.RandomConso
                         || itemConfig.itemType == RouletteShop.ItemType.Token);

        if (goodJob) {
            doubleCard.SetActive(false);
            card_BG.enabled = false;
        }
        else {
            doubleCard.SetActive(isSimpleItem);
            card_BG.enabled = false;
        }

        card_BG_bord.gameObject.SetActive(itemConfig.itemType == RouletteShop.ItemType.Ship);

        // The old card is removed first, so that switching to a currency or icon-only type leaves
        // no stale card behind.
        if(currentCard)
            Destroy(currentCard.gameObject);

        // Coins and crystals show the amount beside their icon. Experience hides the icon and
        // shows the txt_exp label in its place.
        if (config.itemType == RouletteShop.ItemType.Coins || config.itemType == RouletteShop.ItemType.Crystals || config.itemType == RouletteShop.ItemType.Exp) {
            card_ICN.enabled = (config.itemType != RouletteShop.ItemType.Exp);
            txt_exp.gameObject.SetActive(config.itemType == RouletteShop.ItemType.Exp);
            card_Desc.text = "+" + config.itemAmount;
            card_Desc.gameObject.SetActive(true);
            // Longer labels get more width. For example, 150 gives "+150" with 4 characters, so
            // the text spans 0–0.6 and the icon 0.6–1. For 50, "+50" has 3 characters, so the
            // split is at 0.5.
            bool over3 = card_Desc.text.Length > 3;
            card_Desc.rectTransform.anchorMin = new Vector2(0, 0.35f);
            card_Desc.rectTransform.anchorMax = new Vector2(over3 ? 0.6f : 0.5f, 0.65f);
            card_Desc.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            card_Desc.rectTransform.offsetMin = new Vector2(5, 0);
            card_Desc.rectTransform.offsetMax = Vector2.zero;
            card_Desc.alignment = TextAnchor.MiddleRight;

            // The icon and the exp label share the text's vertical band. With short text their
            // pivot sits on the left edge.
            card_ICN.rectTransform.pivot = txt_exp.rectTransform.pivot = new Vector2(over3 ? 0.5f : 0, 0.5f);
            card_ICN.rectTransform.anchorMin = txt_exp.rectTransform.anchorMin = new Vector2(over3 ? 0.6f : 0.5f, card_Desc.rectTransform.anchorMin.y);
            card_ICN.rectTransform.anchorMax = txt_exp.rectTransform.anchorMax = new Vector2(1, card_Desc.rectTransform.anchorMax.y);
            card_ICN.rectTransform.offsetMin = txt_exp.rectTransform.offsetMin = new Vector2(10, card_Desc.rectTransform.offsetMin.y);
            card_ICN.rectTransform.offsetMax = txt_exp.rectTransform.offsetMax = new Vector2(-10, card_Desc.rectTransform.offsetMax.y);
            
        }
        else {
            if (config.itemAmount > 1) {
                // countHeight is 0 when card_BG has no size yet. In that case the count is
                // anchored to the bottom 35% of the tile instead of being given a fixed height.
                float countHeight = card_BG.rectTransform.rect.size.y / 3;
                card_Desc.text = "x" + config.itemAmount;
                card_Desc.gameObject.SetActive(true);
                card_Desc.rectTransform.anchorMin = new Vector2(0.5f, 0);
                card_Desc.rectTransform.anchorMax = new Vector2(1, countHeight > 0 ? 0 : 0.35f);
                card_Desc.rectTransform.pivot = new Vector2(0.5f, 0.15f);
                card_Desc.rectTransform.offsetMin = card_Desc.rectTransform.offsetMax = Vector2.zero;
                if (countHeight > 0)
                    card_Desc.rectTransform.sizeDelta = new Vector2(card_Desc.rectTransform.sizeDelta.x, card_BG.rectTransform.rect.size.y / 3);
                // Moving the count to the last sibling makes it draw above the icon and card.
                card_Desc.transform.SetSiblingIndex(card_Desc.transform.parent.childCount - 1);
                card_Desc.alignment = TextAnchor.MiddleRight;
            } else {
                card_Desc.gameObject.SetActive(false);
            }
            txt_exp.gameObject.SetActive(false);
            // The icon is stretched over the whole tile first. Each case below then sets its own
            // inset.
            card_ICN.rectTransform.anchorMin = new Vector2(0, 0);
            card_ICN.rectTransform.anchorMax = new Vector2(1, 1);
            switch(itemConfig.itemType) {
			case RouletteShop.ItemType.Ship:
				NewCard(Data.WeaponType.Ship, customLevel, customUpgrade);
				break;
			case RouletteShop.ItemType.ActivWeapon:
				NewCard(Data.WeaponType.Actif, customLevel, customUpgrade);
				break;
			case RouletteShop.ItemType.PassivWeapon:
				NewCard(Data.WeaponType.Passif, customLevel, customUpgrade);
				break;
			case RouletteShop.ItemType.Avatar:
                card_ICN.rectTransform.offsetMin = new Vector2(2, 2);
                card_ICN.rectTransform.offsetMax = new Vector2(-2, -2);
                card_ICN.enabled = true;
				break;
			case RouletteShop.ItemType.Consommable:
			case RouletteShop.ItemType.RandomConso:
				card_ICN.rectTransform.offsetMin = new Vector2(10, 10);
				card_ICN.rectTransform.offsetMax = new Vector2(-10, -10);
                card_ICN.enabled = true;
                break;
			case RouletteShop.ItemType.Token:
                card_ICN.rectTransform.anchorMin = new Vector2(0.15f, 0.15f);
                card_ICN.rectTransform.anchorMax = new Vector2(0.85f, 0.85f);
                card_ICN.rectTransform.offsetMin = card_ICN.rectTransform.offsetMax = Vector2.zero;
                card_ICN.enabled = true;
                break;
			}
		}
	}
}
