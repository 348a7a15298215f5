/*
 * Runs pooled particle effects on a set of named renderers. Emit takes a free updator from a pool
 * and starts it at the world position that the effect's RendererInfos gives for a 0-1 screen
 * point. It keeps the updator in _live and that RendererInfos at the same index in _liveInfos.
 * Each frame, Update clears every renderer, actualizes every live updator, releases those flagged
 * toClear, then draws every renderer, so anything updators submit during Actualize falls between
 * the clear and the draw. Pools are built lazily by whichever of Awake or a Get method runs first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CustomParticle
{
    public class CParticleEngine : MonoBehaviour
    {
        #region INSTANCE
        /// <summary>
        /// Cached engine; Awake sets it and OnDestroy clears it only if it is still this engine.
        /// </summary>
        private static CParticleEngine _instance;
        public static CParticleEngine instance
        {
            get
            {
                // Falls back to a scene search while no engine has registered in Awake, so callers
                // that run before this engine's Awake still find it.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<CParticleEngine>();
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Looked up by their name field; if two entries share a name, the later one wins in the
        /// cache Awake builds.
        /// </summary>
        [SerializeField, Header("Renderers")]
        private RendererInfos[] _renderers = new RendererInfos[0];

        [SerializeField, Header("Pools")]
        private int _startingNodes = 256;
        [SerializeField]
        private int _startingTrackers = 256;
        [SerializeField]
        private int _startingRenderInfos = 256;
        [SerializeField]
        private int _startingBodies = 128;
        [SerializeField]
        private int _startingUpdators = 32;
        [SerializeField]
        private int _expandSize = 32;

        public float timeScale = 1;

        private CPool<CNode> _nodes;
        private CPool<CAnimTracker> _trackers;
        private CPool<DefaultRenderInfo> _renderInfos;
        private CPool<CKinematicBody> _bodies;
        private CPool<CParticleUpdator> _updators;

        /// <summary>
        /// Parallel to _liveInfos: index i of both lists belongs to the same effect, so every add
        /// and remove must touch both, and FollowPlayer relies on that pairing.
        /// </summary>
        private List<CParticleUpdator> _live = new List<CParticleUpdator>();
        private List<RendererInfos> _liveInfos = new List<RendererInfos>();
        private Dictionary<string, RendererInfos> _map = new Dictionary<string, RendererInfos>();

        private void Awake()
        {
            // Takes the singleton slot even if a scene search had already cached another engine.
            _instance = this;
            CreatePools();

            _map.Clear();
            for (int i = 0; i < _renderers.Length; i++)
            {
                _renderers[i].ComputeGameWindow();
                _map[_renderers[i].name] = _renderers[i];
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        private void CreatePools()
        {
            // _nodes doubles as the built flag: once it is non-null, all five pools are taken to
            // exist, so they must keep being created together here.
            if (_nodes != null)
                return;

            _nodes = new CPool<CNode>(() => new CNode(), _startingNodes, _expandSize);
            _trackers = new CPool<CAnimTracker>(() => new CAnimTracker(), _startingTrackers, _expandSize);
            _renderInfos = new CPool<DefaultRenderInfo>(() => new DefaultRenderInfo(), _startingRenderInfos, _expandSize);
            _bodies = new CPool<CKinematicBody>(() => new CKinematicBody(), _startingBodies, _expandSize);
            _updators = new CPool<CParticleUpdator>(() => new CParticleUpdator(), _startingUpdators, _expandSize);
        }

        #region POOLS
        public CNode GetFreeNode()
        {
            CreatePools();
            return _nodes.GetFreeResource();
        }

        public CAnimTracker GetFreeTracker()
        {
            CreatePools();
            return _trackers.GetFreeResource();
        }

        public DefaultRenderInfo GetFreeRenderInfo()
        {
            CreatePools();
            return _renderInfos.GetFreeResource();
        }

        /// <summary>
        /// Unlike the other getters, a body is Reset before it is handed out, so callers never see
        /// state left from its previous use.
        /// </summary>
        public CKinematicBody GetFreeKinematicBody()
        {
            CreatePools();
            CKinematicBody body = _bodies.GetFreeResource();
            body.Reset();
            return body;
        }
        #endregion

        /// <summary>
        /// A cache hit returns at once. On a miss, it scans for the first renderer with that name,
        /// computes its game window and caches it. An unknown name logs an error and returns null
        /// on every call, since nothing is cached for it.
        /// </summary>
        public RendererInfos GetRenderInfos(string name)
        {
            RendererInfos infos;
            if (_map.TryGetValue(name, out infos))
                return infos;

            for (int i = 0; i < _renderers.Length; i++)
            {
                if (_renderers[i].name == name)
                {
                    _renderers[i].ComputeGameWindow();
                    _map[name] = _renderers[i];
                    return _renderers[i];
                }
            }

            Debug.LogError("CParticleEngine: no renderer named " + name);
            return null;
        }

        /// <summary>
        /// Starts the effect at pos01 (screen 0-1). If followPlayer, its origin moves with the player's ship.
        /// </summary>
        public void Emit(CParticle particle, Vector2 pos01, bool followPlayer)
        {
            if (particle == null)
                return;

            RendererInfos infos = GetRenderInfos(particle.rendererName);
            // An effect whose renderer is unknown is dropped here, before any updator is taken
            // from the pool.
            if (infos == null)
                return;

            CreatePools();
            CParticleUpdator updator = _updators.GetFreeResource();
            // pos01 is turned into world space by the renderer the particle names, not by a shared
            // camera.
            updator.Init(particle, infos.GetWorldPos(pos01), followPlayer, infos);
            _live.Add(updator);
            _liveInfos.Add(infos);
        }

        private void Update()
        {
            for (int i = 0; i < _renderers.Length; i++)
            {
                if (_renderers[i].renderer != null)
                    _renderers[i].renderer.Clear();
            }

            // Every updator actualizes before any is released, so removals cannot shift indices
            // under this loop.
            for (int i = 0; i < _live.Count; i++)
            {
                _live[i].Actualize();
            }

            // Runs backwards so RemoveAt does not skip the element that slides into index i; both
            // lists lose the same index to stay paired.
            for (int i = _live.Count - 1; i >= 0; i--)
            {
                if (_live[i].toClear)
                {
                    _live[i].Release();
                    _live.RemoveAt(i);
                    _liveInfos.RemoveAt(i);
                }
            }

            for (int i = 0; i < _renderers.Length; i++)
            {
                if (_renderers[i].renderer != null)
                    _renderers[i].renderer.Draw();
            }

            // Origins move after drawing, so the player's new position shows from the next frame's
            // Actualize on.
            FollowPlayer();
        }

        private void FollowPlayer()
        {
            Player player = null;

            for (int i = 0; i < _live.Count; i++)
            {
                if (_live[i].followPlayer)
                {
                    // Player.Current is read at most once per frame and only if some live effect
                    // follows the player; with no current player, no origin moves this frame.
                    if (player == null)
                    {
                        player = Player.Current;
                        if (player == null)
                            return;
                    }
                    _live[i].SetOrigin(_liveInfos[i].GetWorldPos(player.center01));
                }
            }
        }
    }
}
