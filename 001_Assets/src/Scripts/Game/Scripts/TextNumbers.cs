/*
 * Draws a prefix and a number as UI mesh quads from glyphs cached out of a dynamic font. OnEnable
 * requests the prefix and digit characters and builds a glyph table indexed by character code.
 * OnTextureRebuilt rebuilds that table whenever Unity rebuilds this font's texture, and
 * OnPopulateMesh emits one quad per character from it. Setting Number marks the vertices dirty so
 * the mesh is rebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

[ExecuteInEditMode]
public class TextNumbers : MaskableGraphic
{
	const int MAXNBDIGIT=25;
	[SerializeField]
	long number=31415;
	/// <summary>
	/// Digits drawn, padded with leading zeros; -1 draws only the number's own digits, so with -1 a
	/// zero draws none.
	/// </summary>
	public int nbr_digits=10;

	public string prefix="";

	public Font font;
	public FontStyle fontStyle;
	[Range(1,500)]
	public int fontSize;

	List<CharacterInfo> chi;
	CharacterInfo[] numbersInfos;

	Texture2D cachedTexture;

	public TextAlignment txtA;

	long[] exp_;

	public long Number {
		get {
			return number;
		}
		set {
			number = value;
			SetVerticesDirty();
		}
	}

	protected override void OnEnable()
	{
		if(font==null)
			font = Resources.GetBuiltinResource<Font>("Arial.ttf");
		Font.textureRebuilt += OnTextureRebuilt;

		font.RequestCharactersInTexture(prefix+"0123456789",fontSize,fontStyle);
		// Called directly because the event fires only on later rebuilds.
		OnTextureRebuilt (font);
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Font.textureRebuilt -= OnTextureRebuilt;
	}

	public override Texture mainTexture
	{
		get
		{
			if (font == null)
				return null;
			return cachedTexture;
		}
	}

	public void OnTextureRebuilt(Font f)
	{
		if(font!=f)
			return;
		cachedTexture=font.material.mainTexture as Texture2D;

		// The table is indexed by character, so it grows past 256 entries when a prefix character
		// has a higher code.
		int infosSize=256;
		foreach(char p in prefix)
			if(p>=infosSize)
				infosSize=p+1;
		numbersInfos=new CharacterInfo[infosSize];
		for(char d='0';d<='9';d++)
		{
			// If any glyph is missing, the table is dropped and OnPopulateMesh draws nothing until
			// the next rebuild.
			if(!font.GetCharacterInfo(d,out numbersInfos[d],fontSize,fontStyle))
			{
				Debug.Log("On a pas tous les caractères");
				numbersInfos=null;
				return;
			}
		}
		for(int i=0;i<prefix.Length;i++)
		{
			if(!font.GetCharacterInfo(prefix[i],out numbersInfos[prefix[i]],fontSize,fontStyle))
			{
				Debug.Log("On a pas tous les caractères");
				numbersInfos=null;
				return;
			}
		}

		SetVerticesDirty ();
		SetMaterialDirty ();
	}

	private long exp(long l,int i)
	{
		if(i==0)
			return 1;
		if(i%2==0)
		{
			l=exp(l,i/2);
			return l*l;
		}
		
		return 10*exp(l,i-1);
	}
	
	public int Digit(int i)
	{
		// Digit i counts from the right: for 31415, Digit(0) is 5 and Digit(3) is 1.
		return (int)((number/exp_[i])%10);
	}
	
	int Length(long number)
	{
		int l=0;
		while(number!=0)
		{
			number/=10;
			l++;
		}
		return l;
	}
	
	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		if (numbersInfos == null) return;
		
		if (exp_==null || exp_.Length<MAXNBDIGIT) {
			exp_=new long[MAXNBDIGIT];
			for(int i=0;i<MAXNBDIGIT;i++)
				exp_[i]=exp(10,i);
		}
		
		if(chi==null)
			chi=new List<CharacterInfo>();
		
		toFill.Clear();
		if (font == null)
		{
			SetAllDirty();
			return;
		}
		
		
		float w=0;
		int n=0;

		var pl=prefix.Length;
		for(int i=0;i<pl;i++)
		{
			CharacterInfo c=numbersInfos[prefix[i]];
			if(i>=chi.Count)
			{
				chi.Add(c);
			}else{
				chi[i]=c;
			}
			w+=c.advance;
			n++;
		}

		// With nbr_digits 10 and number 31415 this reads positions 9 down to 0 and draws
		// 0000031415; adding 48 turns a digit into its character code.
		for(int i=0;i<(nbr_digits==-1 ? Length(number) : nbr_digits);i++)
		{
			CharacterInfo c=numbersInfos[Digit((nbr_digits==-1 ? Length(number) : nbr_digits)-i-1)+48];
			if(i+pl>=chi.Count)
			{
				chi.Add(c);
			}else{
				chi[i+pl]=c;
			}
			w+=c.advance;
			n++;
		}
		
		Vector3 offset;
		
		offset.y=0;
		offset.z=0;
		
		
		// Right alignment shifts by the full width so the text ends at the pivot; center shifts by
		// half.
		switch(txtA)
		{
		case TextAlignment.Right:offset.x=-w;
			break;
		case TextAlignment.Center:offset.x=-w/2f;
			break;
		default:offset.x=0;
			break;
		}
		
		
		
		int v=0;
		int di=0;
		while(v<n)
		{
			CharacterInfo c=chi[v];
			toFill.AddVert( new Vector3(c.minX+offset.x,c.maxY+offset.y,offset.z),color,c.uvTopLeft);
			toFill.AddVert( new Vector3(c.maxX+offset.x,c.maxY+offset.y,offset.z),color,c.uvTopRight);
			toFill.AddVert( new Vector3(c.maxX+offset.x,c.minY+offset.y,offset.z),color,c.uvBottomRight);
			toFill.AddVert( new Vector3(c.minX+offset.x,c.minY+offset.y,offset.z),color,c.uvBottomLeft);
			// Each character adds four vertices, so its two triangles use indices di to di+3.
			toFill.AddTriangle(di,di+1,di+2);
			toFill.AddTriangle(di+2,di+3,di);
			
			offset.x+=c.advance;
			v++;
			di+=4;
		}
		
	}
}
