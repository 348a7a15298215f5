using UnityEngine;
using System;
using System.Collections.Generic;

public class GameLib : MonoBehaviour {

	private static GameLib _i = null;
	public static GameLib I
	{
		get
		{
			if (_i == null)
				_i = FindObjectOfType<GameLib>();
			return _i;
		}
	}

	private void Awake()
	{
		if( _i != null && _i != this )
		{
			Destroy( this );
			Destroy( gameObject );
			return;
		}

		_i = this;
		DontDestroyOnLoad( this );
	}

	[Header("Screen")]
	// screen pixels per unit of the game canvas (touch positions are divided by it)
	public float scale = 1f;
	// width / height of the game area
	public float IngameAspectRatio = 9f / 16f;
	// height / width of the game area, as Bullets.rewidth wants it
	public float IngameRewidth { get { return 1f / IngameAspectRatio; } }

	[Header("Music clock")]
	// time scale of the Freezable clock while frozen
	public float freezeFactor = 0.25f;
	// how long a freeze lasts, in seconds
	public float FrozeTime = 3f;

	[Header("Levels")]
	public string[] levelsname = new string[0];
	// the editor assets of the levels
	public ResRef[] levels_res = new ResRef[0];
	// the serialized data of the levels (TextAsset), in the same order
	public ResRef[] levels_flat_res = new ResRef[0];

	[Serializable]
	public class MissionsRewards {
		// one reward per mission of the level
		public RouletteShop.ItemConfig[] missions;
	}

	[Serializable]
	public class LevelRewards {
		// one entry per difficulty
		public MissionsRewards[] difficulties;
	}

	// one entry per level, indexed by level + world * Data.levelsPerWorld
	public LevelRewards[] levels_rewards = new LevelRewards[0];

	public RouletteShop.ItemConfig GetLevelRewards(int world, int level, int diff, int idx)
	{
		int levelId = level + world * Data.levelsPerWorld;
		RouletteShop.ItemConfig conf = null;
		if (levels_rewards != null && levelId >= 0 && levelId < levels_rewards.Length) {
			var l = levels_rewards[levelId];
			if (l != null && l.difficulties != null && diff >= 0 && diff < l.difficulties.Length) {
				var d = l.difficulties[diff];
				if (d != null && d.missions != null && idx >= 0 && idx < d.missions.Length)
					conf = d.missions[idx];
			}
		}

		var res = new RouletteShop.ItemConfig();
		if (conf == null) {
			Debug.LogError("No reward for world " + world + " level " + level + " difficulty " + diff + " mission " + idx);
			res.itemType = RouletteShop.ItemType.None;
			return res;
		}
		res.itemType = conf.itemType;
		res.itemID = conf.itemID;
		res.itemRarity = conf.itemRarity;
		res.itemAmount = conf.itemAmount;
		res.itemLevel = conf.itemLevel;
		return res;
	}

	public enum KindConfig {
		Ennemy,
		EnnemyBullet,
		PlayerBullet,
		Bonus,
		Rescue
	}

	[Header("Bullet sprites (BulletSprite assets) of each kind of Bullets")]
	public ResRef[] res_sprites_ennemy = new ResRef[0];
	public ResRef[] res_sprites_ennemyBullet = new ResRef[0];
	public ResRef[] res_sprites_playerBullet = new ResRef[0];
	public ResRef[] res_sprites_bonus = new ResRef[0];
	public ResRef[] res_sprites_rescue = new ResRef[0];

	public ResRef[] res(KindConfig kind)
	{
		switch (kind) {
		case KindConfig.Ennemy:
			return res_sprites_ennemy;
		case KindConfig.EnnemyBullet:
			return res_sprites_ennemyBullet;
		case KindConfig.PlayerBullet:
			return res_sprites_playerBullet;
		case KindConfig.Bonus:
			return res_sprites_bonus;
		case KindConfig.Rescue:
			return res_sprites_rescue;
		default:
			return null;
		}
	}

	public int count_ennemys { get { return res_sprites_ennemy.Length; } }

	[Serializable]
	public class ShipWeapon {
		public string name;
		public Sprite ship;
		public RefAudioClip sound;
		public bool playSound;
		// the bullet weapon of each tier; empty when the ship fires a custom weapon
		public List<Player.BulletShotData> tiers = new List<Player.BulletShotData>();
		// the custom weapon of each tier: a prefab holding an ICustomWeapon
		public GameObject[] tiersLaser = new GameObject[0];
	}

	[Header("Ships and their main weapon, indexed by ship id")]
	public List<ShipWeapon> l_weapons = new List<ShipWeapon>();

	[Header("Items the shop can offer")]
	public List<int> shipsOnShop = new List<int>();
	public List<int> actifsOnShop = new List<int>();
	public List<int> passifsOnShop = new List<int>();
	public List<int> avatarsOnShop = new List<int>();

	public List<int> GetAvatarOnShopListCopy()
	{
		return new List<int>(avatarsOnShop);
	}

	public bool ItemAvailableForShop(RouletteShop.ItemType type, int id)
	{
		switch (type) {
		case RouletteShop.ItemType.Ship:
			return shipsOnShop.Contains(id);
		case RouletteShop.ItemType.ActivWeapon:
			return actifsOnShop.Contains(id);
		case RouletteShop.ItemType.PassivWeapon:
			return passifsOnShop.Contains(id);
		case RouletteShop.ItemType.Avatar:
			return avatarsOnShop.Contains(id);
		default:
			return true;
		}
	}
}
