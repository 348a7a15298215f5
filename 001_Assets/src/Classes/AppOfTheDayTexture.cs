/*
 * Shows the texture that AppOfTheDayU5 loads in this RawImage, and optionally links clicks on a
 * Button or AdvancedButton, on this object or its parent, to AppOfTheDayU5.Instance.Clicked. The
 * load callback is registered while the component is enabled and removed when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class AppOfTheDayTexture : MonoBehaviour {

	public bool AutoCallback = true;

	void Start () {
		if (!AutoCallback)
			return;
		var bt = GetComponent<Button> ();
		if (bt == null)
			bt = transform.parent.GetComponent<Button> ();
		if (bt != null)
			bt.onClick.AddListener (AppOfTheDayU5.Instance.Clicked);

		var bt2 = GetComponent<AdvancedButton> ();
		if (bt2 == null)
			bt2 = transform.parent.GetComponent<AdvancedButton> ();
		if (bt2 != null)
			bt2.onClick.AddListener (AppOfTheDayU5.Instance.Clicked);
	}

	void OnEnable() {
		AppOfTheDayU5.Instance.addOnLoaded (SetTexture);
	}

	void OnDisable() {
		AppOfTheDayU5.Instance.onloaded -= SetTexture;
	}

	public void SetTexture(Texture t) {
		// The RawImage becomes visible only once a texture has arrived.
		GetComponent<RawImage> ().enabled = true;
		GetComponent<RawImage> ().texture = t;
	}
}
