/*
 * Looks up sprites from Resources. SpriteCollection creates one SpritePack for "sprites" on first
 * use. The pack reads group names from "sprites/sp", and for each name it loads a Texture2D
 * together with a metadata resource listing sprite rectangles. A lookup searches the groups in
 * order, and a SpriteInfo builds a Sprite from its group's texture.
 */
using UnityEngine;
using System.IO;

public static class SpriteCollection{
	private static SpritePack pack;
	/// <summary>
	/// Builds the pack only once and keeps it in a static field for later calls.
	/// </summary>
	public static void PreLoad(){
		if (pack==null){
			pack=new SpritePack("sprites");
		}
	}
	public static SpriteInfo Get(string pIndex){
		PreLoad();
		return pack[pIndex];
	}
}

public sealed class SpritePack{
	public int count;
	public string[] names;
	public string path;
	public SpriteGroup[] groups;
	//------------------------------------------> CTOR
	public SpritePack(string pPath){
		path=pPath;
		ByteStreamReader reader=new ByteStreamReader(path+"/sp");
		// An empty list resource leaves count at 0 and groups null; the indexer then loops zero
		// times and returns null.
		if(reader.Size<=0){
			return;
		}
		count=reader.ReadByte();
		names=new string[count];
		for(int i=0;i<count;i++){
			names[i]=reader.ReadLString();
		}
		PreLoad();
	}
	//--------------------------------------------> GET
	public SpriteInfo this[string pIndex] 
	{
		get{
			// The first group holding the name wins, so the same name in a later group is never
			// returned.
			for(int i=0;i<count;i++){
				SpriteInfo info=groups[i][pIndex];
				if(info!=null){
					return info;
				}
			}
			return null;
		}
	
	}
	//--------------------------------------------> LOAD
	private void PreLoad(){
		groups=new SpriteGroup[count];
		for(int i=0;i<count;i++){
			groups[i]=LoadSpriteInfo(path+"/"+names[i]);
		}
	}
	/// <summary>
	/// Reads the metadata from the resource named pRes plus ".png" and the texture from pRes
	/// itself. If either is missing, the result is null.
	/// </summary>
	private SpriteGroup LoadSpriteInfo(string pRes){
		ByteStreamReader reader=new ByteStreamReader(pRes+".png");
		if(reader.Size<=0){
			return null;
		}
		SpriteGroup group=new SpriteGroup();
		group.texture=Resources.Load(pRes,typeof(Texture2D)) as Texture2D;
		if(group.texture==null){
			return null;
		}
		// Layout: a short count, then for each sprite a name, width, height and four short
		// rectangle edges.
		int num=reader.ReadShort();
		group.count=num;
		group.info=new SpriteInfo[num];
		{
			SpriteInfo info;
			for(int i=0;i<num;i++){
				info=new SpriteInfo();
				info.name=reader.ReadLString();
				info.width=reader.ReadShort();
				info.height=reader.ReadShort();
				info.rect.xMin=reader.ReadShort();
				info.rect.yMin=reader.ReadShort();
				info.rect.xMax=reader.ReadShort();
				info.rect.yMax=reader.ReadShort();
				info.pivot.x=0.5f;
				info.pivot.y=0.5f;
				info.parent=group;
				group.info[i]=info;
			}
		}
		return group;
	}
}
//-----------------------------------------------------> SPRITe GROUP
public sealed class SpriteGroup{
	public Texture2D texture;
	public int count;
	public SpriteInfo[] info;
	public SpriteGroup(){}
	/// <summary>
	/// Linear search by name that returns null when no entry matches.
	/// </summary>
	public SpriteInfo this[string pIndex] 
	{
		get{
			for(int i=0;i<count;i++){
				SpriteInfo item=info[i];
				if(item.name==pIndex){
					return item;
				}
			}
			return null;
		}
	}
}
public sealed class SpriteInfo{
	public SpriteGroup parent;
	public string name;
	public int width;
	public int height;
	public Rect rect;
	public Vector2 pivot;
	//----------------------------------------------------> CTOR
	public SpriteInfo(){}
	//-------------------------------------------------> BUILD
	public Sprite MakeSprite(){
		// Uses the texture rectangle from the metadata at 1 pixel per unit.
		return Sprite.Create(parent.texture,rect,pivot,1f);
	}
	public GameObject MakeGameObject(){
		GameObject o=new GameObject(name);
		SpriteRenderer r=o.AddComponent<SpriteRenderer>();
		r.sprite=MakeSprite();
		return o;
	}
	
}
