/*
 * Serializable selector over several kinds of integer preference: whichever field has a target
 * decides where value is read, written and watched, with indice1 to indice3 picking the cell in
 * array sources.
 */
using System;

[Serializable]
public class SelectIntObservable {
    public ScriptFieldPlayerPreference pp_int;
    public ScriptFieldIntObservable pp_intObs;
    public ScriptFieldPlayerPreferenceTransaction pp_tr;
    public ScriptFieldPlayerPreferenceArrayInt pp_arrayInt;
    public ScriptFieldPlayerPreferenceArray2DInt pp_array2DInt;
    public ScriptFieldPlayerPreferenceArray3DInt pp_array3DInt;
    public int indice1;
    public int indice2;
    public int indice3;

    public override string ToString() {
        // Checks in a fixed order and describes the first source found, or gives an empty string
        // when none is set.
        if (pp_int.f != null) return pp_int.ToString();
        if (pp_intObs.f != null) return pp_intObs.ToString();
        if (pp_tr.f != null) return pp_tr.ToString();
        if (pp_arrayInt.f != null) return pp_arrayInt.ToString();
        if (pp_array2DInt.f != null) return pp_array2DInt.ToString();
        if (pp_array3DInt.f != null) return pp_array3DInt.ToString();
        return string.Empty;
    }

    public int value {
        get {
            // Reads the first non-null source in this order, or 0 when none is set.
            if (pp_int.f != null)  return pp_int.f.val;
            if (pp_intObs.f != null) return pp_intObs.f.Get();
            if (pp_tr.f != null) return pp_tr.f.val;
            if (pp_arrayInt.f != null) return pp_arrayInt.f[indice1];
            if (pp_array2DInt.f != null) return pp_array2DInt.f[indice1, indice2];
            if (pp_array3DInt.f != null) return pp_array3DInt.f[indice1, indice2, indice3];
            return 0;
        }
        set {
            // Every set source is written, not only the first; an observable source throws after
            // the others are written.
            if (pp_int.f != null) pp_int.f.val = value;
            if (pp_tr.f != null) pp_tr.f.val = value;
            if (pp_arrayInt.f != null) pp_arrayInt.f[indice1] = value;
            if (pp_array2DInt.f != null) pp_array2DInt.f[indice1, indice2] = value;
            if (pp_array3DInt.f != null) pp_array3DInt.f[indice1, indice2, indice3] = value;
            if (pp_intObs.f != null) throw new NotImplementedException();
        }
    }

    public void AddOnChange(Action<int> act) {
        // Subscribes to the first set source only; array sources forward the new value only for
        // changes at the selected indices, e.g. indice1 3 ignores a change at index 2.
        if (pp_int.f != null) pp_int.f.onchange += act;
        else if (pp_intObs.f != null) pp_intObs.f.addObserver(act);
        else if (pp_tr.f != null) pp_tr.f.onchange += act;
        else if (pp_arrayInt.f != null) pp_arrayInt.f.onchange += (arg1, arg2) => { if (arg1 == indice1) act(arg2); };
        else if (pp_array2DInt.f != null) pp_array2DInt.f.onchange += (arg1, arg2, arg3) => { if (arg1 == indice1 && arg2 == indice2) act(arg3); };
        else if (pp_array3DInt.f != null) pp_array3DInt.f.onchange += (arg1, arg2, arg3, arg4) => { if (arg1 == indice1 && arg2 == indice2 && arg3 == indice3) act(arg4); };
    }
}
