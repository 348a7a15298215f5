/*
 * Plain 2D transform values, plus a composite transform that splits a particle's placement into an
 * origin part and a local part. The composite's getters combine the two parts by adding positions
 * and orientations and multiplying scales.
 */
using System;
using UnityEngine;


namespace CustomParticle
{
    [Serializable]
    public class CTransform
    {
        public float orientation;
        public Vector2 position = Vector2.zero;
        public Vector2 scale = Vector2.one;

        public virtual void Reset()
        {
            position = Vector2.zero;
            orientation = 0;
            scale = Vector2.one;
        }

        public virtual void Copy(CTransform model)
        {
            position = model.position;
            orientation = model.orientation;
            scale = model.scale;
        }

        /// <summary>
        /// Composes by adding position and orientation and multiplying scale. For example, scale
        /// (2,1) combined with (0.5,3) gives (1,3).
        /// </summary>
        public virtual void Add(CTransform toAdd)
        {
            position += toAdd.position;
            orientation += toAdd.orientation;
            scale.x *= toAdd.scale.x;
            scale.y *= toAdd.scale.y;
        }
    }

    /// <summary>
    /// In this code, anims and the kinematic body write only the local part, so the origin acts as
    /// a fixed offset under them.
    /// </summary>
    [Serializable]
    public class CCompositeTransform
    {
        public CTransform origin = new CTransform();
        public CTransform local = new CTransform();
        /// <summary>
        /// For example, origin x 1 and local x 0.5 give 1.5. For scale, origin 2 and local 0.5 give
        /// 1.
        /// </summary>
        public float positionX { get { return origin.position.x + local.position.x; } }
        public float positionY { get { return origin.position.y + local.position.y; } }
        public float scaleX { get { return origin.scale.x * local.scale.x; } }
        public float scaleY { get { return origin.scale.y * local.scale.y; } }
        public float orientation { get { return origin.orientation + local.orientation; } }

        public virtual void Reset()
        {
            origin.Reset();
            local.Reset();
        }

        public void Copy(CCompositeTransform model)
        {
            origin.Copy(model.origin);
            local.Copy(model.local);
        }
    }
}
