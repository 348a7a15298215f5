/*
 * Emits child particles for a node according to a burst description. Time is accumulated as a
 * fraction of the burst duration. From startTime onward, emission is either all at once (one-shot)
 * or spread one by one, with any remainder flushed once endTime is passed. Each emission calls the
 * owning node's AddChild, with a reused start transform or null. Actualize reports finished once
 * every planned emission is done, or immediately when there is no burst.
 */
using UnityEngine;

namespace CustomParticle
{
    public class CBurstTracker
    {
        private CBurst _burst;
        private CNode _node;
        

        private float _currentTime;
        private int _emitted;
        private int _count;
        private float _timeBetweenSpawn;

        /// <summary>
        /// One shared transform is reset and filled for each emission, then passed to AddChild.
        /// </summary>
        private CTransform _buffer = new CTransform();

        public CBurstTracker(CNode node)
        {
            _node = node;
        }
        
        public void Init(CBurst burst)
        {
            _burst = burst;
            
            if (_burst == null)
                return;
            
            _currentTime = 0f;
            _emitted = 0;
            _count = _burst.GetCount();
            // Spacing is measured in normalized time after startTime. For example, count 5 gives
            // 0.25, so spawns happen at 0, 0.25, 0.5, 0.75 and 1. With count 1 this is float
            // infinity, which makes the spawn count below 1 from the start.
            _timeBetweenSpawn = 1f / (_count - 1);
        }
        
        public bool Actualize(float dt, RendererInfos infos)
        {
            // With no burst configured there is nothing to emit, so the tracker counts as
            // finished.
            if (_burst == null)
                return true;
            
            // A zero duration jumps time to the maximum so the whole burst is due on the first
            // update instead of dividing by zero.
            if (_burst.duration == 0)
            {
                _currentTime = float.MaxValue;
            }
            else
            {
                _currentTime += dt / _burst.duration;
            }
            
            
            if (_currentTime > _burst.startTime && _emitted < _count)
            {
                // One-shot emits every particle in a single frame. Emit increments _emitted, which
                // then equals _count.
                if (_burst.isOneShot)
                {
                    for (int i = 0; i < _count; i++)
                    {
                        Emit(i, infos);
                    }
                }
                else
                {
                    float localTime = _currentTime - _burst.startTime;

                    // Past endTime, any particles not yet spawned are emitted at once so the
                    // planned count is always reached.
                    if (localTime > _burst.endTime)
                    {
                        while (_emitted < _count)
                        {
                            Emit(_emitted, infos);
                        }
                    }
                    else
                    {
                        // For example, with spacing 0.25 and localTime 0.6, 0.6 / 0.25 = 2.4
                        // truncates to 2, plus 1 gives 3 particles due in total. The loop emits
                        // only those not yet emitted.
                        int count = Mathf.Min((int)(localTime / _timeBetweenSpawn) + 1, _count);
                        while (count > _emitted)
                        {
                            Emit(_emitted, infos);
                        }
                    }
                }

                // A frame that emitted reports unfinished even if the last particle went out, so
                // completion shows on the next call.
                return false;
            }

            return _emitted >= _count;
        }

        /// <summary>
        /// In circle-shoot mode the burst's Shoot gives a point per index. The child starts at that
        /// point, or at the origin when emitting from the shell. It can be oriented along the
        /// point's direction. Otherwise children get a null start transform.
        /// </summary>
        private void Emit(int index, RendererInfos infos)
        {
            if (_burst.useCircleShoot)
            {
                _buffer.Reset();
                Vector2 p = _burst.Shoot(index, _count, infos);
                if (_burst.emitFromShell)
                {
                    _buffer.position = Vector2.zero;
                }
                else
                {
                    _buffer.position = p;
                }

                if (_burst.orientate)
                {
                    // This uses the same heading formula as CKinematicBody. For example, p = (1,0)
                    // gives atan2(0,-1) = 180 degrees.
                    float computedRotation = Mathf.Atan2(p.y, -p.x) * Mathf.Rad2Deg;
                    _buffer.orientation = computedRotation;
                }
                
                _node.AddChild(_buffer);
            }
            else
            {
                _node.AddChild(null);
            }

            _emitted++;
        }
    }
}
