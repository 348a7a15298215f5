/*
 * Drives a particle's kinematic body from curves. For each of four channels (speed, acceleration,
 * angular speed, angular acceleration), the curve is evaluated at the normalized time t01. The
 * result is remapped between that channel's min and max and written onto the body. Channels are
 * independent, and a channel whose control flag is off leaves the body's current value untouched.
 * Nothing happens when the node has no kinematic body.
 */
using System;
using UnityEngine;

namespace CustomParticle
{
    public class CMovementAnim : CAnimData
    {
        [Serializable]
        public class InternalData
        {
            public RenderBoard renderBoard;

            [Header("Speed")]
            public bool controlSpeed;
            public float minSpeed;
            public float maxSpeed;
            public AnimationCurve speedCurve;

            [Header("Acceleration")]
            public bool controlAcceleration;
            /// <summary>
            /// The acceleration defaults of 1 match CKinematicBody.Reset. With min and max both 1,
            /// the lerp yields 1 whatever the curve returns.
            /// </summary>
            public float minAcceleration = 1;
            public float maxAcceleration = 1;
            public AnimationCurve accelerationCurve;

            [Header("Angular Speed")]
            public bool controlAngularSpeed;
            public float minAngularSpeed;
            public float maxAngularSpeed;
            public AnimationCurve angularSpeedCurve;

            [Header("Angular Acceleration")]
            public bool controlAngularAcceleration;
            public float minAngularAcceleration = 1;
            public float maxAngularAcceleration = 1;
            public AnimationCurve angularAccelerationCurve;
        }
        
        [SerializeField]
        private InternalData _data;
        
        /// <summary>
        /// t01 is the tracker's value after the timed anim's read curve, so it may already be
        /// reshaped before these curves see it.
        /// </summary>
        public override void Actualize(CTransform transform, DefaultRenderInfo renderInfo, RendererInfos rendererInfos, CKinematicBody body, float t01, float dt)
        {
            // Nodes whose emitter does not use a kinematic body pass null here, so this anim is
            // then a no-op.
            if (body == null)
                return;

            if (_data.controlSpeed)
            {
                float speedValue = _data.speedCurve.Evaluate(t01);
                // LerpUnclamped lets curve values outside 0..1 extrapolate. For example, with min
                // 2 and max 6, a curve value of 0.5 gives 4 and 1.5 gives 8.
                body.speed = Mathf.LerpUnclamped(_data.minSpeed, _data.maxSpeed, speedValue);
            }

            if (_data.controlAcceleration)
            {
                float accValue = _data.accelerationCurve.Evaluate(t01);
                // The body uses acceleration as a growth factor (speed += speed * dt *
                // acceleration), so this sets how fast speed compounds, not an additive rate.
                body.acceleration = Mathf.LerpUnclamped(_data.minAcceleration, _data.maxAcceleration, accValue);
            }

            if (_data.controlAngularSpeed)
            {
                float angularValue = _data.angularSpeedCurve.Evaluate(t01);
                body.angularSpeed = Mathf.LerpUnclamped(_data.minAngularSpeed, _data.maxAngularSpeed, angularValue);
            }

            if (_data.controlAngularAcceleration)
            {
                float angularAcc = _data.angularAccelerationCurve.Evaluate(t01);
                body.angularAcceleration = Mathf.LerpUnclamped(_data.minAngularAcceleration, _data.maxAngularAcceleration, angularAcc);
            }
        }
    }
}
