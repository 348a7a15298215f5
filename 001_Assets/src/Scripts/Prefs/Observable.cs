/*
 * Derived observables over preference stores. Each wrapper subscribes to its source's change event
 * in its constructor and re-raises a transformed value or index to its own listeners.
 * MapPlayerPrefInt and MapPlayerPrefTransaction apply a function to a single value. The two
 * ObservableArrayIntOfArray2DInt classes expose one row or one column of a 2D int array as a 1D
 * array. The Fold classes reduce the first length entries of an int array to one value. None of
 * the constructors' subscriptions are ever removed.
 */
using System;

public class MapPlayerPrefInt : IObservable<int>
{
	System.Func<int, int> f;
	IObservable<int> observable;
	public MapPlayerPrefInt(IObservable<int> observable, System.Func<int, int> f)
	{
		this.f = f;
		this.observable = observable;
		// Pushes f of the new value, so listeners get the same mapped value that Get returns.
		observable.addObserver(i  => onChange(f(i)));
	}

	public event Action<int> onChange = _ => {};
	public void addObserver(Action<int> act)		{ onChange += act; }
	public int Get()								{ return f(observable.Get()); }
	public void removeObserver(Action<int> act) 	{ onChange -= act; }
}

public class MapPlayerPrefTransaction : IObservable<int>
{
	System.Func<int, long, int> f;
	PlayerPreferenceTransaction observable;
	public MapPlayerPrefTransaction(PlayerPreferenceTransaction observable, System.Func<int, long, int> f)
	{
		this.f = f;
		this.observable = observable;
		// Computes from the (m, s) pair the event passes, while Get reads the source's Get() and
		// spent.
		observable.onchangeSpent += (m, s) => onchange(f(m,s));
	}
	
	event Action<int> onchange = _ => {};
	public void addObserver(Action<int> act)		{ onchange += act; }
	public int Get()								{ return f(observable.Get(),observable.spent); }
	public void removeObserver(Action<int> act) 	{ onchange -= act; }
}

public class ObservableArrayIntOfArray2DInt_indice1 : IPlayerPreferenceArrayInt
{
	IPlayerPreferenceArray2DInt pp2d;
	int indice;
	public ObservableArrayIntOfArray2DInt_indice1(IPlayerPreferenceArray2DInt pp2d, int indice)
	{
		this.pp2d = pp2d;
		this.indice = indice;
		// Forwards only changes in row indice, re-indexed by the second coordinate. With indice 2,
		// a write at [2,5] raises onchange(5, v), and a write at [3,5] is ignored.
		pp2d.onchange += (i1, i2, v) => { if (i1 == indice) onchange(i2, v); };
	}

	public event Action<int,int> onchange = (_1, _2) => {};
	public int this[int index]
	{
		get { return pp2d[indice, index]; }
		set { pp2d[indice, index] = value; }
	}
	public void addOnChange(Action a) {
		onchange += (_1, _2) => a();
	}
}

public class ObservableArrayIntOfArray2DInt_indice2 : IPlayerPreferenceArrayInt
{
	IPlayerPreferenceArray2DInt pp2d;
	int indice;
	public ObservableArrayIntOfArray2DInt_indice2(IPlayerPreferenceArray2DInt pp2d, int indice)
	{
		this.pp2d = pp2d;
		this.indice = indice;
		// Mirrors the row view: it filters on the second coordinate and forwards the first.
		pp2d.onchange += (i1, i2, v) => { if (i2 == indice) onchange(i1, v); };
	}
	
	public event Action<int,int> onchange = (_1, _2) => {};
	public int this[int index]
	{
		get { return pp2d[index, indice]; }
		set { pp2d[index, indice] = value; }
	}
	public void addOnChange(Action a) {
		onchange += (_1, _2) => a();
	}
}

public abstract class FoldPPArrayIntBase : IObservable<int>
{
	protected IPlayerPreferenceArrayInt observable;
	protected int length;
	protected int acc0;

	public event Action<int> onChange = _ => {};
	public void addObserver(Action<int> act)		{ onChange += act; }
	/// <summary>
	/// Ignores which entry changed and recomputes the whole fold, so each write costs length reads.
	/// </summary>
	protected void Observable_onchange(int arg1, int arg2) {
		onChange(Get());
	}
	/// <summary>
	/// Left fold from acc0 over indices 0 to length-1. If compute sums, acc0 is 0, length is 3 and
	/// the entries are 2, 5 and 1, Get returns 8.
	/// </summary>
	public int Get()								{ 
		var acc = acc0;
		for (int i = 0; i < length; i++) {
			acc = compute(i, acc, observable[i]);
		}
		return acc;
	}
	
	protected abstract int compute(int i, int acc, int observablevalue);

	public void removeObserver(Action<int> act) 	{ onChange -= act; }
}

public class FoldPPArrayInt : FoldPPArrayIntBase
{
	Func<int, int, int> f;
	public FoldPPArrayInt(IPlayerPreferenceArrayInt observable, Func<int, int, int> f, int length, int acc0)
	{
		this.f = f;
		this.observable = observable;
		this.length = length;
		this.acc0 = acc0;
		observable.onchange += Observable_onchange;
	}

	protected override int compute(int i, int acc, int observablevalue)
	{
		return f(acc, observablevalue);
	}
}

public class FoldPPArrayIntIndiced : FoldPPArrayIntBase
{
	Func<int, int, int, int> f;
	public FoldPPArrayIntIndiced(IPlayerPreferenceArrayInt observable, Func<int, int, int, int> f, int length, int acc0)
	{
		this.f = f;
		this.observable = observable;
		this.length = length;
		this.acc0 = acc0;
		observable.onchange += Observable_onchange;
	}
	
	/// <summary>
	/// Also passes the entry index, so f can weight or filter by position.
	/// </summary>
	protected override int compute(int i, int acc, int observablevalue)
	{
		return f(i, acc, observablevalue);
	}
}
