/*
 * Shows a translated or overridden template in a Text, with placeholder_int replaced by an int
 * preference and placeholder_string by a string preference. In increment mode an int change is not
 * shown at once. Instead, LateUpdate counts the displayed number from the old value to the new
 * one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextPlayerPreference : MonoBehaviour
{
	public bool increment=true;

	string mstring
	{
		get
		{
			if(pref_string.f==null)return string.Empty;
			return pref_string.f.Get();
		}
	}

	int mint
	{
		get
		{
			if(pref_int.f==null)return 0;
			return pref_int.f.Get();
		}
	}

	public string placeholder_int="%1$d";
	public string placeholder_string="%1$s";

	public ScriptFieldIntObservable pref_int;
	public ScriptFieldStringObservable pref_string;
	
	int currentVal;
	float t;
	int v;
	public Text txt;

	public bool override_string;
	public string override_string_content;
	public TranslatedString toreplace;

	void Awake()
	{
		if(txt==null)
		{
			txt=GetComponent<Text>();
		}
		set (mstring,mint);
		currentVal=mint;
		v=currentVal;
		// Puts the last change far in the past so the first LateUpdate shows currentVal without
		// counting.
		t=Time.time-1000;
		if(pref_int.f!=null)
		{
			if(!increment)	{
				pref_int.f.addObserver(set);
			}else{
				pref_int.f.addObserver((int v2) => {
					// Counting starts half a second after the change and lasts one second: going
					// from 10 to 20, the text reads 15 one second after the change.
					t=Time.time+0.5f;
					v=currentVal;
					currentVal=v2;
				});
			}
		}
		if(pref_string.f!=null)
		
			pref_string.f.addObserver(set);
		
	}
	void OnDestroy()
	{
		if(pref_int.f!=null)
			pref_int.f.removeObserver(set);
			
		if(pref_string.f!=null)
			pref_string.f.removeObserver(set);
		
	}
	
	void set (int a)
	{
		set (mstring,a);
	}
	
	void set (string a)
	{
		set (mstring,mint);
	}
	public string str {
		get {
			if(override_string)
				return override_string_content;
			return toreplace.str;
		}
	}
	void set (string s2,int d)
	{
		var s=str;
		if(s.Contains(placeholder_int))
		{
			s=s.Replace(placeholder_int,"" + d);
		}
		if(s.Contains(placeholder_string))
		{
			s=s.Replace(placeholder_string,s2);
		}
		txt.text = s;
	}
	
	
	void LateUpdate ()
	{
		if(increment && Application.isPlaying)
		{
			float l=Mathf.Clamp01(Time.time-t);
			set ((int)Mathf.Lerp(v,currentVal,l));
		}
	}
}
