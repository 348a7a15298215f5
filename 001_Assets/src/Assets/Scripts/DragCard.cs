/*
 * Lets the player drag a Left weapon card shown in preview onto another card to swap their items.
 * Pointer down records the start point. Past a small world-space distance, the card moves under
 * MainMenu's drag parent, follows the pointer, and becomes MainMenu.currentCardDrag. Hovering
 * another card moves it into the dragged card's slot and sets swapWithMe. Pointer up returns every
 * card to its own slot and, if a target was set, swaps items and saves the ids into the current
 * config.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragCard : MonoBehaviour 
	,IPointerDownHandler
	,IDragHandler
	,IPointerUpHandler
	,IPointerExitHandler {

    public SelectCard card;
    public Transform originParent;
    bool canDrag;
    bool onBtn;
    /// <summary>
    /// Positions are world points from the canvas camera, not screen pixels.
    /// </summary>
    Vector2 clickPos = Vector3.zero;
    Vector2 dragPos = Vector3.zero;
    Vector2 basePos;
    bool wasOnDrag;

    /// <summary>
    /// Threshold in world units, so its on-screen size depends on the camera.
    /// </summary>
    float minDistDrag = 0.1f;
    /// <summary>
    /// Grab point relative to the card, kept so the card does not jump to centre on the pointer.
    /// </summary>
    Vector2 distStartDrag = Vector2.zero;


    public GameObject surbrillance;
    public DragCard[] others;
    /// <summary>
    /// Index in others of the highlight this card turned off on hover, so leaving can restore it;
    /// -1 for none.
    /// </summary>
    int lastSurbrillance = -1;

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
     	if(card.isPrevisu == false || card.weaponType != Data.WeaponType.Left ) return;
        dragPos = MainMenu.I.canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition);

        if(onBtn)
        {
            if(canDrag)
            {
                IsDragging();
            }
            else
            {
                // Cleared until the threshold is crossed so a press without movement is not a
                // drag.
                MainMenu.I.currentCardDrag = null;
                float yDrag = Vector3.Distance(clickPos, dragPos);
                if(yDrag >= minDistDrag)
                {

                    distStartDrag = MainMenu.I.canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition) - card.transform.position;

                    MainMenu.I.currentCardDrag = card;
                    card.transform.SetParent(MainMenu.I.dragParent);
                    card.transform.localScale = Vector3.one;
                    Surbrillance(true);
                    // Lets Go_ShipSelector swallow the click that follows a drag.
                    wasOnDrag = true;
                    canDrag = true;
                }
            }
        }
        else MainMenu.I.currentCardDrag = null;
	}
	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
     	if(card.isPrevisu == false || card.weaponType != Data.WeaponType.Left ) return;
        canDrag = false;
        onBtn = true;
        clickPos = MainMenu.I.canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition);
    }
	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
     	if(card.isPrevisu == false || card.weaponType != Data.WeaponType.Left ) return;
        if(onBtn)
        {
            StopDrag();

            // Other cards moved during hover go back to their own slots; the swap then exchanges
            // item ids, not parents.
            for(int i = 0; i < others.Length; ++i)
            {
                others[i].card.transform.SetParent(others[i].originParent);
                others[i].card.transform.localPosition = others[i].basePos;
                others[i].card.transform.localScale = Vector3.one;
            }
            if(card.swapWithMe != null)
            {
                Switch();
            }
            MainMenu.I.currentCardDrag = null;
        }
    }
	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
     	if(card.isPrevisu == false || card.weaponType != Data.WeaponType.Left ) return;
        // Leaving the card before a drag starts cancels the press; once dragging, the pointer may
        // leave freely.
        if(onBtn && MainMenu.I.currentCardDrag == null)
        {
            StopDrag();
        }
	}

	void Awake () {
	 	// Captured once; every return to a slot reuses this local position.
	 	basePos = card.transform.localPosition;
	}

    void OnMouseExit()
    {
    	if(card.isPrevisu == false || card.weaponType != Data.WeaponType.Left ) return;

        // Only while another card is dragged: undo this card's preview move and clear the swap
        // target.
        if(MainMenu.I.currentCardDrag != null && MainMenu.I.currentCardDrag != card)
        {
            Surbrillance(false);
            MainMenu.I.currentCardDrag.swapWithMe = null;
            card.transform.SetParent(originParent);
            card.transform.localPosition = basePos;
            card.transform.localScale = Vector3.one;

            if(lastSurbrillance >= 0)
            {
                others[lastSurbrillance].Surbrillance(true);
                lastSurbrillance = -1;
            }
         }
    }
    void OnMouseEnter()
    {
    	if(card.isPrevisu == false || card.weaponType != Data.WeaponType.Left ) return;

        if(MainMenu.I.currentCardDrag != null && MainMenu.I.currentCardDrag != card)
        {
            Surbrillance(true);

            // Moves this card into the dragged card's home slot to preview the swap; the dragged
            // card must be listed in others.
            Transform p = null;
            for(int i =0; i< others.Length;++i)
            {
                if(MainMenu.I.currentCardDrag == others[i].card)
                {
                    p = others[i].originParent;
                    break;
                }
            }
            card.transform.SetParent(p);
            card.transform.localPosition = basePos;
            card.transform.localScale = Vector3.one;

            // Turns off the first other highlight found, remembering it so OnMouseExit can turn it
            // back on.
            for(int i =0; i< others.Length;++i)
            {
                if(others[i].surbrillance.activeSelf)
                {
                    lastSurbrillance = i;
                    others[i].Surbrillance(false);

                    break;
                }
                
            }
            MainMenu.I.currentCardDrag.swapWithMe = card;

        }
    }

    void StopDrag()
    {
        canDrag = false;
        onBtn = false;
        card.transform.SetParent(originParent);
        card.transform.localPosition = basePos;
        card.transform.localScale = Vector3.one;
        Surbrillance(false);
        lastSurbrillance = -1;
    }
    void IsDragging()
    {
        card.transform.position = dragPos - distStartDrag;
    }
	public void Go_ShipSelector()
	{  
        // A drag also ends with a click; this consumes that click once instead of opening the
        // selector.
        if(wasOnDrag)
        {
            wasOnDrag = false;
            MainMenu.I.currentCardDrag = null;
            return;
        }
        MainMenu.I.Go_ShipSelector(originParent);
	}
    public void Surbrillance(bool active)
    {
        surbrillance.SetActive(active);
    }

    void Switch()
    {
        if(MainMenu.I.currentCardDrag == null) return;
        Data.WeaponType oldType = card.weaponType;
        int oldID = card.itemID;

        Data.WeaponType newTypeOld = card.swapWithMe.weaponType;
        int newIDOld = card.swapWithMe.itemID;
        
        // Slot positions in MainMenu.weapons pick the config preference. Dragging slot 0's card
        // (id 5) onto slot 2 (id 8) saves 8 to configMain1 and 5 to configMain3. Positions outside
        // 0-2 update the card but not the saved config.
        int iConfig = MainMenu.I.weapons.IndexOf(originParent);
        int iConfig2 = MainMenu.I.weapons.IndexOf(card.swapWithMe.transform.parent);
        card.UpdateState(newTypeOld,newIDOld);
        if(iConfig == 0) Data.I.pref_configMain1[Data.I.pref_currentConfig.val] = newIDOld;
        else if(iConfig == 1) Data.I.pref_configMain2[Data.I.pref_currentConfig.val] = newIDOld;
        else if(iConfig == 2) Data.I.pref_configMain3[Data.I.pref_currentConfig.val] = newIDOld;

        card.swapWithMe.UpdateState(oldType,oldID);

        if(iConfig2 == 0) Data.I.pref_configMain1[Data.I.pref_currentConfig.val] = oldID;
        else if(iConfig2 == 1) Data.I.pref_configMain2[Data.I.pref_currentConfig.val] = oldID;
        else if(iConfig2 == 2) Data.I.pref_configMain3[Data.I.pref_currentConfig.val] = oldID;

        card.swapWithMe = null;

        Surbrillance(false);

        for(int i =0; i < others.Length;++i)
        {
            if(others[i].surbrillance.activeSelf)
            {
                others[i].Surbrillance(false);
            }
        }
        lastSurbrillance = -1;
    }
}
