/*
 * Looks up explosion settings by index. PreloadExplosion warms up their particles and sound.
 * Explode always emits the particles, scaled up by the bonus level. In a real game it also plays
 * the sound and starts a collision coroutine that grows the blast radius along the progress curve.
 * That coroutine damages the enemies, and when the setting asks for it, destroys enemy bullets
 * too.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ExplosionManager : MonoBehaviour
{
    [Serializable]
    public class Explosion
    {
        public string name;
        [Header("Effect")]
        public EmitParticles particles;
        public float particleScale = 1;
        public float particleTimeScale = 1;
        [Tooltip("age of the particles shown on a static preview")]
        public float staticPreviewLifeTime = 0.2f;
        public RefAudioClip sound;
        [Header("Damage")]
        [Tooltip("damage given to each ennemy in the radius, before the shot's damage factor")]
        public float damage = 100;
        [Tooltip("radius, in screen heights")]
        public float range = 0.1f;
        [Tooltip("radius added per bonus level, as a part of the radius")]
        public float rangePerBonus = 0.25f;
        public bool destroyEnnemyBullets;
        public float timeScale = 1;
        [Tooltip("radius (0..1) over time: the explosion grows along it")]
        public AnimationCurve progress = AnimationCurve.EaseInOut(0, 0, 0.25f, 1);
    }

    /// <summary>
    /// Set in Awake and cleared only when this same instance is destroyed.
    /// </summary>
    public static ExplosionManager instance;

    public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;
    public Explosion[] explosions = new Explosion[0];

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    Explosion Get(int idx)
    {
        // A bad index is logged and returns null; GetDamage then gives 0, and the other callers do
        // nothing.
        if (explosions == null || idx < 0 || idx >= explosions.Length)
        {
            Debug.LogError("No explosion of index " + idx);
            return null;
        }
        return explosions[idx];
    }

    public float GetDamage(int idx)
    {
        Explosion e = Get(idx);
        return e == null ? 0 : e.damage;
    }

    public void PreloadExplosion(int idx)
    {
        Explosion e = Get(idx);
        if (e == null)
            return;

        if (e.particles != null)
        {
            // Uses the particle system of the in-game config if there is one, otherwise that of
            // the level selector; with neither, nothing is preloaded.
            Particule p = ConfigIngame.I != null ? ConfigIngame.I.particules : ConfigLevelSelector.I != null ? ConfigLevelSelector.I.particule : null;
            if (p != null)
                e.particles.Preload(p);
        }
        if (e.sound != null && !string.IsNullOrEmpty(e.sound.username))
            SoundEventManager.I.Preload(e.sound);
    }

    public void Explode(Particule particule, bool preview, bool isStatic, int idx, Vector2 center01, float damage, int bonus)
    {
        Explosion e = Get(idx);
        if (e == null)
            return;

        // Example: rangePerBonus 0.25 with bonus 2 gives a factor of 1.5. It scales both the
        // particle size and the radius, so a range of 0.1 becomes 0.15 screen heights.
        float bonusFactor = 1 + e.rangePerBonus * bonus;

        // Static previews emit particles already aged by staticPreviewLifeTime; all other emits
        // start at age 0.
        if (e.particles != null && particule != null)
            e.particles.ScaledEmit(particule, center01, e.particleTimeScale, e.particleScale * bonusFactor, null, isStatic ? e.staticPreviewLifeTime : 0);

        // Previews, and calls made outside a game, stop after the visuals, with no sound and no
        // damage.
        if (preview || ConfigIngame.I == null)
            return;

        if (e.sound != null && !string.IsNullOrEmpty(e.sound.username))
            SoundEventManager.I.PlayLocked(e.sound);

        // The damage argument is a factor on the explosion's base damage: 100 * 1.5 gives 150.
        int dammage = Mathf.RoundToInt(e.damage * damage);
        float range = e.range * bonusFactor;

        Coroutine c;
        if (e.destroyEnnemyBullets)
        {
            var bullets = new List<BulletMoverDirection>();
            // Several spawn configs can share one mover, so each mover is added only once.
            foreach (var s in ConfigIngame.I.ennemyBulletSpawnConfig)
            {
                if (s.bm != null && !bullets.Contains(s.bm))
                    bullets.Add(s.bm);
            }
            c = StartCoroutine(CollisionBehavior.BombOnEverything(mode, ConfigIngame.I.all_ennemys_config, bullets, center01, dammage, range, e.timeScale, e.progress));
        }
        else
        {
            c = StartCoroutine(CollisionBehavior.BombOnEnnemies(mode, ConfigIngame.I.all_ennemys_config, center01, dammage, range, e.timeScale, e.progress));
        }
        PapierAMusique.Link(c, this);
    }
}
