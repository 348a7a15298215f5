/*
 * Supplies two level implementations behind ILevel. InfiniteLevel answers every query with a fixed
 * value: zero counts, empty arrays, depth 1, or null. EnnemyWaveMultiSeq exposes its
 * inspector-serialized fields through the ILevel properties and computes a Duration from its wave
 * sequences. Callers read the sequences through ConvertAll, which turns each EnnemyWaveSeq into a
 * flat ISequence first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fixed-value level: CountEnnemis, CountLife and bonusesLength are 0, DepthDifficulty is 1, and
/// bonus, ConvertAll and Types return null.
/// </summary>
public class InfiniteLevel : ILevel {
	/// <summary>
	/// These are empty arrays rather than null, so Numbers and NextLevels can be iterated without a
	/// null check.
	/// </summary>
	int[] numbers = new int[0];
	int[] nextLevels = new int[0];
	public int CountEnnemis {
		get { return 0; }
	}

	public int CountLife {
		get { return 0; }
	}

	public int[] Numbers {
		get { return numbers; }
	}

	public int bonusesLength {
		get { return 0; }
	}

	public IBonusItem bonus(int i) {
		return null;
	}

	public int DepthDifficulty {
		get { return 1;  }
	}

	public int[] NextLevels {
		get { return nextLevels; }
	}

	public List<T> ConvertAll<T>(Converter<ISequence<IEnnemyWaveRoot>, T> func) {
		return null;
	}

    public SOSSequenceType[] Types {
        get {
            return null;
        }
    }
}

public class EnnemyWaveMultiSeq : MultiSeq<EnnemyWaveSeq, EnnemyWaveRoot, IEnnemyWaveRoot>, ILevel {
    [SerializeField]
    SOSSequenceType[] _types;


    public int countEnnemis;
	public int countLife;
	[Header("Bonus")]
	public int[] numbers;
	public BonusItem[] bonusses;
    
    public int depth_difficulty;
	public int[] nextLevels;
    

    public SOSSequenceType[] Types {
        get {
            return _types;
        }
    }
    public int CountEnnemis {
        get {
            return countEnnemis;
        }
    }
    public int CountLife {
        get {
            return countLife;
        }
    }
    public int[] Numbers {
        get {
            return numbers;
        }
    }
    public BonusItem[] Bonusses {
        get {
            return bonusses;
        }
    }
    public int DepthDifficulty {
        get {
            return depth_difficulty;
        }
    }
    public int[] NextLevels {
        get {
            return nextLevels;
        }
    }
    /// <summary>
    /// An empty list returns 0 directly and is never passed to fold1; any other list is folded with
    /// addition.
    /// </summary>
    public static int sum(List<int> l) {
        return l.Count == 0 ? 0 : Utils.fold1(l, (int a, int b) => a + b);
    }

    /// <summary>
    /// Each sequence scores the sum of t * x.duration over its elements, and the largest score
    /// wins; for example, sequences scoring 3*10+5 = 35 and 20 give 35.
    /// </summary>
    public int Duration {
        get {
            return Utils.fold1(ConvertAll((ISequence<IEnnemyWaveRoot> s) => {
                return sum( Sequences.ConvertAll(s, (x, t) => t * x.duration) );
            }), Mathf.Max);

        }
    }
    /// <summary>
    /// The sequences are copied into a new list, and each EnnemyWaveSeq goes through
    /// SequenceFlat.ConvertFrom before func sees it.
    /// </summary>
    public List<T> ConvertAll<T>(Converter<ISequence<IEnnemyWaveRoot>, T> func) {
        return new List<EnnemyWaveSeq>(sequences).ConvertAll<T>((EnnemyWaveSeq x) => func(SequenceFlat<IEnnemyWaveRoot>.ConvertFrom(x)));
    }

    public int bonusesLength {
        get {
            return Bonusses.Length;
        }
    }
    /// <summary>
    /// Indexes Bonusses directly, so i must lie in 0..bonusesLength-1.
    /// </summary>
    public IBonusItem bonus(int i) {
        return Bonusses[i];
    }
}
