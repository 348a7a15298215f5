/*
 * Scrolls stacked full-screen images by shifting their UV rectangles. Start creates one RawImage
 * per layer under this object, stretched to its edges. Update then offsets each layer's uvRect by
 * its own dec times pamu.deltaTime*scale, so different dec values give different scroll speeds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BG_Paralax : MonoBehaviour {

	public PapierAMusique.Mode mode;
	private PapierAMusique pamu;

	[Serializable]
	public class Layer {
		public string resource_image;
		public Vector2 dec;
		public Vector2 origPosition;
		RawImage img;
		Rect rectTargetPos;

		/// <summary>
		/// Anchors 0–1 with zero offsets stretch the image over the parent. The starting uvRect
		/// keeps its size and is moved to origPosition.
		/// </summary>
		public void init(GameObject g) {
			GameObject imageGameObject = new GameObject(resource_image, typeof(RectTransform));
			imageGameObject.transform.SetParent(g.transform);
			imageGameObject.transform.localScale = Vector3.one;
			RectTransform rt = imageGameObject.GetComponent<RectTransform>();
			rt.localPosition = Vector3.zero;
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.offsetMin = Vector2.zero;
			rt.offsetMax = Vector2.zero;
			imageGameObject.layer = g.layer;
			img = imageGameObject.AddComponent<RawImage>();
			img.texture = Resources.Load<Texture>(resource_image);
			img.uvRect = new Rect(origPosition, img.uvRect.size);
			rectTargetPos.size = img.uvRect.size;
		}

		/// <summary>
		/// rectTargetPos keeps the size stored in init; only its position advances, by dec*scale
		/// per frame.
		/// </summary>
		public void Update(float scale) {
			rectTargetPos.position = img.uvRect.position + dec * scale;
			img.uvRect = rectTargetPos;
		}
	}

	public Layer[] layers;
	public float scale;

	// Use this for initialization
	void Start () {
		pamu = PapierAMusique.I(mode);
		for (int i = 0; i < layers.Length; i++)
			layers[i].init(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		for (int i = 0; i < layers.Length; i++)
			layers[i].Update(pamu.deltaTime * scale);
	}
}
