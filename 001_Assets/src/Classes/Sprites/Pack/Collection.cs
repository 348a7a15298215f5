/*
 * Reads the sprite index from data.bytes in persistent storage; on the first run it writes the
 * "sprites/all" resource bytes to that file. The index holds an int header value and a count, then
 * one entry per sprite with its name, width, height, pixel byte length and file offset.
 * SpriteInfo2 keeps those positions, and after packing it also holds its atlas and node, from
 * which GetSprite builds a Sprite.
 */
using System.IO;
using UnityEngine;

public sealed class SpriteGroup2{
	public int count;
	public SpriteInfo2[] info;
	public SpriteGroup2(string pPath){
		string path=Application.persistentDataPath+"/data.bytes";
		ByteStreamReader bytes;
		if(!File.Exists(path)){
			bytes=new ByteStreamReader("sprites/all");
			File.WriteAllBytes(path,bytes.Data);
		}else{
			// Only the first 1048576 bytes of the existing file are read into the index buffer.
			byte[] buffer=new byte[1048576];
			using(FileStream file=new FileStream(path,FileMode.Open)){
				file.Read(buffer,0,buffer.Length);
			}
			bytes=new ByteStreamReader(buffer);
		}
		int ver=bytes.ReadInt();
		count=bytes.ReadInt();
		info=new SpriteInfo2[count];
		for(int i=0;i<count;i++){
			SpriteInfo2 si=new SpriteInfo2();
			si.name=bytes.ReadLString();
			si.width=bytes.ReadShort();
			si.height=bytes.ReadShort();
			si.bytes=bytes.ReadInt();
			si.offset=bytes.ReadInt();
			info[i]=si;
		}
	}
	public SpriteInfo2 this[int pIndex]{get{return info[pIndex];}}
	/// <summary>
	/// Linear search by name that returns null when no entry matches.
	/// </summary>
	public SpriteInfo2 this[string pIndex]{
		get
		{
			for(int i=0;i<count;i++){
				SpriteInfo2 si=info[i];
				if(si.name==pIndex){
					return si;
				}
			}
			return null;
		}
	}
}

public sealed class SpriteInfo2{
	public Node atlas;
	public Node node;
	public string name;
	public int width;
	public int height;
	public int bytes;
	public int offset;
	public SpriteInfo2(){}
	public GameObject GetObject(){
		GameObject o=new GameObject(name);
		SpriteRenderer r=o.AddComponent<SpriteRenderer>();
		r.sprite=GetSprite();
		return o;
	}
	/// <summary>
	/// Needs atlas and node to have been set by Build and Apply first. It uses a centred pivot and
	/// 1 pixel per unit.
	/// </summary>
	public Sprite GetSprite(){
		Vector2 pivot=new Vector2(0.5f,0.5f);
		Rect r;
		r=new Rect();
		r.xMin=node.rect.left;
		// The node's top becomes yMin, which matches Apply: Apply writes row top at array index
		// top×width, and SetPixels32 starts from the texture's bottom row.
		r.yMin=node.rect.top;
		r.xMax=node.rect.right;
		r.yMax=node.rect.bottom;
		Sprite s=Sprite.Create(atlas.texture,r,pivot,1f);
		return s;
	}
}
