/*
 * Draws a branching, lightning-like line from an origin object to nearby targets and damages the
 * enemy bullets it reaches. While the player can shoot, Update gathers targets in normalized 0..1
 * coordinates (shotList), grows a tree of Line nodes by chaining targets inside widening cones
 * (construct), regroups crowded branches (apaise) and reports hits to bdm. SetVerticesDirty then
 * makes the UI rebuild the mesh, and OnPopulateMesh walks the same tree, joining nodes with
 * noise-jittered strips. When shooting is not allowed, only the last tree is redrawn. The field
 * size must be refreshed before position is used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;
using System.Collections.Generic;

[RequireComponent(typeof(CanvasRenderer))]
[RequireComponent(typeof(RectTransform))]
public class Eclair : MaskableGraphic
{
	public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;
	public Shader shader;
	public BulletMover bdm;
	public List<GameObject> toShot;
	public Bullets toShotB;
	public GameObject origin;
	public int damage = 10;
	/// <summary>
	/// Set by shotList to the number of gathered targets; each hit's damage is divided by it,
	/// spreading the per-frame damage over all targets.
	/// </summary>
	public int count_nitems;

	Line line0;
	public Sprite s;

	[System.NonSerialized]
	public Vector2 size;
	private Noise noise;

	private void Start()
	{
		base.Start();
		MaterialSharing.SetMat(this, shader, s != null ? s.associatedAlphaSplitTexture : null);
	}

	public int PowerUplevel {
		// Zero when there is no current player; OnPopulateMesh uses it to index three colours, so
		// it has to stay between 0 and 2.
		get { return Player.Current ? Player.Current.powerUpLevel : 0; }
	}

	// Update is called once per frame
	void Update()
	{
		// No new tree and no hits: the previous line0 is only redrawn.
		if (!Player.Current.CanShoot)
			SetVerticesDirty();
		else
		{
		List<int> shotted = new List<int>();
		
		// Refreshed before construct, because position maps through it.
		size = GetComponent<RectTransform>().rect.size;
		line0 = construct(origin, shotList(toShot, toShotB), shotted);
		SetVerticesDirty();
		if (bdm != null) {
			// Sorts the hit bullet indices in descending order so that a duplicate index ends up
			// next to its copy and is logged.
			shotted.Sort(delegate (int a, int b) { return b-a; });
			for (int i = 0; i < shotted.Count - 1; i++) 
				if (shotted[i] == shotted[i+1])
					Debug.LogError("SHOOTE DEUX FOIS");
			// Each hit takes multiplier*damage*deltaTime/count_nitems, e.g. multiplier 1, damage
			// 10, dt 0.02 and 4 targets give 0.05 per bullet.
			foreach (int hit in shotted)
				bdm.HasBeenHit(
					hit,
					BulletDamageMover.PowerUpMultiplier(PowerUplevel)*damage*PapierAMusique.I(mode).deltaTime/count_nitems,
					BulletMoverInfo.HitStatus.Hit
				);
		}
		}
		}
	
	private float sumdist(Vector2 v, List<tmppos> l) {
		List<float> fs = l.ConvertAll<float>((tmppos x) => (x.p - v).sqrMagnitude);
		float f = 0;
		foreach (float s in fs)
			f += Mathf.Sqrt(s);
		return f;
	}


	/// <summary>
	/// Game objects get index -1, so they shape the line but are never reported as hit. Bullets
	/// count only when strictly inside (0,1) on both axes, and they keep their slot index. Null
	/// slots are skipped.
	/// </summary>
	private List<tmppos> shotList(List<GameObject> l, Bullets toShotB) {
		List<tmppos> f = l.ConvertAll<tmppos>((GameObject x) => new tmppos(position(x), false, -1));
		if (toShotB == null) {
			return f;
		}
		for (int i = 0; i < toShotB.count; i++) {
			Bullets.BulletData bd = toShotB.bullets[i];
			if (bd == null)
				continue;
			if (0 < bd.center.x && bd.center.x < 1 && 0 < bd.center.y && bd.center.y < 1) {
				f.Add(new tmppos(bd.center, false, i));
			}
		}
		count_nitems = f.Count;
		return f;
	}
	
	/// <summary>
	/// Tree node: orig is a point in normalized coordinates, dec is the half-width offset across
	/// the stroke, and apres holds the children. The constructor leaves apres null, so every
	/// creator assigns it.
	/// </summary>
	public class Line {
		public Vector2 orig;
		public Vector2 dec;
		public List<Line> apres;
		public Line(Vector2 orig, Vector2 dec) {
			this.orig = orig;
			this.dec = dec;
		}
	}
	private struct tmppos {
		public Vector2 p;
		/// <summary>
		/// A node built from an entry with tmp set survives only if it gains children; every entry
		/// made by shotList has tmp false.
		/// </summary>
		public bool tmp;
		public int index;
		public tmppos(Vector2 p, bool tmp, int index) {
			this.p = p;
			this.tmp = tmp;
			this.index = index;
		}
	}
	
	// dynamic decimation
	private void apaise(Line l, int depth) {
		initNoise();
		// A node with two or more children gets exactly two intermediate children, and its old
		// children are split between them by their sorted order. Recursion then continues on the
		// new nodes with a greater depth, so their strokes get thinner.
		if (l.apres.Count >= 2) {
			// The angle difference is scaled by 1000 and truncated, so angles closer than 0.001
			// rad compare as equal.
			l.apres.Sort((Line a, Line b) => (int)((Mathf.Atan2(a.orig.y,a.orig.x) - Mathf.Atan2(b.orig.y, b.orig.x))*1000));
		
		
			List<Line> tmp = l.apres;
			l.apres = new List<Line>();
			int nldecip = 2;
			float[] pointsip = new float[nldecip];
			// Weight of the parent's own position in each intermediate point; it pulls the new
			// joint towards the parent.
			float nipr = 3 + noise.perlin(capNoise(l.orig.x), capNoise(l.orig.y))*0.5f;
			for (int i = 0; i < nldecip; i++) {
				Line l2 = new Line(l.orig*nipr, l.dec*nipr);
				l2.apres = new List<Line>();
				l.apres.Add(l2);
				pointsip[i] = nipr;
			}
			for (int i = 0; i < tmp.Count; i++) {
				// First half of the children goes to slot 0, the rest to slot 1, e.g. 3 children
				// go to 0, 0, 1.
				int toput = i*nldecip/(tmp.Count);
				pointsip[toput]++;
				l.apres[toput].orig += tmp[i].orig;
				l.apres[toput].apres.Add(tmp[i]);
				l.apres[toput].dec += findDec(l.orig, tmp[i].orig, depth);
			}
			for (int i = 0; i < l.apres.Count; i++) {
				// The result is a weighted mean, e.g. nipr 3 with two children gives (3*parent +
				// c1 + c2)/5.
				l.apres[i].orig /= pointsip[i];
				l.apres[i].dec = normDec(l.apres[i].dec.normalized, depth);
			}
		}
		
		foreach (Line l2 in l.apres)
			apaise(l2, depth+1);
	}

	
	/// <summary>
	/// Targets are sorted by ascending y. The root sits at the origin with a horizontal half-width
	/// of wline(1) = 0.033. Five passes start straight up (PI/2) with cone half-angles of 10 to 50
	/// degrees; each pass removes the targets it uses, so wider passes only pick up the leftovers.
	/// </summary>
	private Line construct(GameObject origin, List<tmppos> toshot, List<int> shotted) {
		toshot.Sort((tmppos pa, tmppos pb) => pa.p.y<pb.p.y?-1:(pa.p.y>pb.p.y?1:0));
		Vector2 p = position(origin);
		Line l = new Line(p, Vector2.right*wline(1));
		l.apres = new List<Line>();
		construct(l, toshot, 10, Mathf.PI/2, shotted, 1);
		construct(l, toshot, 20, Mathf.PI/2, shotted, 1);
		construct(l, toshot, 30, Mathf.PI/2, shotted, 1);
		construct(l, toshot, 40, Mathf.PI/2, shotted, 1);
		construct(l, toshot, 50, Mathf.PI/2, shotted, 1);
		apaise(l, 1);
		return l;
	}
	
	/// <summary>
	/// Unit perpendicular to the segment from avant to apres, sized and oriented by normDec.
	/// </summary>
	private Vector2 findDec(Vector2 avant, Vector2 apres, int depth) {
		Vector2 dec = apres - avant;
		// normal
		dec = dec.normalized;
		dec = new Vector2(-dec.y, dec.x);
		return normDec(dec, depth);
	}

	/// <summary>
	/// Scales the offset to the stroke width for this depth and flips it so that x &gt;= 0 (and y
	/// &lt;= 0 when x is 0). Neighbouring offsets therefore point the same way and do not cancel
	/// when they are averaged.
	/// </summary>
	private Vector2 normDec(Vector2 d, int depth) {
		d = d.normalized*wline(depth);
		if (d.x < 0)
			return -d;
		if (d.x == 0 && d.y > 0)
			return -d;
		return d;
	}
	
	/// <summary>
	/// The first remaining target above l.orig and within limalpha degrees of the previous
	/// direction is removed, its bullet index is recorded, and it becomes a child that recurses
	/// with its own direction. The scan then restarts (i = -1) because the list has changed.
	/// </summary>
	private void construct(Line l, List<tmppos> toshot, float limalpha, float prevangular, List<int> shotted, int depth) {
		for (int i = 0; i < toshot.Count; i++) {
			tmppos p = toshot[i];
			float angular = Mathf.Atan2(p.p.y - l.orig.y, p.p.x - l.orig.x);
			if (p.p.y > l.orig.y && Mathf.Abs(angular - prevangular) < (limalpha*Mathf.PI)/180) {
				toshot.RemoveAt(i);
				if (p.index >= 0)
					shotted.Add(p.index);
				Line l2 = new Line(p.p, findDec(l.orig, p.p, depth));
				l2.apres = new List<Line>();
				construct(l2, toshot, limalpha, angular, shotted, depth+1);
				if (l2.apres.Count > 0 || !p.tmp)
					l.apres.Add(l2);
				i = -1;
			}
		}
	}

	public float wline(int depth) {
		// Depth 1 gives 0.033, depth 2 gives 0.0105 and depth 3 about 0.0063; every caller passes
		// a depth of at least 1.
		return 0.003f + 0.03f/depth/depth;
	}
	
	/// <summary>
	/// Local position relative to this rect, divided by its pixel size; the pivot maps to (0.5,
	/// 0.5).
	/// </summary>
	private Vector2 position(GameObject g) {
		Vector3 p = transform.InverseTransformPoint(g.transform.position);
		return new Vector2(0.5f + p.x/size.x, 0.5f + p.y/size.y);
	}
	

	private float capNoise(float a) {
		// Maps any input into [0.5, 5.5]: the clamped part lies in [0,1], +0.1 gives [0.1, 1.1],
		// and *5 gives the final range.
		return (Mathf.Clamp01(Mathf.Sin(a*0.1f)+0.1f)+0.1f)*5;
	}

	private void initNoise() {
		if (noise == null)
			noise = new Noise(16, 16);
	}
	
	// bris de lignes aléatoire sur la droite
	private Vector2 randomvect(Vector2 a, Vector2 b, float fa, float fb) {
		// m is the weighted point (a*fa + b*fb)/(fa+fb), so a large fb keeps it near b. It is then
		// pushed sideways by perlin noise times 4 along a perpendicular of length |b-a|/(fa+fb).
		// The side is chosen by the parity of a hash of m.
		float fab = fa+fb;
		Vector2 m = (a*fa + b*fb)/fab;
		Vector2 dec = (b-a)/fab;
		Vector2 orth = new Vector2(-dec.y, dec.x);
		initNoise();
		float d = ((int)(m.x*13+m.y*17)%2)*2-1;
		
		return m + noise.perlin(
			capNoise(m.y),
			capNoise(Time.time + m.x)
		)*d*4*orth;
	}


	private void lto(VertexHelper toFill, int i, int j)
	{
		// Joins two 3-vertex rows starting at i and j with four triangles, forming two quads.
		toFill.AddTriangle (i, i+1, j);
		toFill.AddTriangle (i+1, j, j+1);
		toFill.AddTriangle (i+1, i+2, j+1);
		toFill.AddTriangle (i+2, j+1, j+2);
	}

	/// <summary>
	/// Emits two 3-vertex rows for the node (left, centre, right; v = 1 then v = 0) and returns the
	/// next free vertex index. Each child is emitted first, with its first row at io, and is then
	/// joined back to this node by a jittered path.
	/// </summary>
	protected int OnPopulateMesh(VertexHelper toFill, Line l, Vector4 v, Vector4 uv, int i) {
		initNoise();
		// Colour chosen by power-up level from three packed values.
		Color pl = 
			new Color[] {plasmaLine.Color0x(7655423), plasmaLine.Color0x(111694335),plasmaLine.Color0x(1998884607)}[PowerUplevel];
		// premier point
		toFill.AddVert(appuv(v, l.orig - l.dec), pl, appuv(uv, new Vector2(0, 1)));
		toFill.AddVert(appuv(v, l.orig), pl, appuv(uv, new Vector2(0.5f, 1)));
		toFill.AddVert(appuv(v, l.orig + l.dec), pl, appuv(uv, new Vector2(1, 1)));
		toFill.AddVert(appuv(v, l.orig - l.dec), pl, appuv(uv, new Vector2(0, 0)));
		toFill.AddVert(appuv(v, l.orig), pl, appuv(uv, new Vector2(0.5f, 0)));
		toFill.AddVert(appuv(v, l.orig + l.dec), pl, appuv(uv, new Vector2(1, 0)));
		int inext = i+6;
		foreach (Line l2 in l.apres) {
			int io = inext;
			inext = OnPopulateMesh(toFill, l2, v, uv, inext);

			// Number of path points, e.g. a distance of 0.21 gives (int)(2 + 3) = 5, of which 3
			// are interior. Below 0.07 there are no interior points, and the node links straight
			// to the child.
			float nquatre = 2 + (l2.orig-l.orig).magnitude / 0.07f;
			int ninv = (int)nquatre;
			Vector2[] path = new Vector2[ninv];
			for (int j = 0; j < ninv; j++) {
				float random = noise.perlin(capNoise(j/10f),capNoise(Time.time*2));
				path[j] = randomvect(l.orig, l2.orig, j + random, ninv - j);
			}
			for (int j = 1; j < ninv-1; j++) {
				// Average of the perpendiculars of the two adjacent segments, at depth-1 width.
				Vector2 normal = (findDec(path[j-1],path[j],1) + findDec(path[j],path[j+1],1))/2;
				toFill.AddVert(appuv(v, path[j]-normal), pl, appuv(uv, new Vector2(0, 0)));
				toFill.AddVert(appuv(v, path[j]), pl, appuv(uv, new Vector2(0.5f, 0)));
				toFill.AddVert(appuv(v, path[j]+normal), pl, appuv(uv, new Vector2(1, 0)));
				// Stitches the new row to the previous one; the first stitch links to the child's
				// first row.
				lto(toFill, inext, io);
				inext += 3;
				toFill.AddVert(appuv(v, path[j]-normal), pl, appuv(uv, new Vector2(0, 1)));
				toFill.AddVert(appuv(v, path[j]), pl, appuv(uv, new Vector2(0.5f, 1)));
				toFill.AddVert(appuv(v, path[j]+normal), pl, appuv(uv, new Vector2(1, 1)));
				io = inext;
				inext += 3;
			}
			// 1, LD0, LD1, 2
			lto(toFill, i+3, io);
		}
		return inext;
	}
	
	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		// Nothing is drawn before the first tree is built.
		if (line0 == null) {
			return;
		}
		toFill.Clear();
		var v = GetDrawingDimensions();
		if (!Player.Current.CanShoot)
			OnPopulateMesh(toFill, line0, v, Vector4.zero, 0);
		else {
			var uv = (s != null) ? DataUtility.GetOuterUV(s) : Vector4.zero;
			OnPopulateMesh(toFill, line0, v, uv, 0);
		}
	}
	/// <summary>
	/// Maps a 0..1 point into the rect (x,y)-(z,w); it is used both for vertex positions (drawing
	/// rect) and for texture coordinates (sprite UV).
	/// </summary>
	private Vector2 appuv(Vector4 spriteUV, Vector2 ptUV) {
		return new Vector2(
            (1-ptUV.x)*spriteUV.x + ptUV.x*spriteUV.z,
            (1-ptUV.y)*spriteUV.y + ptUV.y*spriteUV.w);
	}
	
	public override Texture mainTexture
	{
		get
		{
			// Falls back to the material's texture, then to white, when there is no sprite.
			if (s == null)
			{
				if (material != null && material.mainTexture != null)
				{
					return material.mainTexture;
				}
				return s_WhiteTexture;
			}
			return s.texture;
		}
	}
	
	private Vector4 GetDrawingDimensions() {
		var r = GetPixelAdjustedRect();
		// Pixel-adjusted rect packed as (xMin, yMin, xMax, yMax), matching what appuv expects.
		return new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
	}
}
