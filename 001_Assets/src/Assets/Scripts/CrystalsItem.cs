/*
 * Shows one crystal pack's amount, prefixed with "x", and its icon, both looked up by in-app
 * index.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrystalsItem : MonoBehaviour
{
	public Text txt_amount;
	public Image icn_crystals;

    int _inappID = -1;

	public void UpdateState (int inappID)
	{
        txt_amount.text = "x" + InAppManager.crystalsAmount[inappID];
        icn_crystals.sprite = SpritesLib.I.GetCrystal(inappID, true);
        _inappID = inappID;
	}
}
