/*
 * Queues reward notices and shows them one at a time, with an icon and a "+amount" text, on a left
 * or right panel picked by the UI mode preference. AddNotif appends to a list whose first entry is
 * the one on screen, and it starts the display only when nothing is showing. SetNotif fills the
 * icon and text from that first entry and turns its panel on. HideNotif turns the panels off.
 * EndHideNotif drops the first entry and shows the next one, so the queue moves forward only when
 * EndHideNotif is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InGame_MessageNotif : MonoBehaviour {
	
	[Header("Pan")]
	public GameObject pan_notif_R;
	public GameObject pan_notif_L;
	/// <summary>
	/// Panel, text and icon for the current side, set by OnChangeSide; they stay null until Start
	/// has run.
	/// </summary>
	GameObject pan_notif;
	/// <summary>
	/// True from ShowNotif until EndHideNotif empties the queue, so AddNotif never replaces a
	/// notice already on screen.
	/// </summary>
	bool isActive = false;
	
	[Header("Content")]
	public Text txt_notif_R;
	public Text txt_notif_L;
	Text txt_notif;
	public Image icn_notif_R;
	public Image icn_notif_L;
	Image icn_notif;

	[Header("DB")]
	public Sprite[] icns;
	/// <summary>
	/// First-in first-out queue; index 0 is the entry being displayed.
	/// </summary>
	List<RouletteShop.ItemConfig> stack = new List<RouletteShop.ItemConfig>();
	
	void Start () {
		Data.I.pref_uiMode.onchange += OnChangeSide;
		// Picks the side for the current value as well as subscribing to later changes.
		OnChangeSide (Data.I.pref_uiMode.val);
	}

	void OnDestroy () {
		// Data.I is tested as a Unity object, so a destroyed instance skips the unsubscribe.
		if (Data.I) {
			Data.I.pref_uiMode.onchange -= OnChangeSide;
		}
	}
	
	void OnChangeSide (Data.ConfigUIMode side) {
		// Only Gauche selects the left set; every other mode selects the right set.
		pan_notif = (side == Data.ConfigUIMode.Gauche) ? pan_notif_L : pan_notif_R;
		txt_notif = (side == Data.ConfigUIMode.Gauche) ? txt_notif_L : txt_notif_R;
		icn_notif = (side == Data.ConfigUIMode.Gauche) ? icn_notif_L : icn_notif_R;
	}

	public void AddNotif (RouletteShop.ItemType type, int amount, int id = -1, int rarity = -1) {
		RouletteShop.ItemConfig tmp = new RouletteShop.ItemConfig();
		tmp.itemType = type;
		tmp.itemID = id; //itemID
		tmp.itemAmount = amount; //itemAmoun
		tmp.itemRarity = rarity; //itemRarity
		stack.Add(tmp);
		// Only the first queued entry starts the display; for example, three quick AddNotif calls
		// show the first and leave two waiting for EndHideNotif.
		if (stack.Count == 1 && !isActive) {
			SetNotif ();
		}
	}
	
	void SetNotif () {
		// Icn
		if (icns[(int)stack[0].itemType] != null) {
			icn_notif.sprite = icns[(int)stack[0].itemType];
			icn_notif.gameObject.SetActive (true);
		} else {
			icn_notif.gameObject.SetActive (false);
		}
		// Txt
		switch (stack[0].itemType) {
			case RouletteShop.ItemType.Ship :
				txt_notif.text = "+" + stack[0].itemAmount + " " + Data.GetShipName(stack[0].itemID);
				break;
			case RouletteShop.ItemType.ActivWeapon :
				txt_notif.text = "+" + stack[0].itemAmount + " " + Data.GetActifName(stack[0].itemID);
				break;
			case RouletteShop.ItemType.Crystals :
				txt_notif.text = "+" + stack[0].itemAmount;
				break;
			case RouletteShop.ItemType.Coins :
				txt_notif.text = "+" + stack[0].itemAmount;
				break;
			case RouletteShop.ItemType.Consommable :
				// itemID values 0 to 4 pick a translation key; any other id, including the default
				// -1, falls through to res_bonus_addLife; for example amount 2 with id 1 gives "+2
				// " followed by the lowercased res_shield text.
				txt_notif.text = "+" + stack[0].itemAmount + " " + (stack[0].itemID == 0 ? TextManager.translate["res_more_active"]: stack[0].itemID == 1 ? TextManager.translate["res_shield"] : stack[0].itemID == 2 ? TextManager.translate["res_rotating_shield"] : stack[0].itemID == 3 ? TextManager.translate["res_bonus_addAmmo"] : stack[0].itemID == 4 ? TextManager.translate["res_shield"] : TextManager.translate["res_bonus_addLife"]).ToLower();
				break;
			case RouletteShop.ItemType.Token :
				txt_notif.text = "+" + stack[0].itemAmount + " " + TextManager.translate["res_token"];
				break;
		}
		ShowNotif ();
	}
	
	void ShowNotif () {
		isActive = true;
		pan_notif.SetActive (true);
	}

	/// <summary>
	/// Hides both panels whatever the side, so a side change during a notice still clears it; the
	/// queue and isActive are left untouched.
	/// </summary>
	public void HideNotif () {
		if (pan_notif_L.activeSelf) {
			pan_notif_L.SetActive (false);
		}
		if (pan_notif_R.activeSelf) {
			pan_notif_R.SetActive (false);
		}
	}
	
	/// <summary>
	/// Requires at least one queued entry, because RemoveAt(0) throws on an empty list.
	/// </summary>
	public void EndHideNotif () {
		stack.RemoveAt (0);
		if (stack.Count > 0) {
			SetNotif ();
		} else {
			isActive = false;
		}
	}
	
}
