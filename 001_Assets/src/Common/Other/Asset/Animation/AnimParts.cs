/*
 * Drives a three-phase animation over a set of UI image targets: an apparition, a sequence of idle
 * animations that can loop, and a disappearance. StartAnim resets the targets and starts the
 * apparition. Each frame, Update samples the current AnimInfo against the PapierAMusique
 * Normal-mode clock and pushes size, alpha and angle to every Target. When a phase finishes, the
 * next one starts from the end values of the one before, so transitions don't jump. Stop switches
 * to the disappearance; once that finishes, the object deactivates and the end callback fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AnimParts : MonoBehaviour 
{
	#region FIELD
	/// <summary>
	/// Side length that StartAnim gives every target's sizeDelta before the apparition starts.
	/// </summary>
	[SerializeField][Header("Infos")] private float _size = 150;
	[SerializeField] private Target[] _targets = new Target[0];

	//Anim
	[SerializeField][Header("Anims")] private Vector2 _startSize = default(Vector2);
	/// <summary>
	/// Together with _startSize, these are the values the apparition starts from; later phases
	/// start from the end values of the phase before them instead.
	/// </summary>
	[SerializeField] private float _startAlpha = 0;
	[SerializeField] private float _startAngle = 0;
	[SerializeField] private AnimInfo _apparition = default(AnimInfo);
	/// <summary>
	/// When set, the idle list restarts at index 0 after its last entry; otherwise the object
	/// deactivates once the last idle phase finishes.
	/// </summary>
	[SerializeField] private bool _loop = false;
	[SerializeField] private AnimInfo[] _idle;
	[SerializeField] private AnimInfo _disapear = default(AnimInfo);
	/// <summary>
	/// Multiplier from StartAnim, applied to the sampled size of every phase.
	/// </summary>
	private float _scale = 1;

	/// <summary>
	/// -1 during the apparition, then an index into _idle; an index past the end of _idle means no
	/// phase is running.
	/// </summary>
	private int _animIndex;
	/// <summary>
	/// Set by Stop; makes GetCurrent return _disapear whatever the index is.
	/// </summary>
	private bool _ending = false;
	private float _apparitionSpeed;
	private Action _onEndApparition;
	private Action _onEnd;
	#endregion

	#region PROPERTY
	/// <summary>
	/// The choice rests on _animIndex alone, so _apparitionSpeed also applies to a disappearance
	/// started while the apparition was still running.
	/// </summary>
	private float speed {get {return _animIndex == -1 ? _apparitionSpeed : 1;}}
	#endregion

	#region ACCESSOR
	public float apparitionDuration {get {return _apparition.duration;}}
	public bool ending {get {return _ending;}}

	private RectTransform _rect = null;
	public RectTransform rect 
	{
		get 
		{
			if (!_rect)
				_rect = GetComponent<RectTransform>();

			return _rect;
		}
	}
	#endregion

	#region PUBLIC METHOD
	/// <summary>
	/// While a phase runs, the next sampled frame overwrites the alpha of c, so only its RGB lasts.
	/// </summary>
	public void SetColor (Color c)
	{
		for (int i = 0; i < _targets.Length; i++)
			_targets[i].Image.color = c;
	}

	public void SetColor (Color c , int index)
	{
		_targets[index].Image.color = c;
	}

	public void SetActiveTarget (bool active)
	{
		for (int i = 0; i < _targets.Length; i++)
			_targets[i].Image.gameObject.SetActive(active);
	}

	public void StartAnim (Action onEndApparition = null , float scale = 1 , float apparitionSpeed = 1)
	{
		_scale = scale;
		_apparitionSpeed = apparitionSpeed;
		_ending = false;
		gameObject.SetActive(true);
		_onEndApparition = onEndApparition;

		for (int i = 0; i < _targets.Length; i++)
			_targets[i].Rect.sizeDelta = Vector2.one * _size;

		// -1 makes GetCurrent pick the apparition, and makes GetNext fire onEndApparition when the
		// apparition ends.
		_animIndex = -1;	
		
		var t = PapierAMusique.I(PapierAMusique.Mode.Normal).time;
		_apparition.Start(t , _startSize , _startAlpha , _startAngle);
		// Applies the first sample at once, so the targets don't show old values until the next
		// Update.
		Actualize();
	}

	public void Stop (Action onEnd = null)
	{
		_onEnd = onEnd;
		var t = PapierAMusique.I(PapierAMusique.Mode.Normal).time;
		// Read before _ending is set, because afterwards GetCurrent would return _disapear itself.
		var current = GetCurrent();
		_ending = true;
		if (current == null)
		{
			if (_onEnd != null)
				_onEnd();
			return;
		}
		// The disappearance starts from the running phase's end values, not from its current
		// sample, so an interrupted phase snaps to its targets first.
		_disapear.Start(t , current);
	}
	#endregion

	#region PRIVATE METHOD
	private void Update () 
	{
		Actualize();
	}

	private void Actualize ()
	{
		var t = PapierAMusique.I(PapierAMusique.Mode.Normal).time;
		var current = GetCurrent();
		if (current != null)
			Anim(current , t);
	}

	private void Anim (AnimInfo anim , float t)
	{
		bool finished;
		// finished turns true only once the ratio passes 1. In that same frame the object either
		// ends (disappearance) or starts the next phase at time t.
		var progress = anim.GetProgress(t , out finished , _scale , speed);

		for (int i = 0; i < _targets.Length; i++)
			_targets[i].Set(progress);

		if (finished)
		{
			if (_ending)
			{
				gameObject.SetActive(false);

				if (_onEnd != null)
					_onEnd();
				return;
			} 

			var next = GetNext();
			if (next != null)
				next.Start(t , anim);
			else
				gameObject.SetActive(false);
		}
	}

	private AnimInfo GetCurrent ()
	{
		if (_ending)
			return _disapear;

		if (_animIndex < 0)
			return _apparition;

		if (_animIndex >= _idle.Length)
			return null;

		return _idle[_animIndex];
	}

	/// <summary>
	/// Advances to the next phase. With _loop set and an empty _idle, the index wraps to 0, which
	/// is still past the end, so GetCurrent returns null and Anim deactivates the object.
	/// </summary>
	private AnimInfo GetNext ()
	{
		if (_animIndex < 0 && _onEndApparition != null)
			_onEndApparition();

		_animIndex++;
		if (_loop && _animIndex >= _idle.Length)
			_animIndex = 0;

		return GetCurrent();
	}
	#endregion

	#region NESTED CLASS
	/// <summary>
	/// One animation phase: a duration plus per-channel curves that map normalized time to a blend
	/// between the start values and the target values.
	/// </summary>
	[Serializable]
	public class AnimInfo
	{
		public float duration;
		[Header("Scale")][SerializeField] private bool _useScaleInsteadOfSizeDelta = false;
		[SerializeField] private Vector2 targetSize;
		[SerializeField] private AnimationCurve _apparitionXCurve01;
		[SerializeField] private AnimationCurve _apparitionYCurve01;

		[Header("Fade")][SerializeField] private float targetAlpha;
		[SerializeField] private AnimationCurve _apparitionAlphaCurve01;

		[Header("Rotate")][SerializeField] private float _targetAngle = 0;
		[SerializeField] private AnimationCurve _rotation01;

		private Vector2 _startSize;
		private float _startAlpha;
		private float _startTime;
		private float _startAngle;

		public void Start (float startTime , AnimInfo anim)
		{
			_startTime = startTime;
			var ending = anim.GetEnding();
			_startSize = ending.size;
			_startAlpha = ending.alpha;
			_startAngle = ending.angle;
		}

		public void Start (float startTime , Vector2 startSize , float startAlpha , float startAngle)
		{
			_startTime = startTime;
			_startSize = startSize;
			_startAlpha = startAlpha;
			_startAngle = startAngle;
		}

		public AnimProgress GetProgress (float currentTime , out bool finished , float scale , float speed)
		{	
			AnimProgress progress = new AnimProgress();

			var elasped = (currentTime - _startTime) * speed;
			// Example: duration 0.5, speed 2 and 0.3 s on the clock give elapsed 0.6 and ratio
			// 1.2, which is clamped to 1 with finished set. A ratio of exactly 1 stays unfinished
			// for one more frame.
			var ratio01 = elasped / duration;
			//Patch
			if (ratio01 > 1)
			{
				ratio01 = 1;
				finished = true;
			}
			else
				finished = false;

			//Size
			var scaleRatio = _apparitionXCurve01.Evaluate(ratio01);
			// LerpUnclamped lets curve values above 1 overshoot: a curve value of 1.2 from 100 to
			// 200 gives 220, before scale is applied.
			var currentXSize = Mathf.LerpUnclamped(_startSize.x , targetSize.x , scaleRatio);
			progress.size.x = currentXSize * scale;

			var scaleRatioY = _apparitionYCurve01.Evaluate(ratio01);
			var currentYSize = Mathf.LerpUnclamped(_startSize.y , targetSize.y , scaleRatioY);
			progress.size.y = currentYSize * scale;

			//Alpha
			var alphaRatio = _apparitionAlphaCurve01.Evaluate(ratio01);
			var currentAlpha = Mathf.LerpUnclamped (_startAlpha , targetAlpha , alphaRatio);
			progress.alpha = currentAlpha;

			//Rotate
			var rotationRatio = _rotation01.Evaluate(ratio01);
			// LerpAngle goes the short way: from 350 to 10 it turns 20 degrees through 360.
			var currentRotation = Mathf.LerpAngle (_startAngle , _targetAngle , rotationRatio);
			progress.angle = currentRotation;

			//useScale
			progress.useScaleInsteadOfSizeDelta = _useScaleInsteadOfSizeDelta;

			return progress;
		}

		/// <summary>
		/// Sizes here carry no scale factor. That matches the unscaled start values GetProgress
		/// lerps from before it multiplies by scale.
		/// </summary>
		private AnimProgress GetEnding ()
		{
			var x = Mathf.LerpUnclamped(_startSize.x , targetSize.x , 1);
			var y = Mathf.LerpUnclamped(_startSize.y , targetSize.y , 1);
			var alpha = Mathf.LerpUnclamped(_startAlpha , targetAlpha , 1);
			var angle = Mathf.LerpAngle (_startAngle , _targetAngle , 1);
			return new AnimProgress(new Vector2(x , y) , alpha , angle , _useScaleInsteadOfSizeDelta);
		}
	}	

	/// <summary>
	/// One sampled frame: a size used as sizeDelta or as localScale depending on the flag, an
	/// alpha, and an angle in degrees.
	/// </summary>
	public struct AnimProgress
	{
		public bool useScaleInsteadOfSizeDelta;
		public Vector2 size;
		public float alpha;
		public float angle;

		public AnimProgress (Vector2 size , float alpha , float angle , bool useScaleInsteadOfSizeDelta = false)
		{
			this.size = size;
			this.alpha = alpha;
			this.angle = angle;
			this.useScaleInsteadOfSizeDelta = useScaleInsteadOfSizeDelta;
		}
	}

	[Serializable]
	public class Target 
	{
		public RectTransform Rect;
		public Image Image;
		public bool keepScaleSign = false;
		public float Rotate = 1;

		public void Set (AnimProgress progress)
		{
			if (progress.useScaleInsteadOfSizeDelta)
				SetScale(progress.size);
			else
				SetSize (progress.size);
			SetAlpha(progress.alpha);
			SetRotation(progress.angle);
		}

		/// <summary>
		/// keepScaleSign keeps each axis's current mirroring: with localScale.x at -1, a sampled
		/// 0.5 becomes -0.5. Z scale is left as it is.
		/// </summary>
		public void SetScale (Vector2 scale)
		{
			if (keepScaleSign)
			{
				scale.x = Mathf.Abs(scale.x) * Mathf.Sign(Rect.localScale.x);
				scale.y = Mathf.Abs(scale.y) * Mathf.Sign(Rect.localScale.y);
			}
			Rect.localScale = new Vector3(scale.x , scale.y , Rect.localScale.z);
		}

		public void SetSize (Vector2 size)
		{
			Rect.sizeDelta = size;
		}

		public void SetAlpha (float alpha)
		{
			var c = Image.color;
			c.a = alpha;
			Image.color = c;
		}

		public void SetRotation (float angle)
		{
			// Rotate multiplies the angle, so -1 turns this target the other way. Setting rotation
			// sets the world rotation, so a parent's rotation doesn't add to it.
			Rect.rotation = Quaternion.Euler(0 , 0 , Rotate * angle);
		}
	}
	#endregion
}
