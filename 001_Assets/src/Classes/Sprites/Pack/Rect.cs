/*
 * An integer rectangle stored by its edges. Fit returns 0 when the size is too big, 1 when it
 * matches exactly and -1 when it fits with room to spare.
 */
using UnityEngine;

public struct RectI{
	public int left;
	public int top;
	public int right;
	public int bottom;
	public RectI(int pLeft,int pTop,int pRight,int pBottom){
		left=pLeft;
		top=pTop;
		right=pRight;
		bottom=pBottom;
	}
		public int width{get{return right-left;}}
		public int height{get{return bottom-top;}}
	public int Fit(int pWidth,int pHeight){
		if(pWidth>width||pHeight>height){
			return 0;	
		}
		if(pWidth==width&&pHeight==height){
			return 1;
		}
		return -1;		
	}
}
