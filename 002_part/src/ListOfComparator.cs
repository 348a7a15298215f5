/// <summary>
/// Used by the ListOf class to compare items's</summary>
public interface ListOfComparator<T>
{
    /// <summary>
    /// Return -1, 0 or 1, since Sort tests for exactly -1 and 1.
    /// </summary>
    int Compare(T a, T b);
}
