/*
 * Lazily found or created singleton exposing one reward target per item type; each wraps a player
 * preference in a Recompense, built on first access and then cached. Reading a Recompense passes
 * through to the wrapped value, while writing one hands the difference to TopUI's gift display
 * instead of storing it.
 */
using UnityEngine;
using System;

public class QuestsRecompenses : MonoBehaviour {
    private static QuestsRecompenses _I = null;
    public static QuestsRecompenses I {
        get {
            // Prefers an instance already in the scene and creates a bare GameObject only when
            // none is found.
            if (_I == null) _I = FindObjectOfType<QuestsRecompenses>();
            if (_I == null)
                _I = new GameObject().AddComponent<QuestsRecompenses>();
            return _I;
        }
    }
    
    private Recompense _recompenseCoins;
    public IPlayerPreferenceArrayInt Coins {
        // Coins wraps the coins preference; the other getters follow the same pattern with their
        // own type and preference.
        get { if (_recompenseCoins == null) _recompenseCoins = new Recompense(RouletteShop.ItemType.Coins, Data.I.pref_coins); return _recompenseCoins; }
    }

    private Recompense _recompenseAvatar;
    public IPlayerPreferenceArrayInt Avatar {
        get { if (_recompenseAvatar == null) _recompenseAvatar = new Recompense(RouletteShop.ItemType.Avatar, Data.I.pref_avatars); return _recompenseAvatar; }
    }
    private Recompense _recompenseCrystals;
    public IPlayerPreferenceArrayInt Crystals
    {
        get { if (_recompenseCrystals == null) _recompenseCrystals = new Recompense(RouletteShop.ItemType.Crystals, Data.I.pref_crystals); return _recompenseCrystals; }
    }
    private Recompense _recompenseExp;
    public IPlayerPreferenceArrayInt Exp
    {
        get { if (_recompenseExp == null) _recompenseExp = new Recompense(RouletteShop.ItemType.Exp, Data.I.pref_playerExp); return _recompenseExp; }
    }
    private Recompense _recompenseShip;
    public IPlayerPreferenceArrayInt Ship {
        get { if (_recompenseShip == null) _recompenseShip = new Recompense(RouletteShop.ItemType.Ship, Data.I.pref_nbShip); return _recompenseShip; }
    }
    private Recompense _recompenseActivWeapon;
    public IPlayerPreferenceArrayInt ActivWeapon
    {
        get { if (_recompenseActivWeapon == null) _recompenseActivWeapon = new Recompense(RouletteShop.ItemType.ActivWeapon, Data.I.pref_nbActif); return _recompenseActivWeapon; }
    }
    private Recompense _recompenseToken;
    public IPlayerPreferenceArrayInt Token {
        get { if (_recompenseToken == null) _recompenseToken = new Recompense(RouletteShop.ItemType.Token, Data.I.pref_nbFreeShop); return _recompenseToken; }
    }
    private Recompense _recompenseConso;
    public IPlayerPreferenceArrayInt Consommable {
        get { if (_recompenseConso == null) _recompenseConso = new Recompense(RouletteShop.ItemType.Consommable, Data.I.pref_consommables); return _recompenseConso; }
    }

    public class Recompense : IPlayerPreferenceArrayInt {
        public RouletteShop.ItemType _ty;
        private IObservable<int> _intval;
        private IPlayerPreferenceArrayInt _intarray;
        /// <summary>
        /// Each constructor sets only one source; the scalar one ignores the index on reads.
        /// </summary>
        public Recompense(RouletteShop.ItemType ty, IObservable<int> intval) { _ty = ty; _intval = intval; }
        public Recompense(RouletteShop.ItemType ty, IPlayerPreferenceArrayInt intarray) { _ty = ty; _intarray = intarray; }
        /// <summary>
        /// Subscribing throws, so a Recompense cannot be the pref a quest registers on, since
        /// Register adds a change listener.
        /// </summary>
        public event Action<int, int> onchange { add { throw new NotImplementedException(); } remove { throw new NotImplementedException(); } }
        public int this[int _ID] {
            get { if (_intarray != null) return _intarray[_ID]; else return _intval.Get(); }
            set { 
                var id = _ID;
                // Example: stored 100, assigned 150 gives diff 50, which DisplayAndGive receives
                // with type and id; this setter writes nothing itself.
                var diff = value - this[_ID];
                var ty = _ty;
                TopUI.I.giftsParam.DisplayAndGive(ty, id, diff);
            }
        }
        public void addOnChange(Action a) { throw new NotImplementedException(); }
    }
}
