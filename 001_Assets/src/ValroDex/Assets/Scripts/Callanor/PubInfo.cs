/*
 * Computes an ad's on-screen size in canvas units. It picks a base size from the ad type and the
 * device, converts it to pixels with dpi / 160, and adds margins that depend on the ad's position.
 * The result is divided by the scale factor derived from the canvas's CanvasScaler.
 */
using UnityEngine;
using UnityEngine.UI;
using PluginProps;

public class PubInfo : MonoBehaviour {
	public static Vector2 GetPubSize (AdsSprite adsSprite) {
		bool isSquareAd = PluginScript.Instance.listAds [adsSprite.indexPubPluginScript].type == AdUserType.SQUARE;

		// A square ad is 300×250. Other ads are 1024×90 on tablets and 320×50 otherwise. When the
		// kit uses a header, 20 is added to the square ad's height.
		float w = isSquareAd ? 300 : Utils.isTablet ? 1024 : 320;
		float h = isSquareAd ? 250 : (Utils.isTablet ? 90 : 50) ;
		if (isSquareAd && AndroidPlugin.Adskit.UseHeader)
			h += 20;

		CanvasScaler cs = adsSprite.canvas.GetComponent<CanvasScaler>();

		// `rw` is the screen-height ratio and `rh` the screen-width ratio, each measured against
		// the scaler's reference resolution.
		float rw = Screen.height / cs.referenceResolution.y;
		float rh = Screen.width / cs.referenceResolution.x;

		float cr = 0;
		switch (cs.screenMatchMode) {
		case CanvasScaler.ScreenMatchMode.Expand:
			cr = Mathf.Min (rw, rh); break;
		case CanvasScaler.ScreenMatchMode.Shrink:
			cr = Mathf.Max (rw, rh); break;
		case CanvasScaler.ScreenMatchMode.MatchWidthOrHeight:
			// Linear blend in which a weight of 1 uses only `rw`. For example, with weight 0.5,
			// `rw` = 2 and `rh` = 1, `cr` is 1.5.
			cr = (cs.matchWidthOrHeight * rw) + (rh * (1 - cs.matchWidthOrHeight));
			break;
		}

		float dpi = PluginScript.Instance.dpi ();
		// Converts density-independent units to pixels. A 320-wide ad at dpi 320 becomes 640
		// pixels.
		float width = (w * dpi / 160f);
		float height = (h * dpi / 160f);

		// Corner, top and bottom positions get one margin on the height. Left, right and center
		// get two.
		switch (adsSprite.position) { //remarque, on ajoute une marge par côté en hauteur et en largeur
		case AdUserPos.TOPLEFT:
		case AdUserPos.TOPRIGHT:
		case AdUserPos.BOTTOMLEFT:
		case AdUserPos.BOTTOMRIGHT:
		case AdUserPos.TOP:
		case AdUserPos.BOTTOM:
			height += adsSprite.margin; break;
		case AdUserPos.LEFT:
		case AdUserPos.RIGHT:
		case AdUserPos.CENTER:
			height += adsSprite.margin*2; break;
		}
		// Corners and sides get one margin on the width. Top, bottom and center get two.
		switch (adsSprite.position) {
		case AdUserPos.TOPLEFT:
		case AdUserPos.TOPRIGHT:
		case AdUserPos.BOTTOMLEFT:
		case AdUserPos.BOTTOMRIGHT:
		case AdUserPos.LEFT:
		case AdUserPos.RIGHT:
			width += adsSprite.margin; break;
		case AdUserPos.TOP:
		case AdUserPos.BOTTOM:
		case AdUserPos.CENTER:
			width += adsSprite.margin*2; break;
		}

		// A match mode not handled above leaves `cr` at 0, and returning zero here avoids dividing
		// by it.
		if (cr == 0)
			return Vector2.zero;

		float rescaledHeight = height / cr;
		float rescaledWidth = width / cr;

		// Background ads span the full screen width, whatever the ad's own width.
		if (adsSprite.useForBG) {
			rescaledWidth = Screen.width / cr;
		}

		return new Vector2(rescaledWidth, rescaledHeight);
	}
}
