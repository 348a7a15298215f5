/*
 * Holds a sprite's atlas UVs and its four quad corners measured from a pivot. BufferUvInfos
 * computes both from the sprite, and it must run with a non-null sprite before ApplyUvs copies the
 * corners into a caller's buffer. The UV properties are read when quads are filled. Corner indices
 * 0 to 3 are 00, 01, 11 and 10, that is bottom-left, top-left, top-right and bottom-right.
 */
using UnityEngine;
using System;
using UnityEngine.Sprites;

namespace CustomParticle
{
    public class CRenderBuffer
    {
        #region fields

        [NonSerialized]
        private Vector2[] _pts;

        [NonSerialized]
        private Sprite _sprite;

        /// <summary>
        /// Until a sprite is buffered, the UVs cover the whole texture.
        /// </summary>
        [NonSerialized]
        private Vector2 _uv00 = new Vector2(0, 0);

        [NonSerialized]
        private Vector2 _uv01 = new Vector2(0, 1);

        [NonSerialized]
        private Vector2 _uv11 = new Vector2(1, 1);

        [NonSerialized]
        private Vector2 _uv10 = new Vector2(1, 0);

        #endregion

        #region PROPERTY
        public Vector2 uv00
        {
            get
            {
                return _uv00;
            }
        }
        public Vector2 uv01
        {
            get
            {
                return _uv01;
            }
        }
        public Vector2 uv11
        {
            get
            {
                return _uv11;
            }
        }
        public Vector2 uv10
        {
            get
            {
                return _uv10;
            }
        }
        private Vector2 pt00
        {
            get
            {
                return _pts[0];
            }
            set
            {
                _pts[0] = value;
            }
        }
        private Vector2 pt01
        {
            get
            {
                return _pts[1];
            }
            set
            {
                _pts[1] = value;
            }
        }
        private Vector2 pt11
        {
            get
            {
                return _pts[2];
            }
            set
            {
                _pts[2] = value;
            }
        }
        private Vector2 pt10
        {
            get
            {
                return _pts[3];
            }
            set
            {
                _pts[3] = value;
            }
        }
        public Sprite sprite
        {
            get
            {
                return _sprite;
            }
        }
        #endregion

        #region FUNCTIONS

        /// <summary>
        /// Buffers the UV info.
        /// </summary>
        /// <param name="sprite">Sprite.</param>
        /// <param name="pivot">Pivot.</param>
        /// <param name="sizeRatio">Size ratio.</param>
        public void BufferUvInfos(Sprite sprite, Vector2 pivot, Vector2 sizeRatio, RendererInfos infos)
        {
            this._sprite = sprite;
            // A null sprite returns here and leaves the earlier UVs and corners in place; on a new
            // buffer the corner array is still null.
            if (sprite == null) return;

            // The outer UV is the sprite's rect in the texture and gives the four UVs. The corners
            // below use the inner UV rect as their 0..1 reference.
            Vector4 outerUV = DataUtility.GetOuterUV(sprite);
            Vector4 innerUV = DataUtility.GetInnerUV(sprite);
            _uv00 = new Vector2(outerUV.x, outerUV.y);
            _uv01 = new Vector2(outerUV.x, outerUV.w);
            _uv11 = new Vector2(outerUV.z, outerUV.w);
            _uv10 = new Vector2(outerUV.z, outerUV.y);

            // Corners are expressed relative to the inner rect: with no border, inner equals outer
            // and left, bottom, right and top come out as 0, 0, 1 and 1.
            float width = innerUV.z - innerUV.x;
            float height = innerUV.w - innerUV.y;
            float leftPixels = outerUV.x - innerUV.x;
            float bottomPixels = outerUV.y - innerUV.y;
            float rightPixels = width - (innerUV.z - outerUV.z);
            float topPixels = height - (innerUV.w - outerUV.w);

            float left = leftPixels / width;
            float bottom = bottomPixels / height;
            float right = rightPixels / width;
            float top = topPixels / height;

            _pts = new Vector2[4];

            pt00 = new Vector2(left, bottom);
            pt01 = new Vector2(left, top);
            pt11 = new Vector2(right, top);
            pt10 = new Vector2(right, bottom);

            Vector2 pScale;
            // pScale is the pivot inside the corner rect. Pivot (0.5, 0.5) on a 0..1 rect gives
            // (0.5, 0.5), so the corners become ±0.5.
            pScale.x = left + (right - left) * pivot.x;
            pScale.y = bottom + (top - bottom) * pivot.y;

            // Find the pivot
            for (int i = 0; i < _pts.Length; i++)
            {
                // Reset what will be the pivot
                _pts[i] -= pScale;
            }

            float scale = infos.scale;

            // Each offset is multiplied by sizeRatio and infos.scale. With sizeRatio (2, 1) and
            // scale 0.1, the ±0.5 corners become ±0.1 in x and ±0.05 in y.
            Vector2 ptScale = new Vector2(
                sizeRatio.x,
                sizeRatio.y) * scale;

            for (int j = 0; j < _pts.Length; j++)
            {
                _pts[j].x *= ptScale.x;
                _pts[j].y *= ptScale.y;
            }
        }

        /// <summary>
        /// Applies the uvs.
        /// </summary>
        /// <param name="quad">The quad buffer.</param>
        public void ApplyUvs(Vector2[] quad)
        {
            // quad may have at most four entries. Vector2 is a struct, so the caller gets copies
            // it can change without touching _pts.
            for (int i = 0; i < quad.Length; i++)
            {
                quad[i] = _pts[i];
            }
        }
        #endregion
    }
}
