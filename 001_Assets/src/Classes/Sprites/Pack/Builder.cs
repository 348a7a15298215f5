/*
 * Gathers requested sprites and packs them into 2048×2048 atlas textures. Fetch adds each sprite
 * to stack once. Build sorts a copy of stack, fills one new root Node after another until every
 * sprite is placed, and then has each atlas read its pixels from data.bytes through Apply.
 */
using System.IO;
using UnityEngine;

public sealed class SpriteBuilder{
	public SpriteGroup2 sprites;
	public ListOf<SpriteInfo2> stack;
	public ListOf<Node> atlases;
	public SpriteBuilder(SpriteGroup2 pItems){
		sprites=pItems;
		stack=new ListOf<SpriteInfo2>();
	}
	/// <summary>
	/// Looks up by name with a linear scan, so fetching the same name again returns the entry
	/// already held.
	/// </summary>
	public SpriteInfo2 Fetch(string pName){
		SpriteInfo2 item;
		for(int i=0;i<stack.Count;i++)
		{
			item=stack[i];
			if(item.name==pName){
				return item;
			}
		}
		item=sprites[pName];
		stack.Add(item);
		return item;
	}
	public void Build(){
		ListOf<SpriteInfo2> source=new ListOf<SpriteInfo2>();
		source.AddAll(stack);
		source.Sort(new SpriteComparer());
		atlases=new ListOf<Node>();
		Node section;
		while(source.Count>0){
			section=new Node(2048,2048);
			section.children=new ListOf<Node>();
			// Walks backwards so that Remove(i) only shifts items that have already been visited.
			// Sprites that do not fit stay in source for the next atlas.
			for(int i=source.Count-1;i>=0;i--){
				Node child=section.Insert(source[i]);
				if(child!=null){
					section.children.Add(child);
					source.Remove(i);
				}
			}
			atlases.Add(section);
		}
		// Opens the file with FileMode.Open, so it must already exist; the SpriteGroup2
		// constructor creates it.
		using(FileStream file=new FileStream(Application.persistentDataPath+"/data.bytes",FileMode.Open)){
			for(int i=0;i<atlases.Count;i++){
				Node at=atlases[i];
				at.Apply(file);
			}
			file.Close();
		}
	}
}

public sealed class SpriteComparer:ListOfComparator<SpriteInfo2>{
	public SpriteComparer():base(){}
	/// <summary>
	/// Compares squared diagonals: a 30×40 sprite scores 2500. A positive result means b is the
	/// larger of the two.
	/// </summary>
	public int Compare(SpriteInfo2 a,SpriteInfo2 b){
		int sa=(a.width*a.width)+(a.height*a.height);
		int sb=(b.width*b.width)+(b.height*b.height);
		return sb-sa;
	}
}
