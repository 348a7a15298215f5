/*
 * Defines the contract that a weapon component fulfils towards the rest of the game, plus a small
 * value type that can carry a bullet pattern for weapon previews. RigidSword implements the
 * contract and reports no preview pattern.
 */
using UnityEngine;

public interface ICustomWeapon
{
    void DestroyThis();
    void SetDemoMode(bool demo, bool staticDemo);
    /// <summary>
    /// BonusLevel = 0 -> weak, BonusLevel = 1 -> Special, BonusLevel = 2
    /// </summary>
    Color GetColor(int bonusLevel);
    void InitInGamePosition(Transform parent);
    BulletShotPreviewInfo GetOptionnalBullets();
    void FixRatio(Vector2 size);
}

public struct BulletShotPreviewInfo
{
    /// <summary>
    /// Shared empty preview: its bsd is null, so isValid is false and the three numeric fields are
    /// zero.
    /// </summary>
    public static BulletShotPreviewInfo Void = new BulletShotPreviewInfo(null, 0, 0, 0);
    public bool isValid
    {
        get { return bsd != null; }
    }

    public Player.BulletShotData bsd;
    public int staticTimePreview;
    public int staticStepPreview;
    public float offsetRatioPreview;

    public BulletShotPreviewInfo(Player.BulletShotData bsd, int staticTimePreview, int staticStepPreview, float offsetRatioPreview)
    {
        this.bsd = bsd;
        this.staticTimePreview = staticTimePreview;
        this.staticStepPreview = staticStepPreview;
        this.offsetRatioPreview = offsetRatioPreview;
    }
}
