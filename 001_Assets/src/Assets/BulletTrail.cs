/*
 * Draws a fading ribbon behind each bullet of a BulletMover as a UI mesh. UpdateMe runs on
 * b.OnMoved and records a position and direction for each slot into a ring buffer of trailLenght
 * points, with the oldest entry at index0. OnPopulateMesh turns each buffer holding at least four
 * points into a strip of three vertices per point. OnErase and OnDelete keep the buffers aligned
 * with the collection's slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Sprites;
using UnityEngine.UI;

public class BulletTrail : MaskableGraphic
{
	public BulletMover b;

	/// <summary>
	/// Per-slot ring buffers; the lists are created lazily and kept for reuse.
	/// </summary>
	List<Vector2>[] history_pos;
	List<Vector2>[] history_directions;
	/// <summary>
	/// Position of the oldest point in each full buffer, which is the next one overwritten.
	/// </summary>
	int[] index0;
	Vector4 uv;
	BulletMoverDirection bmd ;
	BonusMover bm;
	BulletEnnemyMover bem;
	public Sprite spr ;
	public Shader s;

	Vector4 drawingDimensions;

	protected override void Awake ()
	{
		base.Awake ();
		bmd = b.GetComponent<BulletMoverDirection>();
		bm = b.GetComponent<BonusMover>();
		bem = b.GetComponent<BulletEnnemyMover>();
		uv = DataUtility.GetOuterUV(spr);
		history_directions = new List<Vector2> [2048];
		history_pos = new List<Vector2>[2048];
		index0 = new int [2048];
		b.bullets.OnErase += OnErase;
		b.bullets.OnDelete += OnDelete;
		raycastTarget = false;
		b.OnMoved += UpdateMe ;
		material = MaterialSharing.get(s, spr.associatedAlphaSplitTexture);
		raycastTarget = false;
	}

	void OnDelete ()
	{
		// Resets the buffer at the last index, count - 1, keeping the list objects for the next
		// bullet placed there.
		int i = b.bullets.count -1 ;
		if (history_directions[i] != null) {
			history_directions[i].Clear ()  ;
		}
		if (history_pos[i] != null) {
			history_pos[i].Clear ()  ;
		}
		index0 [i] = 0 ;
	}

	static void swap<T> (IList<T> a, int i, int j)
	{
		T tmp = a [i];
		a [i] = a [j];
		a [j] = tmp;
	}

	void OnErase (int i, int j)
	{
		// Swapped, not copied, so two slots never share one list.
		swap (history_directions, i, j);
		swap (history_pos, i, j);
		swap (index0, i, j);
	}

	public override Texture mainTexture
	{
		get
		{
			return spr.texture;
		}
	}
	/// <summary>
	/// Gets the drawing dimensions.
	/// </summary>
	/// <returns>The min x, min y, max x and max y position in the local coordonnates of this.</returns>
	Vector4 GetDrawingDimensions()
	{
		Rect rect = GetPixelAdjustedRect();
		return new Vector4(rect.x, rect.y, rect.x + rect.width, rect.y + rect.height);
	}

	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		toFill.Clear ();

		drawingDimensions = GetDrawingDimensions ();

		int index = 0;
		for (int i = 0; i < b.bullets.count; i++) {
			if (history_directions [i] != null) {
				int count = history_directions [i].Count;
				// Buffers with fewer than four points are not drawn.
				if (count >= 4) {
					var bdata = b.bullets.bullets [i];
					BulletSprite bs = GetBulletSprite(i);
					Color color = ((Color)bdata.color) * base.color * bs.colorTrail;
					Color endColor = color.alpha(0);

					// Walks from oldest to newest: j % count wraps around the ring, and y rises
					// from 0 to (count-1)/count, so the oldest point has zero width. The newest
					// point gets the fully transparent end colour.
					for (int j = index0[i]; j <  index0[i] + count; j += 1) {
						index = MakeTrail (j == index0[i] + count - 1 ? endColor : color, bs, i, bdata, toFill, index, j % count, ((float)(j-index0[i]))/(float)(count));
						if (j != index0[i]) {
							// From the second point on, the previous triplet (index-6 to index-4)
							// and the new one (index-3 to index-1) are joined by four triangles.
							toFill.AddTriangle (index - 4, index - 2, index - 1);
							toFill.AddTriangle (index - 4, index - 2, index - 5);
							toFill.AddTriangle (index - 2, index - 3, index - 5);
							toFill.AddTriangle (index - 5, index - 3, index - 6);
						}
					}
				}
			}
		}
	}

	int MakeTrail (Color color, BulletSprite sprite, int i, Bullets.BulletData bdata, VertexHelper toFill, int index, int j, float y)
	{
		Vector2 pos = history_pos [i] [j];
		Vector2 direction = history_directions [i] [j];

		// Perpendicular to the direction, with x scaled by rewidth before normalising, then sized
		// by trailWidth times y.
		Vector2 inc = new Vector2 (-direction.y * b.bullets.rewidth, direction.x).normalized * sprite.trailWidth * y ;
		// The left edge, centre and right edge sample u at 0, 0.5 and 1 across the sprite, all at
		// mid height.
		toFill.AddVert (Bullets.appuv(drawingDimensions, pos + inc), color,
			appuv(uv, new Vector2(0,.5f)));

		toFill.AddVert (Bullets.appuv(drawingDimensions, pos), color,
			appuv(uv, new Vector2(.5f,.5f)));

		toFill.AddVert (Bullets.appuv (drawingDimensions, pos - inc), color,
			appuv(uv, new Vector2(1,.5f)));

		return index + 3;
	}

	Vector2 appuv (Vector4 spriteUV, Vector2 ptUV)
	{
		// Interpolates inside the sprite's outer UV rect; ptUV (0.5, 0.5) gives its centre.
		return new Vector2 ((1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z, (1- ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
	}

	void UpdateMe ()
	{
		// Marks the mesh dirty so OnPopulateMesh rebuilds it.
		this.SetAllDirty ();
		for (int i = 0; i < b.bullets.count; i++) {
			if (CanShowTrail(i)) {
				BulletSprite bs = GetBulletSprite (i);
				float space = bs.trailSpace;
				float trailDec = bs.trailDec;
				int len = GetBulletSprite (i).trailLenght;

				if (history_directions [i] == null) {
					history_directions [i] = new List<Vector2> ();
				}

				if (history_pos [i] == null) {
					history_pos [i] = new List<Vector2> ();
				}

				Vector2 direction = b.BulletDirection (i);

				// The point is pushed back along the direction by trailDec, with x again scaled by
				// rewidth.
				Vector2 pos = b.bullets.bullets [i].center - new Vector2 (trailDec * b.bullets.rewidth * direction.x, trailDec * direction.y);

				if (history_directions [i].Count < len) {
					history_directions [i].Add (direction);
					history_pos [i].Add (pos);
				} else {
					// i0 is the newest point and i1 the one before it. Example: len 4 and index0 1
					// give i0 = 0 and i1 = 3.
					int i0 = (len + index0[i] - 1) % len ;
					int i1 = (len + index0[i] - 2) % len;

					// When the newest two points are farther apart than trailSpace, the oldest
					// point is overwritten and index0 advances; otherwise the newest point is
					// moved. Points are therefore spaced by distance rather than by frame.
					if ((history_pos [i] [i0] - history_pos [i] [i1]).magnitude > space) {
						history_directions [i] [index0[i]] = direction;
						history_pos [i] [index0[i]] = pos ;
						index0 [i] = (index0 [i] + 1) % len;
					} else {
						history_pos [i] [i0] = pos ;
						history_directions [i] [i0] = direction;
					}
				}
			}
		}
	}

	bool CanShowTrail (int i)
	{
		// A trail needs a visible trail colour and a positive length.
		return GetBulletSprite (i).colorTrail.a > 0 && GetBulletSprite(i).trailLenght > 0;
	}

	BulletSprite GetBulletSprite (int i)
	{
		return b.bullets.s [b.bullets.bullets [i].sprite];
	}
}
