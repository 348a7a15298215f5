/*
 * Inspector-editable description of a rescue wave: speeds and a speed curve, an offset, a path
 * curve and a circling curve, a rotation speed, the bullet sprite to draw, wave timing and catch
 * parameters. It exposes these through IRescueTarget and the EnnemyWaveRoot overrides. Collect
 * adds the curves it references to shared lists. Write emits a type byte of 3, followed by the
 * fields in the order RescueTargetFlat reads them back.
 */
using System.Collections.Generic;
using UnityEngine;

public class RescueTarget : EnnemyWaveRoot, IRescueTarget
{
	[SerializeField]
	private string _bulletName;

	[SerializeField]
	private int _spriteIndex;

	[SerializeField]
	private AnimationCurve _speedCurve;

	[Header("Speed")]
	[SerializeField]
	private float _baseSpeed = 0.1f;

	[SerializeField]
	private float _targetSpeed = 0.1f;

	[SerializeField]
	private float _curveDuration = 1.0f;


	[Header("Movement")]
	[SerializeField]
	private Vector2 _offset;

	[SerializeField]
	private WaveCurve _curve;

	[SerializeField]
	private WaveCurve _circleCurve;

	[SerializeField]
	private float _circleSpeed;

	[SerializeField]
	private float _circleRadius;

	[SerializeField]
	private float _circleOffset;

	[SerializeField]
	private int _tickToWaitAfter;

	[SerializeField]
	private float	_speedRotation = 1.0f;

	[Header("Wave Params")]
	[SerializeField]
	private int _duration = 12;

	/// <summary>
	/// Spawns no enemies itself, and the wait before the next wave equals the wave's duration.
	/// </summary>
	public override int howManySpawn { get { return 0; } }
	public override int duration { get { return _duration; } }

	public override int ntickToWait { get { return _duration; } }
	public override int ntickToWaitAfter {  get { return _tickToWaitAfter; } }

	public float baseSpeed { get { return _baseSpeed; } }
	public float targetSpeed { get { return _targetSpeed; } }
	public AnimationCurve speedCurve { get { return _speedCurve; } }
	public float curveDuration { get { return _curveDuration; } }

	public Vector2 offset {  get { return _offset; } }


	public IWaveCurve curve { get { return _curve; } }
	public IWaveCurve circleCurve { get { return _circleCurve; } }

	public float circleSpeed { get { return _circleSpeed; } }
	public float circleRadius {  get { return _circleRadius; } }
	public float circleOffset {  get { return _circleOffset; } }

	public float speedRotation { get { return _speedRotation; } }


	public Bullets bullets
	{
		get
		{
			// Searched by name in the scene every time the property is read. Returns null when no
			// object, or no Bullets component on it, matches.
			GameObject go = GameObject.Find(_bulletName);
			if (go == null)
			{
				return null;
			}
			return go.GetComponent<Bullets>();
		}
	}

	public BulletSprite bulletSprite
	{
		get
		{
			// Returns null for a missing Bullets, a missing sprite array, or an index outside 0 to
			// length minus one; for example, index 3 with three sprites gives null.
			if (bullets == null || bullets.s == null
				|| bullets.s.Length <= _spriteIndex
				|| _spriteIndex < 0)
			{
				return null;
			}
			return bullets.s[_spriteIndex];
		}
	}
	public int spriteIndex { get { return _spriteIndex; } set { _spriteIndex = value; } }
	public string bulletName { get { return _bulletName; } set { _bulletName = value; } }



	[Header("Infos")]
	[SerializeField]
	private float _catchDuration = 1.0f;
	[SerializeField]
	private float _decrementSpeed = 1.0f;

	public float catchDuration { get { return _catchDuration; } }
	public float decrementSpeed { get { return _decrementSpeed; } }



	public override void Collect(
			List<BulletWeaponMultiSeq> allweaponsMSeq,
			List<DirectionCurve> all_dcurves,
			List<WaveCurve> all_curves,
			List<AnimationCurve> all_Animationcurves,
			List<BonusItem> allScriptables,
			List<BulletWeaponScriptableROOT> allWeapons,
			List<EnnemyParam> allEnnemis,
			List<EnnemyWaveRoot> allWaves
		)
	{
		// Adds the two WaveCurve fields to all_curves and the speed curve to all_Animationcurves.
		// Write hands lists of the same kinds to WriteTab for these same fields.
		SerialisationTools.Collect(_curve, all_curves);
		SerialisationTools.Collect(_circleCurve, all_curves);
		SerialisationTools.Collect(_speedCurve, all_Animationcurves);
	}

	public override void MarkActiveEnnemies(bool[] buffer)
	{
	}

	public override void Preload()
	{
	}

	public override void Write(
		WimpNet.NetStream stream,
		List<BulletWeaponMultiSeq> allweaponsMSeq,
		List<DirectionCurve> all_dcurves,
		List<WaveCurve> all_curves,
		List<AnimationCurve> all_Animationcurves,
		List<EnnemyParam> all_ennemis,
		List<BonusItem> all_scriptables,
		List<BulletWeaponScriptableROOT> all_weapons
		)
	{
		// Tag byte 3 comes before the payload. RescueTargetFlat's constructor does not read it and
		// starts at baseSpeed.
		stream.WriteByte(3);

		stream.WriteFloat(baseSpeed);
		stream.WriteFloat(targetSpeed);
		// Field order here must match RescueTargetFlat's constructor read for read. Inserting or
		// moving a write shifts every later value.
		SerialisationTools.WriteTab(stream, all_Animationcurves, _speedCurve);
		stream.WriteFloat(_curveDuration);

		stream.WriteFloat(_offset.x);
		stream.WriteFloat(_offset.y);

		SerialisationTools.WriteTab(stream, all_curves, _curve);
		SerialisationTools.WriteTab(stream, all_curves, _circleCurve);
		stream.WriteFloat(_circleSpeed);
		stream.WriteFloat(_circleRadius);
		stream.WriteFloat(_circleOffset);
		stream.WriteFloat(_speedRotation);
		// Only the sprite index is stored. _bulletName is never written, so the flat form carries
		// no bullet name.
		stream.WriteInt(_spriteIndex);

		stream.WriteInt(_duration);
		stream.WriteInt(_tickToWaitAfter);

		stream.WriteFloat(_catchDuration);
		stream.WriteFloat(_decrementSpeed);
	}
}
