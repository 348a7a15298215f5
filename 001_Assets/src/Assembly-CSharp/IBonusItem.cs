/// <summary>
/// Read-only bonus description with a sprite, type, tuning parameters and a flag; only param_i can
/// be set.
/// </summary>
public interface IBonusItem {
	int sprite { get; }
	BonusItem.BonusType type { get; }
	int param_i { get; set; }
	int param_j { get; }
	float param_f { get; }
	bool aimant { get; }
}
