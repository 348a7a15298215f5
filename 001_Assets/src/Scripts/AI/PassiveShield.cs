/*
 * A breakable shield that, each frame, queries every listed BulletMover for bullets near its
 * position and reports those it touches as hit. Each frame with at least one hit starts a grace
 * period, counted down on music ticks, during which the display blinks and nothing is tested. It
 * also uses up one of nBreakAllowed breaks. With handleHitBox set, it turns the player's hitboxes
 * off while the shield stands and back on once it is broken.
 */
using UnityEngine;

public class PassiveShield : MonoBehaviour
{

	public BulletMover[] bms;
	public float HitboxSize;
	public int degat;
	public UnityEngine.UI.Image display;
	/// <summary>
	/// Reused buffer of candidate bullet indices filled by the spatial query, allocated once with
	/// 2048 slots.
	/// </summary>
	private int[] tab;
	/// <summary>
	/// Grace-period counter, set to DisabledTickTime on a hit and decremented once per music tick
	/// until zero.
	/// </summary>
	private int disabledTick;
	public int DisabledTickTime = 24;

	public int nBreakAllowed = 10;
	public int clignotte = 4;
	public bool enable_hitbox_between_hits = true;
	public bool handleHitBox;
	
	public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;

	void OnEnable()
	{
		PapierAMusique.I(mode).tickCallbacks += OnTick;
	}

	void OnDisable()
	{
		// The mode instance is checked before unsubscribing, since it may already be gone when
		// this component is disabled.
		if (PapierAMusique.I(mode))
		{
			PapierAMusique.I(mode).tickCallbacks -= OnTick;
		}
	}

	void OnTick (float a)
	{
		if(disabledTick != 0)
		{
			disabledTick--;
		}
	}

	void alpha(float f)
	{
		display.color = new Color(display.color.r,display.color.g,display.color.b,f);
	}

	void activeHitBox(bool b)
	{
		Player player = Player.Current;
		foreach (PlayerHitBox hitbox in player.hitboxes)
		{
			hitbox.enabled = b;
		}
	}

	void Update ()
	{
		Player player = Player.Current;
		if (player == null || player.garage)
		{
			return;
		}
		display.enabled = true;
		if(disabledTick != 0)
		{
			if (handleHitBox)
				activeHitBox(enable_hitbox_between_hits);
			// Alpha oscillates between 0 and 0.6; with DisabledTickTime 24 and clignotte 4, each
			// blink lasts 6 ticks: tick 24 gives 0.6, tick 21 gives 0.
			alpha(Mathf.Cos(disabledTick * Mathf.PI * 2*clignotte/DisabledTickTime)*0.3f+0.3f);
			return;
		}
		if (handleHitBox)
			activeHitBox(nBreakAllowed == 0);
		alpha(1);
		if(nBreakAllowed == 0 && disabledTick == 0)
		{
			if (handleHitBox)
				activeHitBox(true);
			display.enabled = false;
			return;
		}
		bool hasHit = false;
		if(tab == null)
		{
			tab = new int[2048];
		}

		// The first mover's coordinate conversion is used for all movers, so they are expected to
		// share one space.
		Vector2 center = bms[0].bullets.to01Position(transform.localPosition);
		float overhang = 0.1f;
		// Square query area of half-size HitboxSize + 0.1 around the centre; for example,
		// HitboxSize 0.05 covers centre ± 0.15.
		Rect r = new Rect(center - (HitboxSize+overhang) * Vector2.one, (overhang+HitboxSize) * Vector2.one * 2);
		int indexMax;

		foreach (BulletMover bm in bms)
		{
			// find writes candidate indices into tab and their count into indexMax; only those
			// candidates get the exact hit test.
			bm.q.find(r, tab, out indexMax);
			System.Array.Sort(tab, 0, indexMax, RecComparer.instance);

			for (int i = 0; i < indexMax; i++)
			{
				Bullets.BulletData die = bm.bullets.bullets[tab[i]];
				float die_size = bm.bullets.s[die.sprite].contentSize * die.size;
				{
					if (hit(bm, die, die_size, center))
					{
						bm.HasBeenHit(tab[i], degat, BulletMoverInfo.HitStatus.Hit);
						disabledTick = DisabledTickTime;
						hasHit = true;
					}
				}
			}
		}
		// Several bullets hit in one frame still consume a single break.
		if(hasHit)
		{
			nBreakAllowed--;
			if (nBreakAllowed == 0)
				display.enabled = false;
		}
	}

	bool hit(BulletMover bm, Bullets.BulletData die, float die_size, Vector2 center)
	{
		return bm.bullets.hit(die.center, die_size, center, HitboxSize);
	}

	public void OnDrawGizmos()
	{
		Vector2 center = bms[0].bullets.to01Position(transform.localPosition);

		// Gizmos draw eight spokes of length HitboxSize around the shield centre to show the hit
		// radius.
		Vector2 up = (Vector2)new Vector3(0, HitboxSize);
		Vector2 right = (Vector2)new Vector3(HitboxSize, 0);
		Gizmos.color = Color.red;
		bms[0].bullets.DrawGizmosVec(center, -up);
		bms[0].bullets.DrawGizmosVec(center, -right);
		bms[0].bullets.DrawGizmosVec(center, right);
		bms[0].bullets.DrawGizmosVec(center, up);
		float sqrt2 = Mathf.Sqrt(2);
		bms[0].bullets.DrawGizmosVec(center, (-up+right)/sqrt2);
		bms[0].bullets.DrawGizmosVec(center, (-up-right)/sqrt2);
		bms[0].bullets.DrawGizmosVec(center, (up+right)/sqrt2);
		bms[0].bullets.DrawGizmosVec(center, (up-right)/sqrt2);
	}
}
