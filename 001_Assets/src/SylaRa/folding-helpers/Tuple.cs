/*
 * Value-equality tuples for use as dictionary or set keys. The generic two- and three-field
 * classes compare each field with Equals and treat two nulls as equal. The int structs and their
 * comparers compare fields with ==. Every hash combines the field hashes with XOR, so equal tuples
 * always hash alike.
 */
using System.Collections.Generic;

public class Tuple<T1, T2> {
	public T1 f1 ;
	public T2 f2 ;
	
	public Tuple(T1 a, T2 b) { 
		this.f1 = a;
		this.f2 = b;
	}
	
	/// <summary>
	/// Only an object of exactly this closed generic type can be equal, and a null argument fails
	/// the is test and returns false.
	/// </summary>
	public override bool Equals (object obj)
	{
		if(! (obj is Tuple<T1,T2>)) { return false; }
		Tuple<T1,T2> o = (Tuple<T1,T2>) obj;
		
		bool fc1 = f1 == null ? o.f1 == null : f1.Equals(o.f1);
		bool fc2 = f2 == null ? o.f2 == null : f2.Equals(o.f2);
		
		return fc1 && fc2;
	}
	
	public override int GetHashCode ()
	{
		int h2 = f2 == null ? 0 : f2.GetHashCode();
		int h1 = f1 == null ? 0 : f1.GetHashCode();
		
		// For ints GetHashCode is the value itself, so (5,5) gives 5 ^ ~5 = -1.
		return h1 ^ ~h2;
	}
}
public struct Tuple2i {
	public int f1 ;
	public int f2 ;
	
	public Tuple2i(int a, int b) { 
		this.f1 = a;
		this.f2 = b;
	}
	
	public override bool Equals (object obj)
	{
		if(! (obj is Tuple2i)) { return false; }
		Tuple2i o = (Tuple2i) obj;
		
		return o.f1 == f1 && o.f2 == f2;
	}
	
	public override int GetHashCode ()
	{
		int h2 = f2.GetHashCode();
		int h1 = f1.GetHashCode();
		
		return h1 ^ ~h2;
	}
}

/// <summary>
/// Passing instance to a Dictionary or HashSet of Tuple2i gives the same equality and hash as the
/// struct, without the boxing that Equals(object) needs.
/// </summary>
public class ComparerTuple2i : IEqualityComparer<Tuple2i> {
	public static ComparerTuple2i instance = new ComparerTuple2i();
	public bool Equals (Tuple2i x, Tuple2i y) {
		return x.f1 == y.f1 && x.f2 == y.f2;
	}

	public int GetHashCode (Tuple2i obj) {
		return obj.f1.GetHashCode() ^ ~obj.f2.GetHashCode();
	}
}

public class Tuple<T1,T2,T3> {
	public T1 f1 ;
	public T2 f2 ;
	public T3 f3 ;
	
	public Tuple(T1 a, T2 b, T3 c) { 
		this.f1 = a;
		this.f2 = b;
		this.f3 = c;
	}
	
	public override bool Equals (object obj)
	{
		if(! (obj is Tuple<T1,T2,T3>)) { return false; }
		Tuple<T1,T2,T3> o = (Tuple<T1,T2,T3>) obj;
		
		return (f1 == null ? o.f1 == null : f1.Equals(o.f1)) && (f2 == null ? o.f2 == null : f2.Equals(o.f2)) && (f3 == null ? o.f3 == null : f3.Equals(o.f3));
	}
	
	public override int GetHashCode ()
	{
		// This is a plain XOR of the three hashes, so (1,2,3) and (3,2,1) hash alike; Equals still
		// tells them apart.
		return (f1 == null ? 0 : f1.GetHashCode()) ^ (f2 == null ? 0 : f2.GetHashCode()) ^ (f3 == null ? 0 : f3.GetHashCode());
	}
}
public struct Tuple3i {
	public int f1 ;
	public int f2 ;
	public int f3 ;
	
	public Tuple3i(int a, int b, int c) { 
		this.f1 = a;
		this.f2 = b;
		this.f3 = c;
	}
	
	public override bool Equals (object obj)
	{
		if(! (obj is Tuple3i)) { return false; }
		Tuple3i o = (Tuple3i) obj;
		
		return o.f1.Equals(f1) && o.f2.Equals(f2) && o.f3.Equals(f3);
	}
	
	public override int GetHashCode ()
	{
		return f1.GetHashCode() ^ f2.GetHashCode() ^ f3.GetHashCode();
	}
}

/// <summary>
/// Plays the same role as ComparerTuple2i for three ints, and its hash matches Tuple3i.GetHashCode.
/// </summary>
public class ComparerTuple3i : IEqualityComparer<Tuple3i> {
	public static ComparerTuple3i instance = new ComparerTuple3i();
	public bool Equals (Tuple3i x, Tuple3i y) {
		return x.f1 == y.f1 && x.f2 == y.f2 && x.f3 == y.f3;
	}

	public int GetHashCode (Tuple3i obj) {
		return obj.f1.GetHashCode() ^ obj.f2.GetHashCode() ^ obj.f3.GetHashCode();
	}
}
