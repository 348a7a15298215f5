/*
 * Binds a Slider both ways to a float preference: preference changes move the slider, and slider
 * moves write the preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderPlayerPref : MonoBehaviour
{
	public ScriptFieldPlayerPreferenceFloat preference;
	Slider slider;
	
	void Start ()
	{
		slider = GetComponent<Slider> ();
		slider.value=preference.f.val;
		preference.f.onchange+=prefChanged;

		slider.onValueChanged.AddListener (sliderChanged);
	}

	private void prefChanged(float f)
	{
		slider.value=f;
	}

	void OnDestroy ()
	{
		preference.f.onchange-=prefChanged;
	}

	public void sliderChanged(float f)
	{
		// Skips the write when the change came from prefChanged, which stops the update from
		// looping back.
		if(f!=preference.f.val)
		{
			preference.f.val=f;
		}
	}
}
