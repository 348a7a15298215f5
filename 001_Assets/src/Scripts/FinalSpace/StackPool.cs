/*
 * Keeps a stack of reusable objects made by a supplied factory: Get pops one and first grows the
 * stack when it is empty, and Release pushes one back. Optional callbacks set with SetActions run
 * on each object as it leaves the pool and as it re-enters it.
 */
using System;
using System.Collections.Generic;

public class StackPool<T> where T : class
{
    private Func<T> _constructor;
    private Stack<T> _availables;
    private int _expandSize;
    private Action<T> _onGet;
    private Action<T> _onRelease;

    /// <summary>
    /// When constructAtStart is false nothing is built here, so the first Get builds _expandSize
    /// objects.
    /// </summary>
    public StackPool(Func<T> constructor, int capacity = 10, int expandSize = 5, bool constructAtStart = true)
    {
        _constructor = constructor;
        _expandSize = expandSize;
        _availables = new Stack<T>(capacity);
        if(constructAtStart)
        {
            Expand(capacity);
        }
    }

    public void SetActions(Action<T> onGet, Action<T> onRelease)
    {
        _onGet = onGet;
        _onRelease = onRelease;
    }

    public T Get()
    {
        if (_availables.Count == 0)
        {
            Expand(_expandSize);
        }
        T obj = _availables.Pop();
        if(_onGet != null)
        {
            _onGet(obj);
        }
        return obj;
    }

    public void Release(T t)
    {
        if(_onRelease != null)
        {
            _onRelease(t);
        }
        _availables.Push(t);
    }

    private void Expand(int size)
    {
        for (int i = 0; i < size; i++)
        {
            T t = _constructor();
            _availables.Push(t);
        }
    }
}
