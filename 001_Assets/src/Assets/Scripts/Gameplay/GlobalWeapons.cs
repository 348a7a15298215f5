/*
 * Keeps one fixed set of active weapon items, picks the first active one as current, and forwards
 * player events (death, switch, new player, quit, hit) to it, to the two shields and to the switch
 * button. Awake must fill _items before Init runs, because InitAmmo and FindCurrent walk that
 * list; every event method dereferences current, so Init must have found an active item first.
 * Override weapons set a shared flag, start the switch button's reload and show or hide wing
 * animations around the player. Area clears run as coroutines whose radius grows over time on the
 * PapierAMusique clock selected by mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ConfigIngame;
using System;

//lie tout les items
public class GlobalWeapons : MonoBehaviour {

	/// <summary>
	/// Button whose reloading is started, stopped, locked and unlocked here to follow the player's
	/// lifecycle and the length of override weapons.
	/// </summary>
	[Header("Infos")]
	[SerializeField]
	private ReloadingButton _switchPlayer;

	/// <summary>
	/// Ammo handed to every item on each Init.
	/// </summary>
	[Header("Debug")]
	[SerializeField]
	private int _startingAmmo = 10;

	/// <summary>
	/// Set by PauseFire or ActiveStartOverrideWeapon; cleared by ResumeFire or at the end of
	/// ActiveStopOverrideWeapon.
	/// </summary>
	private bool _overrideWeapon;


	[Header("Bonus")]
	public BonusShield BonusShield;
	public CircularBallShield BallShield;
	public bool DoubleRewardsEnabled = false;

	[Header("Items")]
	public MolotovItem MolotovItem;
	public BombItem BombItem;
	public EMPItem EMPItem;
	public MegaBombItem MegaBombItem;
	public MonoLaserItem MonoLaserItem;
	public BulletRainItem BulletRainItem;
	public TurtleSpikeItem TurtleSpikeItem;
	public BombMissileItem BombMissileItem;
	public FragmentationItem FragmentationItem;
	public TurtleTargetItem TurtleTargetItem;
	[NonSerialized]
	public WeaponItem current;
	/// <summary>
	/// Order is set in Awake and matters: GetItem indexes into it, and FindCurrent takes the first
	/// active entry in this order.
	/// </summary>
	List<WeaponItem> _items = new List<WeaponItem>();

	[Header("Wings")]
	[SerializeField]
	private AnimParts[] _wings;

	public enum ExplosionType {
		DestroyEnnemies,
		DestroyBullets,
		DestroyEnnemiesAndBullets,
	}

	/// <summary>
	/// Selects which PapierAMusique clock BombExplosion reads its time from.
	/// </summary>
	public PapierAMusique.Mode mode;
	public BulletMover ennemis;
	public BulletMover[] all_ennemies;
	public BulletMoverDirection[] ennemis_bullets;

	/// <summary>
	/// Lazy cache of ennemis_bullets plus ennemis; it is built on first read, so later changes to
	/// either field are not reflected.
	/// </summary>
	private BulletMover[] ennemis_plus_bullets_;
	private BulletMover[] ennemis_plus_bullets {
		get {
			if (ennemis_plus_bullets_ == null) {
				var b = new List<BulletMover>(ennemis_bullets);
				b.Add(ennemis);
				ennemis_plus_bullets_ = b.ToArray();
			}
			return ennemis_plus_bullets_;
		}
	}

	#region EVENTS
	public bool overrideWeapon {
		get {
			return _overrideWeapon;
		}
	}

	/// <summary>
	/// Throws if read before Init has set current.
	/// </summary>
	public Color overrideColor {
		get {
			return current.hitboxColor;
		}
	}

	/// <summary>
	/// Locks the switch button until OnNewPlayer unlocks it.
	/// </summary>
	public void OnPlayerDeath() {
		BonusShield.Stop();
		BallShield.Stop();
		current.OnPlayerDeath();
		_switchPlayer.LockReloading(true);
	}

	public void OnQuit() {
		current.OnQuit();
	}

	public void OnPlayerSwitch() {
		BonusShield.OnPlayerSwitch();
		BallShield.OnPlayerSwitch();
		current.OnPlayerSwitch();
	}

	/// <summary>
	/// Starts the same reload time on both the switch button and the current item, always in Demo
	/// mode.
	/// </summary>
	public void LockButtons(float time)
	{
		_switchPlayer.StartReloading(time, PapierAMusique.Mode.Demo);
		current.CustomReload(time, PapierAMusique.Mode.Demo);
	}

	/// <summary>
	/// Only BallShield is notified here; BonusShield is not.
	/// </summary>
	public void OnNewPlayer() {
		BallShield.OnPlayerSwitch();
		current.OnNewPlayer();
		_switchPlayer.UnlockReloading();
	}

	/// <summary>
	/// Index follows Awake order: 0 is MolotovItem and 9 is BombItem.
	/// </summary>
	public WeaponItem GetItem(int index) {
		return _items[index];
	}
	#endregion
	#region Init
	public void Reset() {
		Init();
	}

	/// <summary>
	/// Ammo is reset before current is chosen, then the icon is set and the switch button is
	/// stopped and unlocked. If no item is active, current keeps its old value, and SetButtonIcon
	/// throws when that value is null.
	/// </summary>
	public void Init() {
		InitAmmo(_startingAmmo);
		FindCurrent();
		current.SetButtonIcon();
		_switchPlayer.Stop();
		_switchPlayer.UnlockReloading();
		BallShield.Init();
	}

	void InitAmmo(int ammo) {
		for (int i = 0; i < _items.Count; i++) {
			_items[i].Init(ammo);
		}
	}

	/// <summary>
	/// Leaves current untouched when no item is active.
	/// </summary>
	void FindCurrent() {
		for (int i = 0; i < _items.Count; i++) {
			if (_items[i].active) {
				current = _items[i];
				break;
			}
		}
	}

	/// <summary>
	/// Every item field must be assigned in the inspector; a null entry makes InitAmmo throw.
	/// </summary>
	void Awake() {
		_items = new List<WeaponItem>();
		_items.Add(MolotovItem);
		_items.Add(EMPItem);
		_items.Add(MegaBombItem);
		_items.Add(MonoLaserItem);
		_items.Add(BulletRainItem);
		_items.Add(TurtleSpikeItem);
		_items.Add(BombMissileItem);
		_items.Add(FragmentationItem);
		_items.Add(TurtleTargetItem);
		_items.Add(BombItem);
	}
	#endregion
	#region Wings
	/// <summary>
	/// wingCount is the number of wings and becomes the index of the last one, so it must be
	/// between 1 and _wings.Length. All wings share speed = last duration / first duration; for
	/// example, a first wing of 0.5 and a last wing of 1.0 give 2, then multiplied by scaleTime.
	/// Only the last wing gets onEnd.
	/// </summary>
	public void DisplayWings(Color color, int wingCount, Action onEnd, float scaleTime = 1f) {
		SoundLibrary.instance.PlayInGameSound("WingsStart", 0);
		wingCount--;
		float firstTime = _wings[0].apparitionDuration;
		float lastTime = _wings[wingCount].apparitionDuration;
		float ratioTime = firstTime / lastTime;
		float speed = 1f / ratioTime;
		for (int i = wingCount; i >= 0; i--) {
			_wings[i].gameObject.SetActive(true);
			_wings[i].SetColor(color);
			_wings[i].transform.SetParent(Player.Current.transform);
			_wings[i].rect.anchoredPosition = Vector2.zero;
			_wings[i].rect.sizeDelta = Vector2.zero;
			_wings[i].StartAnim(i == wingCount ? onEnd : null, 1f, speed * scaleTime);
		}
	}

	/// <summary>
	/// Appends a step that hides every wing to onEnd and hands the combined delegate to the last
	/// wing stopped. With wingCount 0 no wing receives it, so neither onEnd nor the hiding ever
	/// runs.
	/// </summary>
	public void HideWings(Action onEnd, int wingCount) {
		if (onEnd == null)
			onEnd = () => { };
		onEnd += () => {
			for (int i = 0; i < _wings.Length; i++)
				_wings[i].gameObject.SetActive(false);
		};
		SoundLibrary.instance.PlayInGameSound("WingsStart", 0);
		for (int i = 0; i < wingCount; i++)
			_wings[i].Stop(i == wingCount - 1 ? onEnd : null);
	}
	#endregion
	/// <summary>
	/// Only sets the flag; the button and the wings are not touched.
	/// </summary>
	public void PauseFire() {
		_overrideWeapon = true;
	}

	public void LockSwitch() {
		_switchPlayer.LockReloading(true);
	}

	public void UnlockSwitch() {
		_switchPlayer.UnlockReloading();
	}

    public void ResumeFire() {
		_overrideWeapon = false;
	}

	/// <summary>
	/// Wing count is the current item's tier plus one, so tier 0 shows one wing. toReplace runs
	/// when the last wing's animation ends, or runs at once without wings.
	/// </summary>
	public void ActiveStartOverrideWeapon(Action toReplace, bool doWingsAnim, Color color, float duration) {
		_overrideWeapon = true;
		_switchPlayer.StartReloading(duration, PapierAMusique.Mode.Normal);
		if (doWingsAnim) {
			int tier = Data.GetItemTiers(Data.WeaponType.Actif, current.index);
			tier++;
			DisplayWings(color, tier, toReplace);
		} else {
			toReplace();
		}
	}

	/// <summary>
	/// Does nothing unless an override is active. The appended step runs after the caller's action,
	/// because a multicast delegate invokes in the order added; it stops the switch button and
	/// clears the flag.
	/// </summary>
	public void ActiveStopOverrideWeapon(Action after = null, bool doWingsAnim = false) {
		if (!_overrideWeapon)
			return;

		if (after == null)
			after = () => { };
        after += () => {
            _switchPlayer.Stop();
            _overrideWeapon = false;
        };
		if (doWingsAnim) {
			// Uses the same tier-plus-one count as ActiveStartOverrideWeapon, so the same wings
			// are hidden.
			int tier = Data.GetItemTiers(Data.WeaponType.Actif, current.index);
			int nbWings = tier + 1;
			HideWings(after, nbWings);
		} else {
			for (int i = 0; i < _wings.Length; i++) {
				_wings[i].gameObject.SetActive(false);
			}
			after();
		}
	}

	public void OnWeaponHit() {
		current.OnWeaponHit();
    }

    #region Mega Bomb

    /// <summary>
    /// Each frame until duration elapses, rad = elapsed / duration grows from 0 to 1. Bullets are
    /// hit when their distance is below rad; enemies only when distance × √2 is below rad. At half
    /// duration (rad 0.5), an item at distance 0.4 hits a bullet, but 0.4 × 1.414 ≈ 0.57 spares an
    /// enemy. An enemy inside the radius is hit again on every frame.
    /// </summary>
    private IEnumerator BombExplosion(Vector2 position, bool hitEnnemis, bool hitBullets, float duration = 0.5f, int dammages = -1, Bullets.BulletData ennemyImmun = null) {
		float start = PapierAMusique.I(mode).time;

		// A negative value means the configured explosion damage.
		if (dammages < 0)
			dammages = ConfigIngame.I.explosion_dammage;

		while (PapierAMusique.I(mode).time - start < duration) {
			float rad = Mathf.Clamp01((PapierAMusique.I(mode).time - start) / duration);

			if (hitEnnemis) {
				for (int ib = 0; ib < all_ennemies.Length; ++ib) {
					// Runs from the end, so any entry removed by a hit does not shift indices
					// still to be visited.
					for (int i = all_ennemies[ib].bullets.count - 1; i >= 0; --i)
					{
						// Hittable when there is no immune target; for BulletMoverParts, when the
						// part's GetPartDad is not the immune one; for other movers, when the
						// bullet itself is not.
						bool canKill = ennemyImmun == null || (all_ennemies[ib] is BulletMoverParts && ((all_ennemies[ib] as BulletMoverParts).GetPartDad(i) != ennemyImmun)) || (!(all_ennemies[ib] is BulletMoverParts) && !(all_ennemies[ib].bullets.bullets[i] == ennemyImmun));

						if (canKill) {
							float r = (all_ennemies[ib].bullets.bullets[i].center - position).magnitude * Mathf.Sqrt(2);
							if (r < rad)
								all_ennemies[ib].HasBeenHit(i, dammages);
						}
					}
				}
			}

			if (hitBullets) {
				for (int ie = 0; ie < ennemis_bullets.Length; ++ie) {
					for (int ib = ennemis_bullets[ie].bullets.count - 1; ib >= 0; --ib) {
						float r = (ennemis_bullets[ie].bullets.bullets[ib].center - position).magnitude;
						if (r < rad)
							ennemis_bullets[ie].HasBeenHit(ib, dammages, BulletMoverInfo.HitStatus.Destroyed);
					}
				}
			}

			// Yielding an ordinary value resumes the coroutine on the next frame.
			yield return false;
		}
	}
    #endregion

    #region Singleton
    static GlobalWeapons i;
	/// <summary>
	/// Searches the scene again whenever the cached instance is missing or destroyed.
	/// </summary>
	public static GlobalWeapons I {
		get {
			if (!i)
				i = FindObjectOfType<GlobalWeapons>();
			return i;
		}
	}
	#endregion
	#region Explosions
	#region Bullets destruction
	/// <summary>
	/// Centre is the player's position converted by ennemis.bullets.to01Position, so it is in the
	/// same space as bullet centres; only bullets are hit.
	/// </summary>
	public void ClearEnnemyBullets(float duration = 0.5f) {
		Vector2 position = ennemis.bullets.to01Position(Player.Current.transform.localPosition);
		var coroutine = StartCoroutine(BombExplosion(position, false, true, duration));
		PapierAMusique.Link(coroutine, this);
	}

	public void ClearEverythings(float duration = 0.5f) {
		Vector2 position = ennemis.bullets.to01Position(Player.Current.transform.localPosition);
		var coroutine = StartCoroutine(BombExplosion(position, true, true, duration));
		PapierAMusique.Link(coroutine, this);
	}
	#endregion
	#region Explosion at X,Y
	/// <summary>
	/// center must already be in bullet-centre space; dammages and ennemyImmun pass straight to
	/// BombExplosion.
	/// </summary>
	public void EnnemyExplosion(Vector2 center, bool hitEnnemies, bool hitBullets, float duration, int dammages = -1, Bullets.BulletData ennemyImmun = null) {
		var coroutine = StartCoroutine(BombExplosion(center, hitEnnemies, hitBullets, duration, dammages, ennemyImmun));
		PapierAMusique.Link(coroutine, this);
	}
	#endregion
	#endregion

}
