/*
 * Recolors and re-sprites a list of child graphics to follow a button's state (normal,
 * highlighted, pressed, disabled), using pointer events and by polling the interactable flag of an
 * AdvancedButton or a Unity Button on the same object. Update and OnEnable map interactable to
 * normal or disabled, and the pointer handlers pick highlighted or pressed. Every path ends in
 * switchColors, which writes each affected element's color, outline color, sprite and animation.
 * When a Collider2D sits beside an AdvancedButton, the AdvancedButton stays disabled except while
 * the left mouse button is held over the collider, and onBtn mirrors that so the pointer handlers
 * ignore events in between.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// ExecuteInEditMode makes Update and OnEnable run in the editor too, so the disabled or normal
/// colors follow the interactable flag outside play mode.
/// </summary>
[ExecuteInEditMode]
public class ButtonChangeChilds : MonoBehaviour
	, IPointerExitHandler,IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// Only entries with Affected set are touched by switchColors.
	/// </summary>
	public List<ElementsChildColors> elements= new List<ElementsChildColors>();
	public AdvancedButton advancedButton;
	public Button button;
	
	/// <summary>
	/// Interactable value seen at the last refresh; Update repaints only when the current value
	/// differs from it.
	/// </summary>
	private bool lastInteractable;
	/// <summary>
	/// Set true to make the next Update repaint once even when interactable has not changed; Update
	/// clears it after repainting.
	/// </summary>
	public bool forceUpdate;
	
	public enum buttonState{
		normal,
		highlighted,
		pressed,
		disabled
	}

	public Mask mask;
	public Collider2D collid;

	/// <summary>
	/// When true, switchColors ignores the requested state and paints every affected element with
	/// its pressed color.
	/// </summary>
	public bool stayActif;
	/// <summary>
	/// True while OnMouseOver has switched the AdvancedButton on; with the AdvancedButton disabled
	/// and this false, the pointer handlers return early.
	/// </summary>
	private bool onBtn;
	/// <summary>
	/// Set on pointer down and cleared on pointer up even when those handlers then return early, so
	/// entering or re-enabling during a held press shows the pressed colors.
	/// </summary>
	private bool pressed;

	// Update is called once per frame
	void Update () {
		if(advancedButton!=null)
		{
			if (advancedButton.interactable != lastInteractable || forceUpdate) {
				isDisabled(!advancedButton.interactable);
				
				lastInteractable = advancedButton.interactable;
				forceUpdate = false;
			}
		}
		if(button!=null)
		{
			if (button.interactable != lastInteractable || forceUpdate) {
				isDisabled(!button.interactable);
				
				lastInteractable = button.interactable;
				forceUpdate = false;
			}
		}

	}
	void OnEnable() {
		if(GetComponent<Collider2D>())
		{
			collid=GetComponent<Collider2D>();
		}
		if(advancedButton==null)
		{
			advancedButton= GetComponent<AdvancedButton>();
			if(advancedButton!=null && advancedButton.ui==null)
			{
				advancedButton.ui=FindObjectOfType<UI>();
			}
		}
		// Initial repaint so the elements match interactable before any change is polled.
		if(advancedButton!=null)
		{
			if(advancedButton.ui==null)
			{
				advancedButton.ui=FindObjectOfType<UI>();
			}
			lastInteractable = advancedButton.interactable;
			isDisabled(!advancedButton.interactable);
		}
		if(button==null)
		{
			button= GetComponent<Button>();
		}
		if(button!=null)
		{
			lastInteractable = button.interactable;
			isDisabled(!button.interactable);
		}
		// In collider mode the AdvancedButton starts off; OnMouseOver turns it on only while the
		// left mouse button is down over the collider.
		if (collid != null && advancedButton != null) {
			if(advancedButton.enabled)
			{
				advancedButton.enabled=false;
				onBtn=false;
			}
		}
	}
	void OnMouseOver()
	{
		if(collid!=null && advancedButton!=null)
		{
			if(!advancedButton.enabled && Input.GetMouseButton(0))
			{
				advancedButton.enabled=true;
				onBtn=true;
				if(pressed)
				{
					switchColors(buttonState.pressed);
				}
			}
		}
	}
	
	/// <summary>
	/// Leaving the collider turns the AdvancedButton back off and forces normal colors, whatever
	/// interactable says.
	/// </summary>
	void OnMouseExit()
	{
		if(collid!=null && advancedButton!=null)
		{
			if(advancedButton.enabled)
			{
				advancedButton.enabled=false;
				onBtn=false;
				switchColors(buttonState.normal);
			}
		}
	}
	/// <summary>
	/// true gives the disabled colors, false the normal ones.
	/// </summary>
	void isDisabled(bool disabled){
		if(!disabled)
		{
			switchColors(buttonState.normal);
		}
		else
		{
			switchColors(buttonState.disabled);
		}
	}
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (collid != null && advancedButton != null) {
			if(!advancedButton.enabled && !onBtn)
			{
				return;
			}
		}
		// && binds tighter than ||, so this reads (advanced button set and interactable) or
		// (button set and interactable); a non-interactable button keeps its disabled look on
		// hover.
		if(advancedButton!=null && advancedButton.interactable || button!=null && button.interactable)
		{
			if(pressed)
			{
				switchColors(buttonState.pressed);
				
			}
			else
			{
				switchColors(buttonState.highlighted);
			}
		}
	}
	public void OnPointerDown(PointerEventData eventData)
	{
		pressed=true;
		if (collid != null && advancedButton != null) {
			if(!advancedButton.enabled && !onBtn)
			{
				return;
			}
		}
		if(advancedButton!=null && advancedButton.interactable || button!=null && button.interactable)
		{
			switchColors(buttonState.pressed);
		}
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		if (collid != null && advancedButton != null) {
			if(!advancedButton.enabled && !onBtn)
			{
				return;
			}
		}
		// Exit and up fall back to the resting state: normal when interactable, disabled
		// otherwise.
		if(advancedButton!=null)
		{
			isDisabled(!advancedButton.interactable);
		}
		if(button!=null)
		{
			isDisabled(!button.interactable);
		}
	}
	public void OnPointerUp(PointerEventData eventData)
	{
		pressed=false;
		if (collid != null && advancedButton != null) {
			if(!advancedButton.enabled && !onBtn)
			{
				
				return;
			}
		}
		if(advancedButton!=null)
		{
			isDisabled(!advancedButton.interactable);
		}
		if(button!=null)
		{
			isDisabled(!button.interactable);
		}
	}
	/// <summary>
	/// For each affected element the state picks color, sprite and animation. The Graphic takes the
	/// state color unless its animator holds a Color animation and the state's PlayAnimIn flag is
	/// set, in which case the animation drives the color. The outline always takes the state color.
	/// The animator plays, if not already playing, when the flag is set, and stops otherwise.
	/// </summary>
	public void switchColors(buttonState state){
		if(elements==null)
		{
			return;
		}
		// Only colors are written here; sprites and animations are left as they are.
		if (stayActif) {
			foreach (var item in elements) {
				if (item.Affected) {
				
					if (item.GElement != null) {
						item.GElement.color = item.PressedColor;
					}
				
					if (item.OElement != null) {
						item.OElement.effectColor = item.PressedColor;
					}
				}
			}
			return;
		}
		foreach (var item in elements) {
			if (item.Affected) {
				switch(state)
				{
				case buttonState.normal:
					if (item.GElement != null) {
						if(item.anim==null)
						{
							item.GElement.color = item.NormalColor;
						}
						else
						{
							bool foundColorAnim=false;
							for (int i = 0; i < item.anim.anims.Length; i++) {
								if(item.anim.anims[i].type==Animations.AnimType.Color && item.PlayAnimInNormal)
								{
									foundColorAnim=true;
									break;
									
								}
							}
							if(!foundColorAnim)
							{
								item.GElement.color = item.NormalColor;
							}
						}
						if (item.NormalSprite != null) {
							item.GElement.GetComponent<Image>().sprite = item.NormalSprite;
						}
						
					}

					if (item.OElement != null) {
						item.OElement.effectColor = item.NormalColor;
					}

					if(item.anim!=null)
					{
						if(item.PlayAnimInNormal)
						{
							if(!item.anim.IsPlaying())
								item.anim.PlayAll();
						}
						else
						{
							item.anim.StopAll();
						}
					}

					break;
				case buttonState.highlighted:
					if (item.GElement != null) {
						if(item.anim==null)
						{
							item.GElement.color = item.HighlightedColor;
						}
						else
						{
							bool foundColorAnim=false;
							for (int i = 0; i < item.anim.anims.Length; i++) {
								if(item.anim.anims[i].type==Animations.AnimType.Color)
								{
									if(item.PlayAnimInHighlighted)
									{
										foundColorAnim=true;
										break;
									}
								}
							}
							if(!foundColorAnim)
							{
								item.GElement.color = item.HighlightedColor;
							}
						}
						// Highlighted and pressed swap sprites only when NormalSprite is set,
						// falling back to NormalSprite when the state sprite is missing.
						if (item.NormalSprite != null) {
							if (item.HighlightedSprite != null) {
								item.GElement.GetComponent<Image>().sprite = item.HighlightedSprite;
							} else {
								item.GElement.GetComponent<Image>().sprite = item.NormalSprite;
							}
						}
						
					}
					
					if (item.OElement != null) {
						item.OElement.effectColor = item.HighlightedColor;
					}

					if(item.anim!=null)
					{
						if(item.PlayAnimInHighlighted)
						{
							if(!item.anim.IsPlaying())
								item.anim.PlayAll();
						}
						else
						{
							item.anim.StopAll();
						}
					}

					break;
				case buttonState.pressed:
					if (item.GElement != null) {
						if(item.anim==null)
						{
							item.GElement.color = item.PressedColor;
						}
						else
						{
							bool foundColorAnim=false;
							for (int i = 0; i < item.anim.anims.Length; i++) {
								if(item.anim.anims[i].type==Animations.AnimType.Color)
								{
									if(item.PlayAnimInPressed)
									{
										foundColorAnim=true;
										break;
									}
								}
							}
							if(!foundColorAnim)
							{
								item.GElement.color = item.PressedColor;
							}
						}
						if (item.NormalSprite != null) {
							if (item.PressedSprite != null) {
								item.GElement.GetComponent<Image>().sprite = item.PressedSprite;
							} else {
								item.GElement.GetComponent<Image>().sprite = item.NormalSprite;
							}
						}
						
					}
					
					if (item.OElement != null) {
						item.OElement.effectColor = item.PressedColor;
					}
					if(item.anim!=null)
					{
						if(item.PlayAnimInPressed)
						{
							if(!item.anim.IsPlaying())
								item.anim.PlayAll();
						}
						else
						{
							item.anim.StopAll();
						}
					}
					break;

				case buttonState.disabled:
					if (item.GElement != null) {
						if(item.anim==null)
						{
							item.GElement.color = item.DisabledColor;
						}
						else
						{
							bool foundColorAnim=false;
							for (int i = 0; i < item.anim.anims.Length; i++) {
								if(item.anim.anims[i].type==Animations.AnimType.Color)
								{
									if(item.PlayAnimInDisabled)
									{
										foundColorAnim=true;
										break;
									}
								}
							}
							if(!foundColorAnim)
							{
								item.GElement.color = item.DisabledColor;
							}
						}
						// The disabled sprite does not depend on NormalSprite; without a
						// DisabledSprite the current sprite stays.
						if (item.DisabledSprite != null) {
							item.GElement.GetComponent<Image>().sprite = item.DisabledSprite;
						}
						
					}
					
					if (item.OElement != null) {
						item.OElement.effectColor = item.DisabledColor;
					}
					
					if(item.anim!=null)
					{
						if(item.PlayAnimInDisabled)
						{
							if(!item.anim.IsPlaying())
								item.anim.PlayAll();
						}
						else
						{
							item.anim.StopAll();
						}
					}
					break;
				}
			}
		}
	}
	
}
