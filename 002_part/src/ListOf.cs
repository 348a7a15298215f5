/// <summary>
/// Provides a stack of instances of a given class</summary>
public class ListOf<T> where T : class
{
    private T[] _array;
    private int _bufferIni;
    private int _bufferAdd;
    private int _total;
    private int _count;


    /// <summary>
    /// The first growth allocates 32 slots. Each later growth adds only 4.
    /// </summary>
    public ListOf()
    {
        _bufferIni = 32;
        _bufferAdd = 4;
    }


    /// <returns>
    /// Number of entries in the internal stack</returns>
    public int Count
    {
        get { return _count; }
    }
    /// <param name="i">
    /// index of object to return</param>
    /// <returns>
    /// Entry for given index</returns>
    public T this[int i]
    {
        get
        {
            // Out-of-range indexes return null, the same as a stored null entry.
            if((i < 0) || (i >= _count))
            {
                return null;
            }

            return _array[i];
        }
    }
    
    /// <summary>
    /// Add entry to the internal stack (Automatically resizes when necessary)</summary>
    public void Add(T pItem)
    {
        if(_count >= _total)
        {
            T[] b;
            
            // With no array yet, the copy loop below runs zero times.
            if(_total == 0)
            {
                b = new T[_total + _bufferIni];
                
                for(int i1=0; i1<_total; i1++)
                {
                    b[i1] = _array[i1];
                }
                
                _total += _bufferIni;
            }
            else
            {
                b = new T[_total + _bufferAdd];
                
                for(int i2=0; i2<_total; i2++)
                {
                    b[i2] = _array[i2];
                }
                
                _total += _bufferAdd;
            }
            
            _array = b;
        }
        
        _array[_count] = pItem;
        _count += 1;
    }
    /// <summary>
    /// Add another stack to the internal stack</summary>
    public void AddAll(ListOf<T> pItems)
    {
        if(pItems == null)
        {
            return;
        }

        for(int i=0; i<pItems.Count; i++)
        {
            this.Add(pItems[i]);
        }
    }
    /// <summary>
    /// Remove object at given index</summary>
    /// <param name="pIndex">
    /// Index of position containing the object to remove</param>
    /// <returns>
    /// Object that was removed</returns>
    public T Remove(int pIndex)
    {
        if((pIndex < 0) || (pIndex >= _count))
        {
            return null;
        }

        // Decrementing first makes the loop stop at the new count, so it reads up to the old last
        // entry and never past it.
        _count -= 1;
        T e = _array[pIndex];
        
        if(_count > 0)
        {
            for(int i=pIndex; i<_count; i+=1)
            {
                _array[i] = _array[i+1];
            }
        }

        return e;
    }

    // Sorting
    /// <summary>
    /// Sort object's inside the internal stack based on the given comparator</summary>
    /// <param name="c">
    /// This object is used to compare the contents of the stack</param>
    public void Sort(ListOfComparator<T> c)
    {
        if(_count < 2)
        {
            return;
        }
        
        // The heap sort permutes the indexes in b while comparing the unchanged _array. The copy
        // in a lets the final write-back read the original order.
        T[] a = new T[_count];
        int[] b = new int[_count];
        
        for(int i=0; i<_count; i++)
        {
            a[i] = _array[i];
            b[i] = i;
        }
        
        for(int i=((_count / 2)-1); i>=0; i-=1)
        {
            Heapify(b, i, _count, c);
        }
        
        // Max-heap: each pass moves the greatest remaining item to the end, giving ascending
        // order. Equal items may change relative order.
        for(int j=_count; j>=2; j-=1)
        {
            Exchange(b, 0, j-1);
            Heapify(b, 0, j-1, c);
        }

        for(int k=0; k<_count; k++)
        {
            _array[k] = a[b[k]];
        }
    }
    private void Heapify(int[] pIndex, int a, int n, ListOfComparator<T> c)
    {
        // Only positions below n/2 have a child, so the loop ends at leaves.
        int num = (n/2);
        int i = a;
        int num2;
        
        while(i < num)
        {
            num2 = 2 * i + 1;
            
            if(num2+1 < n)
            {
                // Only exact results of -1 and 1 are tested, and any other value acts as equal.
                if(c.Compare(_array[pIndex[num2]], _array[pIndex[num2+1]]) == -1)
                {
                    num2 += 1;
                }
            }
            if(c.Compare(_array[pIndex[i]], _array[pIndex[num2]]) == 1)
            {
                break;
            }
            
            Exchange(pIndex, i, num2);
            i = num2;
        }
    }
    private void Exchange(int[] pIndex, int a, int b)
    {
        int num = pIndex[a];
        
        pIndex[a] = pIndex[b];
        pIndex[b] = num;
    }
}
