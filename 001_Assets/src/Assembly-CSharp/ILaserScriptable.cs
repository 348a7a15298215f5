/// <summary>
/// Laser step on the shared weapon root, with a hit count, period, charge time, size and a set of
/// angles.
/// </summary>
public interface ILaserScriptable : IBulletWeaponScriptableROOT {
	int nHit { get; }
	float periode { get; }
	float tempsCharge { get; }
	float laserSize { get; }
	float[] angulars { get; }
}
