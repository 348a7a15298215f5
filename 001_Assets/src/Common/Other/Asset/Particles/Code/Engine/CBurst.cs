/*
 * Emission settings for one particle burst, stored as an asset: how many particles, over which
 * normalized time window, and where each one starts relative to the emitter. Start offsets are
 * scaled by the renderer's scale, and the Y radius is a ratio of the X radius, so the area
 * particles start in is an ellipse.
 */
using UnityEngine;

namespace CustomParticle 
{
	public class CBurst : ScriptableObject
	{
		#region FIELD
		[SerializeField][Header("Circle Shoot")]private bool _useCircleShoot = false;
		[SerializeField] private bool _extremities = false;
		[SerializeField] private bool _emitFromShell = false;
		[SerializeField] private bool _orientate = false;
		[SerializeField][Header("Standard")][MinMax(0 , 20)] private Vector2 _count = new Vector2(1 , 1);
		[SerializeField] private float _radius = 0;
		[SerializeField] private float _radiusYPerX = 1;
		[SerializeField] private float _duration = 0;
		[MinMax(0 , 1)][SerializeField] private Vector2 _time;
		[SerializeField] private AnimationCurve _curve;
		#endregion

		#region ACCESSOR
		public bool useCircleShoot       { get { return _useCircleShoot; } }
		public bool emitFromShell        { get { return _emitFromShell;  } }
		public bool orientate            { get { return _orientate;      } }

		public float radius   { get { return _radius;   } }
		public float duration { get { return _duration; } }

		public float startTime { get { return _time.x;     } }
		public float endTime   { get { return _time.y;     } }
		/// <summary>
		/// A time window of zero length marks a burst fired at a single instant.
		/// </summary>
		public bool isOneShot  { get { return _time.x == _time.y;} }

		public AnimationCurve curve { get { return _curve; } }
		#endregion

		#region PUBLIC METHOD	
		public int GetCount ()
		{
			// Both bounds are truncated to int, and the upper bound is inclusive: (2, 5) yields 2
			// to 5.
			if (_count.x == _count.y)
				 return (int)_count.x;
			return Random.Range((int)_count.x , (int)_count.y + 1);
		}

		public Vector2 Shoot (int index , int count , RendererInfos infos)
		{
			var r = _radius * infos.scale;	
			var ry = _radiusYPerX * _radius * infos.scale;	

			if (_extremities)
				return ShootInCircle(r , ry , index , count);
			return RandomInCircle(r , ry);
		}

		/// <summary>
		/// Spreads the points evenly around the ellipse: for count 4 the angles are 0, 90, 180 and
		/// 270 degrees.
		/// </summary>
		private static Vector2 ShootInCircle (float radiusX, float radiusY , int index , int count)
		{
			var angle = index * 2 * Mathf.PI / count;
			var x = radiusX * Mathf.Cos(angle);
			var y = radiusY * Mathf.Sin(angle);
			return new Vector2(x , y);
		}

		private static Vector2 RandomInCircle (float radiusX , float radiusY)
		{
			var angle = 2 * Mathf.PI * Random.value;
			// The distance fraction is drawn uniformly, so points gather more densely toward the
			// center than with an area-uniform draw.
			var r = Random.value;
			var x = r * Mathf.Cos(angle) * radiusX;
			var y = r * Mathf.Sin(angle) * radiusY;
			return new Vector2(x , y);
		}
		#endregion
	}
}
