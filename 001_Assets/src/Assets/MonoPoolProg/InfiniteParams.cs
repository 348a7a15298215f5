/*
 * Generates an endless stream of enemy waves from weighted statistics about which enemy groups
 * follow which. GenParam holds per-enemy Node statistics, weighted triples of node-index groups
 * (arrows) and weighted repeat counts per wave, and round-trips them through a NetStream as a
 * shared asset header followed by positions into those assets. MakeProgress builds one
 * InfiniteLevelProgess per lane, all sharing one lane list and one buffer of upcoming groups, and
 * hands back only an InfiniteProxy that owns them. The proxy runs a per-stage step machine
 * (announce, wait for a clear screen, tick lanes until the progress bar fills, then bonus wave,
 * boss or checkpoint), while lanes chain arrows to pick the next group and spread its waves across
 * lanes by queued tick totals. The proxy's static stage and step are shared by every instance and
 * read by the lanes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using WimpNet;

/// <summary>
/// Acts mainly as a namespace for the nested types; an instance only carries gp and the two hooks
/// that flatten gp.wavesLength to parallel lists and back.
/// </summary>
public class InfiniteParams
{
  /// <summary>
  /// Generation data whose wavesLength dictionary the two serialize hooks convert; it must be
  /// non-null before either hook runs.
  /// </summary>
  public InfiniteParams.GenParam gp;

  /// <summary>
  /// Fills keys and values in the dictionary's enumeration order, so keys[i] always pairs with
  /// values[i]. Existing lists are cleared and reused rather than replaced, and missing ones are
  /// created.
  /// </summary>
  private void SerDict<K, V>(Dictionary<K, V> dict, ref List<K> keys, ref List<V> values)
  {
    if (keys == null)
      keys = new List<K>();
    else
      keys.Clear();
    if (values == null)
      values = new List<V>();
    else
      values.Clear();
    // A null dictionary leaves both lists empty but non-null.
    if (dict == null)
      return;
    foreach (KeyValuePair<K, V> keyValuePair in dict)
    {
      keys.Add(keyValuePair.Key);
      values.Add(keyValuePair.Value);
    }
  }

  /// <summary>
  /// Inverse of SerDict: clears or creates the dictionary, then adds pairs by position. keys and
  /// values must line up; a values list shorter than keys throws ArgumentOutOfRangeException, and a
  /// repeated key throws from Dictionary.Add.
  /// </summary>
  private void UnSerDict<K, V>(ref Dictionary<K, V> dict, List<K> keys, List<V> values)
  {
    if (dict == null)
      dict = new Dictionary<K, V>();
    dict.Clear();
    for (int index = 0; index < keys.Count; ++index)
      dict.Add(keys[index], values[index]);
  }

  /// <summary>
  /// Refreshes the list pair from the current dictionary; OnAfterDeserialize rebuilds the
  /// dictionary from that same pair.
  /// </summary>
  public void OnBeforeSerialize() => this.SerDict<IEnnemyWaveRoot, InfiniteParams.PInt>(this.gp.wavesLength, ref this.gp.wavesLength_keys, ref this.gp.wavesLength_values);

  public void OnAfterDeserialize() => this.UnSerDict<IEnnemyWaveRoot, InfiniteParams.PInt>(ref this.gp.wavesLength, this.gp.wavesLength_keys, this.gp.wavesLength_values);

  /// <summary>
  /// Rewrites the given items in place: every Crystal gets amount 1 and every Gold gets stage times
  /// 100, so stage 4 gives 400; other types are untouched. Callers pass the saved last stage plus
  /// one.
  /// </summary>
  public static void HandleBonusPetitPote(IBonusItem[] bonusses, int stage)
  {
    foreach (IBonusItem bonus in bonusses)
    {
      if (bonus.type == BonusItem.BonusType.Crystal)
        bonus.param_i = 1;
      if (bonus.type == BonusItem.BonusType.Gold)
        bonus.param_i = stage * 100;
    }
  }

  /// <summary>
  /// Each lane receives the same pisteInf list, which keeps growing during the loop, so once it
  /// finishes every lane sees all nPistes lanes; they also share one generatedLevel buffer. The
  /// returned list holds only the proxy, so the lanes run only through its Tick. continueGeneration
  /// reads the two largest lane totals, so at least two lanes are needed.
  /// </summary>
  public static List<EnnemySp.ILevelProgress> MakeProgress(
    InfiniteParams.GenParam gp,
    int nPistes)
  {
    List<InfiniteParams.Lint> generatedLevel = new List<InfiniteParams.Lint>();
    List<EnnemySp.ILevelProgress> ilevelProgressList = new List<EnnemySp.ILevelProgress>();
    List<InfiniteParams.InfiniteLevelProgess> pisteInf = new List<InfiniteParams.InfiniteLevelProgess>();
    for (int index = 0; index < nPistes; ++index)
    {
      InfiniteParams.InfiniteLevelProgess infiniteLevelProgess = new InfiniteParams.InfiniteLevelProgess(gp, index, (List<InfiniteParams.InfiniteLevelProgess>) pisteInf, generatedLevel);
      ilevelProgressList.Add((EnnemySp.ILevelProgress) infiniteLevelProgess);
      pisteInf.Add(infiniteLevelProgess);
    }
    List<EnnemySp.ILevelProgress> proxyList = new List<EnnemySp.ILevelProgress>();
    proxyList.Add((EnnemySp.ILevelProgress) new InfiniteParams.InfiniteProxy(pisteInf, gp));
    return proxyList;
  }

  /// <summary>
  /// Static entry point for reading a GenParam written by GenParam.ToStream.
  /// </summary>
  public static InfiniteParams.GenParam unser(NetStream stream) => new InfiniteParams.GenParam(stream);

  /// <summary>
  /// An item paired with an integer weight used by PonderedBag draws. CompareTo returns the other
  /// count minus this count, so List.Sort puts heavier entries first: weights 3 and 7 sort as 7
  /// then 3.
  /// </summary>
  public class Pondered<T> : IComparable
  {
    public T item;
    public int count;

    /// <summary>
    /// Reads the item before the count, the same order Write uses.
    /// </summary>
    public Pondered(NetStream stream, Func<NetStream, T> ReadT)
    {
      this.item = ReadT(stream);
      this.count = stream.ReadInt();
    }

    public Pondered()
    {
    }

    public Pondered(T item, int count)
    {
      this.item = item;
      this.count = count;
    }

    public Pondered(InfiniteParams.Pondered<T> p)
    {
      this.item = p.item;
      this.count = p.count;
    }

    public void Write(NetStream stream, Action<NetStream, T> WriteT)
    {
      WriteT(stream, this.item);
      stream.WriteInt(this.count);
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is another type.
    /// </summary>
    public int CompareTo(object obj)
    {
      InfiniteParams.Pondered<T> pondered = (InfiniteParams.Pondered<T>) obj;
      return pondered.count - this.count;
    }
  }

  /// <summary>
  /// Weighted multiset: l holds one entry per distinct item, getRandom draws proportionally to
  /// count, and last remembers the previous draw. With lastAllowed false, an item equal to last is
  /// left out of the next draw, so the same item is not drawn twice in a row while alternatives
  /// exist.
  /// </summary>
  public class PonderedBag<T1, T> where T1 : InfiniteParams.Pondered<T>, new()
  {
    public List<T1> l = new List<T1>();
    public T last;
    public bool lastAllowed;

    public PonderedBag()
    {
    }

    public PonderedBag(bool lastAllowed, T last)
    {
      this.lastAllowed = lastAllowed;
      this.last = last;
    }

    public PonderedBag(bool lastAllowed) => this.lastAllowed = lastAllowed;

    public PonderedBag(NetStream stream, Func<NetStream, T1> ReadT1, Func<NetStream, T> ReadT) => this.read(stream, ReadT1, ReadT);

    /// <summary>
    /// Stream layout: presence flag and optional last, lastAllowed, then the entry table. Write
    /// emits the same layout, so the two must change together.
    /// </summary>
    protected void read(NetStream stream, Func<NetStream, T1> ReadT1, Func<NetStream, T> ReadT)
    {
      if (stream.ReadBool())
        this.last = ReadT(stream);
      this.lastAllowed = stream.ReadBool();
      this.l = new List<T1>((IEnumerable<T1>) stream.ReadTab<T1>(ReadT1));
    }

    protected void Write(
      NetStream stream,
      Action<NetStream, T1> WriteT1,
      Action<NetStream, T> WriteT)
    {
      // The object cast lets a generic T be null-checked; for a value type such as int it is never
      // null, so the flag is always true and the value follows.
      if ((object) this.last == null)
      {
        stream.WriteBool(false);
      }
      else
      {
        stream.WriteBool(true);
        WriteT(stream, this.last);
      }
      stream.WriteBool(this.lastAllowed);
      stream.WriteTab<T1>(WriteT1, this.l);
    }

    /// <summary>
    /// Matches by Equals, with null matching null. A missing key is appended with count 0 and that
    /// entry returned, so even a read grows the bag and the result is never null.
    /// </summary>
    public InfiniteParams.Pondered<T> this[T key]
    {
      get
      {
        T1 obj = this.l.Find((Predicate<T1>) (_n => (object) key == null && (object) _n.item == null || (object) _n.item != null && _n.item.Equals((object) key)));
        if ((object) obj == null)
        {
          obj = new T1();
          obj.item = key;
          obj.count = 0;
          this.l.Add(obj);
        }
        return (InfiniteParams.Pondered<T>) obj;
      }
    }

    /// <summary>
    /// Sums the counts of eligible entries, draws an integer in [0, sum) and walks the same entries
    /// subtracting counts until the draw falls inside one. Example: A=2, B=3, last A, repeats
    /// disallowed gives sum 3 and always B; with repeats allowed, draw 3 passes A (3 ≥ 2, leaving
    /// 1) and lands on B. The chosen item becomes last.
    /// </summary>
    public T getRandom()
    {
      // A lone entry is returned even if it equals last, and last is not updated.
      if (this.l.Count == 1)
        return (T) this.l[0].item;
      int num1 = 0;
      foreach (T1 secondaryEffect in this.l)
      {
        if (this.lastAllowed || (object) this.last == null || !this.last.Equals((object) secondaryEffect.item))
          num1 += secondaryEffect.count;
      }
      // The integer overload of Random.Range excludes its upper bound, so each unit of weight maps
      // to exactly one draw value.
      int num2 = UnityEngine.Random.Range(0, num1);
      foreach (T1 obj in this.l)
      {
        if (!this.lastAllowed && (object) this.last != null && this.last.Equals((object) obj.item))
        {
          continue;
        }
        else
        {
          if (num2 < obj.count)
          {
            this.last = obj.item;
            return (T) obj.item;
          }
          num2 -= obj.count;
        }
      }
      // Reached when no eligible weight covers the draw, as with an empty bag, all weights zero,
      // or only the excluded last item left; the sum and draw are logged and an exception thrown.
      Debug.Log((object) (" sum = " + num1.ToString() + " tirage = " + num2.ToString()));
      throw new Exception();
    }

    /// <summary>
    /// Builds a new bag of matching entries with fresh wrappers but the same items and weights,
    /// inheriting lastAllowed and last. Draws from it update only its own last, not this bag's.
    /// </summary>
    public InfiniteParams.PonderedBag<T1, T> FindAll(Predicate<T> pred)
    {
      InfiniteParams.PonderedBag<T1, T> ponderedBag = new InfiniteParams.PonderedBag<T1, T>(this.lastAllowed, this.last);
      foreach (T1 secondaryEffect in this.l)
      {
        if (pred(secondaryEffect.item))
        {
          T1 t1 = new T1();
          t1.item = secondaryEffect.item;
          t1.count = secondaryEffect.count;
          ponderedBag.l.Add(t1);
        }
      }
      return ponderedBag;
    }

    /// <summary>
    /// Same as FindAll without filtering, but each weight is replaced by the function's result for
    /// that entry; items are shared, not copied.
    /// </summary>
    public InfiniteParams.PonderedBag<T1, T> MapW(Func<T1, int> pred)
    {
      InfiniteParams.PonderedBag<T1, T> ponderedBag = new InfiniteParams.PonderedBag<T1, T>(this.lastAllowed, this.last);
      foreach (T1 secondaryEffect in this.l)
      {
        T1 t1 = new T1();
        t1.item = secondaryEffect.item;
        t1.count = pred(secondaryEffect);
        ponderedBag.l.Add(t1);
      }
      return ponderedBag;
    }

    public InfiniteParams.Pondered<T> this[int i] => (InfiniteParams.Pondered<T>) this.l[i];

    /// <summary>
    /// The indexer creates a missing entry at count 0, so the first Add of an item leaves count 1
    /// and each later Add raises it by one; equal items merge through Equals.
    /// </summary>
    public void Add(T t)
    {
      InfiniteParams.Pondered<T> pondered = this[t];
      if (pondered == null)
      {
        T1 t1 = new T1();
        t1.item = t;
        t1.count = 1;
        this.l.Add(t1);
      }
      else
        ++pondered.count;
    }

    public int Count => this.l.Count;

    /// <summary>
    /// Lets foreach iterate the entries directly.
    /// </summary>
    public IEnumerator<T1> GetEnumerator() => (IEnumerator<T1>) this.l.GetEnumerator();

    /// <summary>
    /// Orders entries by Pondered.CompareTo, heaviest first.
    /// </summary>
    public void Sort() => this.l.Sort();
  }

  /// <summary>
  /// Wave entry serialized as the wave's position in ewrs; the same array must be given to the
  /// reading constructor, and every wave must be present in it for the round trip.
  /// </summary>
  public class PEnnemyWaveRoot : InfiniteParams.Pondered<IEnnemyWaveRoot>
  {
    public PEnnemyWaveRoot()
    {
    }

    public PEnnemyWaveRoot(NetStream stream, IEnnemyWaveRoot[] ewrs) : base(stream, (Func<NetStream, IEnnemyWaveRoot>) (s => ewrs[s.ReadInt()]))
    {
    }

    public void Write(NetStream stream, IEnnemyWaveRoot[] ewrs) => this.Write(stream, (Action<NetStream, IEnnemyWaveRoot>) ((s, e) => stream.WriteInt(Array.IndexOf<IEnnemyWaveRoot>(ewrs, e))));
  }

  /// <summary>
  /// Weighted choice of waves for one node, serialized by position in a shared wave array.
  /// </summary>
  public class PWaves : InfiniteParams.PonderedBag<InfiniteParams.PEnnemyWaveRoot, IEnnemyWaveRoot>
  {
    public PWaves()
    {
    }

    public PWaves(bool lastAllowed) : base(lastAllowed)
    {
    }

    /// <summary>
    /// Runs the base default constructor, then read, so the stream layout matches PonderedBag's.
    /// </summary>
    public PWaves(NetStream stream, IEnnemyWaveRoot[] ewrs) => this.read(stream, (Func<NetStream, InfiniteParams.PEnnemyWaveRoot>) (s => new InfiniteParams.PEnnemyWaveRoot(s, ewrs)), (Func<NetStream, IEnnemyWaveRoot>) (s => ewrs[s.ReadInt()]));

    public void Write(NetStream stream, IEnnemyWaveRoot[] ewrs) => this.Write(stream, (Action<NetStream, InfiniteParams.PEnnemyWaveRoot>) ((s, p) => p.Write(s, ewrs)), (Action<NetStream, IEnnemyWaveRoot>) ((s, ewr) => s.WriteInt(Array.IndexOf<IEnnemyWaveRoot>(ewrs, ewr))));
  }

  /// <summary>
  /// Per-enemy statistics. count and sumSpaceAfter are totals over all levels, countThisLevel is a
  /// running total for the current level, maxPerLevel and apparitionLevel are its peak and the
  /// number of levels with spawns, and usedInGeneratedLevel limits reuse while generating.
  /// </summary>
  public class Node
  {
    public int indice;
    /// <summary>
    /// Static counter shared by every Node; each node built from an enemy and wave takes the next
    /// value, while nodes read from a stream restore indice without advancing it.
    /// </summary>
    public static int cntindice;
    public IEnnemyParam ep;
    public bool IsBoss;
    public InfiniteParams.PWaves waves;
    /// <summary>
    /// Starts high so the first EndHandleLevel call with a smaller index replaces it.
    /// </summary>
    public int fstApparitionLevel = 1000;
    public bool GUI_deroule;
    public int count;
    private int countThisLevel;
    public int maxPerLevel;
    public int apparitionLevel;
    public int usedInGeneratedLevel;
    public int sumSpaceAfter;

    /// <summary>
    /// A fresh node starts with one wave at weight 1 in a bag that forbids immediate repeats.
    /// </summary>
    public Node(IEnnemyParam e, IEnnemyWaveRoot wave)
    {
      this.ep = e;
      this.waves = new InfiniteParams.PWaves(false);
      this.waves.Add(wave);
      this.indice = InfiniteParams.Node.cntindice++;
    }

    /// <summary>
    /// Reads fields in exactly the order Write emits them. An enemy position of -1 leaves ep null.
    /// </summary>
    public Node(NetStream stream, IEnnemyParam[] eparams, IEnnemyWaveRoot[] ewrs)
    {
      this.indice = stream.ReadInt();
      int index = stream.ReadInt();
      if (index != -1)
        this.ep = eparams[index];
      this.waves = new InfiniteParams.PWaves(stream, ewrs);
      this.count = stream.ReadInt();
      this.countThisLevel = stream.ReadInt();
      this.maxPerLevel = stream.ReadInt();
      this.apparitionLevel = stream.ReadInt();
      this.usedInGeneratedLevel = stream.ReadInt();
      this.sumSpaceAfter = stream.ReadInt();
      this.IsBoss = stream.ReadBool();
      this.fstApparitionLevel = stream.ReadInt();
    }

    /// <summary>
    /// IndexOf yields -1 for a null or unlisted ep, which the reading constructor turns back into a
    /// null ep.
    /// </summary>
    internal void Write(NetStream stream, IList<IEnnemyParam> eparams, IEnnemyWaveRoot[] ewrs)
    {
      stream.WriteInt(this.indice);
      stream.WriteInt(eparams.IndexOf(this.ep));
      this.waves.Write(stream, ewrs);
      stream.WriteInt(this.count);
      stream.WriteInt(this.countThisLevel);
      stream.WriteInt(this.maxPerLevel);
      stream.WriteInt(this.apparitionLevel);
      stream.WriteInt(this.usedInGeneratedLevel);
      stream.WriteInt(this.sumSpaceAfter);
      stream.WriteBool(this.IsBoss);
      stream.WriteInt(this.fstApparitionLevel);
    }

    /// <summary>
    /// Adds howManySpawn times countRepeat to both totals, so a wave of 3 spawns repeated 4 times
    /// adds 12. When After is a pause wave its duration times countAfter goes into sumSpaceAfter,
    /// so a 60-tick pause repeated twice adds 120.
    /// </summary>
    public void HandleCount(IEnnemyWaveRoot W, int countRepeat, IEnnemyWaveRoot After, int countAfter)
    {
      int num = W.howManySpawn * countRepeat;
      this.count += num;
      this.countThisLevel += num;
      if (!this.isPause(After))
        return;
      this.sumSpaceAfter += After.duration * countAfter;
    }

    /// <summary>
    /// A pause is a non-null wave that spawns nothing.
    /// </summary>
    public bool isPause(IEnnemyWaveRoot After) => After != null && After.howManySpawn == 0;

    /// <summary>
    /// Closes a level after its HandleCount calls: keeps the larger of this level's total and the
    /// previous maximum, counts the level as an appearance only if something spawned, resets the
    /// running total, and lowers fstApparitionLevel to index whether or not the node spawned this
    /// level.
    /// </summary>
    public void EndHandleLevel(int index)
    {
      this.maxPerLevel = Mathf.Max(this.countThisLevel, this.maxPerLevel);
      this.apparitionLevel += this.countThisLevel != 0 ? 1 : 0;
      this.countThisLevel = 0;
      this.fstApparitionLevel = Mathf.Min(index, this.fstApparitionLevel);
    }
  }

  /// <summary>
  /// A group of node positions, used as one step of an arrow.
  /// </summary>
  public class Lint
  {
    public List<int> l = new List<int>();

    public Lint(NetStream stream) => this.l = new List<int>((IEnumerable<int>) stream.ReadInts());

    /// <summary>
    /// Copies the list, so later changes to the caller's list do not reach this group.
    /// </summary>
    public Lint(List<int> l) => this.l = new List<int>((IEnumerable<int>) l);

    public void Write(NetStream stream) => stream.WriteInts(this.l);

    public void Sort() => this.l.Sort();

    public InfiniteParams.Lint Copy() => new InfiniteParams.Lint(this.l);

    public int Count => this.l.Count;

    public int this[int i]
    {
      get => this.l[i];
      set => this.l[i] = value;
    }
  }

  /// <summary>
  /// A sequence of groups; arrows built by Following hold three (before, current, next), and
  /// consumers read indexes[0] to indexes[2].
  /// </summary>
  public class Arrow
  {
    public List<InfiniteParams.Lint> indexes;

    public Arrow(NetStream stream) => this.indexes = new List<InfiniteParams.Lint>((IEnumerable<InfiniteParams.Lint>) stream.ReadTab<InfiniteParams.Lint>((Func<NetStream, InfiniteParams.Lint>) (s => new InfiniteParams.Lint(stream))));

    /// <summary>
    /// Each group is copied and then sorted, so two observations with the same nodes in another
    /// order compare equal and the callers' lists stay unsorted.
    /// </summary>
    public Arrow(List<List<int>> indexes)
    {
      this.indexes = indexes.ConvertAll<InfiniteParams.Lint>((Converter<List<int>, InfiniteParams.Lint>) (x => new InfiniteParams.Lint(x)));
      this.indexes.ForEach((Action<InfiniteParams.Lint>) (l => l.Sort()));
    }

    /// <summary>
    /// Deep copy: each group gets its own list, so editing or extending the copy leaves the source
    /// arrow unchanged.
    /// </summary>
    public Arrow(InfiniteParams.Arrow a) => this.indexes = a.indexes.ConvertAll<InfiniteParams.Lint>((Converter<InfiniteParams.Lint, InfiniteParams.Lint>) (x => x.Copy()));

    public void Write(NetStream stream) => stream.WriteTab<InfiniteParams.Lint>((Action<NetStream, InfiniteParams.Lint>) ((s, item) => item.Write(s)), this.indexes);

    /// <summary>
    /// Element-wise comparison of groups; PonderedBag uses it to merge repeated triples into one
    /// weighted entry and to exclude last. The cast throws for a non-Arrow argument.
    /// </summary>
    public override bool Equals(object obj)
    {
      InfiniteParams.Arrow arrow = (InfiniteParams.Arrow) obj;
      if (arrow.indexes.Count != this.indexes.Count)
        return false;
      for (int index1 = 0; index1 < this.indexes.Count; ++index1)
      {
        if (arrow.indexes[index1].Count != this.indexes[index1].Count)
          return false;
        for (int index2 = 0; index2 < this.indexes[index1].Count; ++index2)
        {
          if (arrow.indexes[index1][index2] != this.indexes[index1][index2])
            return false;
        }
      }
      return true;
    }
  }

  public class Pint : InfiniteParams.Pondered<int>
  {
    public Pint()
    {
    }

    public Pint(NetStream stream) : base(stream, (Func<NetStream, int>) (s => s.ReadInt()))
    {
    }

    public void Write(NetStream stream) => this.Write(stream, (Action<NetStream, int>) ((s, i) => s.WriteInt(i)));
  }

  /// <summary>
  /// Weighted bag of repeat counts; GenParam keeps one per wave in wavesLength.
  /// </summary>
  public class PInt : InfiniteParams.PonderedBag<InfiniteParams.Pint, int>
  {
    public PInt(bool lastAllowed, bool probDecr) : base(lastAllowed)
    {
    }

    public PInt(NetStream stream) : base(stream, (Func<NetStream, InfiniteParams.Pint>) (s => new InfiniteParams.Pint(s)), (Func<NetStream, int>) (s => s.ReadInt()))
    {
    }

    public void Write(NetStream stream) => this.Write(stream, (Action<NetStream, InfiniteParams.Pint>) ((s, p) => p.Write(s)), (Action<NetStream, int>) ((s, i) => s.WriteInt(i)));
  }

  public class Parrow : InfiniteParams.Pondered<InfiniteParams.Arrow>
  {
    public Parrow()
    {
    }

    public Parrow(NetStream stream) : base(stream, (Func<NetStream, InfiniteParams.Arrow>) (s => new InfiniteParams.Arrow(s)))
    {
    }

    public void Write(NetStream stream) => this.Write(stream, (Action<NetStream, InfiniteParams.Arrow>) ((s, p) => p.Write(s)));
  }

  /// <summary>
  /// Weighted bag of arrows; GenParam.arrows counts how often each before/current/next triple was
  /// recorded.
  /// </summary>
  public class PArrow : InfiniteParams.PonderedBag<InfiniteParams.Parrow, InfiniteParams.Arrow>
  {
    public PArrow(bool lastAllowed, bool probDecr) : base(lastAllowed)
    {
    }

    public PArrow(NetStream stream) : base(stream, (Func<NetStream, InfiniteParams.Parrow>) (s => new InfiniteParams.Parrow(s)), (Func<NetStream, InfiniteParams.Arrow>) (s => new InfiniteParams.Arrow(s)))
    {
    }

    public void Write(NetStream stream) => this.Write(stream, (Action<NetStream, InfiniteParams.Parrow>) ((s, p) => p.Write(s)), (Action<NetStream, InfiniteParams.Arrow>) ((s, a) => a.Write(s)));
  }

  /// <summary>
  /// Everything the generator needs. Groups in arrows hold positions in nodes, read as nodes[i],
  /// while FindIndice returns a node's indice field, so the two only agree while each node's indice
  /// equals its position.
  /// </summary>
  public class GenParam
  {
    public IEnnemyWave WaveBonus;
    public IEnnemyWave WaveBonusPetitPote;
    public List<InfiniteParams.Node> nodes;
    public InfiniteParams.PArrow arrows;
    public InfiniteParams.Arrow generated;
    /// <summary>
    /// Repeat-count distribution per wave; Insert looks up every wave it queues here, so each wave
    /// in a node's bag needs a key.
    /// </summary>
    public Dictionary<IEnnemyWaveRoot, InfiniteParams.PInt> wavesLength;
    /// <summary>
    /// Flattened copy of wavesLength produced by OnBeforeSerialize.
    /// </summary>
    public List<IEnnemyWaveRoot> wavesLength_keys;
    public List<InfiniteParams.PInt> wavesLength_values;
    /// <summary>
    /// One flag per enemy type, rebuilt by computeActiveEnnemis before writing.
    /// </summary>
    public bool[] _activeEnnemies;

    public GenParam()
    {
    }

    /// <summary>
    /// Reads in the order ToStream writes: asset header, nodes, arrows, generated, wavesLength with
    /// keys as positions in allwaves, active flags, then the two bonus waves.
    /// </summary>
    public GenParam(NetStream stream)
    {
      FlatEnnemyParam[] allEnnemis;
      IEnnemyWaveRoot[] allwaves;
      WeaponFlat[] allweaponsMSeq;
      IWaveCurve[] all_curves;
      UnityEngine.AnimationCurve[] all_Animationcurves;
      IBonusItem[] allBonusses;
      IBulletWeaponScriptableROOT[] allweapons;
      EnnemyWaveMultiSeqFlat.ReadHead(stream, out allweaponsMSeq, out all_curves, out all_Animationcurves, out allBonusses, out allwaves, out allweapons, out allEnnemis);
      this.nodes = new List<InfiniteParams.Node>((IEnumerable<InfiniteParams.Node>) stream.ReadTab<InfiniteParams.Node>((Func<NetStream, InfiniteParams.Node>) (s => new InfiniteParams.Node(s, (IEnnemyParam[]) allEnnemis, allwaves))));
      this.arrows = new InfiniteParams.PArrow(stream);
      this.generated = new InfiniteParams.Arrow(stream);
      this.wavesLength = stream.ReadDict<IEnnemyWaveRoot, InfiniteParams.PInt>((Func<NetStream, IEnnemyWaveRoot>) (s => allwaves[s.ReadInt()]), (Func<NetStream, InfiniteParams.PInt>) (s => new InfiniteParams.PInt(s)));
      this._activeEnnemies = stream.ReadBools();
      this.WaveBonus = (IEnnemyWave) SerialisationTools.ReadList<IEnnemyWaveRoot>(stream, allwaves);
      this.WaveBonusPetitPote = (IEnnemyWave) SerialisationTools.ReadList<IEnnemyWaveRoot>(stream, allwaves);
    }

    /// <summary>
    /// Sizes the array to GameLib.I.count_ennemys, then lets both bonus waves, each node's enemy
    /// param and every wave in its bag mark the enemies they use. Nodes without an enemy param are
    /// skipped entirely.
    /// </summary>
    public void computeActiveEnnemis()
    {
      this._activeEnnemies = new bool[GameLib.I.count_ennemys];
      this.WaveBonus.MarkActiveEnnemies(this._activeEnnemies);
      this.WaveBonusPetitPote.MarkActiveEnnemies(this._activeEnnemies);
      foreach (InfiniteParams.Node node in this.nodes)
      {
        if (node.ep != null)
        {
          node.ep.MarkActiveEnnemies(this._activeEnnemies);
          node.waves.l.ForEach((Action<InfiniteParams.PEnnemyWaveRoot>) (wp => wp.item.MarkActiveEnnemies(this._activeEnnemies)));
        }
      }
    }

    /// <summary>
    /// Gathers every asset reachable from the waves into shared tables, then writes the tables
    /// followed by the generation data that refers to them by position. The table order must match
    /// EnnemyWaveMultiSeqFlat.ReadHead and the stream constructor.
    /// </summary>
    public NetStream ToStream()
    {
      this.computeActiveEnnemis();
      List<DirectionCurve> all_dcurves = new List<DirectionCurve>();
      List<WaveCurve> all_curves = new List<WaveCurve>();
      List<UnityEngine.AnimationCurve> all_Animationcurves = new List<UnityEngine.AnimationCurve>();
      List<EnnemyWaveRoot> allWaves = new List<EnnemyWaveRoot>();
      // The two bonus waves go first, so they occupy positions 0 and 1 of the wave table.
      allWaves.Add((EnnemyWaveRoot) this.WaveBonus);
      allWaves.Add((EnnemyWaveRoot) this.WaveBonusPetitPote);
      // Adds each wavesLength key to the wave table; Contains keeps every key to a single entry.
      foreach (InfiniteParams.Node node in this.nodes)
      {
        foreach (IEnnemyWaveRoot key in this.wavesLength.Keys)
        {
          if (!allWaves.Contains((EnnemyWaveRoot) key))
            allWaves.Add((EnnemyWaveRoot) key);
        }
      }
      List<BonusItem> Bonusses = new List<BonusItem>();
      List<BulletWeaponScriptableROOT> allweapons = new List<BulletWeaponScriptableROOT>();
      List<BulletWeaponMultiSeq> allweaponsMSeq = new List<BulletWeaponMultiSeq>();
      List<EnnemyParam> allEnnemis = new List<EnnemyParam>();
      // Collect receives allWaves too, and the bound is re-read each pass, so waves appended
      // during collection are collected as well.
      for (int index = 0; index < allWaves.Count; ++index)
        allWaves[index].Collect(allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, Bonusses, allweapons, allEnnemis, allWaves);
      // Tables are written before anything that refers to them by position.
      NetStream stream = new NetStream();
      stream.WriteTab<DirectionCurve>((Action<NetStream, DirectionCurve>) ((s, b) => b.Write(s)), all_dcurves);
      stream.WriteTab<WaveCurve>((Action<NetStream, WaveCurve>) ((s, b) => b.Write(s)), all_curves);
      UnityEngine.Debug.Log((object) ("WRITE THERE IS " + allWaves.Count + " waves " + all_curves.Count + " curves " + all_dcurves.Count + " direction curves " + all_Animationcurves.Count + " animation curves, " + Bonusses.Count + " bonusses, " + allweapons.Count + " weapons " + allEnnemis.Count + " ennemis " + allweaponsMSeq.Count + " weapons MSeq"));
      stream.WriteTab<UnityEngine.AnimationCurve>((Action<NetStream, UnityEngine.AnimationCurve>) ((s, b) => SerialisationTools.WriteAnimationCurve(s, b)), all_Animationcurves);
      stream.WriteTab<BonusItem>((Action<NetStream, BonusItem>) ((s, b) => b.Write(s)), Bonusses);
      UnityEngine.Debug.Log((object) ("stream position " + stream.WritePosition + " after Bonusses"));
      stream.WriteTab<BulletWeaponMultiSeq>((Action<NetStream, BulletWeaponMultiSeq>) ((s, e) => SerialisationTools.WriteWeapon(allweapons, s, e)), allweaponsMSeq);
      UnityEngine.Debug.Log((object) ("stream position " + stream.WritePosition + " after allweaponsMSeq"));
      stream.WriteTab<BulletWeaponScriptableROOT>((Action<NetStream, BulletWeaponScriptableROOT>) ((s, e) => e.Write(stream, allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allEnnemis, Bonusses, allweapons)), allweapons);
      UnityEngine.Debug.Log((object) ("stream position " + stream.WritePosition + " after allweapons"));
      stream.WriteTab<EnnemyParam>((Action<NetStream, EnnemyParam>) ((s, e) => e.Write(stream, allweaponsMSeq, allEnnemis, Bonusses, allweapons, allWaves)), allEnnemis);
      UnityEngine.Debug.Log((object) ("stream position " + stream.WritePosition + " after allEnnemis"));
      stream.WriteTab<EnnemyWaveRoot>((Action<NetStream, EnnemyWaveRoot>) ((s, e) => e.Write(s, allweaponsMSeq, all_dcurves, all_curves, all_Animationcurves, allEnnemis, Bonusses, allweapons)), allWaves);
      UnityEngine.Debug.Log((object) ("stream position " + stream.WritePosition + " after waves"));
      // One array in the final wave order, used for every wave position written below.
      IEnnemyWaveRoot[] allwaves_i = allWaves.ConvertAll<IEnnemyWaveRoot>((Converter<EnnemyWaveRoot, IEnnemyWaveRoot>) (x => (IEnnemyWaveRoot) x)).ToArray();
      stream.WriteTab<InfiniteParams.Node>((Action<NetStream, InfiniteParams.Node>) ((s, n) => n.Write(s, allEnnemis.ConvertAll<IEnnemyParam>((Converter<EnnemyParam, IEnnemyParam>) (x => (IEnnemyParam) x)).ToArray(), allwaves_i)), this.nodes);
      this.arrows.Write(stream);
      this.generated.Write(stream);
      // Keys are written as positions in allwaves_i, which the reader maps back through its own
      // wave table.
      stream.WriteDict<IEnnemyWaveRoot, InfiniteParams.PInt>(this.wavesLength, (Action<NetStream, IEnnemyWaveRoot>) ((s, k) => s.WriteInt(Array.IndexOf<IEnnemyWaveRoot>(allwaves_i, k))), (Action<NetStream, InfiniteParams.PInt>) ((s, v) => v.Write(s)));
      stream.WriteBools(this._activeEnnemies);
      // Written last, matching the two ReadList calls that end the stream constructor.
      SerialisationTools.WriteTab<EnnemyWaveRoot>(stream, allWaves, (EnnemyWaveRoot) this.WaveBonus);
      SerialisationTools.WriteTab<EnnemyWaveRoot>(stream, allWaves, (EnnemyWaveRoot) this.WaveBonusPetitPote);
      return stream;
    }

    /// <summary>
    /// Joins a group's node positions with trailing underscores, so group [2, 5] gives "2_5_".
    /// </summary>
    public string debugNode(InfiniteParams.Parrow l, int a)
    {
      string str1 = string.Empty;
      foreach (int num in l.item.indexes[a].l)
      {
        str1 = str1 + num.ToString() + "_";
      }
      return str1;
    }

    /// <summary>
    /// Same as debugNode but with each node's enemy name minus its prefix; every listed node needs
    /// a non-null ep.
    /// </summary>
    public string debugLabel(InfiniteParams.Parrow l, int a)
    {
      string str1 = string.Empty;
      foreach (int index in l.item.indexes[a].l)
      {
        str1 = str1 + this.nodes[index].ep.name.Replace("Ennemy_", string.Empty).Replace("Enemy_", string.Empty) + "_";
      }
      return str1;
    }

    /// <summary>
    /// Names a graph vertex after two groups of an arrow, for example "N2_5_S7_" for groups [2, 5]
    /// and [7].
    /// </summary>
    public string debugNode(InfiniteParams.Parrow l, int a, int b) => "N" + this.debugNode(l, a) + "S" + this.debugNode(l, b);

    /// <summary>
    /// Writes a Graphviz file DEBUG_GRAPH.dot to the working directory: each arrow declares a
    /// labelled vertex for its first two groups and one for its last two, then an edge joins them.
    /// Vertices repeated across arrows share a name and collapse into one. Every arrow needs at
    /// least three groups.
    /// </summary>
    public void Debug()
    {
      string contents = "digraph A{\n{\n";
      foreach (InfiniteParams.Parrow arrow in this.arrows)
      {
        for (int a = 0; a < 2; ++a)
          contents = contents + "N" + this.debugNode(arrow, a) + "S" + this.debugNode(arrow, a + 1) + "[label=\"" + this.debugLabel(arrow, a) + "-" + this.debugLabel(arrow, a + 1) + "\"];\n";
      }
      string str1 = contents + "}\n";
      foreach (InfiniteParams.Parrow arrow in this.arrows)
      {
        string str2 = str1;
        str1 = str2 + this.debugNode(arrow, 0, 1) + " -> " + this.debugNode(arrow, 1, 2) + ";\n";
      }
      File.WriteAllText("DEBUG_GRAPH.dot", str1 + "}\n");
    }

    /// <summary>
    /// Waves carrying a curve resolve to their enemy param; any other wave resolves to null and so
    /// matches a node with no enemy. Nodes are matched by reference. Returns -1 and logs when no
    /// node matches, and returns -1 when the match has no enemy param.
    /// </summary>
    public int FindIndice(IEnnemyWaveRoot W)
    {
      IEnnemyParam eparam = (IEnnemyParam) null;
      if (W is IEnnemyWaveWithCurve)
        eparam = (W as IEnnemyWaveWithCurve).ennemy;
      InfiniteParams.Node node = this.nodes.Find((Predicate<InfiniteParams.Node>) (_n => (object) _n.ep == (object) eparam));
      if (node == null)
      {
        UnityEngine.Debug.LogError((object) ("FAIL - " + (object) W));
        return -1;
      }
      return node.ep == null ? -1 : node.indice;
    }

    /// <summary>
    /// Records one observed transition. The new Arrow sorts copies of the three groups, and Add
    /// merges it with an equal triple, so repeated observations raise that triple's weight.
    /// </summary>
    public void Following(List<int> before_i, List<int> current_i, List<int> next_i) => this.arrows.Add(new InfiniteParams.Arrow(new List<List<int>>()
    {
      before_i,
      current_i,
      next_i
    }));

    /// <summary>
    /// Order-sensitive comparison, which is why arrows sort their groups. A null current counts as
    /// different; otherwise next must be non-null.
    /// </summary>
    public bool different(List<int> current, List<int> next)
    {
      if (current == null || current.Count != next.Count)
        return true;
      for (int index = 0; index < current.Count; ++index)
      {
        if (current[index] != next[index])
          return true;
      }
      return false;
    }

    public bool different(InfiniteParams.Lint current, InfiniteParams.Lint next) => this.different(current.l, next.l);

    public bool same(InfiniteParams.Lint current, InfiniteParams.Lint next) => !this.different(current, next);

    /// <summary>
    /// A group is usable at levelMaximum only if each node has first appeared at or before that
    /// level, is not a boss and is still below its per-level maximum. An empty group passes.
    /// </summary>
    public bool disponibles(InfiniteParams.Lint ln, int levelMaximum) => ln.l.TrueForAll((Predicate<int>) (ni => this.nodes[ni].fstApparitionLevel <= levelMaximum && !this.nodes[ni].IsBoss && this.nodes[ni].usedInGeneratedLevel < this.nodes[ni].maxPerLevel));

    /// <summary>
    /// Seeds generated with a copy of a weighted random arrow, resets usage counts, then appends
    /// one group at a time from nextCombi on the last two groups, counting each node use, until
    /// maxLengthGenerated or until no arrow continues. The loop starts at the seed's length, so the
    /// seed needs at least two groups.
    /// </summary>
    public void GenerateLevelList(int maxLengthGenerated, int maxLevel)
    {
      this.generated = new InfiniteParams.Arrow(this.arrows.getRandom());
      foreach (InfiniteParams.Node node in this.nodes)
        node.usedInGeneratedLevel = 0;
      for (int count = this.generated.indexes.Count; count < maxLengthGenerated; ++count)
      {
        InfiniteParams.Lint ln = this.nextCombi(this.generated.indexes[count - 2], this.generated.indexes[count - 1], maxLevel);
        if (ln == null)
          break;
        ln.l.ForEach((Action<int>) (ni =>
        {
          InfiniteParams.Node node1 = this.nodes[ni];
          int usedInGeneratedLevel = node1.usedInGeneratedLevel;
          node1.usedInGeneratedLevel = usedInGeneratedLevel + 1;
        }));
        this.generated.indexes.Add(ln);
      }
    }

    /// <summary>
    /// Keeps arrows whose first two groups equal predpred and pred and whose third group is
    /// available, then weights each by count times one plus the latest first-appearance level among
    /// the third group's nodes. Example: count 2 with nodes first seen at levels 3 and 5 gives 2 ×
    /// (1 + 5) = 12, so groups of later-appearing enemies are favored. Returns null when nothing
    /// matches.
    /// </summary>
    public InfiniteParams.Lint nextCombi(
      InfiniteParams.Lint predpred,
      InfiniteParams.Lint pred,
      int levelMaximum)
    {
      InfiniteParams.PonderedBag<InfiniteParams.Parrow, InfiniteParams.Arrow> ponderedBag = this.arrows.FindAll((Predicate<InfiniteParams.Arrow>) (a => this.same(a.indexes[0], predpred) && this.same(a.indexes[1], pred) && this.disponibles(a.indexes[2], levelMaximum)));
      if (ponderedBag.Count == 0)
        return (InfiniteParams.Lint) null;
      // The returned group is the instance stored inside the arrow in arrows, not a copy.
      return (ponderedBag.MapW((Func<InfiniteParams.Parrow, int>) (p => p.count * (1 + Utils.fold1<int>(p.item.indexes[2].l.ConvertAll<int>((Converter<int, int>) (i => this.nodes[i].fstApparitionLevel)), new Func<int, int, int>(Mathf.Max))))).getRandom() as InfiniteParams.Arrow).indexes[2];
    }
  }

  /// <summary>
  /// One lane. waves, repeat and pauseAfter are parallel queues: each entry pushes one value to all
  /// three and each removal pops all three, and a null wave marks a pure pause. count is the total
  /// ticks queued on the lane so far, used to balance lanes, and lastIndex is the node position of
  /// the last wave queued here.
  /// </summary>
  public class InfiniteLevelProgess : EnnemySp.ILevelProgress
  {
    /// <summary>
    /// Replaced by the proxy's constructor with the petit pote wave's own bonus chances.
    /// </summary>
    public float[] bonusRandOverride = new float[4]
    {
      0.25f,
      0.33f,
      0.5f,
      1f
    };
    private const int AvanceRapidLimit = 4;
    private InfiniteParams.GenParam gp;
    private int index;
    private List<InfiniteParams.InfiniteLevelProgess> pisteGen;
    private Queue<int> repeat = new Queue<int>();
    private Queue<IEnnemyWaveRoot> waves = new Queue<IEnnemyWaveRoot>();
    private Queue<int> pauseAfter = new Queue<int>();
    /// <summary>
    /// Starts at -1, which no group contains, so the first generation pass takes the full-insert
    /// path.
    /// </summary>
    private int lastIndex = -1;
    private List<InfiniteParams.Lint> generatedLevel;
    public IBonusItem[] bonussesOverride;
    private int count;

    public InfiniteLevelProgess(
      InfiniteParams.GenParam gp,
      int index,
      List<InfiniteParams.InfiniteLevelProgess> pisteGen,
      List<InfiniteParams.Lint> generatedLevel)
    {
      this.gp = gp;
      this.index = index;
      this.pisteGen = pisteGen;
      this.generatedLevel = generatedLevel;
    }

    /// <summary>
    /// An endless lane never ends and reports no progress fraction.
    /// </summary>
    public override bool ended => false;

    public override float progress => -1f;

    public override void progressDEBUBG(int nt)
    {
    }

    /// <summary>
    /// While waiting, counts down; if more than 4 ticks remain and no enemy bullet spawner has
    /// bullets left, the wait is cut to 4. Otherwise it serves the head of the queues: a null wave
    /// is a pure pause, a flat wave without an enemy is a timed pause, and a real wave is spawned
    /// through HandleWave and stays at the head until nextWave pops it. An empty lane generates
    /// until it has something.
    /// </summary>
    public override void Tick(EnnemySp ennemySp)
    {
      if (this.ntickToWait >= 1)
      {
        --this.ntickToWait;
        if (this.ntickToWait > 4 && Array.TrueForAll<ConfigIngame.BulletSpawnerConfig>(ConfigIngame.I.ennemyBulletSpawnConfig, (Predicate<ConfigIngame.BulletSpawnerConfig>) (x => x.bm.bullets.count == 0)))
          this.ntickToWait = 4;
      }
      else
      {
        if (this.waves.Count != 0)
        {
          IEnnemyWaveRoot w = this.waves.Peek();
          if (w == null)
          {
            this.ntickToWait += this.pauseAfter.Dequeue();
            this.waves.Dequeue();
            this.repeat.Dequeue();
          }
          else
          {
            EnnemyWaveFlat ennemyWaveFlat;
            if (w is EnnemyWaveFlat && (ennemyWaveFlat = w as EnnemyWaveFlat).ennemy == null)
            {
              this.waves.Dequeue();
              // A wave with no enemy waits its pause plus repeat times its duration; pause 20,
              // repeat 3 and duration 30 give 110 ticks.
              this.ntickToWait += this.pauseAfter.Dequeue() + this.repeat.Dequeue() * ennemyWaveFlat.duration;
            }
            else
            {
              // The override is written into the queued wave object, which is the same instance
              // held in the node's bag, so later uses of that wave keep these bonuses.
              // HandleBonusPetitPote also rewrites the shared override items for the current stage
              // each time.
              if (w is EnnemyWaveFlat && this.bonussesOverride != null && (w as EnnemyWaveFlat).bonuses != null && (w as EnnemyWaveFlat).bonuses.Length != 0)
              {
                InfiniteParams.HandleBonusPetitPote(this.bonussesOverride, Data.I.pref_lastStage.val + 1);
                (w as EnnemyWaveFlat).bonuses = this.bonussesOverride;
                (w as EnnemyWaveFlat).bonusRand = this.bonusRandOverride;
              }
              this.HandleWave(w, ennemySp);
            }
          }
        }
        else
        {
          // continueGeneration can fill other lanes without touching this one, so it is called
          // until this lane has an entry.
          while (this.waves.Count == 0)
            this.continueGeneration(this.maxLevel);
        }
      }
    }

    /// <summary>
    /// Highest first-appearance level allowed for generated groups; stage 4 allows nodes up to
    /// level 13.
    /// </summary>
    private int maxLevel => InfiniteParams.InfiniteProxy.stage * 3 + 1;

    /// <summary>
    /// Pads the lane with one pause entry so its queued total reaches expectedCount: count 80 with
    /// target 120 queues a 40-tick pause and sets count to 120. Nothing happens at or above the
    /// target.
    /// </summary>
    private void FillWithPause(int expectedCount)
    {
      int num = expectedCount - this.count;
      if (num <= 0)
        return;
      this.repeat.Enqueue(0);
      this.waves.Enqueue((IEnnemyWaveRoot) null);
      this.pauseAfter.Enqueue(num);
      this.count += num;
    }

    /// <summary>
    /// Spreads the group's nodes over lanes in random order. A lane keeps receiving nodes until its
    /// count exceeds maxLen, after which this call moves on and never returns to it; nodes left
    /// when lanes run out are dropped. Each node queues a weighted random wave, a weighted repeat
    /// count from wavesLength and a pause equal to its average space after, and the lane's count
    /// grows by the ticks this adds. With infinite false the spawn count also raises
    /// usedInGeneratedLevel; callers in this file pass true.
    /// </summary>
    private void Insert(List<int> combi, int maxLen, bool infinite)
    {
      // A shuffled lane order keeps the same lane from always being filled first.
      int[] array = new int[this.pisteGen.Count];
      for (int index = 0; index < array.Length; ++index)
        array[index] = index;
      Utils.shuffle<int>(array);
      Utils.shuffle<int>((IList<int>) combi);
      int index1 = 0;
      int index2 = 0;
      while (index2 < combi.Count && index1 < this.pisteGen.Count)
      {
        if (this.pisteGen[array[index1]].count > maxLen)
        {
          ++index1;
        }
        else
        {
          InfiniteParams.Node node = this.gp.nodes[combi[index2]];
          IEnnemyWaveRoot ennemyWaveRoot = node.waves.getRandom();
          // The chosen wave must be a key of wavesLength, or the lookup throws
          // KeyNotFoundException.
          int num1 = this.gp.wavesLength[ennemyWaveRoot].getRandom();
          int num2 = ennemyWaveRoot.howManySpawn * num1;
          if (!infinite)
            node.usedInGeneratedLevel += num2;
          this.pisteGen[array[index1]].waves.Enqueue(ennemyWaveRoot);
          this.pisteGen[array[index1]].repeat.Enqueue(num1);
          // Integer average of recorded pause ticks per spawn; node.count must be non-zero.
          int num3 = node.sumSpaceAfter / node.count;
          this.pisteGen[array[index1]].pauseAfter.Enqueue(num3);
          InfiniteParams.InfiniteLevelProgess infiniteLevelProgess = this.pisteGen[array[index1]];
          // Example: ntickToWait 10, repeat 3, ntickToWaitAfter 5 and pause 20 add 10 × 3 + 5 + 20
          // = 55 ticks.
          infiniteLevelProgess.count = infiniteLevelProgess.count + (ennemyWaveRoot.ntickToWait * num1 + ennemyWaveRoot.ntickToWaitAfter + num3);
          this.pisteGen[array[index1]].lastIndex = combi[index2];
          ++index2;
        }
      }
    }

    /// <summary>
    /// When wave_i has reached the head's repeat count, the wave is finished: its pause becomes the
    /// wait, all three queues are popped, counters reset, and an emptied lane generates more.
    /// Otherwise one more shot is counted and the wait becomes the wave's ntickToWaitAfter, or 0
    /// for a null wave.
    /// </summary>
    public override void nextWave(IEnnemyWaveRoot w)
    {
      if (this.wave_i == this.repeat.Peek())
      {
        this.wave_i = 0;
        this.ntickToWait = this.pauseAfter.Dequeue();
        this.repeat.Dequeue();
        this.waves.Dequeue();
        this.Shot_since_last = 0;
        if (this.waves.Count != 0)
          return;
        this.continueGeneration(this.maxLevel);
      }
      else
      {
        ++this.Shot_since_last;
        this.ntickToWait = w != null ? w.ntickToWaitAfter : 0;
      }
    }

    /// <summary>
    /// True only when all three groups of the arrow are available at maxLevel; the arrow needs at
    /// least three groups.
    /// </summary>
    private bool filterArrow(int maxLevel, InfiniteParams.Arrow x) => this.gp.disponibles(x.indexes[0], maxLevel) && this.gp.disponibles(x.indexes[1], maxLevel) && this.gp.disponibles(x.indexes[2], maxLevel);

    /// <summary>
    /// generatedLevel is shared by all lanes, so whichever lane calls this consumes the next group
    /// for everyone. First it tops the buffer up to three groups, from a whole random available
    /// arrow or by chaining nextCombi on the first two, then pops the first group and queues it
    /// across lanes. With no available arrow, getRandom on the filtered bag throws.
    /// </summary>
    private void continueGeneration(int maxLevel)
    {
      if (this.generatedLevel.Count < 2)
      {
        InfiniteParams.PonderedBag<InfiniteParams.Parrow, InfiniteParams.Arrow> ponderedBag = this.gp.arrows.FindAll((Predicate<InfiniteParams.Arrow>) (x => this.filterArrow(maxLevel, x)));
        // Appends all groups of the arrow, three for those built by Following.
        this.generatedLevel.AddRange((IEnumerable<InfiniteParams.Lint>) (ponderedBag.getRandom() as InfiniteParams.Arrow).indexes);
      }
      if (this.generatedLevel.Count < 3)
      {
        InfiniteParams.Lint lint = this.gp.nextCombi(this.generatedLevel[0], this.generatedLevel[1], maxLevel);
        // No continuation: falls back to another whole random available arrow.
        if (lint == null)
        {
          InfiniteParams.PonderedBag<InfiniteParams.Parrow, InfiniteParams.Arrow> ponderedBag = this.gp.arrows.FindAll((Predicate<InfiniteParams.Arrow>) (x => this.filterArrow(maxLevel, x)));
          this.generatedLevel.AddRange((IEnumerable<InfiniteParams.Lint>) (ponderedBag.getRandom() as InfiniteParams.Arrow).indexes);
        }
        else
          this.generatedLevel.Add(lint);
      }
      List<int> l1 = this.generatedLevel[0].l;
      this.generatedLevel.RemoveAt(0);
      List<int> counts = this.pisteGen.ConvertAll<int>((Converter<InfiniteParams.InfiniteLevelProgess, int>) (x => x.count));
      List<int> l2 = new List<int>((IEnumerable<int>) counts);
      l2.Sort();
      // Largest lane total, at least 1, and the second largest; with totals 100, 60 and 40 these
      // are 100 and 60. At least two lanes are required.
      int last = Mathf.Max(1, l2[l2.Count - 1]);
      int beforeLast = l2[l2.Count - 2];
      List<int> combiApres = this.pisteGen.ConvertAll<int>((Converter<InfiniteParams.InfiniteLevelProgess, int>) (piste => piste.lastIndex));
      // When every lane's last node is in the group, the group continues what is already playing:
      // only its nodes not currently last on any lane are added, after padding lanes to the second
      // largest total. If none are new, nothing is queued and the caller tries again with the next
      // group.
      if (combiApres.TrueForAll((Predicate<int>) (x => l1.Contains(x))))
      {
        List<int> intList = l1.FindAll((Predicate<int>) (x => !combiApres.Contains(x)));
        if (intList.Count == 0)
          return;
        this.pisteGen.ForEach((Action<InfiniteParams.InfiniteLevelProgess>) (piste => piste.FillWithPause(beforeLast)));
        this.Insert(intList, beforeLast, true);
      }
      else
      {
        // Otherwise every lane is padded to the largest total and the whole group is inserted with
        // that limit; with totals 100, 60 and 40 the two shorter lanes get 40- and 60-tick pauses
        // first.
        this.pisteGen.ForEach((Action<InfiniteParams.InfiniteLevelProgess>) (piste => piste.FillWithPause(last)));
        this.Insert(l1, last, true);
      }
    }

    /// <summary>
    /// Clears the shared buffer, so clearing it through any one lane clears it for all.
    /// </summary>
    public void reset() => this.generatedLevel.Clear();
  }

  /// <summary>
  /// The level progress the game actually drives. Its Tick runs a step machine: 0 starts a stage, 1
  /// waits for a clear screen then goes to nextStep, 2 runs the lanes, 3 spawns the bonus wave, 4,
  /// 7 and 8 handle a checkpoint, and 5 and 6 announce and spawn a boss.
  /// </summary>
  public class InfiniteProxy : EnnemySp.ILevelProgress
  {
    private const int periodeBoss = 5;
    private const int periodeCheckPoint = 5;
    private int lastBoss = -1;
    private List<InfiniteParams.InfiniteLevelProgess> pistes;
    private InfiniteParams.GenParam genp;
    /// <summary>
    /// Static, so shared by all instances and read by the lanes' maxLevel; each new proxy resets
    /// stage and step.
    /// </summary>
    public static int stage;
    public static int step;
    public static int nextStep;
    /// <summary>
    /// Stages left before the next boss; waitAfterBoss holds the rest of the current five-stage
    /// cycle.
    /// </summary>
    private int waitBeforeBoss;
    private int waitAfterBoss;
    private bool petitpote;
    private bool stopMusic;

    /// <summary>
    /// Starts 36 ticks before step 0, from the saved last stage. waitBeforeBoss is 2 or 3, since
    /// the integer range excludes 4, and waitAfterBoss is 3 or 2. The petit pote wave's bonus items
    /// are gathered into one array that every lane shares.
    /// </summary>
    public InfiniteProxy(List<InfiniteParams.InfiniteLevelProgess> pistes, InfiniteParams.GenParam genp)
    {
      this.pistes = pistes;
      this.genp = genp;
      InfiniteParams.InfiniteProxy.stage = Data.I.pref_lastStage.val;
      InfiniteParams.InfiniteProxy.step = 0;
      this.ntickToWait = 36;
      this.waitBeforeBoss = UnityEngine.Random.Range(2, 4);
      this.waitAfterBoss = 5 - this.waitBeforeBoss;
      IBonusItem[] bonusses = new IBonusItem[genp.WaveBonusPetitPote.bonusesLength];
      for (int index = 0; index < bonusses.Length; ++index)
        bonusses[index] = genp.WaveBonusPetitPote.bonus(index);
      pistes.ForEach((Action<InfiniteParams.InfiniteLevelProgess>) (p =>
      {
        p.bonussesOverride = bonusses;
        p.bonusRandOverride = genp.WaveBonusPetitPote.bonusRand;
      }));
    }

    /// <summary>
    /// Rarity 2 is tried with chance 0.1, rarity 1 with 0.9 × 0.2 = 0.18, and rarity 0 otherwise;
    /// each choice falls back to lower rarities when nothing qualifies, and -1 means none was
    /// found.
    /// </summary>
    private int GetWeaponId(Data.WeaponType type)
    {
      float num1 = 0.1f;
      float num2 = 0.2f;
      bool flag1 = (double) UnityEngine.Random.value < (double) num1;
      bool flag2 = !flag1 && (double) UnityEngine.Random.value < (double) num2;
      int randomWeapon;
      if (flag1)
      {
        randomWeapon = this.GetRandomWeapon(type, 2);
        if (randomWeapon < 0)
          randomWeapon = this.GetRandomWeapon(type, 1);
        if (randomWeapon < 0)
          randomWeapon = this.GetRandomWeapon(type, 0);
      }
      else if (flag2)
      {
        randomWeapon = this.GetRandomWeapon(type, 1);
        if (randomWeapon < 0)
          randomWeapon = this.GetRandomWeapon(type, 0);
      }
      else
        randomWeapon = this.GetRandomWeapon(type, 0);
      return randomWeapon;
    }

    /// <summary>
    /// Picks uniformly among tiers of the given type with that rarity whose tier preference is not
    /// negative. Passive weapons, and any type outside the switch, yield -1.
    /// </summary>
    private int GetRandomWeapon(Data.WeaponType type, int rarity)
    {
      List<int> intList = new List<int>();
      IPlayerPreferenceArrayInt pref_tiers = Data.I.pref_tiers(type);
      int num = type == Data.WeaponType.Ship ? Data.nbShips : Data.nbActifs;
      switch (type)
      {
        case Data.WeaponType.Ship:
        case Data.WeaponType.Actif:
          for (int tier = 0; tier < num; ++tier)
          {
            if (Data.getRarity(type, tier) == rarity && pref_tiers[tier] >= 0)
              intList.Add(tier);
          }
          break;
        case Data.WeaponType.Passif:
          return -1;
      }
      return intList.Count > 0 ? intList[UnityEngine.Random.Range(0, intList.Count)] : -1;
    }

    /// <summary>
    /// Builds the bonus wave's reward list from copies of the WaveBonus template's items; a type
    /// missing from the template is skipped. At most one of life, shield or token is added, then at
    /// most one of active weapon, ship weapon or random consumable, then Plus and a Crystal of 3,
    /// then Gold fills the list to five entries before it is shuffled.
    /// </summary>
    public List<IBonusItem> GetBonusList(int stage)
    {
      List<IBonusItem> source = new List<IBonusItem>((IEnumerable<IBonusItem>) ((EnnemyWaveWithCurveFlat) this.genp.WaveBonus).copy().bonuses);
      List<IBonusItem> bonusList = new List<IBonusItem>();
      // The constants are float literals widened to double, so 0.33 here matches a 0.33f chance.
      // When this condition fails, shield and then token are tried.
      if (PlayerLifes.GetLifes() < 3 && (double) UnityEngine.Random.value < 0.33000001311302185)
      {
        IBonusItem iBonusItem = source.Find((Predicate<IBonusItem>) (c => c.type == BonusItem.BonusType.Life));
        if (iBonusItem != null)
        {
          FlatBonusItem flatBonusItem = new FlatBonusItem(iBonusItem);
          flatBonusItem.param_i = 1;
          bonusList.Add((IBonusItem) flatBonusItem);
        }
      }
      else if (!GlobalWeapons.I.BonusShield.protecting && (double) UnityEngine.Random.value < 0.33000001311302185)
      {
        IBonusItem iBonusItem = source.Find((Predicate<IBonusItem>) (c => c.type == BonusItem.BonusType.shield));
        if (iBonusItem != null)
        {
          FlatBonusItem flatBonusItem = new FlatBonusItem(iBonusItem);
          flatBonusItem.param_i = 1;
          bonusList.Add((IBonusItem) flatBonusItem);
        }
      }
      else if ((double) UnityEngine.Random.value < 0.20000000298023224)
      {
        IBonusItem iBonusItem = source.Find((Predicate<IBonusItem>) (c => c.type == BonusItem.BonusType.Token));
        if (iBonusItem != null)
        {
          FlatBonusItem flatBonusItem = new FlatBonusItem(iBonusItem);
          flatBonusItem.param_i = 1;
          bonusList.Add((IBonusItem) flatBonusItem);
        }
      }
      // A 0.2 chance gives a weapon reward, split 0.4 active and 0.6 ship; otherwise a 0.1 chance
      // gives a random consumable.
      if ((double) UnityEngine.Random.value < 0.20000000298023224)
      {
        if ((double) UnityEngine.Random.value < 0.40000000596046448)
        {
          IBonusItem iBonusItem = source.Find((Predicate<IBonusItem>) (c => c.type == BonusItem.BonusType.ActiveGard));
          if (iBonusItem != null)
          {
            FlatBonusItem flatBonusItem = new FlatBonusItem(iBonusItem);
            flatBonusItem.param_i = 1;
            flatBonusItem.param_j = this.GetWeaponId(Data.WeaponType.Actif);
            bonusList.Add((IBonusItem) flatBonusItem);
          }
        }
        else
        {
          IBonusItem iBonusItem = source.Find((Predicate<IBonusItem>) (c => c.type == BonusItem.BonusType.WeaponCard));
          if (iBonusItem != null)
          {
            FlatBonusItem flatBonusItem = new FlatBonusItem(iBonusItem);
            flatBonusItem.param_i = 1;
            flatBonusItem.param_j = this.GetWeaponId(Data.WeaponType.Ship);
            bonusList.Add((IBonusItem) flatBonusItem);
          }
        }
      }
      else if ((double) UnityEngine.Random.value < 0.10000000149011612)
      {
        IBonusItem iBonusItem = source.Find((Predicate<IBonusItem>) (c => c.type == BonusItem.BonusType.RandomConso));
        if (iBonusItem != null)
        {
          FlatBonusItem flatBonusItem = new FlatBonusItem(iBonusItem);
          flatBonusItem.param_i = 1;
          bonusList.Add((IBonusItem) flatBonusItem);
        }
      }
      IBonusItem iBonusItem1 = source.Find((Predicate<IBonusItem>) (c => c.type == BonusItem.BonusType.Plus));
      if (iBonusItem1 != null)
      {
        FlatBonusItem flatBonusItem = new FlatBonusItem(iBonusItem1);
        flatBonusItem.param_i = 1;
        bonusList.Add((IBonusItem) flatBonusItem);
      }
      IBonusItem iBonusItem2 = source.Find((Predicate<IBonusItem>) (c => c.type == BonusItem.BonusType.Crystal));
      if (iBonusItem2 != null)
      {
        FlatBonusItem flatBonusItem = new FlatBonusItem(iBonusItem2);
        flatBonusItem.param_i = 3;
        bonusList.Add((IBonusItem) flatBonusItem);
      }
      IBonusItem iBonusItem3 = source.Find((Predicate<IBonusItem>) (c => c.type == BonusItem.BonusType.Gold));
      if (iBonusItem3 != null)
      {
        // Each added slot gets the total divided by the list size at that moment, truncated to
        // hundreds. At stage 2 the total is 2000, so with two entries already present the slots
        // get 1000, 600 and 500.
        int num = 1000 + 500 * stage;
        for (int count = bonusList.Count; count < 5; ++count)
        {
          FlatBonusItem flatBonusItem = new FlatBonusItem(iBonusItem3);
          flatBonusItem.param_i = num / count / 100 * 100;
          bonusList.Add((IBonusItem) flatBonusItem);
        }
      }
      Utils.shuffle<IBonusItem>((IList<IBonusItem>) bonusList);
      return bonusList;
    }

    /// <summary>
    /// Advances the stage step machine once the wait has run out. Each step sets the next one and
    /// usually a 36-tick wait; step 1 is the shared gate that only passes when the screen is clear.
    /// </summary>
    public override void Tick(EnnemySp ennemySp)
    {
      if (this.ntickToWait >= 1)
      {
        --this.ntickToWait;
      }
      else
      {
        switch (InfiniteParams.InfiniteProxy.step)
        {
          // Enters the next stage and saves it minus one, so a new proxy built from the saved
          // value re-enters this same stage: saved 6 gives stage 6, then 7 here, with 6 saved
          // again.
          case 0:
            LevelSelector.SetLevelTrack(++InfiniteParams.InfiniteProxy.stage);
            Data.I.pref_lastStage.val = InfiniteParams.InfiniteProxy.stage - 1;
            ConfigIngame.I.SetBgInfinitColor();
            DifficultyForInfinity.SetStage(InfiniteParams.InfiniteProxy.stage);
            InfiniteProgressionBar.instance.Restart(InfiniteParams.InfiniteProxy.stage);
            this.HandleWave((IEnnemyWaveRoot) new MessageLevelFlat("Stage " + (object) InfiniteParams.InfiniteProxy.stage, false), ennemySp);
            this.ntickToWait = 36;
            InfiniteParams.InfiniteProxy.step = 1;
            // When the countdown reaches zero this stage is a boss stage; otherwise the lanes run
            // and the petit pote wave is re-armed.
            --this.waitBeforeBoss;
            if (this.waitBeforeBoss == 0)
            {
              InfiniteParams.InfiniteProxy.nextStep = 5;
              break;
            }
            this.petitpote = false;
            InfiniteParams.InfiniteProxy.nextStep = 2;
            break;
          case 1:
            // Waits until no enemy bullets and no bonus movers remain, then takes nextStep,
            // restarts the music after a boss and clears the lanes' shared buffer.
            if (ConfigIngame.I.all_ennemys_config.TrueForAll((Predicate<ConfigIngame.BulletSEnnemyConfig>) (b => b.bm.bullets.count == 0)) && ConfigIngame.I.bonusMover.bullets.count == 0)
            {
              InfiniteParams.InfiniteProxy.step = InfiniteParams.InfiniteProxy.nextStep;
              this.ntickToWait = 36;
              if (this.stopMusic)
              {
                this.stopMusic = false;
                SoundLibrary.instance.ChangePlanetMusic_InfiniteMode();
              }
              foreach (InfiniteParams.InfiniteLevelProgess piste in this.pistes)
                piste.reset();
              break;
            }
            break;
          case 2:
            using (List<InfiniteParams.InfiniteLevelProgess>.Enumerator enumerator = this.pistes.GetEnumerator())
            {
              while (enumerator.MoveNext())
                enumerator.Current.Tick(ennemySp);
            }
            // The stage ends when the bar reports exactly 1: a stage that is a multiple of 5 goes
            // to the checkpoint, any other to the bonus wave.
            float num = InfiniteProgressionBar.instance.Actualize();
            if ((double) num == 1.0)
            {
              InfiniteParams.InfiniteProxy.nextStep = InfiniteParams.InfiniteProxy.stage % 5 != 0 ? 3 : 4;
              InfiniteParams.InfiniteProxy.step = 1;
              break;
            }
            // Once per stage, past the halfway mark, a copy of the petit pote wave is spawned with
            // its Crystal and Gold amounts set for the stage.
            if (!this.petitpote && (double) num > 0.5)
            {
              EnnemyWaveWithCurveFlat ennemyWaveWithCurveFlat = ((EnnemyWaveWithCurveFlat) this.genp.WaveBonusPetitPote).copy();
              InfiniteParams.HandleBonusPetitPote(ennemyWaveWithCurveFlat.bonuses, Data.I.pref_lastStage.val + 1);
              this.HandleWave((IEnnemyWaveRoot) ennemyWaveWithCurveFlat, ennemySp);
              this.petitpote = true;
              break;
            }
            break;
          case 3:
            // The bonus carrier's life scales with the current weapon damage times 4000, and it
            // carries the list from GetBonusList.
            EnnemyWaveWithCurveFlat ennemyWaveWithCurveFlat1 = ((EnnemyWaveWithCurveFlat) this.genp.WaveBonus).copy();
            ennemyWaveWithCurveFlat1.bonuses = this.GetBonusList(InfiniteParams.InfiniteProxy.stage).ToArray();
            ((FlatEnnemyParam) ennemyWaveWithCurveFlat1.ennemy).life = (int) ((double) ConfigIngame.I.currentWeaponDamage * 4000.0);
            this.HandleWave((IEnnemyWaveRoot) ennemyWaveWithCurveFlat1, ennemySp);
            InfiniteParams.InfiniteProxy.nextStep = 0;
            InfiniteParams.InfiniteProxy.step = 1;
            break;
          // Spawns the checkpoint; step 7 waits until it is crossed and step 8 confirms it and
          // returns to step 0 without a bonus wave.
          case 4:
            BulletMoverCheckpoint.instance.Spawn();
            InfiniteParams.InfiniteProxy.step = 7;
            break;
          case 5:
            InfiniteParams.InfiniteProxy.step = 6;
            this.HandleWave((IEnnemyWaveRoot) new MessageLevelFlat(string.Empty, true)
            {
              playSound = true,
              sound = new RefAudioClip()
              {
                username = "sfx/ingame/warning"
              }
            }, ennemySp);
            this.ntickToWait = 36;
            break;
          case 6:
            // Boss candidates are boss nodes whose sprite differs from the previous boss and whose
            // first level is at most max(2, stage / 10) × 5, so stage 12 allows 10 and stage 35
            // allows 15. Their waves are pooled and one is picked uniformly, ignoring weights; the
            // pool must not be empty.
            List<InfiniteParams.PEnnemyWaveRoot> ponderedBagList = ArrayExtension.flatten<InfiniteParams.PEnnemyWaveRoot>(this.genp.nodes.FindAll((Predicate<InfiniteParams.Node>) (x => x.IsBoss && x.ep.sprite != this.lastBoss && x.fstApparitionLevel <= Mathf.Max(2, InfiniteParams.InfiniteProxy.stage / 10) * 5)).ConvertAll<List<InfiniteParams.PEnnemyWaveRoot>>((Converter<InfiniteParams.Node, List<InfiniteParams.PEnnemyWaveRoot>>) (x => x.waves.l)));
            InfiniteParams.PEnnemyWaveRoot ponderedBag = ponderedBagList[UnityEngine.Random.Range(0, ponderedBagList.Count)];
            this.lastBoss = ((IEnnemyWave) ponderedBag.item).ennemy.sprite;
            this.HandleWave(ponderedBag.item, ennemySp);
            // Schedules the next boss: the stages left in this cycle plus a new 2 or 3. From
            // before 2 and after 3, drawing 3 gives before 6 and after 2.
            int num1 = UnityEngine.Random.Range(2, 4);
            this.waitBeforeBoss = this.waitAfterBoss + num1;
            this.waitAfterBoss = 5 - num1;
            this.stopMusic = true;
            InfiniteParams.InfiniteProxy.nextStep = 3;
            InfiniteParams.InfiniteProxy.step = 1;
            break;
          case 7:
            if (BulletMoverCheckpoint.instance.crossed)
            {
              InfiniteParams.InfiniteProxy.step = 8;
              break;
            }
            break;
          case 8:
            SoundLibrary.instance.PlayInGameSound("Checkpoint", 0.0f, false);
            this.HandleWave((IEnnemyWaveRoot) new MessageLevelFlat(TextManager.translate["checkpoint_activated"], false), ennemySp);
            this.ntickToWait = 36;
            InfiniteParams.InfiniteProxy.step = 0;
            // The saved checkpoint stage only moves upward.
            if (InfiniteParams.InfiniteProxy.stage <= Data.I.pref_lastCheckpointStage.val)
              break;
            Data.I.pref_lastCheckpointStage.val = InfiniteParams.InfiniteProxy.stage;
            break;
        }
      }
    }

    /// <summary>
    /// The proxy spawns single waves and has no queue to advance, so nothing happens here.
    /// </summary>
    public override void nextWave(IEnnemyWaveRoot w)
    {
    }

    public override bool ended => false;

    public override float progress => -1f;

    public override void progressDEBUBG(int nt)
    {
    }
  }
}
