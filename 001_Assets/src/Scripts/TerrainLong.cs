/*
 * Supplies the noise-based height, normal and colour functions and scrolls a camera over a ring of
 * Terrain chunks. Awake lays the chunks end to end. Update moves the camera along z, and when a
 * chunk is fully behind it, moves that chunk past the last one and rebuilds it. The script also
 * runs in edit mode, where ctrl_reload redoes the layout.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TerrainLong : MonoBehaviour {
	public float scale = 0.5f;
	public float postScaleHeight = 1f;
	public float scaleNoise = 0.25f;
	public Material mat;
	public int sx = 30;
	public int part_sy = 70;
	public float[] colorsSeuils;
	public Color[] colors;
	PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;

	/// <summary>
	/// Gradient noise whose lattice gradients come from reseeding Unity's global Random for each
	/// point, so a given point and component always give the same value.
	/// </summary>
	public class InfiniteNoise
	{
		float scaleNoise;
		public InfiniteNoise(float scaleNoise)
		{
			this.scaleNoise = scaleNoise;
		}



        float this[int x, int y, int z]
        {
            get
            {
                Random.seed = x * 15477 + y * 3186547 + z;
                return Random.Range(-1f, 1f);
            }
        }

        float lerp (float a0, float a1, float w)
		{
			return (1f - w)*a0 + w*a1;
		}



		float dotGridGradient(int ix, int iy,float x, float y) {
			float dx = x - ix;
			float dy = y - iy;
			return dx*this[ix, iy,0] + dy*this[ix, iy,1];
		}

		public float perlin(float x, float y) {
			x *= scaleNoise;
			y *= scaleNoise;

			int x0 = Mathf.FloorToInt(x);
			int x1 = x0 + 1;
			int y0 = Mathf.FloorToInt(y);
			int y1 = y0 + 1;

			float sx = x - x0;
			float sy = y - y0;

			float n0, n1, ix0, ix1, value;
			n0 = dotGridGradient(x0, y0, x, y);
			n1 = dotGridGradient(x1, y0, x, y);
			ix0 = lerp(n0, n1, sx);

			n0 = dotGridGradient(x0, y1, x, y);
			n1 = dotGridGradient(x1, y1, x, y);
			ix1 = lerp(n0, n1, sx);

			value = lerp(ix0, ix1, sy);

			return value;
		}
	}

	InfiniteNoise perlins1;
	InfiniteNoise perlins2;
	/// <summary>
	/// Expects ascending thresholds. A value below the first gives colors[0], a value between two
	/// thresholds blends their colours, and a value above all gives the last colour. With
	/// thresholds 0 and 1, h 0.25 gives 0.75 colors[0] + 0.25 colors[1].
	/// </summary>
	public Color getColor(float h)
	{
		for (int i = 0; i < colorsSeuils.Length; i++)
		{
			if (h < colorsSeuils[i])
			{
				if (i == 0)
					return colors[i];
				float alpha = (h - colorsSeuils[i - 1]) / (colorsSeuils[i] - colorsSeuils[i - 1]);
				return colors[i] * alpha + colors[i - 1] * (1f - alpha);
			}

		}
		return colors[colors.Length - 1];
	}
	public float height(float x, float y)
	{

		// The noise objects are made on first use, so scaleNoise is read only at that point.
		if (perlins1 == null)
		{
			perlins1 = new InfiniteNoise(scaleNoise);
		}
		if (perlins2 == null)
		{
			perlins2 = new InfiniteNoise(scaleNoise*3f);
		}
		float dec = Mathf.Abs(perlins1.perlin(x, y));
        float scal = 1f + perlins2.perlin(x, y);
        // The first term goes from 0 when the noise is at most 0.1 to -2.5 when it is 0.2 or more;
        // noise 0.15 gives -1.25.
        return (0.1f - Mathf.Clamp(perlins1.perlin(x, y), 0.1f, 0.2f)) * 25f + perlins2.perlin(x*2, y*3) *0.5f;
    }

	public Vector3 norm(float x, float y)
	{
		float big = 0.001f;
        float hh = height(x, y),
            hm = height(x + big, y),
            mh = height(x, y + big);
        Vector3 vh = new Vector3(x*scaleNoise, hh ,y*scaleNoise),
            vm = new Vector3(x*scaleNoise + big, hm, y*scaleNoise),
            mv = new Vector3(x*scaleNoise, mh,  y*scaleNoise + big);
			// Cross product of the two finite-difference steps. Its y is big squared, so the
			// normal points up, and it is not normalised.
			return Vector3.Cross(vh-mv,vh-vm);
	}

	public bool ctrl_reload;
	// Use this for initialization
	void Awake () {

		float decrec = 0f;
		foreach (Terrain t2 in t)
		{
			t2.tl = this;
			t2.dec_y = decrec;
			t2.Reload();
			// Steps by part_sy - 1, so each chunk's first row repeats the previous chunk's last
			// row and the surfaces meet.
			decrec += (part_sy - 1);
		}
	}
	
	public float speed;
	public Terrain[] t;
    public float postDecHeight;

	void Update()
	{

		if (Application.isPlaying)
		{
			c.transform.localPosition += new Vector3(0, 0, speed * (PapierAMusique.I(mode) ? PapierAMusique.I(mode).deltaTime : Time.deltaTime));
			foreach (Terrain t2 in t)
			{
				if ((t2.dec_y + part_sy) * scale < c.transform.localPosition.z)
				{
					// Example with 3 chunks of 70 rows and scale 0.5: the chunk at 0 is recycled
					// once z passes 35, and it jumps to 207, just after the chunk at 138.
					t2.dec_y += (part_sy - 1) * t.Length;
					t2.Reload();
				}
			}
		}
		else
		{
			if (ctrl_reload)
			{
				ctrl_reload = false;
				Awake();
			}
		}
	}

	public Camera c;
}
