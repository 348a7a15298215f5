/*
 * Swaps which card in MainMenu.weapons sits in the target slot, using the slider position as an
 * index. It does nothing when no card is selected. Positions 3 and 4 are refused unless at least
 * one active or passive weapon has a tier of 0 or more.
 */
using UnityEngine;

public class SwitchShip : MonoBehaviour {
    public SliderWithMask swm;

    int lastPos = -1;
    int newPos = -1;

    public void OnSwitch()
    {
        newPos = swm.GetPositionID();
        Switch(newPos);
    }

	public void Switch(int newShip)
    {
        if (MainMenu.I.currentCardSelected == null)
            return;

        if(newShip == 3)
        {
            bool any = false;
            for (int i = 0; i < Data.nbActifs; i++)
                if (Data.I.pref_tiersActif[i] >= 0)
                    any = true;
            if (!any)
                return;
        }
        else if (newShip == 4)
        {
            bool any = false;
            for (int i = 0; i < Data.nbPassifs; i++)
                if (Data.I.pref_tiersPassif[i] >= 0)
                    any = true;
            if (!any)
                return;
        }

        MainMenu.I.currentCardSelected.SetParent(MainMenu.I.originCardPos);
        // The card goes back to its own stored local position, looked up by its index in weapons.
        MainMenu.I.currentCardSelected.localPosition = MainMenu.I.originCardLocalPos[MainMenu.I.weapons.IndexOf(MainMenu.I.currentCardSelected)];
        MainMenu.I.currentCardSelected.localScale = Vector3.one;
        RectTransform currRT = MainMenu.I.currentCardSelected.GetComponent<RectTransform>();
        // Only the vertical offsets are zeroed; the horizontal ones are kept.
        currRT.offsetMin = new Vector2( currRT.offsetMin.x, 0);
        currRT.offsetMax = new Vector2( currRT.offsetMax.x, 0);

        MainMenu.I.currentCardSelected = MainMenu.I.weapons[newShip];
        // originCardPos is updated only after the old card has gone back, so the next switch
        // returns this card to its own origin.
        MainMenu.I.originCardPos = MainMenu.I.weaponsOrigins[newShip];
        MainMenu.I.currentCardSelected.SetParent(MainMenu.I.targetCardPos);
        MainMenu.I.currentCardSelected.localPosition = Vector3.zero;
        MainMenu.I.currentCardSelected.localScale = Vector3.one;
        currRT = MainMenu.I.currentCardSelected.GetComponent<RectTransform>();
        currRT.offsetMin = new Vector2(currRT.offsetMin.x, 0);
        currRT.offsetMax = new Vector2(currRT.offsetMax.x, 0);

        // Passes false only when both the old and the new position are in 0–2. For example, 1→2
        // passes false, 2→3 passes true, and the very first switch passes true.
        MainMenu.I.Update_GridSelectorGrid(lastPos == -1 || !((lastPos == 0 || lastPos == 1 || lastPos == 2) && (newShip == 0 || newShip == 1 || newShip == 2)));

        lastPos = newShip;
    }
}
