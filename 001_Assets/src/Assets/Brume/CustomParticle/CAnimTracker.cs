/*
 * Plays one timed anim over a node's life. It accumulates elapsed time, waits until the anim's
 * startTime, and normalizes the time since then by its duration. It reshapes that value through
 * the anim's readCurve and hands the result to the anim data's Actualize. It returns true once the
 * anim has run past its end. After that, each further call still reapplies the final frame at
 * normalized time 1.
 */
using UnityEngine;

namespace CustomParticle
{
    public class CAnimTracker : CResource<CAnimTracker>
    {
        private CTimedAnim _anim;
        private float _currentTime;

        /// <summary>
        /// Resetting the time lets a pooled tracker be reused for a new anim from the beginning.
        /// </summary>
        public void Init(CTimedAnim anim)
        {
            _anim = anim;
            _currentTime = 0f;
        }
        
        public bool Actualize(CTransform local, DefaultRenderInfo renderInfo, RendererInfos rendererInfos, CKinematicBody body, float dt)
        {
            _currentTime += dt;

            // Before startTime nothing is applied and the tracker reports unfinished.
            if (_currentTime > _anim.startTime)
            {
                float t = _currentTime - _anim.startTime;

                // For example, with startTime 1 and duration 2, time 2 gives t 1 and normalized
                // 0.5. Time 3.5 gives t 2.5, which is past 2, so the anim is clamped to 1 and
                // reports finished. With duration 0, any time past the start takes this branch, so
                // the division below is never reached.
                if (t > _anim.duration)
                {
                    float normalizedTime = 1f;
                    ActualizeAnim(local, renderInfo, rendererInfos, body, dt, normalizedTime);
                    return true;   
                }
                else
                {
                    float normalizedTime = t / _anim.duration;
                    ActualizeAnim(local, renderInfo, rendererInfos, body, dt, normalizedTime);
                }

            }

            return false;
        }

        private void ActualizeAnim(CTransform local, DefaultRenderInfo renderInfo, RendererInfos rendererInfos, CKinematicBody body, float dt, float normalizeTime)
        {
            // readCurve remaps linear progress, so the anim data receives eased time rather than
            // raw time.
            float t = _anim.readCurve.Evaluate(normalizeTime);
            _anim.data.Actualize(local, renderInfo, rendererInfos, body, t, dt);
        }
    }
}
