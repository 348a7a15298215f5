/*
 * Holds the sprites, planet names and rarity colours that menus show for items, and maps an item
 * type and ID to a sprite. It is a persistent singleton: the first instance is kept across scene
 * loads, and any later copy destroys itself in Awake. Lookups index straight into the serialized
 * arrays, so IDs must be in range. Ship sprites are read from GameLib, and active weapon sprites
 * are chosen by the item's tier from Data.
 */
using UnityEngine;

public class SpritesLib : MonoBehaviour {

	private static SpritesLib _i = null;
	/// <summary>
	/// On first access before any Awake has run, searches the scene for an instance and caches it.
	/// </summary>
	public static SpritesLib I
	{
		get
		{
			if (_i == null)
				_i = FindObjectOfType<SpritesLib>();
			return _i;
		}
	}

    public Sprite[] card_background;
    public Sprite[] card_bord;

    [System.Serializable]
    public class Transfo
    {
        public string name;
        public int rarity;
        public Sprite[] transfo;

        /// <summary>
        /// Each active weapon gets three sprite slots, chosen by the transfo index passed to
        /// GetActif.
        /// </summary>
        public Transfo()
        {
            transfo = new Sprite[3];
        }
    }

    [System.Serializable]
    public class Avatars {
        public int rarity;
        public Sprite avatar;
    }

    public Avatars[] l_avatars;
    public Transfo[] activWeapons;

    public Sprite[] passivWeapons;

    public Sprite[] coins;
    public Sprite[] crystals;
    public Sprite[] consommables;

    public Sprite token;
    public Sprite exp;
    public Sprite locker;

    public Sprite randomConso;

    public string[] planetsNames;

    public Color[] rarityColor;
    public Color[] rarityBGColor;
    public Color[] rarityTextColor;

    private void Awake()
    {
        // A second instance, for example one in a newly loaded scene, removes itself and its
        // GameObject so that the first instance stays in charge.
        if( _i != null && _i != this )
        {
            Destroy( this );
            Destroy( gameObject );
            return;
        }

        _i = this;
        DontDestroyOnLoad( this );
    }

    /// <summary>
    /// Selects which of the three rarity colour arrays GetRarityColor reads.
    /// </summary>
    public enum ColorFor
    {
        Card,
        BG,
        Text
    }


    public Sprite GetCardBG(int ID)
    {
        return card_background[ID];
    }

    public Sprite GetCardBord(int ID)
    {
        return card_bord[ID];
    }

	public Sprite GetAvatar( int ID )
	{
		return l_avatars[ ID ].avatar;
	}

    public Sprite GetShip( int ID )
    {
        return GameLib.I.l_weapons[ ID ].ship;
    }

    /// <summary>
    /// Dispatches on item type, and an unhandled type yields null. For active weapons the tier from
    /// Data picks the sprite, and a negative tier is mapped to the first sprite: tier -1 gives
    /// transfo[0]. Crystals use GetCrystal's default, so for them the ID has no effect.
    /// </summary>
    public Sprite Get( RouletteShop.ItemType itemType, int itemID ) {
        return itemType == RouletteShop.ItemType.Ship       ? GetShip( itemID )                         :
               itemType == RouletteShop.ItemType.ActivWeapon ? GetActif( itemID, Data.GetItemTiers( Data.WeaponType.Actif, itemID ) < 0    ? 0 : Data.GetItemTiers( Data.WeaponType.Actif, itemID ) ) :
               itemType == RouletteShop.ItemType.PassivWeapon? GetPassif( itemID )                                                        :
               itemType == RouletteShop.ItemType.Avatar      ? GetAvatar( itemID )                         :
               itemType == RouletteShop.ItemType.Coins       ? GetCoin( itemID )                           :
               itemType == RouletteShop.ItemType.Crystals    ? GetCrystal( itemID )                        :
               itemType == RouletteShop.ItemType.Consommable ? GetConsommable( itemID )                    :
               itemType == RouletteShop.ItemType.Token       ? GetToken()                                  :
               itemType == RouletteShop.ItemType.Exp         ? GetExp()                                    :
               itemType == RouletteShop.ItemType.RandomConso ? GetRandomConso()                            : null;
    }

    public Sprite GetActif(int ID, int transfo)
    {
        return activWeapons[ID].transfo[transfo];
    }

    public Sprite GetPassif( int ID )
    {
        return passivWeapons[ID];

    }

    public Sprite GetCoin( int ID )
    {
        return coins[ID];
    }

    public Sprite GetCrystal(int ID, bool evolutivIcon = false)
	{
        // Without evolutivIcon the ID is ignored and crystals[0] is returned; with it, IDs are
        // shifted by one, so ID 0 gives crystals[1].
        return evolutivIcon ? crystals[ID+1] : crystals[0];
	}

    public Sprite GetConsommable( int ID )
    {
        return consommables[ID];
    }

    public Sprite GetToken()
    {
        return token;
    }

    public Sprite GetExp()
    {
        return exp;
    }

    public Sprite GetRandomConso()
    {
        return randomConso;
    }

    public Sprite GetLock()
    {
        return locker;
    }

    public string GetPlanetName(int id)
    {
        return planetsNames[id];
    }

    public Color GetRarityColor( int ID, ColorFor colorFor )
    {
        switch (colorFor) {
            case ColorFor.Card:
                return rarityColor[ID];
            case ColorFor.BG:
                return rarityBGColor[ID];
            case ColorFor.Text:
                return rarityTextColor[ID];
        }

        // Reached only for values outside the three enum cases, which fall back to the card
        // colour.
        return rarityColor[ID];
    }

    public GaugeAnim gaugeAnim;
}
