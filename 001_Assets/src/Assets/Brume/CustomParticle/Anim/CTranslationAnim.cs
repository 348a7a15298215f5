/*
 * Places a particle's local position along a path from start to end, using a separate curve per
 * axis. The result is then multiplied by a scale chosen by renderBoard, so coordinates can be
 * authored in world units, in units of camera height, or as fractions of the screen's width and
 * height.
 */
using System;
using UnityEngine;

namespace CustomParticle
{
    public class CTranslationAnim : CAnimData
    {
        [Serializable]
        public class InternalData
        {
            public Vector2 start;
            public Vector2 end;
            public AnimationCurve xCurve;
            public AnimationCurve yCurve;
            public RenderBoard renderBoard;
        }
        
        [SerializeField]
        private InternalData _data;
        
        public override void Actualize(CTransform transform, DefaultRenderInfo renderInfo, RendererInfos rendererInfos, CKinematicBody body, float t01, float dt)
        {
            float xValue = _data.xCurve.Evaluate(t01);
            float yValue = _data.yCurve.Evaluate(t01);

            // For example, start (0,0), end (10,4) and curve values (0.5, 1) give (5, 4) before
            // render scaling.
            float x = Mathf.LerpUnclamped(_data.start.x, _data.end.x, xValue);
            float y = Mathf.LerpUnclamped(_data.start.y, _data.end.y, yValue);

            var renderScale = Vector2.one;
            // rendererInfos.scale is the visible world height and screenScale is (width, height),
            // both from RendererInfos.ComputeGameWindow. With a 17.8 by 10 view in Screen01 mode,
            // x 0.5 becomes about 8.9.
            switch (_data.renderBoard)
            {
                case RenderBoard.Scaled:
                    renderScale = Vector2.one * rendererInfos.scale;
                    break;
                case RenderBoard.Screen01:
                    renderScale = rendererInfos.screenScale;
                    break;
                case RenderBoard.Unscaled:
                    renderScale = Vector2.one;
                    break;
            }

            // Overwrites the whole local position each update, so it replaces whatever the
            // kinematic body or another position writer set earlier.
            transform.position = new Vector2(x * renderScale.x, y * renderScale.y);
        }
    }
}
