/*
 * Plain copy of a bonus item's six values, built either from a NetStream in the order
 * BonusItem.Write emits or from any IBonusItem.
 */
using UnityEngine;
using WimpNet;

public class FlatBonusItem : IBonusItem
{

    public FlatBonusItem(NetStream stream)
    {
        this.sprite = stream.ReadInt();
        this.type = (BonusItem.BonusType)stream.ReadInt();
        this.param_i = stream.ReadInt();
        this.param_j = stream.ReadInt();
        this.param_f = stream.ReadFloat();
        this.aimant = stream.ReadBool();
    }

    /// <summary>
    /// Copies each value through the interface, so the source's fields are read once, here.
    /// </summary>
    public FlatBonusItem(IBonusItem b)
    {
        this.sprite = b.sprite;
        this.type = b.type;
        this.param_i = b.param_i;
        this.param_j = b.param_j;
        this.param_f = b.param_f;
        this.aimant = b.aimant;
    }

    //Un Bonus représente juste l'item à afficher en ingame
    public int sprite { get; set; }
    public BonusItem.BonusType type { get; set; }

    public int param_i { get; set; }

    public int param_j { get; set; }

    public float param_f { get; set; }

    public bool aimant { get; set; }
}
