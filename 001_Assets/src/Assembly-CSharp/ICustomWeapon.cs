/*
 * Contract for a weapon object that is placed under a parent, can run in demo mode, is coloured
 * per bonus level and can be resized.
 */
using UnityEngine;

public interface ICustomWeapon {
	void InitInGamePosition(Transform parent);
	void DestroyThis();
	Color GetColor(int bonusLevel);
	void SetDemoMode(bool demo, bool staticDemo);
	void FixRatio(Vector2 size);
	BulletShotPreviewInfo GetOptionnalBullets();
}
