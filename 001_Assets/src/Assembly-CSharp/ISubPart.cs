/// <summary>
/// Enemy sub-part with its own IEnnemyParam, placement by angle and rayon, shooting settings, and
/// flags for silence, immortality and moving to the next phase on destroy.
/// </summary>
public interface ISubPart {
	bool enabled { get; }

	IEnnemyParam p { get; }
	float angular { get; }
	float rayon { get; }
	BulletEnnemyMover.Direction shotDirectionPlayer { get; }
	int waitShot { get; }
	int munitions { get; }
	float angularShotDec { get; }
	bool silent { get; }
	int immortel { get; }

	bool nextPhaseOnDestroy { get; }
}
