/// <summary>
/// Declares an animation step applied to bullet data with a PapierAMusique, and its animation
/// index.
/// </summary>
public interface IBulletWeaponAnimScriptable {
	void Anim(Bullets.BulletData bbd, PapierAMusique papierAMusique);

	int animationIndex { get; }
}
