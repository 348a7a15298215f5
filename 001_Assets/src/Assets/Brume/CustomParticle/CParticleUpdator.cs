/*
 * Runs one particle effect instance. It owns a root state placed at the spawn position and a root
 * CNode built from the particle's node emitter. Each Actualize computes a scaled delta time,
 * updates the whole node tree against the root state, and stores whether the tree has finished in
 * toClear. SetOrigin moves the root between updates.
 */
using UnityEngine;

namespace CustomParticle
{
    public class CParticleUpdator : CResource<CParticleUpdator>
    {
        private CParticle _particle;
        private CNode _root;
        private bool _followPlayer;
        private bool _toClear;


        public CParticleState state = new CParticleState();
        public bool toClear { get { return _toClear; }}
        
        public bool followPlayer { get { return _followPlayer; }} 

        public void Init(CParticle particle, Vector2 pos, bool followPlayer, RendererInfos renderer)
        {
            state.Reset();
            state.world.position = pos;
            
            _followPlayer = followPlayer;
            _particle = particle;

            // The root node is kept across Inits and only re-initialized. OnRelease nulls it so
            // the next Init fetches a new one.
            if (_root == null)
            {
                _root = CParticleEngine.instance.GetFreeNode();
            }
            
            // No override start is passed, so the root starts from its emitter's own initial
            // state.
            _root.Init(particle.node, renderer);
        }

        public void SetOrigin(Vector2 pos)
        {
            state.world.position = pos;
            // The matrix is rebuilt without flips. After Init's Reset, the orientation is 0 and
            // the scale is 1.
            state.RecomputeMatrix(false, false);
        }
        
        public void Actualize()
        {
            // For example, deltaTime 0.016, engine timeScale 0.5 and particle timeScale 2 give dt
            // 0.016.
            float dt = PapierAMusique.I(_particle.mode).deltaTime * CParticleEngine.instance.timeScale * _particle.timeScale;
            
            // This becomes true once the root's burst, anims and all descendants report finished.
            _toClear = _root.Actualize(state, dt);

        }

        protected override void OnRelease()
        {
            base.OnRelease();
            if (_root != null)
            {
                _root.Release();
                _root = null;
            }
        }
    }
}
