/*
 * Edit-mode check that recomputes Result on every Update by blending curves A and B through
 * EmitParticles.Blend.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TestBlendCurve : MonoBehaviour {
	public AnimationCurve A,B,Result;
	public int Sampling = 15;
	public float Weight = 0.1f;
	public void Update() {
		Result = EmitParticles.Blend(A,B,Sampling,Weight);
	}
}
