/*
 * Keeps one bonus per bullet slot of the Bullets pool b and mirrors the pool's compaction: OnErase
 * copies slot j into slot i, and OnDelete clears slot count - 1. Listen subscribes once to the
 * current pool, moves the subscription if b changes, and is rechecked by AddBullet before it
 * stores a bonus.
 */
using System;
using UnityEngine;

/// <summary>
/// Which bonus each bullet of the bonus pool b carries.
/// </summary>
public class BonusRegister : MonoBehaviour
{
	public Bullets b;

	[NonSerialized]
	public IBonusItem[] Bonuses = new IBonusItem[Bullets.SIZE];

	Bullets listened;

	void Awake()
	{
		Listen();
	}

	void Listen()
	{
		if (b == null) {
			b = GetComponent<Bullets>();
		}
		if (b == null || listened == b) {
			return;
		}
		if (listened != null) {
			listened.OnErase -= OnErase;
			listened.OnDelete -= OnDelete;
		}
		listened = b;
		b.OnErase += OnErase;
		b.OnDelete += OnDelete;
	}

	void OnDestroy()
	{
		if (listened != null) {
			listened.OnErase -= OnErase;
			listened.OnDelete -= OnDelete;
			listened = null;
		}
	}

	public void AddBullet(int k, IBonusItem bonus)
	{
		Listen();
		Bonuses[k] = bonus;
	}

	void OnErase(int i, int j)
	{
		Bonuses[i] = Bonuses[j];
	}

	void OnDelete()
	{
		Bonuses[b.count - 1] = null;
	}
}
