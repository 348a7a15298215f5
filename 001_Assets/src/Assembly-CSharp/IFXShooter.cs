/*
 * Contract for an object that may shoot an effect, exposing its emitter, rect size and particle.
 */
using UnityEngine;
using UnityEngine.UI;

public interface FXShooter {
	bool CanShoot { get; }
	EmitShootFX shootFX { get; }
	Vector2 rect { get; }
	Particule particule_FX { get; }
}
