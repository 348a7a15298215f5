/*
 * Displays an int preference in a Text. In increment mode it counts from the old value to the new
 * one over speed seconds after delay, raises onStartAnim and onEndAnim around the count, and
 * scales rootScale along moneyLerp's curve.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextPlayerPreferenceTransaction : MonoBehaviour
{
	public bool increment=true;

	public float speed=1;

	int currentVal;
	float t;
	int v;
	public Transform rootScale;
	public ScriptFieldPlayerPreferenceTransaction pref;
	public Text txt;
	int displayedVal;

	public float delay=0;

	public event Action<int,int> onStartAnim=delegate(int i, int j) {
		};
	public event Action onEndAnim=delegate {
		};

	public TranslatedString toreplace;

	public bool debug;

	public Lerp moneyLerp;

	void Awake()
	{
		if(txt==null)
		{
			txt=GetComponent<Text>();
		}
		set (pref.f.val);
		currentVal=pref.f.val;
		v=currentVal;
		t=Time.time-1000;
		if(!increment)	{
			pref.f.onchange+=set;
		}else{
			pref.f.onchange+=changed;
		}
		
	}

	void changed (int v2)
	{
		if(debug)
		Debug.Log("currentVal="+currentVal+" v="+v+" v2="+v2+" "+(Time.time-t-delay>speed));
		// If the previous count has finished, the new one starts from the old target; if it is
		// still running, it starts from the number on screen so the display does not jump back.
		if(Time.time-t-delay>speed)
		{

			v=currentVal;
			currentVal=v2;
		}else{

			v=displayedVal;
			currentVal=v2;
		}
		t=Time.time;
		LateUpdate();
	}
	
	public void OnDestroy()
	{
		if(Application.isPlaying){
			if(!increment)	{
				pref.f.onchange-=set;
			}else{
				pref.f.onchange-=changed;
			}
		}
	}

	public void ClearSum()
	{
		// With start and target equal, the lerp yields currentVal whatever the progress, so the
		// count is skipped.
		v=currentVal;
		t = 0;
		LateUpdate();
	}

	void set (int v)
	{
		displayedVal = v;
		set (v + "");
	}
	
	void set (string v)
	{
		if(string.IsNullOrEmpty(toreplace.key))
		{
			txt.text = v;
		}else{
			txt.text = toreplace.str.Replace("%1$d",v);
		}
	}

	bool started;
	
	void LateUpdate ()
	{
		if(increment && Application.isPlaying)
		{
			// With speed 1 and delay 0.5, a change at time 10 shows the old value until 10.5, the
			// halfway value at 11 and the target from 11.5.
			float l=(Time.time-t-delay)/speed;
			if (l>0 && l<1 && !started && txt.gameObject.activeInHierarchy) {
				started=true;
				onStartAnim(currentVal,v);
			}
			if(l>1 && started){
				started=false;
				onEndAnim();
			}
			l=Mathf.Clamp01(l);
			int cv=(int)Mathf.Lerp(v,currentVal,l);
			if(cv<currentVal){
				set (cv);
			}else if(cv>currentVal){
				set (cv);
			}else{

				set (cv);
			}
			if(rootScale!=null){
				rootScale.localScale=Vector3.one*moneyLerp.curve.Evaluate(l);
			}
		}
	}
}
