/*
 * Asset describing a random particle effect: a duration, a clock mode, and bursts placed at
 * normalized times, each emitting a random number of particles around a center.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RandomParticleInfo : ScriptableObject
{
	#region FIELD
	public string name;
	public float duration;
	public PapierAMusique.Mode mode;
	public Burst[] bursts = new Burst[0];
	/// <summary>
	/// Private and not serialized, so sorting happens once per loaded instance; bursts edited after
	/// the first Init are not sorted again.
	/// </summary>
	private bool _sorted = false;
	#endregion

	#region PUBLIC METHOD
	public void Init ()
	{
		if (_sorted)
			return;

		_sorted = true;

		// Array.Sort isn't stable, so bursts with equal times may come out in either order.
		Array.Sort(bursts , (a , b) => 
		{
			return a.time.CompareTo(b.time);
		});
	}

	public void Preload (Particule particule)
	{
		Init();

		for (int i = 0; i < bursts.Length; i++)
			bursts[i].particles.Preload(particule);
	}
	#endregion

	#region NESTED CLASS
	[Serializable]
	public struct Burst 
	{
		public bool disable;
		public EmitParticles particles;
		public int minCount;
		public int maxCount;
		public Vector2 minMaxScale;
		public Vector2 minMaxSpeed;
		public bool extrimities;
		[Range(0 , 1)]public float radiusRatio;
		[Range(0 , 1)]public float time;

		public AnimationCurve globalScale;

		public void Play (Particule particule , Vector2 center , float radius)
		{
			// The int overload of Random.Range excludes its maximum, hence the +1: min 1 and max 3
			// yield 1 to 3.
			var count = UnityEngine.Random.Range(minCount , maxCount + 1);
			
			for (int j = 0; j < count; j++)
			{
				var scale = UnityEngine.Random.Range(minMaxScale.x , minMaxScale.y);
				// The speed is the reciprocal of a value drawn from minMaxSpeed: a draw of 2 gives
				// 0.5.
				var speed = 1 / UnityEngine.Random.Range(minMaxSpeed.x , minMaxSpeed.y);
				var shootStart = ShootInCircle(center , radius , extrimities , j, count);
			    particles.ScaledEmit(particule , shootStart , speed , scale , globalScale , 0);
			}
		}

		/// <summary>
		/// With extrimities set, the particles sit evenly spaced on the circle's edge; otherwise
		/// each sits at a random distance up to radius.
		/// </summary>
		private static Vector2 ShootInCircle (Vector2 center , float radius , bool extrimities , int index , int count)
		{
			if (!extrimities)
				return RandomInCircle(center , radius);

			var angle = index * 2 * Mathf.PI / count;
			var x = center.x + radius * Mathf.Cos(angle);
			var y = center.y + radius * Mathf.Sin(angle);
			return new Vector2(x , y);
		}

		private static Vector2 RandomInCircle (Vector2 center , float radius)
		{
			var angle = 2 * Mathf.PI * UnityEngine.Random.value;
			var t = UnityEngine.Random.value * radius;
			var x = center.x + t * Mathf.Cos(angle);
			var y = center.y + t * Mathf.Sin(angle);
			return new Vector2(x , y);
		}
	}
	#endregion
}
