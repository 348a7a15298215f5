/// <summary>
/// A weapon is a multi-sequence of weapon-step sequences, with a visitor over its steps and a
/// preload call.
/// </summary>
public interface IWeapon : IMultiSeq<ISequence<IBulletWeaponScriptableROOT>> {
    void ForEach(System.Action<IBulletWeaponScriptableROOT> f);
    void Preload();
}
