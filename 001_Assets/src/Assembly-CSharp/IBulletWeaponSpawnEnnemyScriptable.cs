/// <summary>
/// Declares spawning an enemy wave through EnnemySp, with the curved wave to use and its index.
/// </summary>
public interface IBulletWeaponSpawnEnnemyScriptable {
	void SpawnEnnemyWave(EnnemySp esp);

	IEnnemyWaveWithCurve ennemyWave { get; }

	int waveIndex { get; }
}
