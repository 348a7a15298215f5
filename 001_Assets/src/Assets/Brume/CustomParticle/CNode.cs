/*
 * One node in a tree of particle nodes, each bound to an emitter. Init sizes the node's pooled
 * resources to the emitter (anim trackers, optional render info, optional kinematic body) via
 * Manage, and then initializes them from the emitter data. Each Actualize runs in a fixed order:
 * burst emission, anims, kinematics, state refresh against the parent, rendering, and then
 * recursion into children with this node's state as their parent. The node reports finished only
 * when its burst, every tracker and every child report finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CustomParticle
{
    public class CNode : CResource<CNode>
    {
        private DefaultRenderInfo _renderInfo;
        private List<CNode> _children = new List<CNode>(20);
        /// <summary>
        /// Trackers are index-aligned with emitter.data.anims.data.anims.
        /// </summary>
        private List<CAnimTracker> _trackers = new List<CAnimTracker>(20);
        public CKinematicBody kinematicBody;
        private RendererInfos _infos;
        private CEmitter _emitter;
        private CBurstTracker _burstTracker;
        /// <summary>
        /// With lifetime disabled this is float.MaxValue. The value only gates rendering and does
        /// not affect the finished result.
        /// </summary>
        private float _lifeTimeLeft;

        public CParticleState state = new CParticleState();
        
        public CNode()
        {
            // The burst tracker is created once per node and re-initialized on each Init, so
            // pooled nodes keep it.
            _burstTracker = new CBurstTracker(this);
        }

        public CEmitter emitter
        {
            get { return _emitter; }
        }

        /// <summary>
        /// Manage must run first, because it fetches or releases the trackers, render info and body
        /// that the following steps initialize.
        /// </summary>
        public void Init(CEmitter emitter, RendererInfos infos, CTransform overrideStart = null)
        {
            _infos = infos;
            
            int trackersCount = emitter.data.anims.data.anims.Length;

            Manage(
                trackersCount, 
                emitter.hasRender, 
                emitter.data.useKinematicBody
                );
            
            _emitter = emitter;
            _lifeTimeLeft = emitter.data.useLifeTime ? emitter.data.lifeTime : float.MaxValue;
            
            emitter.Engine_InitState(state, overrideStart);

            if (emitter.hasRender)
            {
                _renderInfo.Init(emitter.data.spriteInfo.GetRenderBuffer(_infos), (Color32) emitter.data.spriteInfo.color);
            }

            if (emitter.data.useKinematicBody)
            {
                // Without an override start, the body starts unrotated.
                float orientation = overrideStart != null ? overrideStart.orientation : 0;
                kinematicBody.Init(_emitter.data.startingBody, orientation);
            }

            _burstTracker.Init(_emitter.data.burst);

            // Manage has made the tracker count equal the anim count, so tracker i plays anim i.
            for (int i = 0; i < _trackers.Count; i++)
            {
                _trackers[i].Init(emitter.data.anims.data.anims[i]);
            }
        }

        /// <summary>
        /// Adds one child per target emitter on each call. For example, 2 targets and a burst of 5
        /// give 10 children, all drawn from the engine's pool and started from the same transform.
        /// </summary>
        public void AddChild(CTransform overrideStart)
        {
            for (int i = 0; i < _emitter.data.targets.Length; i++)
            {
                CNode node = CParticleEngine.instance.GetFreeNode();
                node.Init(_emitter.data.targets[i], _infos, overrideStart);
                _children.Add(node);
            }
        }

        /// <summary>
        /// Reuses whatever the node already holds. Trackers are added from the pool or trimmed from
        /// the end to match the count. For example, 3 trackers with 1 needed releases indices 1 and
        /// 2 and then removes them. Render info and body are fetched only when needed and missing,
        /// and released when no longer needed.
        /// </summary>
        private void Manage(int trackerCount, bool needRender, bool needKinematic)
        {
            for (int i = 0; i < _children.Count; i++)
            {
                _children[i].Release();
            }

            if (trackerCount > _trackers.Count)
            {
                int toAdd = trackerCount - _trackers.Count;
                for (int i = 0; i < toAdd; i++)
                {
                    _trackers.Add(CParticleEngine.instance.GetFreeTracker());
                }
            }
            else if (trackerCount < _trackers.Count)
            {
                int toRemove = _trackers.Count - trackerCount;
                for (int i = trackerCount; i < _trackers.Count; i++)
                {
                    _trackers[i].Release();
                }
                _trackers.RemoveRange(trackerCount, toRemove);
            }

            if (needRender)
            {
                if (_renderInfo == null)
                    _renderInfo = CParticleEngine.instance.GetFreeRenderInfo();
            }
            else
            {
                if (_renderInfo != null)
                {
                    _renderInfo.Release();
                    _renderInfo = null;
                }
            }

            if (needKinematic)
            {
                if (kinematicBody == null)
                    kinematicBody = CParticleEngine.instance.GetFreeKinematicBody();
            }
            else
            {
                if (kinematicBody != null)
                {
                    kinematicBody.Release();
                    kinematicBody = null;
                }
            }
        }

        /// <summary>
        /// Returns every pooled object the node holds, children included, and nulls the references
        /// so a later Init fetches fresh ones.
        /// </summary>
        private void Clear()
        {
            for (int i = 0; i < _children.Count; i++)
            {
                _children[i].Release();
            }
            _children.Clear();

            for (int i = 0; i < _trackers.Count; i++)
            {
                _trackers[i].Release();
            }
            _trackers.Clear();
            
            if (_renderInfo != null)
            {
                _renderInfo.Release();
                _renderInfo = null;
            }
            
            if (kinematicBody != null)
            {
                kinematicBody.Release();
                kinematicBody = null;
            }
        }
        
        public bool Actualize(CParticleState parent, float dt)
        {
            _lifeTimeLeft -= dt;
            // Manage Burst
            bool result = _burstTracker.Actualize(dt, _infos);
            
            // Manage Anim
            for (int i = 0; i < _trackers.Count; i++)
            {
                // The non-short-circuit &= still updates every tracker after one reports
                // unfinished. A single running anim keeps the node alive.
                result &= _trackers[i].Actualize(state.local.local, _renderInfo, _infos, kinematicBody, dt);
            }

            // Manage Kinematic
            if (kinematicBody != null)
            {
                // Runs after the anims so speeds set by a movement anim this frame are already
                // applied.
                kinematicBody.Actualize(state, _emitter.data.faceDirection, dt);
            }
            
            // Manage State
            state.Refresh(
                _emitter.data.ignoreParent ? null : parent, 
                _emitter.data.spriteInfo.flipX, 
                _emitter.data.spriteInfo.flipY, 
                _emitter.data.overrideCoordinateSystem,
                _emitter.data.inheritScale,
                _emitter.data.inheritRotation
            );
            
            // Manage Render
            if (_emitter.hasRender && _lifeTimeLeft > 0)
            {
                // Rendering uses the state refreshed just above. An expired lifetime only stops
                // drawing, while updates and children continue.
                _infos.renderer.SetStateBuffer(state);
                _infos.renderer.Fill(_renderInfo);
            }
            
            // Going deeper
            for (int i = 0; i < _children.Count; i++)
            {
                // Children are refreshed against this node's current world state, so they follow
                // it within the same frame.
                result &= _children[i].Actualize(state, dt);
                
            }
            

            return result;
        }

        /// <summary>
        /// Resources are returned before the base release so the node goes back with nothing
        /// attached.
        /// </summary>
        protected override void OnRelease()
        {
            Clear();
            base.OnRelease();
        }
    }
}
