/*
 * Loops this transform's X and Y scale through two curves over _duration, each mapped to its own
 * min-max range and Z left as it is. It uses the PapierAMusique Normal clock when that exists,
 * otherwise Unity's frame time.
 */
using UnityEngine;

public class ScaleAnim : MonoBehaviour 
{
	#region FIELD
	[SerializeField] private float _duration;
	[SerializeField] private Vector2 _minMax_X;
	[SerializeField] private AnimationCurve _curveX;
	[SerializeField] private Vector2 _minMax_Y;
	[SerializeField] private AnimationCurve _curveY;
	private float _currentTime = 0;
	#endregion

	#region UNITY CALLBACKS
	private void OnEnable ()
	{
		// _currentTime isn't reset here, so re-enabling the component resumes the cycle where it
		// stopped.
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

	private void Refresh ()
	{
		var x01 = _currentTime / _duration;
		var xc = _curveX.Evaluate(x01);
		var sx = Mathf.LerpUnclamped(_minMax_X.x , _minMax_X.y , xc);
		var yc = _curveY.Evaluate(x01);
		var sy = Mathf.LerpUnclamped(_minMax_Y.x , _minMax_Y.y , yc);
		transform.localScale = new Vector3(sx , sy , transform.localScale.z);
	}
	#endregion
}
