/*
 * Emits test particles through CParticleEngine from keyboard and mouse input. Space emits one
 * particle at startPos and A emits _count of them. Holding the left button with _particleOnClick
 * set emits one particle per frame at the cursor.
 */
using UnityEngine;

namespace CustomParticle
{
    public class TestParticle : MonoBehaviour
    {
        #region INSTANCE
        private static TestParticle _i;
        /// <summary>
        /// Finds the scene's TestParticle the first time it is read and keeps it afterwards.
        /// </summary>
        public static TestParticle i
        {
            get
            {
                if (_i == null)
                {
                    _i = FindObjectOfType<TestParticle>();
                }
                return _i;
            }
        }
        #endregion

        [SerializeField]
        private bool _particleOnClick;

        [SerializeField]
        private CParticle p;
        [SerializeField]
        private Vector2 startPos;
        [SerializeField]
        private int _count;

        public void Update()
        {
            if (Input.GetKeyUp(KeyCode.Space))
            {
                Boom(startPos);
            }
            if (Input.GetKeyUp(KeyCode.A))
            {
                for (int i = 0; i < _count; i++)
                {
                    CParticleEngine.instance.Emit(p, startPos, false);
                }
            }

            if (Input.GetMouseButton(0) && _particleOnClick)
            {
                // ScreenToViewportPoint gives 0..1 coordinates, which is what Boom's pos01
                // expects; the z value is dropped in the Vector2 conversion.
                Boom(Camera.main.ScreenToViewportPoint(Input.mousePosition));
            }
        }

        public void Boom(Vector2 pos01)
        {
            CParticleEngine.instance.Emit(p, pos01, false);
        }
    }
}
