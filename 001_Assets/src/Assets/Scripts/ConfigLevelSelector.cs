/*
 * Level-selector counterpart of ConfigIngame: a lazily found scene singleton (null and re-searched
 * while absent) holding player bullet configs and movers, and resolving a weapon's bullet sprite
 * by index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public	class ConfigLevelSelector : MonoBehaviour
{
	public	ConfigIngame.BulletSpawnerConfig[]	playersBulletSpawnConfig;
	public	BulletMoverDirection[]	playersBulletMover;


	public Particule particule;

	static ConfigLevelSelector i;
	public static ConfigLevelSelector I { get {
			if (!i) {
				i=FindObjectOfType<ConfigLevelSelector> ();
			}
			return i;
		}}


	public	BulletSprite	Get_LazyBulletSprite(IBulletWeaponScriptable bw)
	{
		return	playersBulletMover[bw.bulletsIndex].bullets.s[bw.spriteindice];
	}
}
