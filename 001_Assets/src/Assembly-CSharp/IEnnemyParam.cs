/*
 * Declares enemy definitions. ArmedI gives an armed entity a default weapon set plus variants
 * chosen by difficulty index. IEnnemyParam adds a name, type, sprite, life, scoring, explosion, a
 * shot fired on destroy, a sub-wave and indexed sub-parts.
 */
using UnityEngine;
using PluginProps;

public interface ArmedI<T> : IMarkEnnemy {
    T Weapons { get; }
    T WeaponsDifficulty(int difficulty);
    int WeaponsDifficultyCount { get; }
}

public interface IEnnemyParam : ArmedI<IWeapon>, IMarkEnnemy {
    string name { get; }

    bool count_killed { get; }

    EnnemyParam.EnnemyType ennemyType { get; }

    int sprite { get; }

    int life { get; }

    float ragIncrement { get; }

    int scoreIncrement { get; }

    int keepAlive { get; }

    RefAudioClip explosionAudio { get; }
    int explosionDecoupe { get; }

    IBulletWeaponScriptable ShootOnDestroy { get; }
    int ShootOnDestroy_indexBullet { get; }

    IEnnemyWave sub_ennemy { get; }

    ISubPart part(int i);
	int partLength { get; }

    void Preload();
}
