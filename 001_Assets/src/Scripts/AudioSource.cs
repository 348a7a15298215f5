/*
 * Renders and simulates enemy laser beams and enemy life bars, and holds a gradient noise grid and
 * a bonus item definition. LaserBullet keeps per-bullet laser timing in parallel arrays indexed
 * like the owning Bullets pool. It rebuilds one quad per beam offset every frame in
 * OnPopulateMesh, records a player hit there, and acts on that hit in the next Update. LifeBar
 * draws a background and a red fill rectangle above each damaged bullet, either through its own UI
 * graphic or through one shared mesh object that gathers every non-UI bar in LateUpdate. Noise
 * interpolates random lattice gradients, and BonusItem writes its fields to a NetStream in the
 * order FlatBonusItem reads them back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WimpNet;

public class LaserBullet : MaskableGraphic {

    /// <summary>
    /// Selects which PapierAMusique instance supplies the clock; every timing value below is
    /// measured on that clock's time.
    /// </summary>
    public PapierAMusique.Mode mode;

    public Shader shader;
    public Sprite laserSprite; 
    /// <summary>
    /// Fetched from b's object in Awake; when present, beams of silent or dead bullets are cut in
    /// OnPopulateMesh.
    /// </summary>
    private BulletEnnemyMover bem;

    private Texture texture;
    private Vector4 drawingDimensions;
    /// <summary>
    /// Corner angles, distances and UVs of laserSprite, filled once in OnEnable and used to place
    /// every beam quad.
    /// </summary>
    private BulletSprite.SprRenderInfo infos;

    /// <summary>
    /// Each array below has 2048 slots, one per bullet index of b, so a bullet index of 2048 or
    /// more would be out of range.
    /// </summary>
    [System.NonSerialized]
    public float[] percentSizes;

    [System.NonSerialized]
    public float[] totalTime;

    [System.NonSerialized]
    public float[] tempsCharge;

    [System.NonSerialized]
    public float[][] angulars;

    [System.NonSerialized]
    public float[] timeEnd;

    [System.NonSerialized]
    public float[] timeStart;

    [System.NonSerialized]
    private Vector2[][] decs;

    public Bullets b;

    /// <summary>
    /// Seconds of clock time between advances of frameFX, which cycles through the laser FX emitter
    /// groups.
    /// </summary>
    float timeFrameLaserFX = 0.15f;

    [System.NonSerialized]
    public float[] timeFX;
    [System.NonSerialized]
    public int[] frameFX;

    /// <summary>
    /// Set by hit during a mesh rebuild and acted on by the following Update; cleared at the start
    /// of each rebuild.
    /// </summary>
    bool Hitted;
    protected override void Awake()
    {
        raycastTarget = false;
        // b must be assigned before Awake, since the mover and both events are read from it.
        bem = b.GetComponent<BulletEnnemyMover>();
        base.Awake();
        percentSizes = new float[2048];
        totalTime = new float[2048];
        tempsCharge = new float[2048];
        timeEnd = new float[2048];
        timeStart = new float[2048];
        decs = new Vector2[2048][];
        angulars = new float[2048][];
        timeFX = new float[2048];
        frameFX = new int[2048];

        // These handlers keep the parallel arrays aligned with the pool when bullets are moved or
        // removed.
        b.OnErase += OnErase;
        b.OnDelete += OnDelete;

    }

    /// <summary>
    /// Moves timeEnd of the slot at b.count - 1 far into the past, so both draw loops treat that
    /// slot as inactive until StartLazer refills it.
    /// </summary>
    protected void OnDelete()
    {
        int k = b.count - 1;
        this.timeEnd[k] = -10000;
    }

    /// <summary>
    /// Copies slot j into slot i across every array, mirroring the pool moving bullet j into i; the
    /// dec and angular arrays are shared by reference, not duplicated.
    /// </summary>
    void OnErase (int i, int j)
    {
        this.percentSizes[i] = this.percentSizes[j];
        this.totalTime[i] = this.totalTime[j];
        this.tempsCharge[i] = this.tempsCharge[j];
        this.timeEnd[i] = this.timeEnd[j];
        this.timeStart[i] = this.timeStart[j];
        this.decs[i] = this.decs[j];
        this.angulars[i] = this.angulars[j];
        this.timeFX[i] = this.timeFX[j];
        this.frameFX[i] = this.frameFX[j];
    }

    /// <summary>
    /// Arms the beam of bullet indice, which repeats nbHit cycles of totalTime seconds: totalTime 2
    /// and nbHit 3 keep it active for 6 seconds. angulars must be at least as long as dec, because
    /// each offset j reads angulars[j].
    /// </summary>
    public void StartLazer(int indice, int nbHit, Vector2[] dec, float[] angulars, float totalTime, float tempsCharge, float laserSize)
    {
        this.percentSizes[indice] = laserSize;
        this.totalTime[indice] = totalTime;
        this.tempsCharge[indice] = tempsCharge;
        this.decs[indice] = dec;
        this.timeStart[indice] = PapierAMusique.I(mode).time;
        this.timeEnd[indice] = this.timeStart[indice] + this.totalTime[indice]*nbHit;
        this.angulars[indice] = angulars;
        this.timeFX[indice] = 0f;
        this.frameFX[indice] = 0;
    }
    public override Texture mainTexture
    {
        get { return this.texture; }
    }


    private Vector4 GetDrawingDimensions()
    {
        var r = GetPixelAdjustedRect();
        return new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
    }

    void Update()
    {
        // Forcing a rebuild each frame keeps beams animated; the hit recorded by the last rebuild
        // destroys the player here.
        SetAllDirty();

        if (Hitted)
        {           
            Player.Current.Destroyed();
        }
    }

    /// <summary>
    /// Emits particles for every offset of each active beam past the 0.55 threshold; frameFX
    /// advances for every slot up to b.count, active or not.
    /// </summary>
    public void MakeLaserFX(Particule particules)
    {
        PapierAMusique p = PapierAMusique.I(this.mode);
        if (!p)
        {
            return;
        }
        float gt = p.time;
        for (int i = 0; i < b.count; i++)
        {

            if(gt > this.timeFX[i] + this.timeFrameLaserFX)
            {
                this.timeFX[i] = gt;
                this.frameFX[i]++;
            }

            if (this.timeEnd[i] > gt)
            {
                for (int l = this.decs[i].Length - 1; l >= 0; l--)
                {
                    this.makeLaserFX(particules, i, b.bullets[i], this.decs[i][l], this.angulars[i][l], gt);
                }
            }
        }
    }

    /// <summary>
    /// Beam thickness fraction: width scaled by the laserSize given to StartLazer.
    /// </summary>
    float sizeRelative (int i, float gt)
    {
        return width(i, gt) * this.percentSizes[i];
    }

    void makeLaserFX(Particule particules, int i, Bullets.BulletData d, Vector2 dec, float angularAddon, float gt)
    { 
        // Particles appear only once the beam has grown past about half of its curve.
        if (percentMax(i, gt) > 0.55f)
        {
            // The offset is rotated with the bullet and its x stretched by b.rewidth, the same
            // transform makeLaser applies, so particles sit on the drawn beam.
            dec = Vector2.Scale(new Vector2(b.rewidth, 1), KillerBlade.Rotate(dec, d.angular));

            var p1 = Bullets.bangular(d, infos.angulars[0] + angularAddon, b.rewidth, infos.dists[0]);
            var p5 = Bullets.bangular(d, infos.angulars[3] + angularAddon, b.rewidth, infos.dists[3]);
            var dir = p5 - p1;
            var dl = this.sizeRelative(i, gt) * dir.magnitude;

            var hgtre = 0.25f + 0.15f * Mathf.Sin(this.time(i, gt) * 30);
            var col = new Color(1, 0f, 0f, this.Alpha(i, gt));

            // Particle size is 1.5 times the beam thickness across the sprite's first and fourth
            // corners; frameFX modulo the group count picks a different emitter group every 0.15
            // s.
            ConfigIngame.I.ennemyLaserFX.emitersGroup[this.frameFX[i] % ConfigIngame.I.ennemyLaserFX.emitersGroup.Count].Emit(particules, dec + d.center, 1f, col, dl*3f/2f, 1f);
        }
    }

    protected override void OnEnable()
    {
        // The texture check makes this setup run only on the first enable; later enables reuse
        // texture, infos and material.
        if (this.texture == null)
        {
            this.texture = this.laserSprite.texture;
            this.infos = BulletSprite.computeapt(laserSprite);
            if (this.shader != null)
            {
                MaterialSharing.SetMat(this, this.shader, this.laserSprite.associatedAlphaSplitTexture);
            }
        }
        base.OnEnable();
    }
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        // Cleared first so Hitted reflects only this rebuild; without a clock the method returns
        // before drawing anything.
        Hitted = false;
        PapierAMusique p = PapierAMusique.I(this.mode);
        if (!p)
        {
            return;
        }
        float gt = p.time;
        toFill.Clear();
        drawingDimensions = GetDrawingDimensions();


        // Counts vertices written so far; each quad adds four and its triangles refer to them by
        // this index.
        int index = 0;
        for (int i = 0; i < b.count; i++)
        {
            if (this.timeEnd[i] > gt)
            {
                for (int j = this.decs[i].Length - 1; j >= 0; j--)
                {
                    if (this.bem != null)
                    {
                        // A silent or dead bullet ends its beam here: timeEnd = gt fails the
                        // timeEnd > gt test from the next frame, and this frame's remaining
                        // offsets are skipped too.
                        if (this.bem.bs.silent[i] || this.bem.life.life[i] < 0f)
                        {
                            timeEnd[i] = gt;
                            continue;
                        }
                    }
                    index = this.makeLaser(i, b.bullets[i], toFill, index, this.decs[i][j], this.angulars[i][j], gt);
                }
            }
        }
    }
    float time (int i, float gt)
    {
        return gt - this.timeStart[i];
    }

    /// <summary>
    /// Growth curve of the beam within one cycle. The time into the cycle minus tempsCharge is
    /// clamped to 0..1, so the beam waits tempsCharge seconds and then ramps over one second.
    /// Example: totalTime 2, tempsCharge 0.5, elapsed 3.2 gives 1.2 - 0.5 = 0.7, then 0.343 - 0.065
    /// ≈ 0.278. At base 0 the result is about 0.003, and near base 1 it is about 1.
    /// </summary>
    float percentMax(int i, float gt)
    {
        float f = time(i, gt);
        var basePercent = Mathf.Clamp01((f % this.totalTime[i]) - tempsCharge[i]);
        return basePercent * basePercent * basePercent + Mathf.Sin(Mathf.PI / (1.01f - basePercent)) * 0.1f;
    }

    /// <summary>
    /// Ranges from about 0.05 while charging to about 0.3 at full strength.
    /// </summary>
    float width (int i, float gt)
    {
        return 0.05f + 0.25f*percentMax(i, gt);
    }

    /// <summary>
    /// Maps percentMax 0 to alpha 0.25 and 1 to alpha 1.
    /// </summary>
    float Alpha(int i, float gt)
    {
        var a = 0.75f;
        return percentMax(i, gt) * a + 1f - a;
    }

    /// <summary>
    /// Shifts the player position (through b.to01Position) and pt4 so pt1 is the origin, then
    /// rotates both so direction lies along +x. A hit is counted when the player is ahead of pt1 (x
    /// &gt; 0) and between the beam edges (0 &lt; y &lt; pt4.y); no far limit is checked along the
    /// beam.
    /// </summary>
    void hit(Vector2 pt1, Vector2 pt4, Vector2 direction)
    {
        var pp = b.to01Position(Player.Current.transform.localPosition)- pt1;
        pt4 -= pt1;

        float a = Mathf.Atan2(direction.y, direction.x);

        pt4 = KillerBlade.Rotate(pt4, -a);
        pp = KillerBlade.Rotate(pp, -a);

        if (pp.y < pt4.y && pp.y > 0f && pp.x > 0)
        {
            Hitted = true;
        }
    }



    /// <summary>
    /// Appends one quad for offset dec of bullet i and returns the next free vertex index.
    /// </summary>
    int makeLaser(int i, Bullets.BulletData d, VertexHelper toFill, int index, Vector2 dec, float angularAddon, float gt)
    {
        // Sprite corners placed around bullet d, turned by this offset's extra angle.
        var p1 = Bullets.bangular(d, infos.angulars[0] + angularAddon, b.rewidth, infos.dists[0]);
        var p2 = Bullets.bangular(d, infos.angulars[1] + angularAddon, b.rewidth, infos.dists[1]);
        var p3 = Bullets.bangular(d, infos.angulars[2] + angularAddon, b.rewidth, infos.dists[2]);
        var p4 = Bullets.bangular(d, infos.angulars[3] + angularAddon, b.rewidth, infos.dists[3]);

        dec = Vector2.Scale(new Vector2(b.rewidth, 1), KillerBlade.Rotate(dec, d.angular));

        var percent = this.sizeRelative(i, gt);

        // dir follows the p1-to-p2 edge with length 1.414 and sets the beam's length; dir2 spans
        // the sprite across the beam.
        var dir = (p2 - p1).normalized*1.414f;
        var dir2 = p4 - p1;

        // p1 and p4 start at the midpoints of the two side edges and are each pulled inward by (1
        // - percent)/2 of dir2, so thickness is percent of the sprite's. With percent 0.3, each
        // side moves in by 0.35 of dir2.
        p1 = ((p1 + p2) / 2f) + dir2 * (1f - percent)/2f + dec;
        p4 = ((p3 + p4) / 2f) - dir2 * (1f - percent) / 2f + dec;
        p2 = p1 + dir;
        p3 = p4 + dir;

        // The near edge pulses 30 radians per second, with green and blue between 0.1 and 0.4; the
        // far end stays pure red, and both share Alpha.
        var hgtre = 0.25f + 0.15f * Mathf.Sin(this.time(i, gt)*30);
        var col = new Color(1.0f, hgtre, hgtre, Alpha(i, gt));
        var col2 = new Color(1, 0f, 0f, this.Alpha(i, gt));

        // Only a beam above 0.9 of its curve can hit the player.
        if(percentMax (i, gt) > 0.9f)
        {
            this.hit(p1, p4, dir);
        }
        
        // Vertex order p1, p2, p3, p4 runs round the quad, so the two triangles below cover it.
        toFill.AddVert(Bullets.appuv(drawingDimensions, p1), col, infos.uvs[0]);
        toFill.AddVert(Bullets.appuv(drawingDimensions, p2), col2, infos.uvs[1]);
        toFill.AddVert(Bullets.appuv(drawingDimensions, p3), col2, infos.uvs[2]);
        toFill.AddVert(Bullets.appuv(drawingDimensions, p4), col, infos.uvs[3]);

        toFill.AddTriangle(index + 0, index + 1, index + 2);
        toFill.AddTriangle(index + 0, index + 2, index + 3);
        index += 4;

        return index;
    }
}public class LifeBar : MonoBehaviour {
    /// <summary>
    /// Shared renderer for every bar with UIRender off: it draws them all into one mesh each
    /// LateUpdate, mapped through the camera's visible area.
    /// </summary>
    public class LifeBarMeshRender : MonoBehaviour
    {
        /// <summary>
        /// Created by the first non-UI LifeBar's Awake.
        /// </summary>
        public static LifeBarMeshRender instance;
        private VertexHelper _buffer;
        private MeshRenderer _renderer;
        private MeshFilter _filter;
        private Vector4 _gameWindow;
        public List<LifeBar> lb = new List<LifeBar>();
        public void Awake()
        {
            ComputeGameWindow();
            this._renderer = this.gameObject.AddComponent<MeshRenderer>();
            this._filter = this.gameObject.AddComponent<MeshFilter>();
            var m = new Mesh();
            this._filter.mesh = m;
            this._buffer = new VertexHelper(m);

            this._renderer.material = MaterialSharing.get(Shader.Find("Magma/Mesh/Degrade"));
        }

        /// <summary>
        /// Stores the main camera's viewport corners (0,0) and (1,1), converted into this object's
        /// local space, as (xmin, ymin, xmax, ymax) for Bullets.appuv.
        /// </summary>
        public void ComputeGameWindow()
        {
            Camera c = Camera.main;
            var v1 = this.transform.InverseTransformPoint(c.ViewportToWorldPoint(Vector3.zero));
            var v2 = this.transform.InverseTransformPoint(c.ViewportToWorldPoint(Vector3.one));
            this._gameWindow = new Vector4(v1.x, v1.y, v2.x, v2.y);
        }

        void LateUpdate()
        {
            this.RefreshMesh();
        }

        /// <summary>
        /// Each bar appends its quads after the previous bar's, chaining the vertex index, before
        /// the mesh is replaced in one step.
        /// </summary>
        void RefreshMesh()
        {
            var index = 0;
            this._buffer.Clear();
            for (int i = 0; i < this.lb.Count; i++)
            {
                index = this.lb[i].PopulateMesh(index, this._buffer, this._gameWindow);
            }

            this._buffer.FillMesh(this._filter.mesh);
        }

        /// <summary>
        /// The window is otherwise computed only in Awake, so this is needed after the camera's
        /// view changes.
        /// </summary>
        void ajustScreenSpace()
        {
            ComputeGameWindow();
            RefreshMesh();
        }
    }

    public BulletLife bl;
    public Bullets b;

    public Sprite blank;
    private Vector2 uv;
    public bool UIRender = true;

    protected void Awake()
    {
        if (UIRender)
        {
             LifeBarUIRenderer r = this.gameObject.AddComponent<LifeBarUIRenderer>();
            r.lb = this;
        }
        else
        {
            // The first non-UI bar creates the shared renderer, with its z set to 50 minus that
            // bar's sibling index; later bars only register.
            if (!LifeBarMeshRender.instance)
            {

                GameObject o = new GameObject("LifeBar");
                // An object tagged MeshContainer must exist, or reading transform on the null
                // result throws.
                var Container = GameObject.FindGameObjectWithTag("MeshContainer").transform;
                o.transform.SetParent(Container);
                o.layer = Container.gameObject.layer;
                o.transform.localPosition = new Vector3(0f, 0f, (float)(50 - this.transform.GetSiblingIndex()));
                o.transform.localScale = Vector3.one;
                LifeBarMeshRender.instance = o.AddComponent<LifeBarMeshRender>();
            }

            LifeBarMeshRender.instance.lb.Add(this);
        }

    }

    /// <summary>
    /// Appends two quads for each living, damaged bullet and returns the next free vertex index.
    /// </summary>
    protected int PopulateMesh(int index, VertexHelper toFill, Vector4 drawingDimensions)
    {

        // The average of blank's four UVs is one point inside the sprite, so every bar vertex
        // samples the same spot; recomputed while the cached value is exactly zero.
        if (uv == Vector2.zero)
        {
            BulletSprite.SprRenderInfo info = BulletSprite.computeapt(this.blank);
            uv = info.uvs[0] + info.uvs[1] + info.uvs[2] + info.uvs[3];
            uv /= 4f;
        }

        var height = 0.005f;
        var shadow = 0.001f;
        for (int i = 0; i < b.count; i++)
        {
            // Dead bullets and bullets at full life get no bar.
            if (bl.life[i] <= 0f)
                continue;
            if (bl.life[i] == bl.startlife[i])
                continue;

            Bullets.BulletData d = b.bullets[i];
            var lifepercent = bl.life[i] / bl.startlife[i];
            // The bar is centred above the bullet by size times LifeBarPosY; its width comes from
            // the sprite's width percent, size and b.rewidth.
            var center = new Vector2(d.center.x, d.center.y + d.size * b.s[d.sprite].LifeBarPosY);
            var width = b.s[d.sprite].LifeBarPercentWidth * b.s[d.sprite].size * b.rewidth;
            // The dark background spans center.y - 0.005 to center.y. The red fill is inset by
            // 0.001 on each side and scaled by the life ratio: width 0.1 at half life gives (0.1 -
            // 0.002) * 0.5 = 0.049.
            index = this.addRect(toFill, index, new Rect(center.x - width / 2f, center.y - height, width, height), new Color(0.1f, 0.1f, 0.1f), drawingDimensions);
            index = this.addRect(toFill, index, new Rect(center.x - width / 2f + shadow, center.y - height + shadow, (width - 2f * shadow) * lifepercent, height - 2f* shadow), Color.red, drawingDimensions);
        }

        return index;
    }

    /// <summary>
    /// The order bottom-left, bottom-right, top-right, top-left goes round the rectangle, so the
    /// two triangles cover it.
    /// </summary>
    private int addRect(VertexHelper toFill, int index, Rect r, Color c, Vector4 drawingDimensions)
    {
        var v1 = new Vector2(r.xMin, r.yMin);
        var v2 = new Vector2(r.xMax, r.yMin);
        var v3 = new Vector2(r.xMin, r.yMax);
        var v4 = new Vector2(r.xMax, r.yMax);

        toFill.AddVert(Bullets.appuv(drawingDimensions, v1), c, uv);
        toFill.AddVert(Bullets.appuv(drawingDimensions, v2), c, uv);
        toFill.AddVert(Bullets.appuv(drawingDimensions, v4), c, uv);
        toFill.AddVert(Bullets.appuv(drawingDimensions, v3), c, uv);

        toFill.AddTriangle(index + 0, index + 1, index + 2);
        toFill.AddTriangle(index + 0, index + 2, index + 3);
        return index + 4;
    }
    /// <summary>
    /// Per-bar UI graphic: each frame it rebuilds from lb alone, starting at vertex 0 inside its
    /// own rect.
    /// </summary>
    public class LifeBarUIRenderer : MaskableGraphic
    {
        private Vector4 drawingDimensions;
        public LifeBar lb;
        public override Texture mainTexture
        {
            get { return this.lb.blank.texture; }
        }
        protected override void Awake()
        {
            raycastTarget = false;
        }

        private Vector4 GetDrawingDimensions()
        {
            var r = GetPixelAdjustedRect();
            return new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
        }

        void Update()
        {
            this.SetVerticesDirty();
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {


            toFill.Clear();


            lb.PopulateMesh(0, toFill, this.GetDrawingDimensions());

        }

    }
}
/// <summary>
/// 2D gradient noise over an sx by sy lattice of random gradient vectors, with each component in
/// -1..1 and not normalized.
/// </summary>
public class Noise {
	
	private float[,,] Gradient;

    public Noise (int sx, int sy)
    {
        Gradient = new float[sx, sy, 2];
        for (int i = 0; i < sx; i++) {
            for (int j = 0; j < sy; j++) {
                Gradient [i, j, 0] = UnityEngine.Random.Range (-1f, 1f);
                Gradient [i, j, 1] = UnityEngine.Random.Range (-1f, 1f);
            }
        }
    }

    /// <summary>
    /// Copies n's last cntaddon rows into rows 0 to cntaddon-1 and fills the rest randomly, so this
    /// grid at y matches n at y + sy - cntaddon. n must be at least sx by sy, and cntaddon at most
    /// sy.
    /// </summary>
    public Noise (int sx, int sy, Noise n, int cntaddon)
    {
        Gradient = new float[sx, sy, 2];
        for (int i = 0; i < sx; i++) {
            for (int j = 0; j < cntaddon; j++) {
                Gradient [i, j, 0] = n.Gradient [i, -cntaddon+j + sy, 0];
                Gradient [i, j, 1] = n.Gradient [i, -cntaddon+j + sy, 1];
            }
            for (int j = cntaddon; j < sy; j++) {
                Gradient [i, j, 0] = UnityEngine.Random.Range (-1f, 1f);
                Gradient [i, j, 1] = UnityEngine.Random.Range (-1f, 1f);
            }            
        }
    }

	private float lerp(float a0, float a1, float w) { 
        return (1 - w)*a0 + w*a1; 
	}

    /// <summary>
    /// Dot product of the offset from lattice point (ix, iy) with that point's gradient; an
    /// out-of-range point is logged, and then the indexing throws.
    /// </summary>
    private float dotGridGradient(int ix, int iy, float x, float y) {
        float dx = x - (float)ix;
        float dy = y - (float)iy;

        if (ix >= Gradient.GetLength(0)|| iy >= Gradient.GetLength(1) || ix < 0 || iy < 0) {
            Debug.Log("ix " + ix + " iy " + iy + " size:" + Gradient.GetLength(0) + "x" + Gradient.GetLength(1) + "");
        }

        return dx * Gradient[ix, iy, 0] + dy * Gradient[ix, iy, 1];
    }

    /// <summary>
    /// Blends the four corner dot products with plain linear weights and no fade curve. x must lie
    /// in [0, sx-1) and y in [0, sy-1) so the +1 corners exist, and the result is 0 at lattice
    /// points. Example: (1.25, 0.5) blends corners (1,0), (2,0), (1,1) and (2,1) with weights 0.25
    /// and 0.5.
    /// </summary>
    public float perlin(float x, float y) {
        int x0 = Mathf.FloorToInt(x);
        int x1 = x0 + 1;
        int y0 = Mathf.FloorToInt(y);
        int y1 = y0 + 1;

        float sx = x - x0;
        float sy = y - y0;

        float n0, n1, ix0, ix1;

	        n0 = dotGridGradient(x0, y0, x, y);
			n1 = dotGridGradient(x1, y0, x, y);
			ix0 = lerp(n0, n1, sx);
			n0 = dotGridGradient(x0, y1, x, y);
			n1 = dotGridGradient(x1, y1, x, y);
			ix1 = lerp(n0, n1, sx);
			return lerp(ix0, ix1, sy);
    }
}

[System.Serializable]
public class BonusItem : ScriptableObject, IBonusItem {

    public int sprite;
    public BonusType type;
    public int param_i;
    public int param_j;
    public float param_f;
    public bool aimant;

    int IBonusItem.sprite
    {
        get
        {
            return this.sprite;
        }
    }

    bool IBonusItem.aimant
    {
        get
        {
            return this.aimant;
        }
    }

    BonusType IBonusItem.type
    {
        get
        {
            return this.type;
        }
    }

    int IBonusItem.param_i
    {
        get
        {
            return this.param_i;
        }
        set
        {
            param_i = value;
        }
    }
    int IBonusItem.param_j
    {
        get
        {
            return this.param_j;
        }
    }
    float IBonusItem.param_f
    {
        get
        {
            return this.param_f;
        }
    }

    /// <summary>
    /// Writes six values in the order FlatBonusItem's NetStream constructor reads them; changing
    /// either order desynchronises the stream.
    /// </summary>
    public void Write(NetStream stream)
    {
        stream.WriteInt(this.sprite);
        stream.WriteInt((int)this.type);
        stream.WriteInt(this.param_i);
        stream.WriteInt(this.param_j);
        stream.WriteFloat(this.param_f);
        stream.WriteBool(this.aimant);
    }

    /// <summary>
    /// Sent over the network as its int value and stored as an int in assets, so inserting or
    /// reordering entries changes what saved and sent values mean.
    /// </summary>
    public enum BonusType {
        Life,
        Molotov,
        Bomb,
        Emp,
        PowerUp,
        Freeze,
        Plus,
        Split,
        Slow,
        RagBar,
        Gift,
        CurrentActif,
        MegaBomb,
        MonoLaser,
        BulletRain,
        TurtleSpike,
        MissileBomb,
        FireItem,
        FragmentationItem,
        TurtleTargetItem,
        Gold,
        Crystal,
        ActiveGard,
        WeaponCard,
        RandomConso,
        Token,
        shield
    } 
}
