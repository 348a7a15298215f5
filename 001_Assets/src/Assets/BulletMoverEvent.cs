/*
 * Stores, for each slot of the shared Bullets collection, the event settings of the weapon that
 * fired it: event time and weapon, destroy flags, kind, launch values and bonus level. AddBullet
 * copies them from the weapon, and OnErase copies slot j into slot i so the arrays stay aligned
 * with b.
 */
using UnityEngine;

[DefaultExecutionOrder(1000)]
public class BulletMoverEvent : BulletMoverInfo {
	[System.NonSerialized] public int[] eventTime;
	[System.NonSerialized] public IBulletWeaponScriptable[] eventWeapon;
	[System.NonSerialized] public BulletWeaponScriptable.Kind[] kind;
	[System.NonSerialized] public int [] launchActif ;
	[System.NonSerialized] public int [] launchExplosion ;
	[System.NonSerialized] public bool[] eventDestroy;
	[System.NonSerialized] public bool[] doEventOnDestroy;
	[System.NonSerialized] public int[] bonusLevel;
	[System.NonSerialized] public int[] cntEvent;

	public Bullets b;
	bool _init = false;
	public override int AddBullet (int indice, IBulletWeaponScriptable weapon, int bonusLevel)
	{
		eventTime[indice] = weapon.eventTime;
		eventWeapon[indice] = weapon.eventWeapon;
		eventDestroy[indice] = weapon.eventDestroy ;
		doEventOnDestroy[indice] = weapon.DoEventOnDestroy ;
		// The event counter always restarts at zero for a new bullet, while the other fields come
		// from the weapon.
		cntEvent[indice] = 0;
		kind[indice] = weapon.kind ;
		launchActif [indice] = weapon.launchActif ;
		launchExplosion [indice] = weapon.launchExplosion ;
		this.bonusLevel[indice] = bonusLevel ;
		return indice;
	}
	protected void Awake ()
	{
		Init ();
	}

	public void Init ()
	{
		// Repeated calls allocate only once; while b is null nothing happens, so a later call can
		// still initialise.
		if (!_init && b != null) {
			_init = true ;
			eventTime = new int[2048];
			eventWeapon = new IBulletWeaponScriptable[2048];
			eventDestroy = new bool[2048];
			doEventOnDestroy = new bool[2048];
			bonusLevel = new int[2048];
			cntEvent = new int[2048];
			kind = new BulletWeaponScriptable.Kind[2048];
			launchActif = new int [2048];
			launchExplosion = new int [2048];
			b.OnErase += OnErase ;
		}
	}

	protected void OnErase (int i, int j)
	{
		eventTime[i] = eventTime [j];
		eventWeapon[i] = eventWeapon [j];
		eventDestroy[i] = eventDestroy [j];
		doEventOnDestroy[i] = doEventOnDestroy[j] ;
		bonusLevel[i] = bonusLevel[j] ;
		cntEvent[i] = cntEvent[j];
		kind[i] = kind [j];
		launchActif[i] = launchActif [j];
		launchExplosion[i] = launchExplosion [j];
	}
}
