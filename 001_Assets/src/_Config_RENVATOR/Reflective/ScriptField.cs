/*
 * Describes a value reached by reflection. It is either a field or property on a named component
 * of a scene GameObject, or a member of the object returned by a static instance property of a
 * named type. ScriptField<T> resolves that path on the first read of f and caches the result. The
 * empty subclasses fix T so the field can be serialized and edited in the inspector. reset makes
 * the next read resolve again.
 */
using System;
using System.Reflection;
using UnityEngine;

[Serializable]
public abstract class ScriptFieldRoot
{
    public GameObject mb;
    public string ty;
    public string field;

    //something like PlayerPreference.Instance.version
    public bool isSingleton;
    public string singletonTy;
    public string singletonInstance;
    public string singletonField;//or property

    //GameObject.Find(mb.name).getComponent(ty).field
    public override string ToString()
    {
        // Readable form of the path, e.g. singletonTy "A", singletonInstance "I" and
        // singletonField "v" give "A.I.v".
        if (isSingleton)
            return singletonTy + "." + singletonInstance + "." + singletonField;
        return "GameObject.Find(" + mb.name + ").getComponent(" + ty + ")." + field;
    }

   

    
}

[Serializable]
public class ScriptField<T>: ScriptFieldRoot
{
    bool initialized_;
    T t;

    public void reset()
    {
        initialized_ = false;
    }

    public string smallName
    {
        get
        {
            if (isSingleton)
                return singletonTy + "/" + singletonInstance + "/" + singletonField;
            return mb.name + "/" + field;
        }
    }

    public T f
    {
        get
        {
            if (!initialized_)
            {
                // The cache is kept only in play mode; in the editor each read resolves again.
                // Once the flag is set, any early return of default below leaves t as default, and
                // the lookup is not retried until reset.
                if (Application.isPlaying)
                    initialized_ = true;

                if (isSingleton)
                {
                    //L'instance doit etre public
                    if (string.IsNullOrEmpty(singletonTy))
                        return default(T);

                    // GetType needs the full type name and only searches the assembly that holds
                    // this code.
                    Type ty = Assembly.GetExecutingAssembly().GetType(singletonTy);
                    if (ty == null)
                        return default(T);

                    // The instance property is read with a null target, so it must be static. The
                    // member is then looked up on singletonTy itself, field first, then property.
                    PropertyInfo prInstance = ty.GetProperty(singletonInstance);
                    if (prInstance == null)
                        return default(T);

                    object i = prInstance.GetValue(null, null);
                    if (i == null)
                        return default(T);

                    FieldInfo fiField = ty.GetField(singletonField);
                    if (fiField == null)
                    {
                        PropertyInfo prField = ty.GetProperty(singletonField);
                        if (prField == null)
                            return default(T);

                        // This is a direct cast, so a value that is not a T throws here, unlike
                        // the component field path, which logs and keeps the previous t.
                        t = (T)prField.GetValue(i, null);
                    }
                    else
                        t = (T)fiField.GetValue(i);
                }
                else
                {
                    if (mb == null)
                        return default(T);

                    // ty is a component type name, passed to GetComponent as a string.
                    var c = mb.GetComponent(ty);
                    if (c == null)
                        return default(T);

                    Type cc = c.GetType();
                    if (cc == null)
                        return default(T);

                    FieldInfo fi = cc.GetField(field);
                    if (fi == null)
                    {
                        PropertyInfo pi = cc.GetProperty(field);
                        if (pi == null)
                            return default(T);
                        t = (T)pi.GetValue(c, null);
                    }
                    else {
                        var a = fi.GetValue(c);
                        if (a is T)
                            t = (T)a;
                        else
                            UnityEngine.Debug.LogError("a = " + a);
                    }
                }
            }
            return t;
        }
    }

}
/// <summary>
/// Each concrete subclass only fixes T, since the inspector serializes these non-generic types.
/// </summary>
[Serializable]
public class ScriptFieldIntObservable: ScriptField<IObservable<int>>
{
}

[Serializable]
public class ScriptFieldStringObservable : ScriptField<IObservable<string>>
{

}

[Serializable]
public class ScriptFieldPlayerPreferenceFloat : ScriptField<PlayerPreferenceFloat>
{
}
[Serializable]
public class ScriptFieldPlayerPreferenceRoot : ScriptField<PlayerPreferenceRoot>
{

}

[Serializable]
public class ScriptFieldPlayerPreferenceBool : ScriptField<PlayerPreferenceBool>
{

}
[Serializable]
public class ScriptFieldPlayerPreference : ScriptField<PlayerPreference>
{

}
[Serializable]
public class ScriptFieldPlayerPreferenceTransaction : ScriptField<PlayerPreferenceTransaction>
{

}
[Serializable]
public class ScriptFieldPlayerPreferenceDateTime : ScriptField<PlayerPreferenceDateTime>
{

}


[Serializable]
public class ScriptFieldPlayerPreferenceArrayInt : ScriptField<IPlayerPreferenceArrayInt>
{

}
[Serializable]
public class ScriptFieldPlayerPreferenceArrayDateTime : ScriptField<IPlayerPreferenceArrayDateTime>
{

}
[Serializable]
public class ScriptFieldPlayerPreferenceArrayBool : ScriptField<PlayerPreferenceArrayBool>
{

}
[Serializable]
public class ScriptFieldPlayerPreferenceArray2DInt : ScriptField<IPlayerPreferenceArray2DInt>
{

}
[Serializable]
public class ScriptFieldPlayerPreferenceArray3DInt : ScriptField<IPlayerPreferenceArray3DInt>
{

}
[Serializable]
public class ScriptFieldPlayerPreferenceArray2DBool : ScriptField<IPlayerPreferenceArray2DBool>
{

}
