/*
 * Plays a warp-speed star field with trail renderers. On enable, Init creates nbElem stars at
 * random points inside the canvas with random scales and records those values; later enables only
 * restore them. StartAnim runs one coroutine that eases the pass duration from 2 seconds to time,
 * and one looping coroutine per star that moves it outward to ten times its start offset and grows
 * it. StopAnim lets each star finish its pass without restarting; EndAnim, also called on disable,
 * stops every coroutine at once.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class SpeedOfLightFX : MonoBehaviour {

	public float time;
	/// <summary>
	/// Seconds per star pass, read each frame by the star loops, so speed changes apply mid-flight.
	/// </summary>
	float currentTime;
	public float distance;
	public AnimationCurve curve = AnimationCurve.Linear(0,0,1,1);
	List<TrailRenderer> stars = new List<TrailRenderer>();
	IEnumerator speedAnim;
	public int nbElem = 100;
	/// <summary>
	/// Parallel to stars; an entry is null when no loop is running for that star, which lets
	/// EndAnim stop only live coroutines.
	/// </summary>
	List<IEnumerator> anims = new List<IEnumerator>();
	/// <summary>
	/// Start positions and scales recorded at creation, at the same index as stars.
	/// </summary>
	List<Vector3> Pfroms = new List<Vector3>();
	List<Vector3> Sfroms = new List<Vector3>();
	public GameObject prefab_star;
	public UnityEngine.UI.Image starImage;
	public RectTransform canvas;
	Color _color;
	bool playAnim;

	public void SetColor(Color color) {
		// Stored so stars created later by Init get the same color.
		_color = color;
		starImage.color = color;
		for(int i=0;i<stars.Count;++i) {
			stars[i].material.SetColor("_BaseColor",color);
			stars[i].material.SetColor("_TintColor",color);
		}
	}
	
	void Init () {
		// Stars are created only on the first enable; with an 800 × 600 canvas, x falls in -400 to
		// 400 and y in -300 to 300.
		if (stars.Count==0) {
			for (int i=0; i<nbElem; ++i) {
				GameObject go = (GameObject)Instantiate (prefab_star, Vector3.zero, Quaternion.identity);
				go.transform.SetParent (transform);
				stars.Add (go.GetComponent<TrailRenderer> ());
				anims.Add (null);
				stars[i].transform.localPosition = new Vector3 (UnityEngine.Random.Range (-canvas.sizeDelta.x/2.0f, canvas.sizeDelta.x/2.0f), UnityEngine.Random.Range (-canvas.sizeDelta.y/2.0f, canvas.sizeDelta.y/2.0f), 0.0f);
				Pfroms.Add (stars[i].transform.localPosition);
				float scale = UnityEngine.Random.Range (0.2f, 1.0f);
				stars[i].transform.localScale = new Vector3 (scale, scale, scale);
				Sfroms.Add (stars[i].transform.localScale);
				stars[i].material.SetColor("_BaseColor",_color);
				stars[i].material.SetColor("_TintColor",_color);
			}
		} else {
			for (int i=0;i<stars.Count;++i) {
				stars[i].transform.localPosition = Pfroms[i];
				stars[i].transform.localScale = Sfroms[i];
			}
		}
	}

	void OnEnable () {
		Init ();
	}

	void OnDisable () {
		EndAnim ();
	}

	public void StartAnim () {
		currentTime = 1.0f;
		playAnim = true;
		// StartCoroutine runs the body up to its first yield at once, so currentTime is already
		// set by the speed ease before the star loops start.
		speedAnim = _SpeedCoroutine ();
		StartCoroutine (speedAnim);
		for(int i=0;i<stars.Count;++i){
			IEnumerator loop = _Coroutine(i, true);
			anims[i] = loop;
			StartCoroutine(loop);
		}
	}

	public void StopAnim () {
		// Running passes finish; the check at their end then skips the restart.
		playAnim = false;
	}
	
	public void EndAnim () {
		for(int i=0;i<anims.Count;++i){
			if(anims[i] != null) {
				StopCoroutine(anims[i]);
				anims[i] = null;
			}
		}
		if(speedAnim != null) {
			StopCoroutine(speedAnim);
			speedAnim = null;
		}
	}
	
	IEnumerator _SpeedCoroutine () {
		float from = currentTime = 2.0f;
		float to = time;
		float lerp = 0.0f;
		while(lerp < 1.0f) {
			// lerp grows by deltaTime, so the ease lasts about one second; with time 0.3 the pass
			// duration goes from 2 to 0.3 along curve.
			lerp += 1.0f * Time.deltaTime;
			currentTime = from + (to - from) * curve.Evaluate(lerp);
			yield return 0;
		}
		speedAnim = null;
	}

	IEnumerator _Coroutine (int i, bool first) {
		Vector3 from = Pfroms[i];
		stars[i].transform.localPosition = from;
		// Moving to ten times the start offset sends each star outward from the center; stars near
		// the center travel less.
		Vector3 to = from*10.0f;
		float lerp = 0.0f;
		float ToScale = 3.0f;
		// The first pass grows from the recorded scale to three times it; later passes grow from
		// zero to 3.
		Vector3 sFrom = first ? Sfroms[i] : Vector3.zero;
		stars[i].transform.localScale = sFrom;
		Vector3 sTo = first? sFrom*3.0f : new Vector3 (ToScale, ToScale, ToScale);
		// A random delay of up to 0.5 seconds staggers the stars.
		float delay = UnityEngine.Random.Range(0.0f,0.5f);
		yield return new WaitForSeconds (delay);
		// The trail is on only during flight and cleared after, so no streak is drawn when the
		// star jumps back to its start.
		stars[i].time = 0.2f;
		while(lerp < 1.0f) {
			// Steps 1/currentTime per second; with currentTime 0.5 a pass takes half a second.
			lerp += 1.0f / currentTime * Time.deltaTime;
			stars[i].transform.localPosition = from + (to - from) * curve.Evaluate(lerp);
			stars[i].transform.localScale = sFrom + (sTo - sFrom) * curve.Evaluate(lerp);
			yield return 0;
		}
		anims[i] = null;
		stars[i].time = 0.0f;
		if (playAnim) {
			IEnumerator loop = _Coroutine(i, false);
			anims[i] = loop;
			StartCoroutine(loop);
		}
	}
	
}
