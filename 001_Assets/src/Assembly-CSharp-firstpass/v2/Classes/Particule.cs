/*
 * Keeps a pool of triangular particles, each a ParticuleData holding three PT corners around a
 * moving center, and draws them with one renderer per sprite texture. AddBullet fills the next
 * pool slot and makes sure a renderer exists for its texture. Update advances live particles by
 * Unity time or by the chosen PapierAMusique clock, and removes dead ones by swapping them past
 * count. When anything changes, every renderer rebuilds by calling PopulateMesh, which emits only
 * the particles using its texture. PopulateMesh also stores the drawing area's height-to-width
 * ratio in rewidth, which PT uses to stretch corner x offsets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;


public class Particule : MonoBehaviour
{

    /// <summary>
    /// Pool capacity; particules is allocated with this length the first time it is needed.
    /// </summary>
    public const int SIZE = 5120;

    public Shader shaderMesh;
    public Shader shaderUI;
    public PapierAMusique.Mode mode;
    private PapierAMusique papierAMusique_;
    public PapierAMusique papierAMusique
    {
        get {
            // Resolves the clock for mode on first use and caches it.
            if (!papierAMusique_)
            {
                papierAMusique_ = PapierAMusique.I(mode);
            }
            return papierAMusique_;
        }
    }
    public bool global_time;

    public bool debug;

    public enum FxMode
    {
        None,
        FxPerBullet,
        FxPreDef,
    }
    /// <summary>
    /// Forces a renderer rebuild in the next Update; any live particle sets it every frame anyway.
    /// </summary>
    public bool dirty;
    public ParticuleData[] particules;
    /// <summary>
    /// Live particles occupy particules[0..count-1]. Slots past count keep their old objects so
    /// AddBullet can reuse them.
    /// </summary>
    public int count;

    /// <summary>
    /// Read only when a renderer is created, so changing it later affects only textures seen
    /// afterwards.
    /// </summary>
    public bool UIRenderer = true;

    private List<IParticuleRenderer> libr;

    private class ParticuleRenderer : MaskableGraphic, IParticuleRenderer
    {
        public Texture texture { get; set; }
        public Texture alphatexture;
        public Particule b;
        public override Texture mainTexture
        {
            get
            {
                return texture;
            }
        }
        private Vector4 drawingDimensions = new Vector4(0f, 0f, 1f, 1f);
        private Vector4 GetDrawingDimensions()
        {

            var r = GetPixelAdjustedRect();
            return new Vector4(
                r.x,
                r.y,
                r.x + r.width,
                r.y + r.height);
        }

        public override Material defaultMaterial
        {
            // Each access builds a new Material copied from the one MaterialSharing.get returns;
            // AddRenderer reads it once and assigns it.
            get { return new Material(MaterialSharing.get(b.shaderUI, alphatexture)); }
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            b.PopulateMesh(texture, toFill, GetDrawingDimensions());
        }
    }


    private void PopulateMesh(Texture texture, VertexHelper toFill, Vector4 drawingDimensions)
    {
        if (particules == null)
        {
            particules = new ParticuleData[SIZE];
        }
        toFill.Clear();
        // Height over width of the drawing rect; a rect from (0,0) to (1920,1080) gives 1080 /
        // 1920 = 0.5625.
        rewidth = (drawingDimensions.w - drawingDimensions.y) / (drawingDimensions.z - drawingDimensions.x);

        int tri = 0;
        for (int nb = 0; nb < count; nb++)
        {
            ParticuleData p = particules[nb];
            if (p.sprite.texture != texture)
            {
                continue;
            }
            float s = p.scalef;
            // Near-invisible particles are left out of the mesh.
            if (s <= 0.01f)
            {
                continue;
            }

            // Each corner is scaled by the particle's current scale and offset by center, then
            // mapped through Bullets.appuv with the drawing dimensions. tri counts vertices within
            // this buffer only.
            toFill.AddVert(Bullets.appuv(drawingDimensions, p.pt1.pt * s + p.center), p.pt1.ColorRendered(p), p.pt1.uv);
            toFill.AddVert(Bullets.appuv(drawingDimensions, p.pt2.pt * s + p.center), p.pt2.ColorRendered(p), p.pt2.uv);
            toFill.AddVert(Bullets.appuv(drawingDimensions, p.pt3.pt * s + p.center), p.pt3.ColorRendered(p), p.pt3.uv);

            toFill.AddTriangle(tri, tri + 1, tri + 2);
            tri += 3;
        }

    }

    public void LoadRendererFor(IList<Sprite> s)
    {
        for (int i = 0; i < s.Count; i++)
        {
            LoadRendererFor(s[i]);
        }
    }

    public void LoadRendererFor(Sprite s)
    {
        // Linear search by texture, so sprites that share an atlas texture also share one
        // renderer.
        bool alreadyDone = false;
        for (int i = 0; i < libr.Count; i++)
        {
            if (libr[i].texture == s.texture)
            {
                alreadyDone = true;
                break;
            }
        }
        if (!alreadyDone)
        {
            AddRenderer(s.texture, s.associatedAlphaSplitTexture);
        }

    }

    public float deltatime
    {
        get
        {
            return global_time ? Time.deltaTime : papierAMusique.deltaTime;
        }
    }

    public float time
    {
        get
        {
            return global_time ? Time.time : papierAMusique.time;
        }
    }

    void Update()
    {
        Update(deltatime);
    }

    public void Update(float deltatime)
    {
        if (debug)
        {
            Debug.Log("particule time " + papierAMusique.ToString());
        }
        // Walks backward because remove moves the last live particle into slot i, and that one has
        // already been updated this frame.
        for (int i = count - 1; i >= 0; i--)
        {
            dirty = true;
            particules[i].Update(deltatime);
            if (particules[i].dead)
            {
                remove(i);
            }

        }

        // When the last particle is removed, remove sets dirty, so one final rebuild empties the
        // meshes.
        if (dirty)
        {
            SetVerticesDirty();
            dirty = false;
        }
    }

    public void SetVerticesDirty()
    {
        for (int j = 0; j < libr.Count; j++)
        {
            libr[j].SetVerticesDirty();
        }
    }
    private void AddRenderer(Texture t, Texture alphatexture)
    {
        if (UIRenderer)
        {
            // The child is stretched to fill this object's rect with zero offsets. raycastTarget
            // is turned off so it does not catch pointer events.
            GameObject headMeshGO = new GameObject("render " + t, typeof(RectTransform));
            headMeshGO.transform.SetParent(this.transform);
            headMeshGO.transform.localPosition = Vector3.zero;
            headMeshGO.transform.localScale = Vector3.one;
            headMeshGO.layer = gameObject.layer;
            RectTransform trans = headMeshGO.GetComponent<RectTransform>();
            trans.anchorMax = Vector2.one;
            trans.anchorMin = Vector2.zero;
            trans.offsetMax = trans.offsetMin = Vector2.zero;
            ParticuleRenderer head = headMeshGO.AddComponent<ParticuleRenderer>();
            head.raycastTarget = false;
            head.b = this;
            head.texture = t;
            head.alphatexture = alphatexture;
            head.material = head.defaultMaterial;
            libr.Add(head);
        }
        else
        {

            // The mesh object takes this Particule's name. Its z of 50 minus the sibling index
            // gives each Particule's meshes a depth that follows hierarchy order.
            GameObject headMeshGO = new GameObject(name);
            var trans = GameObject.FindGameObjectWithTag("MeshContainer").transform;

            headMeshGO.transform.SetParent(trans);
            headMeshGO.layer = trans.gameObject.layer;
            headMeshGO.transform.localPosition = new Vector3(0, 0, 50 - transform.GetSiblingIndex());
            headMeshGO.transform.localScale = Vector3.one;

            var head = headMeshGO.AddComponent<MeshParticuleRenderer>();
            head.init(this, t, alphatexture);
            libr.Add(head);
        }

    }

    private class MeshParticuleRenderer : MonoBehaviour, IParticuleRenderer
    {
        public Texture texture { get; set; }
        public Particule b;
        MeshRenderer _renderer;
        MeshFilter _filter;
        Vector4 _gameWindow;
        Material _mat;
        VertexHelper _buffer;

        public void init(Particule b, Texture t, Texture alphatex)
        {
            this.b = b;
            texture = t;
            // The drawing area is Camera.main's viewport corners (0,0) and (1,1) in local space.
            // PopulateMesh maps particles into it in place of a UI rect.
            ComputeGameWindow();
            _renderer = gameObject.AddComponent<MeshRenderer>();
            _filter = gameObject.AddComponent<MeshFilter>();
            Mesh m = new Mesh();
            _filter.mesh = m;
            _buffer = new VertexHelper(m);

            // Reading renderer.material after assigning it gives this renderer its own instance,
            // so setting mainTexture does not alter the material MaterialSharing returns.
            _renderer.material = MaterialSharing.get(b.shaderMesh, alphatex);
            _renderer.material.mainTexture = texture;
        }

        public void SetVerticesDirty()
        {
            // Rebuilds and uploads the mesh at once, whereas the UI renderer only marks itself for
            // the canvas rebuild.
            b.PopulateMesh(texture, _buffer, _gameWindow);
            _buffer.FillMesh(_filter.mesh);
        }

        public void ComputeGameWindow()
        {
            Camera cam = Camera.main;
            var a = transform.InverseTransformPoint(cam.ViewportToWorldPoint(Vector3.zero));
            var z = transform.InverseTransformPoint(cam.ViewportToWorldPoint(Vector3.one));
            _gameWindow = new Vector4(a.x, a.y, z.x, z.y);
        }


        void ajustScreenSpace()
        {
            ComputeGameWindow();
            SetVerticesDirty();
        }
    }


    /// <summary>
    /// Both renderer kinds expose their texture for LoadRendererFor's lookup and a rebuild hook for
    /// Particule.SetVerticesDirty.
    /// </summary>
    public interface IParticuleRenderer
    {
        Texture texture { get; }
        void SetVerticesDirty();
    }

    public class ParticuleData
    {
        private const float Epsilon = 0.005f;

        private static float EndTime(AnimationCurve c)
        {
            // An empty curve ends at 0, so a particle with an empty alpha or scale curve is dead
            // once its lifetime exceeds 0.
            return c.length == 0 ? 0f : c[c.length - 1].time;
        }
        public float scaleF, timeScale;
        public float dangular;
        public float d2angular;
        public PT pt1, pt2, pt3;
        public AnimationCurve alpha, scale, globalScale;
        public Sprite sprite;

        public float scalef { get {
                // The per-particle scale curve times scaleF, further multiplied by globalScale
                // when that curve is set.
                var f = scale.Evaluate(lifetime) * scaleF;
                return globalScale == null ? f : globalScale.Evaluate(lifetime) * f;
            } }

        [NonSerialized]
        public float lifetime;
        public Vector2 center;
        public Vector2 ptprime;
        public Vector2 ptsecond;

        public bool dead
        {
            get
            {
                // Dead once past the end of its alpha or scale curve, once shrunk to 0.005 or
                // below, or once all three corners have faded to alpha 0.005 or below.
                return EndTime(alpha) < lifetime || EndTime(scale) < lifetime || scalef <= Epsilon
                    || (pt1.ColorRendered(this).a <= Epsilon && pt2.ColorRendered(this).a <= Epsilon && pt3.ColorRendered(this).a <= Epsilon);
            }
        }

        /// <summary>
        /// Overwrites every field of a reused object. lifeTime is the starting age, so a particle
        /// can begin partway through its curves.
        /// </summary>
        public void Config(AnimationCurve alpha, AnimationCurve scale,
                            float scaleF, AnimationCurve globalScale,
                            Sprite s,
                            Vector2 center, PT pt1, PT pt2, PT pt3,
                            Vector2 ptprime, Vector2 ptsecond,
                            float drotate, float d2rotate,
                            float timeScale,
                            float lifeTime)

        {
            this.pt1 = pt1;
            this.pt2 = pt2;
            this.pt3 = pt3;
            this.center = center;
            this.sprite = s;
            this.ptprime = ptprime;
            this.ptsecond = ptsecond;
            this.dangular = drotate;
            this.d2angular = d2rotate;
            this.alpha = alpha;
            this.scale = scale;
            this.lifetime = lifeTime;
            this.timeScale = timeScale;
            this.scaleF = scaleF;
            this.globalScale = globalScale;
        }

        public static Vector2 randomPtprime(float Rayon, float minAngular = 0, float maxAngular = 2 * Mathf.PI)
        {
            // The radius is uniform rather than area-weighted, so results cluster toward the
            // center instead of spreading evenly over the disc.
            float angular = UnityEngine.Random.Range(minAngular, maxAngular);
            float rayon = UnityEngine.Random.Range(0, Rayon);
            return rayon * new Vector2(Mathf.Cos(angular), Mathf.Sin(angular));
        }

        public static Vector2 Ptprime(float radius, float angular = 2 * Mathf.PI)
        {
            // The default angle of 2π points the vector along +x.
            return radius * new Vector2(Mathf.Cos(angular), Mathf.Sin(angular));
        }

        public void Update(float deltatime)
        {
            // A rate of 0 freezes the particle completely; its lifetime stops, so its curves never
            // end it.
            if (timeScale == 0)
            {
                return;
            }
            deltatime *= timeScale;
            lifetime += deltatime;
            pt1.Update(deltatime, this);
            pt2.Update(deltatime, this);
            pt3.Update(deltatime, this);
            // Position moves with the velocity from before this step, then velocity and spin pick
            // up their accelerations.
            center += ptprime * deltatime;
            ptprime += ptsecond * deltatime;
            dangular += d2angular * deltatime;
        }

    }


    /// <summary>
    /// Stores a corner offset in polar form, unstretched. pt reads it as Cartesian with x
    /// multiplied by the owner's rewidth, and caches the result until angular or rayon changes
    /// through their properties.
    /// </summary>
    [Serializable]
    public struct PT
    {
        public Vector2 uv;
        [SerializeField]
        float angular;
        [SerializeField]
        float rayon;
        [NonSerialized]
        Particule P;
        [NonSerialized]
        bool _updated;
        [NonSerialized]
        Vector2 __pt;
        public Color color;
        public PT(Particule P_, Vector2 uv_, Vector2 pt_, Color color_) : this()
        {
            P = P_;
            uv = uv_;
            color = color_;
            // P is assigned before pt so that the setter divides by the owner's rewidth.
            pt = pt_;
        }

        public PT(Particule P, Vector2 uv, Color color, float angular, float rayon)
        {
            // The cache is left invalid here, so the first read of pt computes it.
            _updated = false;
            __pt = Vector2.zero;
            this.P = P;
            this.uv = uv;
            this.color = color;
            this.angular = angular;
            this.rayon = rayon;
        }

        public float __angular
        {
            get { return angular; }
            set { _updated = false; angular = value; }
        }

        public float __rayon
        {
            get { return rayon; }
            set { _updated = false; rayon = value; }
        }

        void UpdatePt()
        {
            if (!_updated)
            {
                __pt = getPt(P);
                _updated = true;
            }
        }

        public Vector2 pt
        {
            get
            {
                UpdatePt();
                return __pt;
            }
            set
            {
                // The setter undoes the x stretch before converting. With rewidth 0.5, setting
                // (1,1) stores angle atan2(1,2) ≈ 0.464 and radius √5 ≈ 2.236, and reading it back
                // returns (1,1).
                var re = (P == null ? 1 : P.rewidth);
                var x = value.x / re;
                angular = Mathf.Atan2(value.y, x);
                rayon = new Vector2(x, value.y).magnitude;
                __pt = value;
                _updated = true;
            }
        }

        private Vector2 getPt(Particule P)
        {
            var re = (P == null ? 1 : P.rewidth);
            return __rayon * new Vector2(Mathf.Cos(__angular) * re,
                                    Mathf.Sin(__angular));
        }
        public Color ColorRendered(ParticuleData p)
        {
            // The base color with its alpha multiplied by the particle's alpha curve at its
            // current lifetime.
            return new Color(color.r, color.g, color.b, color.a * p.alpha.Evaluate(p.lifetime));
        }

        public void Update(float deltatime, ParticuleData p)
        {
            // Goes through the __angular setter so the cached point is recomputed. ParticuleData
            // holds its corners in fields, so this call changes the stored corner.
            __angular += p.dangular * deltatime;
        }

        public PT appUV(Vector4 outer, Vector4 inner, Vector2 center)
        {
            // The new uv is mapped into outer. The absolute point center + pt is taken out of
            // inner with Bullets.undouv and into outer with Bullets.appuv, then made relative to
            // center again.
            PT res = new PT(P, Bullets.appuv(outer, uv), color, __angular, __rayon);
            res.pt = Bullets.appuv(outer, Bullets.undouv(inner, center + res.pt)) - center;
            return res;
        }

        public PT copy()
        {
            // Keeps the polar values but drops the cached point, so it is recomputed on the next
            // read.
            return new PT(P, uv, color, __angular, __rayon);
        }

        public PT move(Vector2 t)
        {
            // Adds t in stretched space and rebuilds the corner from the result. The overload
            // below reads with the given Particule's rewidth and binds the new corner to it.
            return new PT(P, uv, pt + t, color);
        }

        public PT move(Particule P, Vector2 t)
        {
            return new PT(P, uv, getPt(P) + t, color);
        }


        public static PT operator *(PT p, float f)
        {
            // Scales uv and position together; + below adds both and keeps the left operand's
            // color and owner.
            return new PT(p.P, p.uv * f, p.pt * f, p.color);
        }

        public static PT operator +(PT a, PT b)
        {
            return new PT(a.P, a.uv + b.uv, a.pt + b.pt, a.color);
        }
    }

    /// <summary>
    /// Shared with every PT bound to this Particule; it stays 1 until the first PopulateMesh.
    /// </summary>
    private float rewidth = 1;
    public void remove(int i)
    {
        dirty = true;
        // Swaps the dead particle with the last live one, so an index returned by AddBullet can
        // later refer to a different particle.
        if (i != count - 1)
        {
            ParticuleData p = particules[i];
            particules[i] = particules[count - 1];
            particules[count - 1] = p;
        }
        count--;
    }

    public void removeAll()
    {
        dirty = true;
        // Live count drops to zero, but the objects stay in the array for reuse.
        count = 0;
    }

    public void Reset()
    {
        dirty = true;
        removeAll();
        // Also stops every coroutine started on this component.
        StopAllCoroutines();
    }

    public bool CanPlayFX(Vector2 center)
    {
        if (count == 0 || particules == null)
        {
            return true;

        }
        int indScale0 = -1;
        // Scans every slot of the array, not only the first count, skipping null and dead entries.
        // Returns true only when no such particle sits exactly at center.
        for (int i = particules.Length - 1; i >= 0; i--)
        {
            if (particules[i] != null && particules[i].center == center && !particules[i].dead)
            {
                indScale0 = i;
                break;
            }
        }
        return indScale0 == -1;
    }

    public int AddBullet(
                AnimationCurve alpha, AnimationCurve scale, float scaleF, AnimationCurve globalScale,
                Sprite s, Vector2 center, PT pt1, PT pt2, PT pt3,
                Vector2 ptprime, Vector2 ptsecond, float drotate, float d2rotate, float timeScale, float startLifeTime)
    {
        if (libr == null)
        {
            libr = new List<IParticuleRenderer>();
        }
        if (particules == null)
        {
            particules = new ParticuleData[SIZE];
        }
        // Fills the first free slot, creating its object only the first time that slot is used.
        int indice = count;
        if (particules[indice] == null)
        {
            particules[indice] = new ParticuleData();
        }
        particules[indice].Config(alpha, scale, scaleF, globalScale, s, center, pt1, pt2, pt3, ptprime, ptsecond, drotate, d2rotate, timeScale, startLifeTime);
        // Needs libr, which is why it is created above when Awake has not yet run.
        LoadRendererFor(s);
        count++;
        dirty = true;
        return indice;
    }

    protected void Awake()
    {
        libr = new List<IParticuleRenderer>();
    }
}
