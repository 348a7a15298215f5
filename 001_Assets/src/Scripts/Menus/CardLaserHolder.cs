/*
 * Lays out a weapon preview inside a card and keeps its hitbox emitting. Reset gathers
 * ICustomWeapon components from direct children, puts them in demo mode and calls Init to rebuild
 * the shoot effect. LateUpdate re-applies the layout every frame and emits the hitbox only for a
 * non-static preview. Clear destroys the collected weapons.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardLaserHolder : WeaponIconHitbox
{
    public SelectCard sc;

    /// <summary>
    /// Reads the first collected weapon, so Reset must have filled the list first.
    /// </summary>
    public override Color hitBoxColor => customWeapons[0].GetColor(0);

    List<ICustomWeapon> customWeapons;

    public void Init()
    {
        if (particule_FX)
        {
            Destroy(particule_FX.gameObject);
        }
        particule_FX = allocShootFX(!sc.isStaticPrevisu, sc.isStaticPrevisu);
        hitboxEmit();
    }

    public void Reset()
    {
        if (customWeapons == null)
        {
            customWeapons = new List<ICustomWeapon>();
        }
        // Appends to the existing list; only Clear empties it.
        for (int i = 0; i < transform.childCount; i++)
        {
            ICustomWeapon cw = transform.GetChild(i).GetComponent<ICustomWeapon>();
            if (cw != null)
            {
                cw.SetDemoMode(!sc.isStaticPrevisu, sc.isStaticPrevisu);
                customWeapons.Add(cw);
            }
        }
        Init();
    }

    public void Clear()
    {
        for (int i = 0; i < customWeapons.Count; i++)
        {
            customWeapons[i].DestroyThis();
        }
        customWeapons.Clear();
    }

    RectTransform rect;
    public void forceWidth(Vector2 size)
    {
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }
        var w = playerSize(size.x);
        // Stretches full width from 10% of the height to the top, with the bottom edge raised by
        // playerSize of the width.
        rect.anchorMin = new Vector2(0, 0.1f);
        rect.anchorMax = new Vector2(1, 1);
        rect.offsetMin = new Vector2(0, w);
        rect.offsetMax = new Vector2(0, 0);
        if (customWeapons != null)
        {
            customWeapons.ForEach(pl => { pl.FixRatio(size); });
        }


    }
    void LateUpdate()
    {
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }
        forceWidth(rect.rect.size);
        if (!sc.isStaticPrevisu)
        {
            hitboxEmit();
        }
    }
}
