/*
 * Splits a rectangle into a binary tree of free areas. Each leaf either holds one image or stays
 * empty. The root atlas also lists its placed leaves in children, which Apply uses to copy each
 * sprite's pixels from the file into one texture.
 */
using System.IO;
using UnityEngine;
public class Node{
	/// <summary>
	/// Adds 2 pixels on every side to the footprint that Insert checks.
	/// </summary>
	public RectI padding=new RectI(2,2,2,2);
	public RectI rect=new RectI(0,0,0,0);
	public ListOf<Node> children;
	public Texture2D texture;
	public Node child1;
	public Node child2;
	public SpriteInfo2 image;
	public Node(){		
	}
	public Node(int pWidth,int pHeight){
		rect=new RectI(0,0,pWidth,pHeight);
	}
	public bool IsLeaf(){
		return (child1==null&&child2==null);
	}
	/// <summary>
	/// Trace: a 100×50 image needs 104×54 in an empty 2048×2048 leaf; dw=1944 and dh=1994, so it
	/// splits into a band of rows 0–54. Inside that band dw=1944 and dh=0, so it splits into a
	/// column 104 wide, which fits exactly and takes the image.
	/// </summary>
	public Node Insert(SpriteInfo2 pImage){
		if(!IsLeaf()){
			Node op=child1.Insert(pImage);
			if(op!=null){
				return op;
			}
			op=child2.Insert(pImage);
			if(op!=null){
				return op;
			}
			return null;
		}
		// A leaf that already holds an image accepts nothing more.
		if(image!=null){
			return null;
		}
		int width=pImage.width+padding.left+padding.right;
		int height=pImage.height+padding.top+padding.bottom;
		int fit=rect.Fit(width,height);
		if(fit==0){
			return null;
		}
		if(fit==1){
			pImage.node=this;
			image=pImage;
			return this;
		}
		child1=new Node();
		child2=new Node();
		int dw=rect.width-width;
		int dh=rect.height-height;
		if(dw>dh){
			child1.rect=new RectI(rect.left,rect.top,rect.left+width,rect.bottom);
			// The second child starts one pixel past the first, which leaves a one-pixel gap
			// between them.
			child2.rect=new RectI(rect.left+width+1,  rect.top,  rect.right,  rect.bottom);
		}else{
			child1.rect=new RectI( rect.left, rect.top, rect.right, rect.top + height);
			child2.rect=new RectI( rect.left, rect.top + height + 1, rect.right, rect.bottom);
		}
		return child1.Insert(pImage);	
	}
	/// <summary>
	/// Called on a root atlas whose children list was filled by Build. Each sprite reads si.bytes
	/// bytes at si.offset, 4 bytes per pixel, and the first and third bytes become blue and red.
	/// </summary>
	public void Apply(FileStream pFile){
		Texture2D tex=new Texture2D(rect.width,rect.height,TextureFormat.ARGB32,false,true);
		tex.wrapMode=TextureWrapMode.Clamp;
		tex.filterMode=FilterMode.Bilinear;
		tex.anisoLevel=0;
		Color32[] colors=new Color32[rect.width*rect.height];
		for(int i=0;i<children.Count;i++){
			Node s=children[i];
			SpriteInfo2 si=s.image;
			si.atlas=this;
			byte[] buffer=new byte[si.bytes];
			pFile.Seek(si.offset,SeekOrigin.Begin);
			pFile.Read(buffer,0,buffer.Length);
			int b=0;
			// Pixels start at the node's top-left corner, not inside its padding.
			int p=s.rect.left+(s.rect.top*rect.width);
			for(int y=0;y<si.height;y++){
				for(int x=0;x<si.width;x++){
					byte r=buffer[b+0];
					byte g=buffer[b+1];
					byte a=buffer[b+2];
					byte A=buffer[b+3];
					colors[p]=new Color32(a,g,r,A);
					b+=4;
					p+=1;
				}
				// Moves to the same column on the next atlas row. For example, with an atlas width
				// of 2048 and a sprite width of 100, it skips 1948 entries.
				p+=rect.width-si.width;
			}
		}
		tex.SetPixels32(colors);
		tex.Apply();
		texture=tex;
	}
}
