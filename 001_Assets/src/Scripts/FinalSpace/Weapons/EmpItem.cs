/*
 * EMP weapon that clears bullets around the player. On use it starts its sound, emits back
 * particles and runs a bullet-hitting coroutine whose update hook drives the sound. It keeps the
 * coroutine handle so that OnQuit can stop it along with the sound.
 */
using UnityEngine;

[System.Serializable]
public class EMPItem : WeaponItem
{
    [SerializeField] BulletMoverDirection[] _targets;

    [HeaderAttribute("Progression")]
    [SerializeField] float _scaleTimePerLevel;
    [SerializeField] float _rangePerTier;

    [HeaderAttribute("Sounds")]
    [SerializeField] SoundGestion _sound;

    [SerializeField] float _globalScale = 1;

    Coroutine _c;

    public override void Preload()
    {
        base.Preload();

        _sound.Preload();
    }

    protected override void OnAction(int level, int tier)
    {
        base.OnAction(level, tier);

        _sound.Start();

        // Time scale grows with level, so _scaleTimePerLevel 0.1 at level 3 gives 1.3, applied to
        // both collision and particles.
        float timeScale = 1 + _scaleTimePerLevel * level;
        float collisionTimeScale = _collisionTimeScale * timeScale;
        float particleTimeScale = _particuleTimeScale * timeScale;

        float range = _range + _rangePerTier * tier;
        float particleScale = _particleScale + (range - _range) / _range;

        // The global scale is applied after particleScale is derived from range, so both scale
        // together.
        range *= _globalScale;
        particleScale *= _globalScale;

        var center = Player.Current.center01;

        _particles.ScaledEmit(ConfigIngame.I.backParticles, center, particleTimeScale, particleScale);
        _c = GlobalWeapons.I.StartCoroutine(CollisionBehavior.MolotovOnBullets(_mode, _targets, center, int.MaxValue, range, collisionTimeScale, _progress, _sound.Update));

    }

    public override void OnQuit()
    {
        base.OnQuit();

        if (_c != null)
            GlobalWeapons.I.StopCoroutine(_c);

        _sound.Stop();
    }
}
