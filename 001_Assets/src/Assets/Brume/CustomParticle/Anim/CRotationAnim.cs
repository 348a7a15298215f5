/*
 * Spins a particle at a constant rate by adding dt times speed to the transform's orientation each
 * update, ignoring the normalized time.
 */
using System;
using UnityEngine;

namespace CustomParticle
{
    public class CRotationAnim : CAnimData
    {
        [Serializable]
        public class InternalData
        {
            public float speed;
        }

        [SerializeField]
        private InternalData _data;

        public override void Actualize(CTransform transform, DefaultRenderInfo renderInfo, RendererInfos rendererInfos, CKinematicBody body, float t01, float dt)
        {
            // Orientation is in degrees, since CParticleState converts it with Deg2Rad. So speed
            // 90 with dt 0.5 adds 45 degrees.
            transform.orientation += dt * _data.speed;
        }
    }
}
