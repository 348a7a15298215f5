/*
 * Watches a SliderWithMask on the same object and, when its positionID changes, opens the matching
 * main-menu screen via MainMenu.I.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SwitchMenus : MonoBehaviour, IPointerUpHandler {
	SliderWithMask slider;
	int lastPositionID;

	public void OnPointerUp (PointerEventData eventData) {
		
	}

	void Awake ()
	{
		if (slider == null)
			Init ();
	}

	void Init()
	{
		slider = GetComponent<SliderWithMask> ();
		lastPositionID = slider.positionID;
	}

	public void OnChange_SliderValue()
	{
		// Covers value events that arrive before Awake has run.
		if (slider == null)
			Init ();
		// Slider value events at the same stop open no menu again.
		if (slider.positionID == lastPositionID)
			return;
		lastPositionID = slider.positionID;
		SwitchMenu ();
	}

	void SwitchMenu()
	{
		// IDs outside 0–3 switch nothing.
		switch (slider.positionID) {
		case 0:
			MainMenu.I.Go_DailyGift ();
			break;

		case 1:
			MainMenu.I.Go_Config ();
			break;

		case 2:
			MainMenu.I.Go_Quests ();
			break;

		case 3:
			MainMenu.I.Go_Shop ();
			break;
		}
	}
}
