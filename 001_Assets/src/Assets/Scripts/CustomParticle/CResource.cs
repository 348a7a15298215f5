/*
 * Base class for pooled objects: the pool assigns the index and owner through InitResource, and
 * Release runs the OnRelease hook before handing the object back. An object that was never given a
 * pool only runs the hook.
 */
namespace CustomParticle
{
    public class CResource<T> : IResource<T> where T : CResource<T>
    {
        private bool _used = false;

        private int _poolIndex;

        private CPool<T> _pool;

        public bool used
        {
            get
            {
                return _used;
            }
            set
            {
                _used = value;
            }
        }

        public int poolIndex
        {
            get
            {
                return _poolIndex;
            }
        }

        public virtual void InitResource(int poolIndex, CPool<T> pool)
        {
            _poolIndex = poolIndex;
            _pool = pool;
            this.used = false;
        }

        public void Release()
        {
            OnRelease();

            if (_pool != null)
            {
                _pool.ReleaseResource(this);
            }
        }

        /// <summary>
        /// Override to drop references before the object goes back to the pool.
        /// </summary>
        protected virtual void OnRelease()
        {

        }
    }

}
