/*
 * Flipbook animation that swaps the render buffer of a particle's render info according to
 * normalized time. Each sprite owns a cached render buffer built from its sprite, pivot and size
 * ratio, rebuilt only when the cached sprite differs. Sprites are spaced time01PerSprite apart,
 * optionally wrapping when looping.
 */
using UnityEngine;
using System;

namespace CustomParticle
{
    [Serializable]
    public class CSpriteAnim : CAnimData
    {
        [Serializable]
        public class InternalData
        {
            [Serializable]
            public class TimedSprite
            {
                public Sprite sprite;
                public Vector2 pivot = new Vector2(0.5f, 0.5f);
                public Vector2 sizeRatio = new Vector2(0.1f, 0.1f);
                /// <summary>
                /// The buffer is runtime-only and is built lazily by CheckBufferForInit on first
                /// display.
                /// </summary>
                [NonSerialized]
                public CRenderBuffer renderBuffer = new CRenderBuffer();

                /// <summary>
                /// Comparing the buffered sprite avoids recomputing UVs every frame. The buffer is
                /// rebuilt only the first time, or after the sprite field changes.
                /// </summary>
                public void CheckBufferForInit(RendererInfos infos)
                {
                    if (renderBuffer.sprite != sprite)
                    {
                        renderBuffer.BufferUvInfos(sprite, pivot, sizeRatio, infos);
                    }
                }
            }

            public bool loop;
            public float time01PerSprite = .1f;
            public TimedSprite[] sprites = new TimedSprite[0];
        }

        [SerializeField]
        private InternalData _data;

        public override void Actualize(CTransform transform, DefaultRenderInfo renderInfo, RendererInfos rendererInfos, CKinematicBody body, float t01, float dt)
        {
            // Nodes without a render have no render info, so there is nothing to swap.
            if (renderInfo == null)
                return;

            if (_data.loop)
            {
                // Wraps t01 into one cycle. For example, time01PerSprite 0.1 with 4 sprites gives
                // a cycle of 0.4, so t01 0.55 becomes 0.15 and selects sprite 1.
                t01 = t01 % (_data.time01PerSprite * _data.sprites.Length);
            }

            // Scanning from the last index picks the highest sprite whose start time has been
            // reached. Without looping, once t01 passes the last start the last sprite stays
            // shown. With an empty array no buffer is assigned.
            for (int i = _data.sprites.Length - 1; i >= 0; i--)
            {
                if (i * _data.time01PerSprite <= t01)
                {
                    _data.sprites[i].CheckBufferForInit(rendererInfos);
                    renderInfo.renderBuffer = _data.sprites[i].renderBuffer;
                    break;
                }
            }
        }
    }
}
