/*
 * Value type holding a 2D segment from A to B, with its forward and reverse deltas and its
 * Euclidean length.
 */
using UnityEngine;

namespace CustomTools {
	public struct Segment{
		public Vector2 A;
		public Vector2 B;
		public Segment(Segment segment){
			this.A = segment.A;
			this.B = segment.B;
		}
		public Segment(Vector2 a, Vector2 b){
			this.A = a; this.B = b;
		}
		/// <summary>
		/// `negativeDelta` is A − B, while `delta` and `Direction` both give B − A.
		/// </summary>
		public Vector2 negativeDelta{get{return new Vector2(this.A.x-this.B.x,this.A.y-this.B.y);}}
		public Vector2 delta{get{return new Vector2(this.B.x-this.A.x,this.B.y-this.A.y);}}
		
		/// <summary>
		/// For A = (0,0) and B = (3,4), the length is sqrt(9 + 16) = 5.
		/// </summary>
		public float Length(){
			float u=this.delta.x,v=this.delta.y;
			return Mathf.Sqrt(u*u+v*v);
		}
		
		public Vector2 Direction{get{return B - A;}}
	}
}
