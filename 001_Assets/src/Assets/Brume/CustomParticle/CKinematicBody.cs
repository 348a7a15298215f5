/*
 * Moves a particle along a forward vector. Each update rotates that vector by angularSpeed * dt,
 * compounds speed and angular speed by their acceleration factors, and maps forward through the
 * parent's matrix into a unit direction. It then advances the node's local position by speed * dt
 * and can turn the particle to face its heading. Init takes a template body and rotates its
 * forward by the starting orientation.
 */
using System;
using UnityEngine;

namespace CustomParticle
{
    [Serializable]
    public class CKinematicBody : CResource<CKinematicBody>
    {
        /// <summary>
        /// Forward is kept normalized by RotateForward, and its angles are in degrees.
        /// </summary>
        [SerializeField] private Vector2 _forward = Vector2.up;
        public float speed;
        public float acceleration;
        public float angularSpeed;
        public float angularAcceleration;
        
        private float startOrientation;

        /// <summary>
        /// Reset zeroes forward, so the body is given a direction only when Copy or Init copies one
        /// in.
        /// </summary>
        public void Reset()
        {
            _forward = Vector2.zero;
            speed = 0;
            acceleration = 1;
            angularSpeed = 0;
            angularAcceleration = 1;
        }
        
        /// <summary>
        /// The order matters: Copy overwrites forward, so the starting rotation must come after it
        /// or it would be lost.
        /// </summary>
        public void Init(CKinematicBody body, float startingOrientation)
        {
            startOrientation = startingOrientation;
            Copy(body);
            RotateForward(startingOrientation);
        }

        public void Copy(CKinematicBody body)
        {
            _forward = body._forward;
            speed = body.speed;
            acceleration = body.acceleration;
            angularSpeed = body.angularSpeed;
            angularAcceleration = body.angularAcceleration;
        }

        /// <summary>
        /// Speeds are updated before the move, so this frame's step already uses the new direction
        /// and speed.
        /// </summary>
        public void Actualize(CParticleState state, bool faceDirection, float dt)
        {
            ActualizeDirection(dt);
            ActualizeSpeed(dt);
            ActualizeAngularSpeed(dt);
            
            // LocalTransformPoint applies the parent's rotation, scale and flips without
            // translation. Normalizing then keeps the parent's scale from changing the travel
            // speed. With no parent, forward is used as is.
            Vector2 direction = state.LocalTransformPoint(_forward).normalized;
            
            Vector2 delta = direction * speed * dt;
            state.local.local.position += delta;
            if (faceDirection)
            {
                float computedRotation = Mathf.Atan2(direction.y, -direction.x) * Mathf.Rad2Deg;
                // For example, direction (0,1) gives atan2(1,-0) = 90 degrees, and the starting
                // orientation is subtracted before it is stored locally.
                state.local.local.orientation = computedRotation - startOrientation;
            }
        }

        private void ActualizeDirection(float dt)
        {
            RotateForward(angularSpeed * dt);
        }

        /// <summary>
        /// A standard counterclockwise 2D rotation by degrees. For example, forward (0,1) rotated
        /// 90 gives (-1,0). Renormalizing keeps float drift from changing its length.
        /// </summary>
        private void RotateForward(float angle)
        {
            angle *= Mathf.Deg2Rad;
            float sinus = Mathf.Sin(angle);
            float cosinus = Mathf.Cos(angle);

            float x = _forward.x;
            float y = _forward.y;
            
            _forward.x = x * cosinus - y * sinus;
            _forward.y = x * sinus + y * cosinus;
            
            _forward.Normalize();
        }

        private void ActualizeSpeed(float dt)
        {
            // Growth is exponential, not additive. For example, speed 10, dt 0.1 and acceleration
            // 1 give 11. Acceleration 0 keeps speed constant, a negative value decays it, and
            // speed 0 stays 0.
            speed += speed * dt * acceleration;
        }

        private void ActualizeAngularSpeed(float dt)
        {
            angularSpeed += angularSpeed * dt * angularAcceleration;
        }
    }
    
}
