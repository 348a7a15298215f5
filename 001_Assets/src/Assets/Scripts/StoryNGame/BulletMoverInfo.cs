using UnityEngine;

/// <summary>
/// Per-bullet side data of a Bullets pool (life, damage, bonuses, events...).
/// Its arrays follow the pool through Bullets.OnErase; the BulletMover calls AddBullet when it adds a shot
/// and HasBeenHit, in the order of its bulletmoversinfos, when a bullet of the pool is hit.
/// </summary>
public class BulletMoverInfo : MonoBehaviour
{
	/// <summary>
	/// Hit: the bullet takes the hit and lives on (the status callers pass to damage a bullet).
	/// Destroyed: the bullet is killed (or the caller wants it gone): the mover removes it.
	/// Alive: the killed bullet is still in the pool: the infos before its killer may act on its remains.
	/// Canceled: the hit does nothing (immortal, or already dead).
	/// KeepDead: the killed bullet stays in the pool, dead, until its keeper removes it.
	/// </summary>
	public enum HitStatus { Hit, Destroyed, Alive, Canceled, KeepDead }

	public virtual int AddBullet(int indice, IBulletWeaponScriptable weapon, int bonusLevel)
	{
		return indice;
	}

	public virtual HitStatus HasBeenHit(int i, float damage, HitStatus status)
	{
		return status;
	}

	/// <summary>
	/// Did the hit touch the bullet? (the hitting bullet is then spent).
	/// </summary>
	public static bool satouch(HitStatus status)
	{
		return status != HitStatus.Canceled;
	}

	protected void Awake()
	{
	}
}
