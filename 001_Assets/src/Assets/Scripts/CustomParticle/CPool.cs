/*
 * Pools reusable resources in a list and hands out unused ones. Each item is made by the
 * constructor delegate and told its list index and owning pool. GetFreeResource looks for an item
 * whose used flag is false and grows the list by _expandSize when none is left; ReleaseResource
 * clears the flag again. _firstFreeResource is the shared search start, and every slot below it is
 * in use, so lookups skip those slots.
 */
using System;
using System.Collections.Generic;

namespace CustomParticle
{
    public class CPool<T> where T : IResource<T>
    {
        #region PRIVATE_VARIABLES

        private List<T> _resources = new List<T>();

        private Func<T> _constructor;

        private int _expandSize;

        private int _firstFreeResource;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets the number of pooled instances.
        /// </summary>
        public int size
        {
            get
            {
                return _resources.Count;
            }
        }

        #endregion

        #region PUBLIC_METHODS

        /// <summary>
        /// expandSize must be at least 1; with 0, GetFreeResource on a full pool indexes past the
        /// end of the list.
        /// </summary>
        public CPool(Func<T> constructor, int startingSize, int expandSize)
        {
            _constructor = constructor;

            _expandSize = expandSize;

            _resources.Clear();

            SetSize(startingSize);

            _firstFreeResource = 0;
        }

        /// <summary>
        /// Counts used flags by walking the whole list on every call.
        /// </summary>
        public int ComputeUsedSize()
        {
            int usedSize = 0;

            for (int i = 0; i < _resources.Count; i++)
            {
                if (_resources[i].used)
                {
                    usedSize++;
                }
            }

            return usedSize;
        }

        /// <summary>
        /// Shrinking drops items from the end. Growing creates new items whose poolIndex equals
        /// their list position, because CreateResource uses the current count.
        /// </summary>
        public void SetSize(int size)
        {
            if (size < _resources.Count)
            {
                _resources.RemoveRange(size, _resources.Count - size);
            }
            else
            {
                _resources.Capacity = size;
                ExpandSize(size - _resources.Count);
            }
        }

        /// <summary>
        /// Gets the first free pooled object in the array.
        /// If the data array is full, it will be automatically expanded.
        /// </summary>
        /// <returns>The first free pooled object.</returns>
        public T GetFreeResource()
        {
            int i = _firstFreeResource;

            for (; i < _resources.Count; i++)
            {
                if (!_resources[i].used)
                {
                    SetResourceState(true, i);

                    return _resources[i];
                }
            }

            // Here i equals the old count, so the first new item is taken. Example: three used
            // items and _expandSize 2 grow the list to five, return index 3 and move the search
            // start to 4.
            ExpandSize(_expandSize);

            SetResourceState(true, i);

            return _resources[i];
        }

        /// <summary>
        /// Releases the resource.
        /// </summary>
        /// <param name="poolObject">Pool object.</param>
        public void ReleaseResource(IResource<T> poolObject)
        {
            // poolIndex must point back at this same object. For CResource, which does not
            // override Equals, this is a reference comparison. Releasing the same object twice
            // logs the unused-object error.
            if (_resources[poolObject.poolIndex].Equals(poolObject))
            {
                if (_resources[poolObject.poolIndex].used)
                {
                    SetResourceState(false, poolObject.poolIndex);
                }
                else
                {
                    UnityEngine.Debug.LogError("Try to destroy an unused object in the " + this.ToString() + ".\nIt may be an error in the poolInstanceId (" + poolObject.poolIndex + ")");
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Try to destroy a different object in the " + this.ToString() + ".\nIt may be an error in the poolInstanceId (" + poolObject.poolIndex + ")");
            }
        }

        #endregion

        #region PRIVATE_METHODS

        private void ExpandSize(int toAdd)
        {
            for (int i = 0; i < toAdd; i++)
            {
                _resources.Add(CreateResource());
            }
        }
        
        /// <summary>
        /// Sets the resource state.
        /// </summary>
        private void SetResourceState(bool used, int index)
        {
            if (used)
            {
                T poolResource = _resources[index];
                poolResource.used = true;
                // Slot index was the first free slot found from the search start, so every slot
                // before it is in use and the next search can begin just after it.
                _firstFreeResource = index + 1;
            }
            else
            {
                T poolResource = _resources[index];
                poolResource.used = false;

                // A release below the search start moves the start back so the freed slot is found
                // again.
                if (_firstFreeResource > index)
                {
                    _firstFreeResource = index;
                }
            }
        }

        private T CreateResource()
        {
            T poolObject = _constructor();
            poolObject.InitResource(_resources.Count, this);
            return poolObject;
        }

        #endregion
    }
}
