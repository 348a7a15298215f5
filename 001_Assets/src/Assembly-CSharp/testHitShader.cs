/*
 * Shows each distinct enemy sprite texture as a RawImage that uses the given shader with its alpha
 * texture, and pulses their colour alpha every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class testHitShader : MonoBehaviour {
	public Shader shader;

	List<RawImage> liri;

	void Start () {
		List<Texture> ll_alpha = new List<Texture>();
		List<Texture> ll = new List<Texture>();
		liri = new List<RawImage>();
		// ll_alpha holds the main textures and ll the alpha textures. Duplicates are detected by
		// the main texture, and both lists grow together, so ll[i] always pairs with ll_alpha[i].
		foreach (ResRef r in GameLib.I.res_sprites_ennemy) {
			BulletSprite bs = ResLoader.I.Get<BulletSprite>(r);
			if (ll_alpha.Contains(bs.texture))
				continue;
			ll_alpha.Add(bs.texture);
			ll.Add(bs.alphatexture);
		}
		for (int i=0; i<ll_alpha.Count; i++) {
			GameObject go = new GameObject("t_"+i, typeof(RectTransform));
			go.layer = gameObject.layer;
			go.transform.parent = transform;
			go.transform.localScale = Vector3.one;
			RawImage ri = go.AddComponent<RawImage>();
			ri.texture = ll_alpha[i];
			ri.material = MaterialSharing.get(shader, ll[i]);
			liri.Add(ri);
		}
	}
	void Update() {
		// sinus runs from 0 to 2 here, then from 0 to 20 after scaling.
		float sinus = (Mathf.Sin(Time.time*15) + 1);
		float qf = 10;

		sinus *= 10;

		// cs depends only on the fixed qf, so it is the same every frame. Only vv2 varies, clamped
		// to at least 1, so alpha = 1 - vv1 / vv2 and rises toward 1 as sinus grows.
		float cs = (1f + Mathf.Sin(qf * 36)) / 2;
		float vv1 = cs*cs;
		float vv2 = Mathf.Max(1f, sinus * sinus);

		Color c = new Color(1f, 1f, 0f, 1f - vv1 / vv2);
		foreach (RawImage ri in liri)
			ri.color = c;
	}
}
