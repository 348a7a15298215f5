/*
 * Stores the rendering settings for one bullet kind as a ScriptableObject asset: its sprite, tint,
 * sizes, evolution colours, decoration sprites, trail and life bar. computeapt turns a sprite into
 * a SprRenderInfo, which holds four corner UVs plus each corner's angle and normalized distance
 * from the sprite pivot. Both decorate overloads use that info to push one textured quad into a UI
 * VertexHelper. Each quad's corners are placed around the bullet through Bullets.bangular, then
 * moved, spun, scaled or recoloured by time. Each decorate call takes the running vertex index and
 * returns it, advanced by four when it draws, so calls can be chained into one mesh.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using static Bullets;

using HideInInspector=UnityEngine.HideInInspector;
using HeaderAttribute=UnityEngine.HeaderAttribute;
using RangeAttribute=UnityEngine.RangeAttribute;
using SerializeField=UnityEngine.SerializeField;
using Text=UnityEngine.UI.Text;
using Image=UnityEngine.UI.Image;

public class BulletSprite : ScriptableObject {

  public int achievment_suicide_limit;

  [achievment]
  public string achievment;
  
  [HeaderAttribute("Paramètres")]
  public Sprite s;

  public Color c;

  public float size;
  public float contentSize;
  public float cullingSize;

  /// <summary>
  /// Added to every corner angle in both decorate overloads and to the pivot rotation of the
  /// DecoData overload.
  /// </summary>
  [FloatAngular(0,12)]
  public float baseangular;

  [HeaderAttribute("Couleurs d'évolution")]
  public Color[] color;

  [HeaderAttribute("Décorations")]
  public Sprite deco_Sprite;

  public float deco_alphaSpritePeriode_a;
  public float deco_alphaSpritePeriode_b;

  public float deco_angularSpriteSpeed_a;
  public float deco_angularSpriteSpeed_b;

  /// <summary>
  /// Base tint of both decorate overloads, multiplied channel by channel by their colorMul.
  /// </summary>
  public Color deco_c;

  public bool deco_devant = true;

  public List<DecoData> decorations;

  [System.Serializable]
  public class DecoData {
    public bool playAnim = true;
    /// <summary>
    /// The DecoData overload of decorate draws this decoration only when this equals its
    /// playAnimIndex argument.
    /// </summary>
    public int playAnimi = -1;

    public Sprite decoSprite;
    public DecoMoveMode decoMoveMode = DecoMoveMode.Rotation;
    public DecoAnimMode decoAnimMode;

    [HeaderAttribute("Position")]
    public Vector2 fromV2,toV2;
    [Positionxy01("s", true)]
    public Vector2 pivot=new Vector2(.5f,.5f);
    public float deco_vector2SpriteSpeed_a, deco_vector2SpriteSpeed_b; 
    
    [HeaderAttribute("Rotation/Scale")]
    public float fromF,toF;
    public float deco_angularSpriteSpeed_a, deco_angularSpriteSpeed_b;

    public AnimationCurve curve;

    /// <summary>
    /// Loop period or one-shot length; decorate draws nothing unless it is above zero, which also
    /// keeps the divisions by it finite.
    /// </summary>
    public float timeAnim;

    /// <summary>
    /// Read only by Color mode, which replaces the tint with its value.
    /// </summary>
    [HeaderAttribute("Color (only work on \"no shader\")")]
    public Gradient gradient;
  }


  [HeaderAttribute("Trail")]
  public Color colorTrail=new Color(1,.9f,.5f,.2f);
  public int trailLenght=25;
  public float trailSpace=0.01f;
  public float trailDec=0.01f;
  public float trailWidth=0.05f;


  public int bulletKindZOrder;

  [HeaderAttribute("Life bar")]
  public float LifeBarPosY=-1;
  [Range(0,2)]
  public float LifeBarPercentWidth=1.2f;

  /// <summary>
  /// Both texture properties read the main sprite s.
  /// </summary>
  public Texture2D texture { get { return s.texture; } }
  public Texture2D alphatexture { get { return s.associatedAlphaSplitTexture; } }

  /// <summary>
  /// The parameter shadows the field s; the result packs the outer UV rectangle as (xMin, yMin,
  /// xMax, yMax).
  /// </summary>
  public Vector4 computeuv(Sprite s) { 
    return UnityEngine.Sprites.DataUtility.GetOuterUV(s); 
  }

  public Vector4 outerUV { get { return computeuv(s); } }

  /// <summary>
  /// Corner order is (xMax,yMin), (xMax,yMax), (xMin,yMax), (xMin,yMin); decorate's vertex order
  /// and triangle indices depend on this order.
  /// </summary>
  private static List<Vector2> Corners(Vector4 outer) { 
    return new List<Vector2> {
      new Vector2(outer.z, outer.y), 
      new Vector2(outer.z, outer.w),
      new Vector2(outer.x, outer.w),
      new Vector2(outer.x, outer.y) }; 
  }

  /// <summary>
  /// Parallel arrays with one entry per corner, in the order given by Corners.
  /// </summary>
  public struct SprRenderInfo {
    public Vector2[] uvs;
    public float[] angulars;
    public float[] dists;

    public SprRenderInfo(Vector2[] uvs, float[] angulars, float[] dists) {
      this.uvs=uvs;
      this.angulars=angulars;
      this.dists=dists;
    }
  }
  
  public static float RS2=Mathf.Sqrt(2);

  /// <summary>
  /// Offsets each outer corner from the pivot, expressed in the inner UV rectangle through
  /// Bullets.appuv. It corrects the offsets for texture aspect, then returns each corner's Atan2
  /// angle and its distance divided by half the diagonal of the sprite's larger side.
  /// </summary>
  public static SprRenderInfo computeapt(Sprite s) {
    // The error is only logged, and execution continues into the calls below.
    if (!s) Debug.LogError("the sprite "+s+" is missing");
    Vector4 inneruv=UnityEngine.Sprites.DataUtility.GetInnerUV(s);
    Vector4 outeruv=UnityEngine.Sprites.DataUtility.GetOuterUV(s);
    
    Vector2 center= Bullets.appuv(inneruv, new Vector2(s.pivot.x/s.rect.width,s.pivot.y/s.rect.height));

    List<Vector2> points=Corners(outeruv);

    float maxTextureRes=Mathf.Max(s.texture.width,s.texture.height);

    // Scales the UV axes to the texture's aspect; a 512x256 texture gives (1, 0.5), so offsets are
    // measured in the same units on both axes.
    Vector2 sizeMe=new Vector2(s.texture.width/maxTextureRes,s.texture.height/maxTextureRes);

    List<Vector2> points2=points.ConvertAll<Vector2>(p => Vector2.Scale(sizeMe, p-center));

    float actualWidth=(inneruv.z-inneruv.x)*sizeMe.x;
    float actualHeight=(inneruv.w-inneruv.y)*sizeMe.y;

    // For a square sprite with corners ±0.5 from the pivot on each axis, this is 0.7071, so each
    // distance comes out as 1.
    float maxDist = Mathf.Max(actualWidth,actualHeight)*Mathf.Sqrt(2)/2;    


    var angi=points2.ConvertAll(p=>Mathf.Atan2(p.y,p.x)).ToArray();
    var disti=points2.ConvertAll(p=>p.magnitude/maxDist).ToArray();

    // The UVs stay uncentred, while angles and distances use the centred, aspect-corrected points.
    return new SprRenderInfo(points.ToArray(), angi, disti);
  }

  private static float angular(Vector2 d, Sprite s) { return Mathf.Atan2(d.y*s.texture.height, d.x*s.texture.width); }


  /// <summary>
  /// The result depends only on time and deco: it interpolates fromF to toF along deco.curve. Loop
  /// wraps time by timeAnim, PlayOneTime holds it at timeAnim, and editor mode always wraps. With
  /// timeAnim 2 and time 5, Loop gives 0.5 and PlayOneTime gives 1.
  /// </summary>
  public static float AddonAngular(float deco_angularSpriteSpeed_a, float deco_angularSpriteSpeed_b, float time, DecoData deco, bool editor = false) {
    float actualTime=0;

    if (editor) actualTime=time%(deco.timeAnim);
    else switch(deco.decoAnimMode) {
        case DecoAnimMode.Loop:          actualTime=time%(deco.timeAnim); break;
        case DecoAnimMode.PlayOneTime:   
          actualTime=time;
          if (actualTime>=deco.timeAnim) actualTime=deco.timeAnim; 
          break;
      }

    actualTime/=deco.timeAnim;

    return deco.fromF+(deco.toF-deco.fromF)*deco.curve.Evaluate(actualTime);
  }

  /// <summary>
  /// Turns revolutions into radians, with b as the phase in turns and a as turns per time unit;
  /// a=0.5, b=0.25, time=2 gives 2.5π.
  /// </summary>
  public static float AddonAngular(float deco_angularSpriteSpeed_a, float deco_angularSpriteSpeed_b, float time) {
    return(deco_angularSpriteSpeed_b+deco_angularSpriteSpeed_a*time)*2*Mathf.PI;
  }

  /// <summary>
  /// The sine is doubled and clamped, so alpha is 1 wherever the sine is at least 0.5 (a third of
  /// each period) and 0 over the negative half. Here b is a phase in radians and a is cycles per
  /// time unit.
  /// </summary>
  public static float DecoAlpha(float deco_alphaSpritePeriode_a, float deco_alphaSpritePeriode_b, float time) {
    return Mathf.Clamp01(Mathf.Sin(deco_alphaSpritePeriode_b+time*Mathf.PI*2*deco_alphaSpritePeriode_a)*2);
  }

  public enum DecoMoveMode { None, Position, Rotation, Scale, Color };
  public enum DecoAnimMode { Loop, PlayOneTime };

  /// <summary>
  /// Draws the decoration only if decoSprite is set, timeAnim &gt; 0 and playAnimi matches;
  /// otherwise index comes back unchanged. Corner UVs and geometry come from cmp, not from
  /// deco.decoSprite.
  /// </summary>
  public int decorate(Vector4 drawingDimensions, BulletData b, VertexHelper toFill, int index, float rewidth, DecoData deco, SprRenderInfo cmp, int playAnimIndex, float time, Color colorMul, float z) 
  {
    if (deco.decoSprite != null && deco.timeAnim>0 && deco.playAnimi==playAnimIndex) {
      float[] angulars = cmp.angulars;
      float[] dists = cmp.dists;
      Vector2[] uvs = cmp.uvs;
      float addonAngular = 0;
      float scale=1;
      Vector2 addonPosition = Vector2.zero;
      float actualTime=0;



      Color cc = deco_c;
      Color c = new Color(cc.r * colorMul.r, cc.g * colorMul.g, cc.b * colorMul.b, cc.a * colorMul.a);

      switch (deco.decoMoveMode) {
        case DecoMoveMode.None:
          break;
        case DecoMoveMode.Position:
          switch(deco.decoAnimMode) {
            // Normalizes time to [0,1] before the curve is evaluated: Loop wraps it and
            // PlayOneTime holds it at the end.
            case DecoAnimMode.Loop:          actualTime=time%(deco.timeAnim); break;
            case DecoAnimMode.PlayOneTime:   
              actualTime=time;
              if (actualTime>=deco.timeAnim) actualTime=deco.timeAnim; 
              break;
          }
          
          actualTime/=deco.timeAnim;

          addonPosition += deco.fromV2+(deco.toV2-deco.fromV2)*deco.curve.Evaluate(actualTime);
          break;

        case DecoMoveMode.Rotation:
          // The deco overload returns the interpolated fromF..toF value, which is added to each
          // corner angle.
          addonAngular+=AddonAngular(deco.deco_angularSpriteSpeed_a, deco.deco_angularSpriteSpeed_b, time, deco);
          break;
        case DecoMoveMode.Scale:
          switch(deco.decoAnimMode) {
            case DecoAnimMode.Loop:          actualTime=time%(deco.timeAnim); break;
            case DecoAnimMode.PlayOneTime:   
              actualTime=time;
              if (actualTime>=deco.timeAnim) actualTime=deco.timeAnim; 
              break;
          }
          actualTime/=deco.timeAnim;
          // The factor is 1 plus the interpolated value, so fromF = toF = 0 leaves corner
          // distances unchanged.
          scale=1+(deco.fromF+(deco.toF-deco.fromF)*deco.curve.Evaluate(actualTime));
          break;
        case DecoMoveMode.Color:
          // Always loops, whatever decoAnimMode is, and replaces the tint, including colorMul.
          c=deco.gradient.Evaluate(time%(deco.timeAnim)/deco.timeAnim); 
          break;
      }

      // rewidth stretches only the x axis.
      Vector2 scaleY = new Vector2(rewidth,1);

      Vector2 pivot= deco.pivot-Vector2.one/2;
      // A pivot of (1, 0.5) gives (0.5, 0) before it is rotated by the bullet angle plus
      // baseangular and scaled by size times √2.
      Vector2 baseMove= Vector2.Scale(KillerBlade.Rotate((pivot+addonPosition) , b.angular+baseangular)*b.size*RS2,scaleY);

      Vector2 tli = Bullets.bangular(b, addonAngular + angulars[0]+baseangular, rewidth, dists[0]*scale) + baseMove;
      Vector2 tri = Bullets.bangular(b, addonAngular + angulars[1]+baseangular, rewidth, dists[1]*scale) + baseMove;
      Vector2 dri = Bullets.bangular(b, addonAngular + angulars[2]+baseangular, rewidth, dists[2]*scale) + baseMove;
      Vector2 dli = Bullets.bangular(b, addonAngular + angulars[3]+baseangular, rewidth, dists[3]*scale) + baseMove;

      // Vertices must be added in the same order as uvs, because the triangle indices below refer
      // to that order.
      toFill.AddVert(Bullets.appuv(drawingDimensions , tli , z) , c, uvs[0]);
      toFill.AddVert(Bullets.appuv(drawingDimensions , tri , z) , c, uvs[1]);
      toFill.AddVert(Bullets.appuv(drawingDimensions , dri , z) , c, uvs[2]);
      toFill.AddVert(Bullets.appuv(drawingDimensions , dli , z) , c, uvs[3]);

      // Two triangles sharing index and index+2 cover the quad; the +4 lets the next call append
      // after it.
      toFill.AddTriangle(index, index + 2, index + 1);
      toFill.AddTriangle(index, index + 3, index + 2);
      index += 4;

    }
    return index;
  }

  /// <summary>
  /// Draws the asset's own deco_Sprite without any pivot offset or scale. The spin speed and alpha
  /// pulse are taken from the bullet b, not from this asset's same-named fields.
  /// </summary>
  public int decorate(Vector4 drawingDimensions, BulletData b, VertexHelper toFill, int index, float rewidth, SprRenderInfo cmp, Color colorMul, float time, float z) {
    if (deco_Sprite != null) {
      float[] angulars = cmp.angulars;
      float[] dists = cmp.dists;
      Vector2[] uvs = cmp.uvs;
      float addonAngular = AddonAngular(b.deco_angularSpriteSpeed_a, b.deco_angularSpriteSpeed_b, time);
      float alpha = DecoAlpha(b.deco_alphaSpritePeriode_a, b.deco_alphaSpritePeriode_b, time);

      // The pulse alpha scales only the alpha channel.
      Color c = new Color(deco_c.r * colorMul.r, deco_c.g * colorMul.g, deco_c.b * colorMul.b, deco_c.a * alpha * colorMul.a);

      Vector2 tli = Bullets.bangular(b, addonAngular + angulars[0]+baseangular, rewidth, dists[0]);
      Vector2 tri = Bullets.bangular(b, addonAngular + angulars[1]+baseangular, rewidth, dists[1]);
      Vector2 dri = Bullets.bangular(b, addonAngular + angulars[2]+baseangular, rewidth, dists[2]);
      Vector2 dli = Bullets.bangular(b, addonAngular + angulars[3]+baseangular, rewidth, dists[3]);

      toFill.AddVert(Bullets.appuv(drawingDimensions , tli , z) , c, uvs[0]);
      toFill.AddVert(Bullets.appuv(drawingDimensions , tri , z) , c, uvs[1]);
      toFill.AddVert(Bullets.appuv(drawingDimensions , dri , z) , c, uvs[2]);
      toFill.AddVert(Bullets.appuv(drawingDimensions , dli , z) , c, uvs[3]);

      toFill.AddTriangle(index, index + 2, index + 1);
      toFill.AddTriangle(index, index + 3, index + 2);
      index += 4;

    }
    return index;
  }

  /// <summary>
  /// True when any of the three sizes is negative.
  /// </summary>
  public bool Error { get {
    return contentSize<0 || size<0 || cullingSize<0;
  } }
}
