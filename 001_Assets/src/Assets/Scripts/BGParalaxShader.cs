/*
 * Scrolls each layer's RawImage uvRect by its dec times scale, using the PapierAMusique clock of
 * mode when there is one and Unity's frame time otherwise. It fades all layers to the colour given
 * to setColor over colorTransitionTime seconds of Unity time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BGParalaxShader : MonoBehaviour {

	public PapierAMusique.Mode mode = PapierAMusique.Mode.BG;

	[Serializable]
	public class Layer {
		public RawImage img;
		// uv scrolled per second
		public Vector2 dec;
	}

	public Layer[] layers = new Layer[0];
	public float scale = 1;
	// seconds to go from one colour to the next
	public float colorTransitionTime = 1f;

	Color fromColor = Color.white;
	Color targetColor = Color.white;
	float transitionStart = -1;

	public void setColor(Color c)
	{
		// Starts from the colour now shown on the first layer with an image, so a call made
		// mid-fade carries on from the blended colour instead of jumping.
		fromColor = currentColor;
		targetColor = c;
		transitionStart = Time.time;
		if (colorTransitionTime <= 0)
			apply(targetColor);
	}

	Color currentColor {
		get {
			for (int i = 0; i < layers.Length; i++)
				if (layers[i].img != null)
					return layers[i].img.color;
			return targetColor;
		}
	}

	void apply(Color c)
	{
		for (int i = 0; i < layers.Length; i++)
			if (layers[i].img != null)
				layers[i].img.color = c;
	}

	void Update () {
		var pamu = PapierAMusique.I(mode);
		float dt = pamu ? pamu.deltaTime : Time.deltaTime;
		for (int i = 0; i < layers.Length; i++) {
			RawImage img = layers[i].img;
			if (img == null)
				continue;
			Rect r = img.uvRect;
			r.position += layers[i].dec * dt * scale;
			img.uvRect = r;
		}

		// A transitionStart of -1 means no fade is running; it is set back to -1 once the fade
		// reaches its target.
		if (transitionStart >= 0) {
			float t = colorTransitionTime <= 0 ? 1 : Mathf.Clamp01((Time.time - transitionStart) / colorTransitionTime);
			apply(Color.Lerp(fromColor, targetColor, t));
			if (t >= 1)
				transitionStart = -1;
		}
	}
}
