/*
 * Sizes a popup to the canvas width once in Awake. The width is clamped between minWidth and
 * maxWidth with a margin on each side, and the height follows the starting aspect ratio or stays
 * fixed. The size is copied to resizeToo and the callback then runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ResizePopup : MonoBehaviour {

	private float totalWidth {
		get { return rect.rect.size.x + marging * 2; }
	}

	private float totalMinWidth {
		get { return minWidth + marging * 2; }
	}

	private float totalMaxWidth {
		get { return maxWidth + marging * 2; }
	}

	[SerializeField] private float marging;
	[SerializeField] private float minWidth;
	[SerializeField] private float maxWidth;

	[SerializeField] private bool preserveRatio;
	private float ratio;

	/// <summary>
	/// With preserveRatio, a 400x300 rect gives ratio 0.75, so width 600 yields height 450;
	/// otherwise the current height is kept.
	/// </summary>
	private float getY(float x) {
		if ( preserveRatio ) {
			return x * ratio;
		} else {
			return rect.sizeDelta.y;
		}
	}

    [SerializeField] private RectTransform rect;
    [SerializeField] private RectTransform canvas;
    [SerializeField] private RectTransform[] resizeToo;

    [SerializeField] private Button.ButtonClickedEvent callBack;


	void Awake() {
		// Captured before any resize, so the ratio comes from the rect as laid out in the scene.
		ratio = rect.rect.size.y / rect.rect.size.x;

		// Example: margin 50 and maxWidth 800 on a 1000-wide canvas takes 800; on a 700-wide
		// canvas with minWidth 400 it takes 700 - 100 = 600.
		if ( totalMaxWidth < canvas.rect.size.x ) {
			rect.sizeDelta = new Vector2( maxWidth, getY( maxWidth ) );
		} else if ( minWidth > canvas.rect.size.x ) {
			rect.sizeDelta = new Vector2( minWidth, getY( minWidth ) );
		} else {
			var size = canvas.rect.size.x - marging * 2;
			rect.sizeDelta = new Vector2( size, getY( size ) );
		}

		for ( int i = 0; i < resizeToo.Length; i++) {
			resizeToo[i].sizeDelta = rect.sizeDelta;
		}

		if ( callBack != null ) {
			callBack.Invoke();
		}
	}
}
