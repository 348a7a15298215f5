/*
 * Pulses the alpha of the attached graphic without end. A looping timer over _duration samples
 * _curve, and the result picks an alpha between _range.x and _range.y. Time comes from the
 * PapierAMusique Normal clock when it exists, otherwise from Unity's frame time.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MaskableGraphic))]
class BlinkAlphaAnim : MonoBehaviour 
{
	#region PROPERTY
	private MaskableGraphic maskable 
	{
		get 
		{
			if (__maskable == null)
				__maskable = GetComponent<MaskableGraphic>();
			return __maskable;
		}
	}

	private MaskableGraphic __maskable;
	#endregion

	#region FIELD
	[SerializeField] private float _duration;
	[SerializeField] private AnimationCurve _curve = default(AnimationCurve);
	[SerializeField] private Vector2 _range = default(Vector2);
	[SerializeField] private bool _valueInAbsolute = false;
	private float _currentTime = 0;
	#endregion

	#region UNITY CALLBACKS
	private void OnEnable ()
	{
		_currentTime = 0;
		Refresh();
	}

	private void Update () 
	{
		float dt;
		var pam = PapierAMusique.I(PapierAMusique.Mode.Normal);
		if (pam == null)
			 dt = Time.deltaTime;
		else
			dt = pam.deltaTime;

		_currentTime += dt;
		if (_currentTime > _duration)
			_currentTime -= _duration;

		Refresh();
	}
	#endregion

	#region PUBLIC METHOD
	private void Refresh ()
	{
		float time01 = _currentTime / _duration;
		float value = _curve.Evaluate(time01);
		if (_valueInAbsolute)
			value = Mathf.Abs(value);
		// Example: range (0.2, 1) with a curve value of 0.5 gives alpha 0.6; with _valueInAbsolute
		// set, -0.5 also gives 0.6.
		float alpha = Mathf.LerpUnclamped(_range.x , _range.y , value);
		var color = maskable.color;
		color.a = alpha;
		maskable.color = color;
	}
	#endregion
}
