/*
 * Builds one chunk of a scrolling terrain as a mesh, using a TerrainLong's height, normal and
 * colour functions, with the chunk shifted along z by dec_y. Rows alternate a half-cell shift in
 * x, which makes a staggered grid. Each cell between two rows is split into two triangles along
 * one of its two diagonals.
 */
using UnityEngine;
using System.Collections.Generic;

public class Terrain : MonoBehaviour
{

	public TerrainLong tl;
	MeshFilter mf;
	MeshRenderer mr;
	public float dec_y;

	int indice(int x, int y)
	{
		return x + y * tl.sx;
	}

	Vector2 uv(float x, float y)
	{
		// Texture v runs over blocks of sx rows and mirrors every other block, so it stays
		// continuous. With sx 30, y 29.9 gives about 0 after the flip, and y 30 gives 0.
		int i = (int)y / tl.sx;
		float yy = y % tl.sx / tl.sx;
		if (i % 2 == 0)
			yy = 1f - yy;
		return new Vector2(x / tl.sx, yy);
	}

	Mesh mesh;
	public void Reload()
	{
		if (mesh == null)
		{
			mesh = new Mesh();
		}
		else
		{
			mesh.Clear();
		}
		mf = GetComponent<MeshFilter>();
		if (mf == null)
		{
			mf = gameObject.AddComponent<MeshFilter>();
		}

		mr = GetComponent<MeshRenderer>();
		if (mr == null)
		{
			mr = gameObject.AddComponent<MeshRenderer>();
		}
		mr.sharedMaterial = tl.mat;

		Vector3[] vs = new Vector3[tl.sx * tl.part_sy];
		Vector2[] uvs = new Vector2[tl.sx * tl.part_sy];
		Color[] colors = new Color[tl.sx * tl.part_sy];

		List<int> ind = new List<int>();
		Vector3[] norms = new Vector3[tl.sx * tl.part_sy];

		for (int y = 0; y < tl.part_sy; y++)
		{
			for (int x = 0; x < tl.sx; x++)
			{
				float xx = x + (y % 2 == 0 ? 0.5f : 0f);
				int indi = indice(x, y);
				float h = tl.height(xx, y + dec_y);
				vs[indi] = new Vector3((xx - tl.sx / 2f) * tl.scale, h * tl.scale * tl.postScaleHeight + tl.postDecHeight, (y + dec_y) 
				                       * tl.scale);
				norms[indi] = tl.norm(xx, y + dec_y);
				uvs[indi] = uv(xx, y + dec_y);
				colors[indi] = tl.getColor(h);
				//Triangles :
				if (y != 0 && x != tl.sx - 1)
				{
					// Height sampled at the cell centre. The diagonal is chosen by comparing this
					// height with the y values at the two corners of each diagonal.
					float hh = tl.height(xx + 0.5f, y - 0.5f + dec_y);

					if (Mathf.Abs(hh - vs[indice(x, y)].y) + Mathf.Abs(hh - vs[indice(x + 1, y - 1)].y) <
						Mathf.Abs(hh - vs[indice(x + 1, y)].y) + Mathf.Abs(hh - vs[indice(x, y - 1)].y))
					{
						ind.Add(indice(x + 1, y));
						ind.Add(indice(x + 1, y - 1));
						ind.Add(indice(x, y));

						ind.Add(indice(x, y));
						ind.Add(indice(x + 1, y - 1));
						ind.Add(indice(x, y - 1));
					}
					else
					{
						ind.Add(indice(x + 1, y));
						ind.Add(indice(x, y - 1));
						ind.Add(indice(x, y));

						ind.Add(indice(x + 1, y));
						ind.Add(indice(x + 1, y - 1));
						ind.Add(indice(x, y - 1));
					}
				}
			}
		}

		// Vertices are assigned before triangles, because Unity checks the indices against the
		// current vertex count.
		mesh.vertices = vs;
		mesh.uv = uvs;
		mesh.triangles = ind.ToArray();
		mesh.colors = colors;
		mesh.normals = norms;

		mf.mesh = mesh;


	}

}
