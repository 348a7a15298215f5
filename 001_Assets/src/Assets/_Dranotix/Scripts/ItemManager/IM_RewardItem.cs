/*
 * Fills one reward row: sets its preferred height, refreshes the ShopItem from the config and
 * shows the name.
 */
using UnityEngine;
using UnityEngine.UI;

public class IM_RewardItem : MonoBehaviour {
    public ShopItem shopItem;
    public LayoutElement le;
    public Text txt_name;

    public void UpdateState(RouletteShop.ItemConfig _config,float _size,string _name)
    {
        le.preferredHeight = _size;
        shopItem.UpdateState(_config, true);
        txt_name.text = _name;
    }
}
