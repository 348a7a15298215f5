/*
 * A DefaultRenderer for particles that adds an inspector-set depth and runs every quad corner
 * through the current particle state's transform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CustomParticle
{
    /// <summary>
    /// Custom particle renderer.
    /// </summary>
    public class CParticleRenderer : DefaultRenderer
    {
        #region PRIVATE_VARIABLES

        [SerializeField, Header("Depth")]
        private int _depthModifier;

        private CParticleState _stateBuffer;

        #endregion

        #region protected

        /// <summary>
        /// Mesh children are placed at z = 50 + _depthModifier, whatever the sibling order.
        /// </summary>
        protected override int GetDepthModifier()
        {
            return _depthModifier;
        }

        #endregion

        #region PUBLIC FUNCTIONS

        public void SetStateBuffer(CParticleState state)
        {
            this._stateBuffer = state;
        }

        /// <summary>
        /// Works on _vertexBuffer, which is the array Fill passes in. SetStateBuffer must have been
        /// called first, or the null state throws here.
        /// </summary>
        protected override void ApplyOnVertices(Vector2[] vertices)
        {
            base.ApplyOnVertices(vertices);
            for (int i = 0; i < _vertexBuffer.Length; i++)
            {
                _vertexBuffer[i] = _stateBuffer.TransformPoint(_vertexBuffer[i]);
            }
        }

        #endregion
    }
}
