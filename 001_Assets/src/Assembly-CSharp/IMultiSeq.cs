/*
 * Generic sequence contracts: a counted, indexable collection with an error flag, and a sequence
 * that also offers flat item access.
 */
using System;

public interface IMultiSeq<T> {
	int Count { get; }
	bool Error { get; }
	T this[int index] { get; }
}

public interface ISequence<T> : DataSequences<T> {
	int count { get; }
	bool error { get; }
	T this[int index] { get; }

	void ForEach(Action<T> f);
}

public interface DataSequences<T> {
	T getItem(int i);

	int ItemsLength { get; }

    /// <summary>
    /// Length is an int array kept separate from ItemsLength.
    /// </summary>
    int[] Length { get; }
}
