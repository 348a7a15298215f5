/*
 * Drives a horizontal pager of menu screens from a slider. On first use, Init counts scrollRect's
 * children, widens the aspect ratio to fit that many screens, and gives each child an equal anchor
 * slice. ReposScroll maps the slider to a screen position and shifts the strip by that many canvas
 * widths. It then opens the screens near that position through MainMenu and deactivates the rest.
 * The level sliders are repositioned after each move and once on the first LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollMenus : MonoBehaviour {
	public AspectRatioFitter aspRat;
	public RectTransform scrollRect;
	public AdsSprite adsSprite;

	public int nbScreens;
	private float screenPos;
	private float screenSize;

	public Slider sliderMenus;

	private RectTransform[] _elements;
	public RectTransform[] elements {
		get {
			// Children are read once and cached, so children added later are not counted.
			if (_elements == null) {
				var list = new List<RectTransform>();
				for (int i = 0; i < scrollRect.childCount; i++) {
					list.Add(scrollRect.GetChild(i) as RectTransform);
				}
				_elements = list.ToArray();
			}
			return _elements;
		}
	}

	public GameObject[] pan_screens;

	public Pan.Anim[] anims;
	public Pan pan_slideMenus;

	void ReposSliders() {
		for (int i = 0; i < LevelSelector.I.mainMenuSliders.Length; i++) {
			LevelSelector.I.mainMenuSliders[i].UpdatePos();
		}
	}

	void LateUpdate() {
		if (!lateStarted) {
			LateStart();
		}
	}

	void LateStart() {
		ReposSliders();
		lateStarted = true;
	}

	public void AspectRatioChanged() {
		Vector2 ss = MainMenu.I.canvas.GetComponent<RectTransform>().sizeDelta;
		// Ad height is subtracted only while pref_inAppBuyed is 0 or less.
		Vector2 pubSize = (Data.I.pref_inAppBuyed.val <= 0 ? PubInfo.GetPubSize(adsSprite) : Vector2.zero);
		aspRat.aspectRatio = ((float) ss.x / (ss.y - pubSize.y)) * nbScreens;
	}

	private void Init() {
		if (isInit) {
			return;
		}
		nbScreens = elements.Length;

		AspectRatioChanged();

		Vector2 ss = MainMenu.I.canvas.GetComponent<RectTransform>().sizeDelta;
		screenSize = ss.x;
		for (int i = 0; i < elements.Length; i++) {
			elements[i].anchorMin = new Vector2(1f / nbScreens * i, 0);
			elements[i].anchorMax = new Vector2(1f / nbScreens * (i + 1), 1);
			elements[i].offsetMax = elements[i].offsetMin = Vector2.zero;
		}
		isInit = true;
	}

	bool isInit;
	bool lateStarted;
	public void ReposScroll() {
		if (!isInit) {
			Init();
		}
		float value = sliderMenus.value;
		// The slider's 0..1 range maps to 0..n-1; with 5 screens, a value of 0.5 gives position 2
		// and an offset of minus two canvas widths.
		screenPos = value * (nbScreens-1);
		ReposScroll(screenPos);
	}

	public void ReposScroll(float forceValue) {
		if (!isInit) {
			Init();
		}
		screenPos = forceValue;
		scrollRect.anchoredPosition = new Vector3(-(screenSize * screenPos), 0, 0);
		for (int i = 0; i < pan_screens.Length; i++) {
			// Each screen within 0.99 of the position counts as visible, so at 2.5 both screens 2
			// and 3 are opened.
			if (screenPos >= i - 0.99f && screenPos <= i + 0.99f) {
				if (!pan_screens[i].activeSelf) {
					SwitchMenu(i);
				}
			}
			else {
				if (pan_screens[i].activeSelf) {
					pan_screens[i].SetActive(false);
				}
			}
		}
		ReposSliders();
	}

	public void SwitchSlideAnimTransition(int animID) {
		pan_slideMenus.anim[1] = anims[animID];
	}

	private void SwitchMenu(int screenID) {
		switch (screenID) {
			case 0:
				MainMenu.I.Go_DailyGift();
				break;
			case 1:
				MainMenu.I.Go_Quests();
				break;
			case 2:
				MainMenu.I.Go_Config();
				break;
			case 3:
				MainMenu.I.Go_Shop();
				break;
			case 4:
				MainMenu.I.Go_TrueShop();
				break;
		}
	}
}
