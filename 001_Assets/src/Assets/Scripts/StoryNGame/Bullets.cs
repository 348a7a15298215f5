/*
 * Keeps an array of bullet records with SIZE slots and draws them as textured quads, with one
 * renderer for each distinct texture found among the sprite kinds. Init walks the sprite table and
 * precomputes render info. It then gathers the textures and creates, for each one, either a UI
 * graphic under this transform or a proxy onto a mesh shared through a static dictionary, and it
 * maps each sprite kind to its renderer. AddBullet appends a record, remove swaps the last record
 * into the freed slot and CleanBullets empties the array; each of them adjusts the per-renderer
 * count and enables or disables that renderer. Both renderer kinds rebuild their geometry through
 * the static ConstructMesh. It culls off-screen bullets, can sort them, and emits four vertices
 * and two triangles per bullet plus any decorations. Bullet positions are in 0..1 space, with
 * horizontal extents scaled by rewidth (height over width).
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Bullets : MonoBehaviour {
	/// <summary>
	/// Selects which PapierAMusique instance is fetched lazily below; its time stamps bullet births
	/// and feeds decoration animation time.
	/// </summary>
	public PapierAMusique.Mode mode;

	private PapierAMusique papierAMusique_;
	public PapierAMusique papierAMusique {
		get{
			// Fetches again whenever the cached reference tests false, not only on first access.
			if(!papierAMusique_) {
				papierAMusique_ = PapierAMusique.I(mode);
			}
			return papierAMusique_;
		}
	}


	#region renderers



	public Shader shader;
	public Shader meshShader;
	/// <summary>
	/// Shared by every Bullets component and keyed by the name built in makeRenderer, so instances
	/// with the same textures and shaders draw into one mesh through separate proxies.
	/// </summary>
	static Dictionary<string, BulletsRendererMesh> meshRenderers;

	public interface IBulletsRenderer {
		Bullets Bullets { get; set; }
		bool Enabled { get; set; }

		Texture Texture { get; set; }
		Texture AlphaTexture { get; set; }

		int Count { get; set; }

		void SetVerticesDirty();
		float zorder { get; }
	}

	IBulletsRenderer makeRenderer(Texture t, Texture alphatexture) {
		// This string is the sharing key for mesh renderers: texture, alpha texture, mesh shader
		// name (or "null") and UI shader name.
		string name = "render "+t+"  "+alphatexture+"/"+(meshShader==null?"null":meshShader.name)+" "+shader.name;
		IBulletsRenderer b = RendererUI ? MakeUiRenderer(name) :  MakeMeshRenderer(name);
		b.Bullets = this;
		b.Texture = t;
		b.AlphaTexture = alphatexture;
		return b;
	}

	IBulletsRenderer MakeUiRenderer(string name) {
		// Anchors 0..1 with zero offsets stretch the child over this rect, so its pixel-adjusted
		// rect becomes the drawing area in OnPopulateMesh.
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.layer = gameObject.layer;

		RectTransform rt = go.GetComponent<RectTransform>();
			
		rt.anchorMax = Vector2.one;
		rt.anchorMin = Vector2.zero;
		rt.offsetMax = rt.offsetMin = Vector2.zero;
        
		

		var brr= go.AddComponent<BulletsRenderer>();
		// Keeps the bullet graphic from receiving UI raycasts.
		brr.raycastTarget = false;
		brr.SetMaterialDirty();
		return brr;
	}

	IBulletsRenderer MakeMeshRenderer(string name) {
		if(meshRenderers == null) {
			meshRenderers = new Dictionary<string, BulletsRendererMesh>();
		}
		if(meshRenderers.ContainsKey(name)) {
			BulletsRendererMesh brrm = meshRenderers[name];
			// A mesh object that has been destroyed tests false; its entry is dropped and a fresh
			// mesh is created under the same name.
			if(brrm) {
				return new BulletsRendererMeshProxy(brrm, this);
			} else {
				meshRenderers.Remove(name);
			}
		}

		var go = new GameObject(name);
		// A GameObject tagged "MeshContainer" must exist; shared meshes become its children and
		// take its layer.
		Transform mc = GameObject.FindGameObjectWithTag("MeshContainer").transform;
		go.transform.SetParent(mc);
		go.layer = mc.gameObject.layer;
		go.transform.localPosition = new Vector3(0,0,50);
		go.transform.localScale = Vector3.one;

		BulletsRendererMesh brr= go.AddComponent<BulletsRendererMesh>();
		brr.meshShader = meshShader;

		meshRenderers.Add(name, brr);
		return new BulletsRendererMeshProxy(brr, this);
	}

	public bool RendererUI = true;

	/// <summary>
	/// Class to manipulatie several proxys as one BulletsRendererMesh.
	/// </summary>
	class BulletsRendererMeshProxy : IBulletsRenderer {
		/// <summary>
		/// A proxy stands in for one Bullets on a shared mesh. Count, Enabled and both textures are
		/// forwarded, so every proxy on the same mesh reads and writes the same values.
		/// </summary>
		BulletsRendererMesh _brm;
		public BulletsRendererMeshProxy(BulletsRendererMesh brm, Bullets b) {
			_brm = brm;
			Bullets = b;
			brm.proxys.Add(this);
			// Sorts by descending zorder; because zorder is the negated sibling index, Bullets at
			// siblings 0 and 2 (zorder 0 and -2) are emitted in that order. The sort runs only
			// when a proxy is added.
			brm.proxys.Sort ((_a, _b) => (int)(_b.zorder - _a.zorder));
		}
		public float zorder {
			get {
				// Also becomes the z of every vertex this proxy emits, so later siblings get more
				// negative z in the mesh.
				return -Bullets.transform.GetSiblingIndex();
			}
		}

		public Texture AlphaTexture {
			get {
				return _brm.AlphaTexture;
			}
			set {
				_brm.AlphaTexture = value;
			}
		}

		public Bullets Bullets { get; set; }

		public int Count {
			get {
				return _brm.Count;
			}
			set {
				_brm.Count = value;
			}
		}

		public bool Enabled {
			get {
				return _brm.Enabled;
			}
			set {
				_brm.Enabled = value;
			}
		}

		public Texture Texture {
			get {
				return _brm.Texture;
			}
			set {
				_brm.Texture = value;
			}
		}

		public void SetVerticesDirty() {
			_brm.SetVerticesDirty();
		}
	}

	/// <summary>
	/// Holds one mesh for all of its proxies and rebuilds it in LateUpdate when flagged, in the
	/// container's local space.
	/// </summary>
	class BulletsRendererMesh : MonoBehaviour {
		public List<BulletsRendererMeshProxy> proxys = new List<BulletsRendererMeshProxy>();

		UnityEngine.UI.VertexHelper _buffer;
		public int Count { get; set; }
		bool _dirty = true;
		bool _dirtyTextures = true;
		Texture _alphaTexture;
		Texture _texture;
		MeshRenderer _renderer;
		MeshFilter _filter;

		/// <summary>
		/// Local-space rectangle (xmin, ymin, xmax, ymax) of the main camera's viewport, used as
		/// drawingDimensions so 0..1 bullet positions span the visible screen.
		/// </summary>
		Vector4 _gameWindow;

		public Texture Texture { get { return _texture; } set { _dirtyTextures = true; _texture = value; } }
		public Texture AlphaTexture { get { return _alphaTexture; } set { _dirtyTextures = true; _alphaTexture = value; } }

		/// <summary>
		/// Turns off both this component, which stops LateUpdate rebuilds, and the MeshRenderer;
		/// _renderer is only set once Awake has run.
		/// </summary>
		public bool Enabled { get { return enabled; } set { enabled = value;
                    _renderer.enabled = value; } }

		Material _mat;
		public Shader meshShader;

		/// <summary>
		/// Keeps the static dictionary from holding a destroyed mesh under this name.
		/// </summary>
		void OnDestroy() {
			Bullets.meshRenderers.Remove(gameObject.name);
		}

		public void Awake() {
			ComputeGameWindow();
			_renderer = gameObject.AddComponent<MeshRenderer>();
			_filter = gameObject.AddComponent<MeshFilter>();

			Mesh m = new Mesh();
			_filter.mesh = m;
			_buffer = new VertexHelper(m);
		}

		public void ComputeGameWindow() {
			// Needs Camera.main; viewport (0,0) and (1,1) give the bottom-left and top-right
			// corners. This is computed in Awake and again only in ajustScreenSpace.
			Vector2 pt0 = transform.InverseTransformPoint(Camera.main.ViewportToWorldPoint(Vector3.zero));
			Vector2 pt1 = transform.InverseTransformPoint(Camera.main.ViewportToWorldPoint(Vector3.one));

			_gameWindow = new Vector4(pt0.x, pt0.y, pt1.x, pt1.y);
		}

		public void SetVerticesDirty() {
			_dirty = true;
		}

		/// <summary>
		/// Runs after all Update calls, so dirty flags set during Update are handled in the same
		/// frame, with textures before geometry.
		/// </summary>
		void LateUpdate() {
			if(_dirtyTextures) 
				RefreshTextures();
			
			
			if(_dirty) 
				RefreshMesh();
		}

		void RefreshTextures() {
			// Without a mesh shader the texture flag stays set, so the refresh is retried every
			// frame.
			if(meshShader == null)
				return;

			_dirtyTextures = false;
			if(_mat == null) {
				// With no alpha texture a copy of the shared material is made, so mainTexture
				// below changes only this mesh. With an alpha texture the material returned by
				// MaterialSharing.get is assigned and modified directly.
				if(_alphaTexture == null) {
					_mat = new Material(MaterialSharing.get(meshShader, _alphaTexture));
				} else {
					_mat = MaterialSharing.get(meshShader, _alphaTexture);
				}
			}
			_mat.mainTexture = Texture;
			_renderer.material = _mat;

		}

		void RefreshMesh() {
			// Proxies are concatenated into one buffer, and index carries the running vertex count
			// so later triangle indices point past earlier ones; a first proxy emitting 3 quads
			// leaves index at 12 for the second.
			_dirty = false;
			_buffer.Clear();
			int index = 0;
			for(int i=0; i<proxys.Count; i++) {
				index = ConstructMesh( index, _buffer, _gameWindow, proxys[i]);
			}
			_buffer.FillMesh(_filter.mesh);
		}

		/// <summary>
		/// Recomputes the camera window and rebuilds the mesh immediately instead of waiting for
		/// LateUpdate.
		/// </summary>
		void ajustScreenSpace() {
			ComputeGameWindow();
			RefreshMesh();
		}
	}

	/// <summary>
	/// Canvas graphic that draws only its own Bullets. Its geometry is rebuilt through
	/// OnPopulateMesh when its vertices are marked dirty.
	/// </summary>
	class BulletsRenderer : MaskableGraphic, IBulletsRenderer {

		Bullets _bullets;
		Texture _texture;
		Texture _alphaTexture;

		public int Count { get; set; }

		public Texture Texture { get { return _texture; } set { _texture = value; } }
		public Texture AlphaTexture { get { return _alphaTexture; } set { _alphaTexture = value; } }

		public Bullets Bullets { get { return _bullets; } set { _bullets = value; } }

		public bool Enabled { get{return enabled;} set { enabled = value;} }

		Material _ownMaterial;

		protected override void OnDestroy() {
			if(_ownMaterial != null) {
				Destroy(_ownMaterial);
				_ownMaterial = null;
			}
			base.OnDestroy();
		}

		/// <summary>
		/// Follows the same copy rule as the mesh renderer; the private copy is destroyed in
		/// OnDestroy.
		/// </summary>
		public override Material defaultMaterial {
			get {
				if(_alphaTexture == null) {
					if(_ownMaterial == null) {
						_ownMaterial = new Material(MaterialSharing.get(_bullets.shader, _alphaTexture));
					}
					return _ownMaterial;
				}
				return MaterialSharing.get(_bullets.shader, _alphaTexture);
			}
		}

		public override Texture mainTexture {
			get {
				return _texture;
			}
		}

		public float zorder {
			get {
				// Positive sibling index, written as vertex z.
				return Bullets.transform.GetSiblingIndex();
			}
		}

		Vector4 drawingDimensions;

		Vector4 GetDrawingDimensions() {
			// The rect in this graphic's local space, turned into (xmin, ymin, xmax, ymax).
			var r = GetPixelAdjustedRect();
			var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
			return v; 
		}

		protected override void OnPopulateMesh(VertexHelper toFill) {
			toFill.Clear();

			Vector4 drawingDimensions = GetDrawingDimensions();

			// Starts at index 0 because each UI graphic fills its own VertexHelper.
			global::Bullets.ConstructMesh(0, toFill, drawingDimensions, this);
		}
	}

	/// <summary>
	/// Appends quads for renderer.Bullets whose sprite texture matches the renderer, starting at
	/// vertex index, and returns the next free index. drawingDimensions maps 0..1 positions to
	/// local coordinates.
	/// </summary>
	protected static int ConstructMesh(int index, VertexHelper toFill, Vector4 drawingDimensions, IBulletsRenderer renderer) {


		Bullets b = renderer.Bullets;
		float z = renderer.zorder;
		
		// Allocating here lets a renderer draw before any AddBullet, with count still 0.
		if(renderer.Bullets.bullets == null) {
			renderer.Bullets.bullets = new BulletData[SIZE];
		}

		if(!renderer.Bullets.lockedRewidth) {
			// Height over width of the drawing area; 1080 by 1920 gives 0.5625, which narrows
			// horizontal offsets so quads keep their shape. The setter ignores the NaN from a
			// zero-size area.
			b.rewidth = (drawingDimensions.w - drawingDimensions.y) / (drawingDimensions.z - drawingDimensions.x);
		}


		// The sorted order is cached until AddBullet, remove or CleanBullets clears renderSorted,
		// so with several renderers on one Bullets only the first to draw sorts.
		if(renderer.Bullets.Sorted) {
			if(!renderer.Bullets.renderSorted) {
				renderer.Bullets.renderSorted = true;

				if(renderer.Bullets.sorter == null) {
					renderer.Bullets.sorter = new int[SIZE];
				}
				for(int i=0; i<renderer.Bullets.count; i++) {
					renderer.Bullets.sorter[i]=i;
				}

				if(renderer.Bullets.bulletsSorter == null) {
					renderer.Bullets.bulletsSorter = new BSorter(renderer.Bullets);
				}

				System.Array.Sort(renderer.Bullets.sorter, 0, renderer.Bullets.count, 
					renderer.Bullets.bulletsSorter);
			}
        }
        else {
			// Dropping the array means turning Sorted on later reallocates it.
			renderer.Bullets.sorter = null;
		}

		for(int index0=0; index0<renderer.Bullets.count; index0++) {



			// sorter maps each draw position to an array slot.
			int i = renderer.Bullets.sorter == null ? index0 : renderer.Bullets.sorter[index0];



			var bb = renderer.Bullets.bullets[i];



			int s = bb.sprite;

			// The culling margin is cullingSize times bullet size vertically and that times
			// rewidth horizontally; with 1, 0.05 and 0.5625 a bullet at x = -0.03 lies beyond the
			// 0.028 margin and is skipped.
			float dieCulling = renderer.Bullets.s[s].cullingSize * bb.size;
            float dieCullingXWidth = dieCulling * b.rewidth;

			if(bb.center.x < -dieCullingXWidth ||
				bb.center.y < -dieCulling ||
				bb.center.x > 1+dieCullingXWidth ||
				bb.center.y > 1+dieCulling
			) {
				continue;
			}

			// Every renderer walks all bullets and keeps those of its own texture, so a Bullets
			// with three textures makes three passes.
			if(renderer.Bullets.s[s].texture != renderer.Texture)
				continue;

			// While alive (deathDate is -1 from New) this is the age since birth; otherwise
			// deathDate itself is used.
			float mtime = bb.deathDate < 0 ? b.papierAMusique.time-bb.birthdate : bb.deathDate;

			// && binds tighter than ||, so any non-empty decoration list sets this regardless of
			// texture.
			bool must_handle_deco = b.s[s].deco_Sprite != null && b.s[s].deco_Sprite.texture == renderer.Texture
			|| b.s[s].decorations.Count > 0;
			
			// When deco_devant is false, decorations are emitted before the body quad; otherwise
			// they are emitted after it.
			if(must_handle_deco && !b.s[s].deco_devant) {
				must_handle_deco = false;
				index = HandleDeco(b, s, index, drawingDimensions, bb, toFill, mtime, z);
			}

			
			
			// Each of the four corners has a precomputed angle and distance from the center; the
			// kind's baseangular rotates them all.
			BulletSprite.SprRenderInfo apt2 = b.apt0[s];
			Vector2 up00 = bangular(bb, apt2.angulars[0]+b.s[s].baseangular, b.rewidth, apt2.dists[0]);
			Vector2 up01 = bangular(bb, apt2.angulars[1]+b.s[s].baseangular, b.rewidth, apt2.dists[1]);
			Vector2 up02 = bangular(bb, apt2.angulars[2]+b.s[s].baseangular, b.rewidth, apt2.dists[2]);
			Vector2 up03 = bangular(bb, apt2.angulars[3]+b.s[s].baseangular, b.rewidth, apt2.dists[3]);
			
			
			// Corners map from 0..1 into drawingDimensions at the renderer's z, tinted with the
			// bullet color.
			toFill.AddVert(appuv(drawingDimensions, up00, z), bb.color, apt2.uvs[0]);
			toFill.AddVert(appuv(drawingDimensions, up01, z), bb.color, apt2.uvs[1]);
			toFill.AddVert(appuv(drawingDimensions, up02, z), bb.color, apt2.uvs[2]);
			toFill.AddVert(appuv(drawingDimensions, up03, z), bb.color, apt2.uvs[3]);
			
			
			// Triangles (0,2,1) and (0,3,2) share the 0–2 diagonal and cover the quad with the
			// same winding.
			toFill.AddTriangle(index, index+2, index+1);
			toFill.AddTriangle(index, index+3, index+2);
			
			index+=4;

			if(must_handle_deco) {
				index = HandleDeco(b, s, index, drawingDimensions, bb, toFill, mtime, z);
			}
		}

		return index;
	}

	/// <summary>
	/// A deco_Sprite takes precedence over the decorations list; otherwise each decoration is drawn
	/// with its own precomputed info. Here i is the sprite kind, not a bullet slot.
	/// </summary>
	static protected int HandleDeco(Bullets b, int i, int index, Vector4 drawingDimensions, BulletData bb, VertexHelper toFill, float mtime, float z) {
		if(b.s[i].deco_Sprite != null) {
			index=b.s[i].decorate(drawingDimensions, bb, toFill, index, b.rewidth, 
				       b.apt_decosprite[i], bb.color, mtime,z);
		} else {
			for(int ii=0; ii<b.s[i].decorations.Count; ii++) {
				index=b.s[i].decorate(drawingDimensions, bb, toFill, index, b.rewidth, 
					b.s[i].decorations[ii],
					b.apt0_decosprite[i][ii], bb.animIndex, mtime, bb.color, z);
			}
		}

		return index;
	}

	#endregion

	/// <summary>
	/// Zero means not yet set, which sends the getter to the RectTransform.
	/// </summary>
	float rewidth_;
	[System.NonSerialized]
	public float global_rescale_sizes = 1;

	public bool lockedRewidth { get; set; }

	public float rewidth {
		get {
			// Outside play mode, or before a value is set, this is computed from this
			// RectTransform, and a zero width returns 0 instead of dividing.
			if(Application.isPlaying && rewidth_ != 0) {
				return rewidth_;
			} else {
				var tr = transform as RectTransform;
				var rect = tr.rect;
				if(rect.width == 0) {
					return 0;
				}
				return rect.height / rect.width;
			}
		}

		set {
			if(!float.IsNaN(value)) {
				rewidth_ = value;
			}
		}
	}
	
	

	static int indice = 0;
	int thisindice;
	List<IBulletsRenderer> libr;

	bool alreadyStarted = false;


	/// <summary>
	/// Removes this Bullets' proxies from every shared mesh and flags the mesh, so its bullets
	/// vanish at the next LateUpdate; sprites loaded through the table are unloaded.
	/// </summary>
	void OnDestroy() {
		if(meshRenderers != null) {
			foreach(var brm in meshRenderers.Values) {
				if(brm) {
					brm.proxys.RemoveAll(p => p.Bullets == this);
					brm.SetVerticesDirty();
				}
			}
		}
		if(cache != null) {
			cache.Destroy();
			cache = null;
		}
	}


	/// <summary>
	/// Loads each BulletSprite through ResLoader on first access by index; Destroy unloads only the
	/// entries that were loaded.
	/// </summary>
	public class LazySpriteTab {
		BulletSprite[] cache;
		ResRef[] refs;

		public LazySpriteTab(ResRef[] res) {
			refs = res;
		}

		public void Destroy() {
			if(cache != null) {
				for(int i=0; i<cache.Length; i++) {
					if(cache[i])
						ResLoader.I.Unload(cache[i]);
				}
			}
		}

		public BulletSprite this[int i] {
			get {
				if(cache == null) {
					cache = new BulletSprite[refs.Length];
				}
				
				if(cache[i] == null) {
					cache[i] = ResLoader.I.Get<BulletSprite>(refs[i]);
				}
				
				return cache[i];
			}
		}

		public int Length { get { return refs.Length; } }

		public int IndexOf(BulletSprite bs) {
			if(cache == null) {
				cache = new BulletSprite[refs.Length];
			}
			// Checks loaded entries first; if none matches, it loads the remaining entries in
			// order until one matches, and returns -1 if none does.
			int v = System.Array.IndexOf(cache, bs);
			if(v == -1) {
				for(int i=0; i< cache.Length; i++) {
					if(!cache[i])
						cache[i] = ResLoader.I.Get<BulletSprite>(refs[i].res);
					
					if(cache[i] == bs) {
						return i;
					}
				}
			}
			return v;
		}
	}
	LazySpriteTab cache;
    public LazySpriteTab s {
		get {
			if(cache == null) {
				// The table is built once from kind, so changing kind afterwards has no effect
				// until OnDestroy clears it.
				cache = new LazySpriteTab(GameLib.I.res(kind));
			}
			return cache;
		}
	}
	public GameLib.KindConfig kind;
	

	/// <summary>
	/// Records are pooled as a stack: Cache pushes and New pops the top. id is set only on fresh
	/// allocation, while uniqId is renewed by each New.
	/// </summary>
	public class BulletData {
		static List<BulletData> cache;
		static int cacheCount;
		public int animIndex;
		public Vector2 center;
		public float size;
		public float angular;
		public Color32 color;
		public int sprite;
		static int refid;
		public int id;
		public int uniqId;

		static int refUniqId;

		public float deco_alphaSpritePeriode_a;
		public float deco_alphaSpritePeriode_b;
		public float deco_angularSpriteSpeed_a;
		public float deco_angularSpriteSpeed_b;
		public float birthdate;
		public float deathDate = -1;
		public float bulletLifeTime;

		/// <summary>
		/// uniqId grows with each New, so on equal kind order the sorter draws older bullets first.
		/// </summary>
		public int bulletZOrder {
			get {
				return uniqId;
			}
		}

		public static void Cache(BulletData bd) {
			if(cache == null) {
				cache = new List<BulletData>();
				cache.Add(bd);
			} else {
				// cacheCount is the stack top; slots above it are reused before the list grows, so
				// with 3 entries and cacheCount 1 the next push overwrites slot 1.
				if(cacheCount > cache.Count-1) {
					cache.Add(bd);
				} else
					cache[cacheCount] = bd;
			}
			cacheCount++;
		}

		public static BulletData New(int spriteindex, Vector2 center, float size,Color32 color, 
			float angular, float deco_alphaSpritePeriode_a, float deco_alphaSpritePeriode_b, float deco_angularSpriteSpeed_a, float deco_angularSpriteSpeed_b,
			float birthdate, int animIndex
		) {
			BulletData res;
			if(cache == null || cacheCount == 0) {
				res = new BulletData();
				res.id = refid++;
			} else {
				res = cache[cacheCount-1];
				cacheCount--;
			}

			res.uniqId = refUniqId++;

			res.birthdate = birthdate;
			// Reset because a pooled record still carries its previous life's values.
			res.deathDate = -1;
			res.bulletLifeTime = 0;

			res.sprite = spriteindex;
			res.center = center;
			res.size = size;
			res.color = color;
			res.angular = angular;

			res.deco_alphaSpritePeriode_a = deco_alphaSpritePeriode_a;
			res.deco_angularSpriteSpeed_a = deco_angularSpriteSpeed_a;
			res.deco_alphaSpritePeriode_b = deco_alphaSpritePeriode_b;
			res.deco_angularSpriteSpeed_b = deco_angularSpriteSpeed_b;
			
			res.animIndex = animIndex;


			return res;
		}
	}

	class BSorter : IComparer<int> {
		Bullets b;
        public BSorter(Bullets b){
			this.b = b;
		}

		#region IComparer implementation

		public int Compare (int bulletA, int bulletB) {
			// Orders by the kind's bulletKindZOrder, then by creation order.
			var spriteZorder = b.s[b.bullets[bulletA].sprite].bulletKindZOrder - b.s[b.bullets[bulletB].sprite].bulletKindZOrder;
			if(spriteZorder == 0) {
				return b.bullets[bulletA].bulletZOrder - b.bullets[bulletB].bulletZOrder;
			}
			return spriteZorder;
		}

		#endregion
	}

	
	/// <summary>
	/// Raised by remove as (i, count-1) before the last record moves into slot i, and only when i
	/// is not already last; the empty default lets it be invoked without a null check.
	/// </summary>
	public event System.Action<int, int> OnErase = (System.Int32 i, System.Int32 j) => {
	};

	/// <summary>
	/// OnDelete is called when a bullet is going to be removed (this is called after OnErase)
	/// </summary>
	public event System.Action OnDelete = () => {
	};

	[System.NonSerialized]
	public BulletSprite.SprRenderInfo[] apt0;

    [System.NonSerialized]
    public List<BulletSprite.SprRenderInfo>[] apt0_decosprite;

	[System.NonSerialized]
	public BulletSprite.SprRenderInfo[] apt_decosprite;

	
	public string directory;

	

	/// <summary>
	/// Length used for the bullets and sorter arrays.
	/// </summary>
	public const int SIZE = 2048;

	
	
	/// <summary>
	/// abstract layout.
	/// center is [0..1][0..1]
	/// sizes are coordinates x from -1 to 1, such as y is -1 to 1, and x computed with rewidth.
	/// </summary>
	public BulletData[] bullets;
	
	/// <summary>
	/// When true, drawing follows kind z-order then creation order; otherwise it follows array
	/// order, which remove's swap rearranges.
	/// </summary>
	public bool Sorted;


	/// <summary>
	/// Live records occupy bullets[0..count-1].
	/// </summary>
	public int count;

	/// <summary>
	/// AddBullet, remove and CleanBullets do not flag renderers themselves; this marks every
	/// renderer for a geometry rebuild.
	/// </summary>
	public void SetAllDirty() {
		if(!alreadyStarted) {
			CheckForAutoInit();
		}	
		for(int i=0; i<libr.Count; i++) {
			libr[i].SetVerticesDirty();
		}
	}

	[SerializeField]
	bool _autoInit = true;
	int[] findIndiceRenderer;

	/// <summary>
	/// With _autoInit false, Init runs only through InitBullets, and until then libr and
	/// findIndiceRenderer stay null.
	/// </summary>
	public void CheckForAutoInit() {
		if(_autoInit) {
			this.Init(null);
		}
	}

	/// <summary>
	/// Init at start. May not be called on some bullets.
	/// </summary>
	public void Start() {
		CheckForAutoInit();
	}

	/// <summary>
	/// Clearing alreadyStarted forces a full re-init with a new renderer list. Kinds marked false
	/// are skipped, so they get no render info and map to renderer 0.
	/// </summary>
	public void InitBullets(bool[] activeEnnemies) {
		alreadyStarted = false;
		this.Init(activeEnnemies);
	}

	void Init(bool[] activeEnnemies) {
		if(alreadyStarted) {
			return;
		}
		alreadyStarted = true;


		
		libr = new List<IBulletsRenderer>();

		thisindice = indice;
		indice++;
		
		// Sized by sprite kinds; skipped kinds keep default entries.
		apt0 = new BulletSprite.SprRenderInfo[s.Length];
		apt_decosprite = new BulletSprite.SprRenderInfo[s.Length];
        apt0_decosprite = new List<BulletSprite.SprRenderInfo>[s.Length];
		var toTextures = new List<Texture2D>();
		var toAlphatextures = new List<Texture2D>();
		// Collects distinct textures in first-seen order, with each alpha texture kept at the same
		// index, so a texture is paired with the first alpha texture seen with it.
		for(int i=0; i<s.Length; i++) {
			if(activeEnnemies != null && ! activeEnnemies[i])
				continue;
		
			apt0[i] = BulletSprite.computeapt(s[i].s);


            apt0_decosprite[i] = s[i].decorations.ConvertAll((d)=>BulletSprite.computeapt(d.decoSprite));
			if(s[i].deco_Sprite != null)
				apt_decosprite[i] = BulletSprite.computeapt(s[i].deco_Sprite);

			if(s[i].deco_Sprite != null && !toTextures.Contains(s[i].deco_Sprite.texture)) {
				toTextures.Add(s[i].deco_Sprite.texture);
				toAlphatextures.Add(s[i].deco_Sprite.associatedAlphaSplitTexture);
			}

			if(s[i].decorations.Count > 0) {
				for(int si=0; si<s[i].decorations.Count; si++) {
					if(s[i].decorations[si].decoSprite != null && !toTextures.Contains(s[i].decorations[si].decoSprite.texture)) {
						toTextures.Add(s[i].decorations[si].decoSprite.texture);
						toAlphatextures.Add(s[i].decorations[si].decoSprite.associatedAlphaSplitTexture);
					}
				}
			}

			if(!toTextures.Contains(s[i].texture)) {
				toTextures.Add(s[i].texture);
				toAlphatextures.Add(s[i].alphatexture);
			}
		}

		for(int i=0; i<toTextures.Count; i++) {
			var t = toTextures[i];
			var BulletsRenderer = makeRenderer(toTextures[i], toAlphatextures[i]);
			// A renderer starts enabled only if bullets already exist; AddBullet enables it later.
			BulletsRenderer.Enabled = count> 0;
			
			libr.Add(BulletsRenderer);
		} 
		
		
		findIndiceRenderer = new int[s.Length];
		
		for(int i=0; i<s.Length; i++) {
			if(activeEnnemies != null && ! activeEnnemies[i])
				continue;
			
			// The body texture of each active kind was added above, so exactly one renderer
			// matches.
			for(int j=0; j<libr.Count; j++) {
				if(libr[j].Texture == s[i].texture) {
					findIndiceRenderer[i] = j;
				}
			}
		}

		
		
	}
	
	public int AddBullet(int sprite, 
			Vector2 center, float angular, int level, int animIndex) {
		
    
		// The cached sort no longer matches once a bullet is added.
		renderSorted = false;
		if(!alreadyStarted) {
			CheckForAutoInit();
		}	

		if(bullets == null) {
			bullets = new BulletData[SIZE];
		}

		var core = count;
		int indice_mr = findIndiceRenderer[sprite];

		// Count lets remove disable the renderer at zero; on a shared mesh this counter is shared
		// by all its proxies.
		libr[indice_mr].Count++;
		libr[indice_mr].Enabled = true;
		
		// level selects an entry from the kind's color list.
		Color c = s[sprite].color[level];

        // Size is the kind's size times global_rescale_sizes, and birthdate is the current music
        // time.
        bullets[core] = BulletData.New(sprite, 
		                               center, s[sprite].size * global_rescale_sizes, c, angular, 
			s[sprite].deco_alphaSpritePeriode_a, s[sprite].deco_alphaSpritePeriode_b,
			s[sprite].deco_angularSpriteSpeed_a, s[sprite].deco_angularSpriteSpeed_b,
			papierAMusique.time, animIndex
			                          );
		
		count++;
		
		return core;
	}

	#region rendering
	
	/// <summary>
	/// Point at angle b.angular+angular and distance size*dist from the center, with x scaled by w;
	/// center (0.5,0.5), size 0.1 and angle 0 with w 0.5625 give (0.55625, 0.5).
	/// </summary>
	public static Vector2 bangular(BulletData b, float angular, float w, float dist = 1) {
		return b.center + b.size * dist * new Vector2(Mathf.Cos(b.angular+angular) * w, Mathf.Sin(b.angular+angular));
	}


	bool renderSorted = false;
    int[] sorter;
	BSorter bulletsSorter;

    /// <summary>
    /// Pops from the end, calling OnDelete and updating renderer counts for each record and
    /// returning it to the pool; the slots are not nulled, unlike in remove.
    /// </summary>
    public void CleanBullets(){
		while(count > 0) {
			OnDelete();
			count--;
			
			renderSorted = false;
			
			int indice_mr = findIndiceRenderer[bullets[count].sprite];
			libr[indice_mr].Count--;
			
			if(libr[indice_mr].Count == 0) {
				libr[indice_mr].Enabled = false;
			}
			
			BulletData.Cache(bullets[count]);
		}
	}
		
		
	/// <summary>
	/// Constant-time removal: with count 5, remove(1) raises OnErase(1,4), moves slot 4 into slot
	/// 1, nulls slot 4 and leaves count 4, so the moved bullet's index changes.
	/// </summary>
	public void remove(int i) {
		renderSorted = false;
		
		BulletData bd = bullets[i];
		if(i != count-1) {
			OnErase(i, count-1);
		}

		OnDelete();
		
		if(i != count-1) {
			bullets[i] = bullets[count-1];
		}
		
		bullets[count-1] = null;
		BulletData.Cache(bd);
		count--;
		
		int indice_mr = findIndiceRenderer[bd.sprite];
		libr[indice_mr].Count--;
		
		if(libr[indice_mr].Count == 0) {
			libr[indice_mr].Enabled = false;
		}
	}
	
	/// <summary>
	/// Linear interpolation inside a rectangle: (0,0,100,50) with point (0.5,0.2) gives (50,10).
	/// </summary>
	public static Vector2 appuv(Vector4 spriteUV, Vector2 ptUV) {
		return new Vector2((1-ptUV.x)*spriteUV.x + ptUV.x * spriteUV.z, (1-ptUV.y)*spriteUV.y + ptUV.y * spriteUV.w);
	}

	public static Vector3 appuv(Vector4 spriteUV, Vector2 ptUV, float z) {
		return new Vector3((1-ptUV.x)*spriteUV.x + ptUV.x * spriteUV.z, (1-ptUV.y)*spriteUV.y + ptUV.y * spriteUV.w, z);
	}

	/// <summary>
	/// Inverse of appuv; a rectangle of zero width or height divides by zero.
	/// </summary>
	public static Vector2 undouv(Vector4 spriteUV, Vector2 ptUV) {
		return new Vector2((ptUV.x-spriteUV.x) /(spriteUV.z - spriteUV.x), (ptUV.y-spriteUV.y)/(spriteUV.w - spriteUV.y));
	}

	/// <summary>
	/// Scales by the rect size only, without adding the rect's origin.
	/// </summary>
	public Vector2 toLocalPosition(Vector2 v) {
		Vector2 size = ((RectTransform)transform).rect.size;
		return Vector2.Scale(v, size);
	}

	public Vector2 to01Position(Vector2 v) {
		Vector2 size = ((RectTransform)transform).rect.size;
		return new Vector2(v.x /size.x, v.y /size.y);
	}

	public Vector2 toLocalSize(int sprite, float size) {
		Vector2 v = ((RectTransform)transform).rect.size;
		// The Vector3 is implicitly converted to the Vector2 return type, so its z is discarded.
		var r = size / s[sprite].s.rect.width * s[sprite].s.pixelsPerUnit * 2 /Mathf.Sqrt(2);
		return new Vector3(r*v.x*rewidth, r* v.y, 1);
	}

	public void DrawGizmosCircle(Vector2 center, float rayon) {
		// Draws 12 segments, joining point j to point j+1 for j = 0..11.
		for(int i=12, j=0; j<i; j++) {
			DrawGizmosLine(center, Killer.angular(j, i) * rayon, Killer.angular(j+1, i) * rayon);
		}
	}
	
	public void DrawGizmosRect(Rect rect) {
		
	}
	
	
	
	public void DrawGizmosLine(Vector2 center, Vector2 v1, Vector2 v2) {
		// Offsets are narrowed by rewidth before being added to the center, matching the bullet
		// layout.
		v1 = Vector2.Scale(new Vector2(rewidth,1), v1) + center;
		v2 = Vector2.Scale(new Vector2(rewidth,1), v2) + center;
		DrawGizmosLine(v1, v2);
	}
	
	public void DrawGizmosLine(Vector2 v1, Vector2 v2) {
		var rt = transform as RectTransform;
		var r = rt.rect;
		
		// 0..1 coordinates are scaled by the rect size, not its position, then moved to world
		// space for Gizmos.
		Gizmos.DrawLine(rt.TransformPoint(new Vector3(v1.x * r.size.x, v1.y * r.size.y, 0)),
		                rt.TransformPoint(new Vector3(v2.x * r.size.x, v2.y * r.size.y, 0)));
	}
	/// <summary>
	/// Draws the gizmos vec.
	/// </summary>
	/// <param name='v1'>
	/// V1.
	/// </param>
	/// <param name='d'>
	/// delta
	/// </param>
	public void DrawGizmosVec(Vector2 v1, Vector2 d) {
		d = Vector2.Scale(d, new Vector2(rewidth,1));
		DrawGizmosLine(v1,v1+d);
	}

	public bool hit(Vector2 diecenter, float die_size, Vector2 center, float size) {
		// Dividing the x difference by rewidth undoes the horizontal narrowing; with rewidth 0.5
		// and dx 0.1, v.x is 0.2, squared 0.04, which is not below 0.15² = 0.0225, so there is no
		// hit.
		Vector2 v = Vector2.Scale(center - diecenter, new Vector2(1/rewidth, 1));
		float sh = (size+die_size);
		return v.sqrMagnitude < sh*sh;
	}

	public bool hitLaser(Vector2 centerCircle, float radius, Vector2 middleBot, float laserRadius) {
		var v = centerCircle-middleBot;
		// Only a circle more than radius above middleBot can hit; then its horizontal distance
		// must be within laserRadius plus radius scaled by rewidth.
		if(v.y > radius) {
			bool b = Mathf.Abs(v.x) < laserRadius + radius * rewidth;
			return b;
		}
		return false;

	}
	#endregion
}
