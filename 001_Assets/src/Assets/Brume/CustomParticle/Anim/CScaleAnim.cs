/*
 * Sets a particle's local scale from two curves, one per axis, each remapping the normalized time
 * between a start and an end scale.
 */
using System;
using UnityEngine;

namespace CustomParticle
{
    public class CScaleAnim : CAnimData
    {
        [Serializable]
        public class InternalData
        {
            public AnimationCurve xCurve;
            public AnimationCurve yCurve;
            public Vector2 startScale = Vector2.one;
            public Vector2 endScale = Vector2.one;
        }

        [SerializeField]
        private InternalData _data;
        
        public override void Actualize(CTransform transform, DefaultRenderInfo renderInfo, RendererInfos rendererInfos, CKinematicBody body, float t01, float dt)
        {
            float xValue = _data.xCurve.Evaluate(t01);
            float yValue = _data.yCurve.Evaluate(t01);

            // The axes are independent. For example, startScale (1,1), endScale (3,2) and curve
            // values (0.5, 2) give x 2 and y 3, since the unclamped lerp extrapolates past the
            // end.
            float x = Mathf.LerpUnclamped(_data.startScale.x, _data.endScale.x, xValue);
            float y = Mathf.LerpUnclamped(_data.startScale.y, _data.endScale.y, yValue);

            transform.scale.x = x;
            transform.scale.y = y;
        }
    }
}
