/*
 * Draws a sprite as a UI mesh whose strips bunch together toward one edge along a sine curve.
 * OnPopulateMesh builds two columns of vertices, or rows when vertical is false. Each column has a
 * start point, nbDivisions sine-spaced points and an end at maxPos. It then joins the columns with
 * two triangles per strip. appuv maps the same 0–1 coordinates both into the drawing rectangle and
 * into the sprite's UV rectangle, so the texture follows the vertices.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;
using System;

public class BG_Planisphere : MaskableGraphic {

	public Sprite s;
	[Range(0,10)] public int nbDivisions;
	private Vector4 uv;

	[Serializable]
	public struct pointDeg {
		public float y;
		public Color c;
	}

	[Range(0f,1f)]
	public float maxPos = 1f;
	private float coef = 1f;
	public bool vertical = true;

	/// <summary>
	/// Swaps the axes when vertical is false, so the same layout code builds horizontal strips.
	/// </summary>
	private Vector2 V2(float x, float y) {
		return vertical ? new Vector2(x, y) : new Vector2(y, x);
	}

	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		toFill.Clear();
		Vector4 dim = GetDrawingDimensions();
		Vector4 uv = (s != null) ? DataUtility.GetOuterUV(s) : Vector4.zero;
		float y = 0f;
		float imgHeightDec = 1f;
		float iterator = 0f;

		// Scales the curve so sin(1) would land exactly on maxPos.
		coef = maxPos / Mathf.Sin(1);

		for (int i = 0; i <= 1; i++) {
			y = iterator = 0f;
			imgHeightDec = 1f;
			toFill.AddVert (appuv(dim, V2(i, 0f)), Color.white, appuv(uv, V2(i, 0f)));
			// iterator sums 1/2, 1/4, … and so nears 1. With nbDivisions 2, points sit at
			// sin(0.5)*coef and sin(0.75)*coef before the final maxPos point.
			for (int j = 0; j < nbDivisions; j++) {
				imgHeightDec /= 2;
				iterator += imgHeightDec;
				y = Mathf.Sin(iterator) * coef;
				toFill.AddVert (appuv(dim, V2(i, y)), Color.white, appuv(uv, V2(i, y)));
			}
			toFill.AddVert (appuv(dim, V2(i, maxPos)), Color.white, appuv(uv, V2(i, maxPos)));
		}

		// Each column holds nbDivisions+2 vertices, so j+nbDivisions+2 is the matching vertex in
		// the second column.
		for (int j = 0; j <= nbDivisions; j++) {
			toFill.AddTriangle(j, j+1, j+nbDivisions+2);
			toFill.AddTriangle(j+1, j+nbDivisions+2, j+nbDivisions+3);
		}
	}

	/// <summary>
	/// Linear interpolation inside a rectangle stored as (xMin, yMin, xMax, yMax): ptUV 0 gives the
	/// min corner and 1 the max.
	/// </summary>
	private Vector2 appuv(Vector4 spriteUV, Vector2 ptUV) {
		return new Vector2((1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z,
			(1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
	}

	/// <summary>
	/// Without a sprite, falls back to the material's texture, then to the built-in white texture.
	/// </summary>
	public override Texture mainTexture  {
		get {
			if(s == null) {
				if(material != null && material.mainTexture != null)
				{
					return material .mainTexture;
				}
				return s_WhiteTexture;
			}
			
			return s.texture;
		}
	}

	/// <summary>
	/// Turns the sprite's padding into fractions of its size and applies them to the pixel-adjusted
	/// rect. Without a sprite, the padding is zero and the full rect is used.
	/// </summary>
	private Vector4 GetDrawingDimensions() {
		Vector4 padding = (s == null) ? Vector4.zero : DataUtility.GetPadding(s);
		Vector2 size = (s == null) ? Vector2.one : new Vector2(s.rect.width, s.rect.height);
		var r = GetPixelAdjustedRect();	
		
		int spriteW = Mathf.RoundToInt(size.x);
		int spriteH = Mathf.RoundToInt(size.y);
		
		var v = new Vector4(
			padding.x / spriteW, 
			padding.y / spriteH,
			(spriteW - padding.z) / spriteW, 
			(spriteH - padding.w) / spriteH);
		
		v = new Vector4(r.x + r.width * v.x, 
			r.y + r.height * v.y,
			r.x + r.width * v.z, 
			r.y + r.height * v.w);
		
		return v;
	}
}
