/*
 * Turns a Unity Slider into a picker with nbPos evenly spaced stops. When the pointer is released,
 * the value animates to the nearest stop, and UpdatePos turns the value into positionID. UpdatePos
 * also pushes the value out of any forbidden lockValues range and fades the edge arrows near the
 * ends or the highest lock range. The callback fires when positionID changes: at once, or at the
 * end of the snap animation if callBackOnEndAnim is set. Every mapping divides by nbPos - 1, so
 * nbPos must be at least 2.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class SliderWithMask : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	Follow[] follows;
	AutoResize[] autoResizes;
	public Slider slider;
	public AnimationCurve curve = AnimationCurve.Linear (0, 0, 1, 1);
	IEnumerator anim;
	public float autoRepositionSpeed = 0.25f;

	public int nbPos = 3;

	public RectTransform arrowLeft;
	public RectTransform arrowRight;
	Image[] _arrowsLeft;
	Image[] _arrowsRight;

	public int positionID;
	public int startPos = 0;
	public Button.ButtonClickedEvent callback;
	public bool callBackOnEndAnim;

	public bool AutoCall_ReposSlider = true;

	public List<Vector2> lockValues = new List<Vector2>();
	int currentPos = -1;

	bool inited;
	bool waitReposSlider;

	public void OnPointerDown (PointerEventData eventData) {
		StopAnim ();
	}

	public void OnPointerUp (PointerEventData eventData) {
		StopAnim ();
		for (int i = 0; i < nbPos; i++) {
			float slideScale = nbPos - 1;
			// Each stop i owns the window of half a step on either side. With nbPos 3 the stops
			// are 0, 0.5 and 1; a value of 0.6 falls in 0.25–0.75, so it animates to 0.5.
			if (slider.value > (i - 0.5f) / slideScale && slider.value < (i + 0.5f) / slideScale) {
				StartCoroutine(anim = AutoMove(slider.value, (float)i / slideScale));
				break;
			}
		}
		UpdatePos();
	}

	void Init ()
	{
		// The Follow and AutoResize components are cached once, inactive ones included, and
		// refreshed whenever the slider moves.
		follows = slider.GetComponentsInChildren<Follow> (true);
		autoResizes = slider.GetComponentsInChildren<AutoResize>(true);
		positionID = startPos;

		if (arrowLeft != null && arrowRight != null) {
			_arrowsLeft = arrowLeft.GetComponentsInChildren<Image> ();
			_arrowsRight = arrowRight.GetComponentsInChildren<Image> ();
		}

		inited = true;
	}

	void OnEnable ()
	{
		if(!inited)
			Init ();
		if (!AutoCall_ReposSlider)
			return;
		ReposSlider();
	}

	void OnDisable() {
		StopAnim ();
	}

	/// <summary>
	/// Places the slider exactly on positionID, for example 2 of 3 stops gives 1. It then refreshes
	/// the dependent layout components before recomputing the state.
	/// </summary>
	public void ReposSlider()
	{
		if (!inited)
			Init ();
		slider.value = (float)positionID / (nbPos - 1);
		for (int i = 0; i < autoResizes.Length; i++)
			autoResizes [i].Resize ();
		for (int i = 0; i < follows.Length; i++)
			follows [i].UpdatePos ();

		waitReposSlider = false;
		UpdatePos ();
	}

	public void UpdatePos()
	{
		if (waitReposSlider)
			return;
		for (int i = 0; i < lockValues.Count; i++)
		{
			// A value strictly inside a lock range (x, y) moves to its nearer edge. An edge at 0
			// or below, or at 1 or above, is not used, and the opposite edge is taken instead.
			if (slider.value > (float)lockValues[i].x && slider.value < (float)lockValues[i].y)
			{
				if (Mathf.Abs(slider.value - lockValues[i].x) <= Mathf.Abs(slider.value - lockValues[i].y))
					slider.value = lockValues[i].x <= 0 ? lockValues[i].y : lockValues[i].x;
				else
					slider.value = lockValues[i].y >= 1 ? lockValues[i].x : lockValues[i].y;
				break;
			}
		}
		// Rounds to the nearest stop. With nbPos 3, a value of 0.7 gives (int)(1.4 + 0.5) = 1.
		currentPos = (int)(slider.value * (nbPos - 1) + 0.5f);
		if (currentPos != positionID)
		{
			positionID = currentPos;
			if (callback != null && !callBackOnEndAnim)
				callback.Invoke();
		}

		float step = (1f / (nbPos - 1));
		float max = 0, min = 1;
		for (int i = lockValues.Count - 1; i >= 0; i--)
		{
			if (lockValues[i].y > max && lockValues[i].y <= 1)
				max = lockValues[i].y;
			if (lockValues[i].x < min && lockValues[i].x >= 0)
				min = lockValues[i].x;
		}

		if (arrowLeft != null && arrowRight != null) {
			// Left arrows fade as the value nears 0 or the top of the highest lock range. The
			// alpha is twice the distance in steps: with a step of 0.5, a value of 0.1 gives an
			// alpha of 0.4, and full opacity comes at half a step.
			if (slider.value < step || slider.value < max + step) {
				float v = ((slider.value < step ? slider.value : (slider.value - max)) / step) * 2;
				for (int i = 0; i < _arrowsLeft.Length; i++) {
					_arrowsLeft [i].color = new Color (_arrowsLeft [i].color.r, _arrowsLeft [i].color.g, _arrowsLeft [i].color.b, v);
				}
			} else {
				for (int i = 0; i < _arrowsLeft.Length; i++) {
					_arrowsLeft [i].color = Color.white;
				}
			}

			// The right arrows mirror the left: they fade near 1 or below the lowest lock range.
			if (slider.value > 1 - step || slider.value > min - step) {
				float v = ((slider.value > 1 - step ? (1 - slider.value) : (min - slider.value)) / step) * 2;
				for (int i = 0; i < _arrowsRight.Length; i++) {
					_arrowsRight [i].color = new Color (_arrowsRight [i].color.r, _arrowsRight [i].color.g, _arrowsRight [i].color.b, v);
				}
			} else {
				for (int i = 0; i < _arrowsRight.Length; i++) {
					_arrowsRight [i].color = Color.white;
				}
			}
		}

		for (int i = 0; i < follows.Length; i++)
			follows [i].UpdatePos ();
	}

	void StopAnim()
	{
		if (anim != null) {
			StopCoroutine (anim);
			anim = null;
		}
	}

	IEnumerator AutoMove(float from, float to)
	{
		float lerp = 0;
		while (lerp < 1) {
			// The snap lasts about autoRepositionSpeed seconds, 0.25 by default, whatever the
			// frame rate.
			lerp += 1 / autoRepositionSpeed * Time.deltaTime;
			slider.value = from + (to - from) * curve.Evaluate (lerp);
			yield return 0;
		}
		if (callback != null && callBackOnEndAnim)
			callback.Invoke ();
		anim = null;
	}

    /// <summary>
    /// positionID is set before ReposSlider runs, so UpdatePos finds no change there. The callback
    /// then fires here at most once.
    /// </summary>
    public void SetPositionID(int id)
    {
        waitReposSlider = true;
        int sel = positionID;
        positionID = startPos = id;
        ReposSlider();
        if(sel != positionID)
            if(callback != null)
                callback.Invoke();
    }

    public int GetPositionID()
    {
        return positionID;
    }
}
