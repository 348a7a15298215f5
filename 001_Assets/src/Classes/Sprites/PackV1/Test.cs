/*
 * On a click, or on every frame while a touch is down, builds a SpriteBuilder over the whole index
 * and spawns the last fetched sprite. The three named sprites are fetched first, so they lead the
 * stack, and the loop that follows adds every other sprite, skipping duplicates.
 */
using UnityEngine;

public class testScript:MonoBehaviour{
	private SpriteGroup2 sprites;
	private void Start(){
		sprites=new SpriteGroup2(string.Empty);
	}
	private void Update(){
		if((Input.GetMouseButtonDown(0))||(Input.touchCount>0)){
			SpriteBuilder b=new SpriteBuilder(sprites);
			SpriteInfo2 inf;
			inf=b.Fetch("Boss_AsteroidMan/AsteroidMan_Gravas");
			inf=b.Fetch("Ennemys/Ennemi6");
			inf=b.Fetch("Ennemys/Base 3");
			for(int i=0;i<sprites.count;i++){
				inf=b.Fetch(sprites[i].name);
			}
			b.Build();
			inf.GetObject();
		}
	}
}
