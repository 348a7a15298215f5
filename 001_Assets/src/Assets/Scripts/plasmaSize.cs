/*
 * Beam weapon that, each frame, finds the living enemy with the smallest centre y overlapping a
 * narrow vertical band above the player, stretches its own RectTransform up to the hit point,
 * toggles the top and bottom effects, and damages that enemy in proportion to the music-sheet
 * delta time. Hit tests use the normalised game space of the first enemy config's bullets.
 * FixRatio, SetScale and InitInGamePosition set the layout, and SetDemoMode passes the demo flags
 * on to the line and both effects. It runs in edit mode too, so Update guards against missing
 * singletons.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using UnityEngine;
using WimpNet;
using System.Linq.Expressions;

[ExecuteInEditMode]
public class plasmaSize : PlayerComponent, ICustomWeapon
{
    public RectTransform me;


    public toplazer topFX;
    public toplazer botFX;
    public plasmaLine pL;
    public RectTransform laserHolder;
    public bool demo = false;
    public bool staticDemo = false;
    [SerializeField]
    private bool _gizmos = false;

    [Header("Bot FX")]
    public plasmaSize[] othersLasers;
    public Vector2 hitPos;
    public bool isHitting;
    public int damage = 1;
    /// <summary>
    /// Half-width of the hit band in normalised units; scaledDx multiplies it by the value last
    /// given to SetScale.
    /// </summary>
    public float dx = 0.07f;

    [SerializeField]
    private bool _activeWeapon = false;

    public bool overrideEnable = true;

    /// <summary>
    /// Used by InitInGamePosition as the vertical offset of the laser's bottom edge from the
    /// parent's top centre.
    /// </summary>
    public float _offsetWithShip = -12.2f;
    public float graphicWidth = 250f;

    public List<Vector2> otherLasersHitPos = new List<Vector2>();

    /// <summary>
    /// Null when no ConfigIngame exists; Update returns on null or empty, while Hit and the gizmo
    /// code index it directly.
    /// </summary>
    public List<ConfigIngame.BulletSEnnemyConfig> ennemys
    {
        get
        {
            return ConfigIngame.I ? ConfigIngame.I.all_ennemys_config : null;
        }
    }

    public RectTransform game
    {
        get
        {
            return ConfigIngame.I.transform as RectTransform;
        }
    }

    /// <summary>
    /// If you ever quit a level or close the app when plasma laser is active
    /// it'll still be active on the next run, bad bad bad
    /// </summary>
    public void SetOverrideEnable(bool state)
    {
        overrideEnable = state;
    }

    public void DestroyThis()
    {
        DestroyImmediate(this.gameObject);    
    }

    public Color GetColor(int bonusLevel)
    {
        return pL.colorFin(bonusLevel);
    }

    /// <summary>
    /// The anchors sit at the parent's top centre and the pivot at the bottom centre, so the beam
    /// grows upward from _offsetWithShip.
    /// </summary>
    public void InitInGamePosition(Transform parent)
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.SetParent(parent);
        rt.localScale = Vector3.one;
        rt.anchorMax = rt.anchorMin = new Vector2(0.5f, 1);
        rt.pivot = new Vector2(0.5f, 0);
        rt.anchoredPosition3D = new Vector3(0f, _offsetWithShip);
    }

    /// <summary>
    /// Clearing isHitting stops other lasers from collecting this one's hit position while it is
    /// disabled.
    /// </summary>
    void OnDisable()
    {
        this.isHitting = false;
        ResetPlayerBuffer();
    }

    float _scale = 1f;
    /// <summary>
    /// The width becomes graphicWidth times scale, for example 250 × 1.2 = 300, and the hit band
    /// widens by the same factor through scaledDx.
    /// </summary>
    public void SetScale(float scale)
    {
        this._scale = scale;
        Vector2 v = me.sizeDelta;
        v.x = this.graphicWidth * scale;
        me.sizeDelta = v;

        topFX.scale = scale;
        botFX.scale = scale;
    }

    public void SetDemoMode(bool demo, bool staticDemo)
    {
        this.demo = demo;
        this.staticDemo = staticDemo;

        pL.demo = demo;
        pL.staticDemo = staticDemo;

        topFX.staticDemo = staticDemo;
        botFX.staticDemo = staticDemo;
    }

    float scaledDx { get { return dx * _scale; } }

    /// <summary>
    /// Example with size.x 1024 on a 1920×1080 screen: 1024 × 1080 / 1920 = 576, so pixelSize = 576
    /// × 150 / 1024 = 84.375, the width size_ = 84.375 / 150 × 250 = 140.625, and the effects get
    /// pixelScale 0.5625.
    /// </summary>
    public void FixRatio(Vector2 size)
    {
        float pixelSize = size.x * Screen.height / Screen.width * 150f / 1024;
        float size_ = pixelSize / 150f * this.graphicWidth;
        float ss = (size.x * Screen.height / (float)Screen.width);


        me.pivot = new Vector2(0.5f, 0.5f);
        me.offsetMin = new Vector2(-size_ / 2f, 0);
        me.offsetMax = new Vector2(+size_ / 2f, 0);
        me.anchorMin = new Vector2(0.5f, 0.1f);
        me.anchorMax = new Vector2(0.5f, 1);

        //Il permet de collé le laser sur le vaisseau
        pL.rectTransform.offsetMax = new Vector2(0, ss);

        float pixelScale = pixelSize / 150f;
        topFX._scale = true;
        botFX._scale = true;
        topFX.scale = pixelScale;
        botFX.scale = pixelScale;

        topFX.me.sizeDelta = Vector2.one * topFX.size;
        botFX.me.sizeDelta = Vector2.one * botFX.size;
    }

    /// <summary>
    /// Demo modes keep the bottom effect visible and skip hit testing and damage.
    /// </summary>
    void Update()
    {
        if (this.demo || this.staticDemo)
        {
            this.botFX.gameObject.SetActive(true);
            return;
        }

        if (!ConfigIngame.I || !GameLib.I)
            return;

        if (!overrideEnable)
            return;

        pL.activeWeapon = this._activeWeapon;

        if (ennemys == null || ennemys.Count == 0)
            return;

        // The player's position plus the laser's local offset is converted with the first config's
        // bullets, so every config's enemies are compared in that one space.
        Vector3 playerPos = ennemys[0].bm.bullets.to01Position(player.transform.localPosition + this.transform.localPosition);

        // The band starts at the player's y and is 2 units tall, which is twice the normalised
        // game height.
        Rect rect = new Rect(playerPos.x - scaledDx, playerPos.y, scaledDx * 2f, 2f);

        float scaleY = 1f;
        bool shooting = false;
        if (Application.isPlaying && ennemys != null && ennemys.Count > 0)
        {
            // The beam fires while the player can shoot or while it is used as the active global
            // weapon.
            if (Player.Current.CanShoot || this._activeWeapon)
            {
                shooting = true;
                this.botFX.gameObject.SetActive(true);

                int it;
                int id;
                var hit = Hit(playerPos, out id, out it);
                this.isHitting = hit != null;

                Vector2 pos = Vector2.zero;
                this.otherLasersHitPos.Clear();
                for( int i=0; i<othersLasers.Length; i++)
                {
                    if( othersLasers[i].isHitting)
                    {
                        this.otherLasersHitPos.Add(othersLasers[i].hitPos);
                    }
                }

                if (isHitting)
                {
                    // The hit sound is played only in player-weapon mode and only when that weapon
                    // has a sound and playSound is set.
                    if(!_activeWeapon)
                    {
                        int weaponId = Player.Current.currentWeaponID;
                        var sound = GameLib.I.l_weapons[weaponId].sound;
                        if( sound != null && GameLib.I.l_weapons[weaponId].playSound)
                            SoundEventManager.I.PlayLocked(sound);                        
                    }

                    Rect r = new Rect(playerPos, new Vector2(scaledDx, 0));

                    // The beam's top, scaleY, is the point where the band meets the hit enemy's
                    // circle, computed from that enemy's radius.
                    float radius = hit.size * ennemys[it].bm.bullets.s[hit.sprite].contentSize;
                    pos = GetCircleIntersection(rect, hit.center, radius);
                    scaleY = pos.y;

                    this.topFX.gameObject.SetActive(true);

                    // As the active weapon, damage is scaled by the global weapon's level.
                    // Otherwise it is the current weapon damage times the power-up multiplier
                    // times damage. Multiplying by deltaTime makes it a rate; for example, 10 ×
                    // 0.016 gives 0.16 per frame.
                    float _dmg = _activeWeapon ? (damage * ConfigIngame.GetScaleDamage(GlobalWeapons.I.current.level)) : ConfigIngame.I.currentWeaponDamage * BulletDamageMover.PowerUpMultiplier(Player.Current.powerUpLevel) * damage;

                    _dmg *= player.papierAMusique.deltaTime;

                    ennemys[it].bm.HasBeenHit(id, _dmg, BulletMoverInfo.HitStatus.Hit);
                }
                else
                {
                    this.topFX.gameObject.SetActive(false);
                    scaleY = 1f;
                }
            }
        }

        if (!shooting)
        {
            isHitting = false;

            this.topFX.gameObject.SetActive(false);
            this.botFX.gameObject.SetActive(false);
        }

        // The height is the game height times the gap from the player to the top; for example,
        // 1600 × (0.7 − 0.2) = 800. With no hit, scaleY is 1, so the beam reaches the top edge.
        Vector2 scale_ = game.rect.size;

        me.sizeDelta = new Vector2(me.sizeDelta.x, scale_.y * (scaleY - playerPos.y));
        if (float.IsNaN(me.sizeDelta.y))
            me.sizeDelta = new Vector2(me.sizeDelta.x, 0f);
    }

    /// <summary>
    /// Skips enemies with no life left and those whose centre is at y 1 or above, then keeps the
    /// one with the smallest centre y among those hitLaser accepts. Both out ids are -1 when
    /// nothing is hit.
    /// </summary>
    Bullets.BulletData Hit(Vector2 playerPos, out int id, out int bulletMoveId)
    {
        bulletMoveId = -1;
        id = -1;
        Bullets.BulletData hit = null;

        for (int j = 0; j < ennemys.Count; j++)
        {
            Bullets b = ennemys[j].bm.bullets;
            BulletLife bl = ennemys[j].bl;
            for (int i = 0; i < b.count; i++)
            {
                if (bl.life[i] <= 0)
                    continue;

                Bullets.BulletData bullet = b.bullets[i];
                float radius = bullet.size * b.s[bullet.sprite].contentSize;

                if ((bullet.center.y < 1f) &&
                     b.hitLaser(bullet.center, radius, playerPos, scaledDx))
                {
                    if (hit == null || hit.center.y > bullet.center.y)
                    {
                        hit = bullet;
                        id = i;
                        bulletMoveId = j;
                    }
                }
            }
        }

        return hit;
    }

    /// <summary>
    /// Si un cercle et un rectangle s'intersecte renvois un le point Y le plus élevé de l'intersection
    /// </summary>
    public static Vector2 GetCircleIntersection(Rect rect, Vector2 center, float radius)
    {
        // We need to clamp our pPosition to the rectangle
        float newX;

        // If the circle's centre lies inside the band horizontally, the result is the circle's
        // lowest point, raised to the band's bottom if needed. Otherwise x clamps to the nearer
        // edge and y is the circle's lower crossing of that edge.
        if(center.x < rect.xMin)
            newX = rect.xMin;
        else if (center.x > rect.xMax)
            newX = rect.xMax;
        else
        {
            float newY = Mathf.Max(rect.yMin, center.y - radius);
            return new Vector2(center.x, newY);
        }

        
        // Now to check and see if our ball is colldiing.
        float distance = newX - center.x;

        // Example: centre (0.5, 0.6), radius 0.1 and band edge 0.45 give distance −0.05, dy 0.0075
        // and y ≈ 0.6 − 0.0866 = 0.513. An edge beyond the radius gives dy 0, so y equals the
        // centre's y.
        float dy = radius * radius - distance * distance;
        if (dy < 0)
            dy = 0;

        float possibleY1 = center.y - Mathf.Sqrt(dy);

        return new Vector2(newX, possibleY1);
    }

    public BulletShotPreviewInfo GetOptionnalBullets()
    {
        return BulletShotPreviewInfo.Void;
    }

    /// <summary>
    /// Draws the band as tall as the beam currently is, as a fraction of the game height, when
    /// _gizmos is set.
    /// </summary>
    void OnDrawGizmos()
    {
        if (!_gizmos)
            return;

        if (ennemys != null && player != null)
        {
            Color c = Gizmos.color;
            Gizmos.color = Color.red;

            Vector3 playerPos = ennemys[0].bm.bullets.to01Position(player.transform.localPosition + this.transform.localPosition);

            Rect rect = new Rect(playerPos.x - scaledDx, playerPos.y, scaledDx * 2f, me.rect.size.y / game.rect.size.y);

            Bullets bm = ennemys[0].bm.bullets;

            Vector2 p1 = new Vector2(rect.xMin, rect.yMin);
            Vector2 p2 = new Vector2(rect.xMin, rect.yMax);
            Vector2 p3 = new Vector2(rect.xMax, rect.yMax);
            Vector2 p4 = new Vector2(rect.xMax, rect.yMin);

            bm.DrawGizmosLine(p1, p2);
            bm.DrawGizmosLine(p2, p3);
            bm.DrawGizmosLine(p3, p4);
            bm.DrawGizmosLine(p4, p1);
            Gizmos.color = c;

        }
    }
}
