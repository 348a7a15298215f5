using UnityEngine;
using UnityEngine.UI;

public class SliderPlayerPref : MonoBehaviour
{
	public ScriptFieldPlayerPreferenceFloat preference;
	
	void Start ()
	{
		Slider slider = GetComponent<Slider> ();
		slider.value=preference.f.val;
		preference.f.onchange+=delegate(float f) {
			slider.value=f;
		};

		slider.onValueChanged.AddListener (sliderChanged);
	}

	public void sliderChanged(float f)
	{
		if(f!=preference.f.val)
		{
			preference.f.val=f;
		}
	}
}
