/// <summary>
/// Declares how a bullet explodes through GlobalWeapons, plus the explosion's type, duration and
/// damage, and whether the enemy is immune to it.
/// </summary>
public interface IBulletWeaponExplosionScriptable {
	void Explosion(Bullets.BulletData bbd, GlobalWeapons gw);

	GlobalWeapons.ExplosionType explosionType { get; }

	float explosionDuration { get; }

	int explosionDammage { get; }

	bool thisEnnemyIsImmunToThisExplosion { get; }
}
