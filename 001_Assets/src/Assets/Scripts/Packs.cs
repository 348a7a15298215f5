/*
 * On each enable, tints every pack slot's background with its color and refreshes the exclusive
 * packs that are active.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// The packs of the in-app shop, and the color each shown pack is displayed with.
/// </summary>
public class Packs : MonoBehaviour
{
    [Serializable]
    public class PackSlot
    {
        public ExclusivePack pack;
        public Graphic background;
    }

    [Tooltip("In the order of the in-app references of the InAppManager.")]
    public ExclusivePack[] exclusivesPacks = new ExclusivePack[0];
    public PackSlot[] packs = new PackSlot[0];
    [Tooltip("One per slot of packs.")]
    public Color[] packsMainColor = new Color[0];

    void OnEnable()
    {
        // Stops at the shorter array, so a slot without a color keeps its own.
        for (int i = 0; i < packs.Length && i < packsMainColor.Length; i++)
        {
            var bg = packs[i].background;
            if (bg != null)
                bg.color = new Color(packsMainColor[i].r, packsMainColor[i].g, packsMainColor[i].b, bg.color.a);
        }
        for (int i = 0; i < exclusivesPacks.Length; i++)
            if (exclusivesPacks[i] != null && exclusivesPacks[i].isActiveAndEnabled)
                exclusivesPacks[i].UpdateState();
    }
}
