/*
 * Spawns and scrolls decorative textured quads over the camera view, with random scale, flip,
 * rotation and speed. Start calls Init on every element, which builds each element's quad under
 * the object tagged MeshContainer and leaves it hidden. Each Update moves the visible elements
 * vertically and hides any that leave the view. It then shows a hidden element at random
 * intervals. The elements read this component's dec, globalElemsParams and dontShowFirstTime
 * directly, so ChangeSpeed and changes to dec.y reach all of them.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System;

public class BG_AlternateMesh : MonoBehaviour {

    public Shader MeshShader;
	/// <summary>
	/// Min and max seconds between spawns, drawn with Random.Range; spawning stops while either
	/// bound is zero or less.
	/// </summary>
	public Vector2 randomElemsFrequency = Vector2.zero;
	/// <summary>
	/// How many spawn attempts the first spawn tick makes, all placed anywhere on screen rather
	/// than at the top.
	/// </summary>
	public int elemToShowFirstTime = 1;
	public PapierAMusique.Mode mode;
	private PapierAMusique pamu;
	public RandomElems[] elems;
	/// <summary>
	/// Only dec.y is read: a positive value moves elements down (y decreases), a negative one moves
	/// them up.
	/// </summary>
	public Vector2 dec;
	public float scale;
	public ElemParams globalElemsParams;
	/// <summary>
	/// The next spawn happens once pamu.time passes lastTimeCheck + lastRandomFrequency; a
	/// lastTimeCheck of zero marks the first spawn.
	/// </summary>
	private float lastRandomFrequency = 0;
	private float lastTimeCheck = 0;
	/// <summary>
	/// The first Enable that sees this set hides that element and clears the flag.
	/// </summary>
	public bool dontShowFirstTime = false;
	private int elemShown;
	/// <summary>
	/// Tracks the sign of dec.y so a direction flip during ChangeSpeed can reset every element's
	/// vertical appear zone once.
	/// </summary>
	private bool topToBottom;
	private float targetSpeed = 0.0f;
	private float timeEndTransition = 0.0f;
	private float baseDecY;
	private Vector2 baseFrequency;
	
	
	[Serializable]
	public class ElemParams {
		/// <summary>
		/// The Vector2 fields below are min/max ranges passed to Random.Range; the flip flags
		/// enable flipping on that axis.
		/// </summary>
		public bool horizontalFlip;
		public bool verticalFlip;
		public Vector2 randomScaleFactor = new Vector2(1,1);
		public Vector2 randomSpeedFactor = new Vector2(1,1);
		public Vector2 randomRotation = Vector2.zero;
		public Vector2 randomRotationSpeed = Vector2.zero;
		/// <summary>
		/// Widens the spawn x range: x is subtracted from the left edge and y is added to the right
		/// edge. With screen width 10 and (1,2), the range is (-6,7).
		/// </summary>
		public Vector2 maxDecalX = new Vector2(-100,100);
	}

	[Serializable]
	public class RandomElems {
		public string resource_image;
		private BG_AlternateMesh _bg;
		private float _randSpeed;
		private float _randScale;
		private float _randomRotationSpeed;
		public bool fixedPositionX;
		public bool scaleToScreen;
		private Vector2 _appearZoneX;
		private Vector2 _appearZoneY;
        public ElemParams elemParams;
		public bool randomFlip = true;
		/// <summary>
		/// Chooses, at every read, between the owner's globalElemsParams and this element's own
		/// elemParams.
		/// </summary>
		public bool takeGlobalElemsParams = true;
		private float _ratio;

		private MeshRenderer mr;
		private MeshFilter mf;

		private Vector4 _gameWindow; // Only static infos. (x: BLx; y: BLy; z: TRx; w: TRy)
		private float _screenWidth { get { return _gameWindow.z - _gameWindow.x; } }
		private float _screenHeight { get { return _gameWindow.w - _gameWindow.y; } }

		/// <summary>
		/// Converts the viewport corners into the renderer's local space, so the screen size is in
		/// the quad's own units; needs mr to be set first.
		/// </summary>
		public void ComputeGameWindow() {
			Camera camera = Camera.main;
			Vector2 _BL = mr.transform.InverseTransformPoint(camera.ViewportToWorldPoint(Vector3.zero));
			Vector2 _TR = mr.transform.InverseTransformPoint(camera.ViewportToWorldPoint(Vector3.one));
			_gameWindow = new Vector4(_BL.x, _BL.y, _TR.x, _TR.y);
		}

		/// <summary>
		/// Builds a quad whose pivot is its bottom-left corner, gives it its own material copy
		/// carrying this texture, and leaves it disabled until Enable picks it.
		/// </summary>
		public void Init(GameObject g, BG_AlternateMesh bg) {
			_bg = bg;
			// Init mesh
			Transform _meshContainer = GameObject.FindGameObjectWithTag("MeshContainer").transform;
			GameObject newSprite = new GameObject(resource_image);
			newSprite.transform.SetParent(_meshContainer);
			newSprite.layer = _meshContainer.gameObject.layer;
			// The depth offset comes from the host object's sibling index, so each host's elements
			// get a different z.
			newSprite.transform.localPosition = new Vector3 (0f, 0f, 100 - g.transform.GetSiblingIndex());
			newSprite.transform.localScale = Vector3.one;
			mf = newSprite.AddComponent<MeshFilter>();
			mr = newSprite.AddComponent<MeshRenderer>();
			Mesh _mesh = new Mesh();
			mf.mesh = _mesh;
			VertexHelper _vh = new VertexHelper(_mesh);
			// Init position
			Texture _texture = ResLoader.I.Get<Texture>(resource_image);
			ComputeGameWindow();
			_ratio = (float)_texture.width / (float)_texture.height;
			// Scaled quads span the screen width and keep the texture's aspect. Others use pixels
			// / 100: a 512x256 texture gives 5.12x2.56 units, and with a screen width of 10 it
			// gives 10x5.
			Vector2 _gameSize = (scaleToScreen ? new Vector2(_screenWidth, _screenWidth / _ratio) : new Vector2(_texture.width / 100f, _texture.height / 100f));
			_vh.AddVert(Vector2.Scale(_gameSize, new Vector2(0f, 0f)), Color.white, new Vector2(0f, 0f));
			_vh.AddVert(Vector2.Scale(_gameSize, new Vector2(0f, 1f)), Color.white, new Vector2(0f, 1f));
			_vh.AddVert(Vector2.Scale(_gameSize, new Vector2(1f, 1f)), Color.white, new Vector2(1f, 1f));
			_vh.AddVert(Vector2.Scale(_gameSize, new Vector2(1f, 0f)), Color.white, new Vector2(1f, 0f));
			// These two triangles split the quad along its 0–2 diagonal to cover the whole
			// rectangle.
			_vh.AddTriangle(0, 2, 1);
			_vh.AddTriangle(0, 3, 2);
			_vh.FillMesh(_mesh);
			// Init appear zone
            

			Material _mat = new Material(MaterialSharing.get(bg.MeshShader));
            _mat.mainTexture = _texture;
			mr.material = _mat;
			_appearZoneX = new Vector2(-_screenWidth / 2 - (takeGlobalElemsParams ? _bg.globalElemsParams.maxDecalX.x : elemParams.maxDecalX.x),
                                        _screenWidth / 2 + (takeGlobalElemsParams ? _bg.globalElemsParams.maxDecalX.y : elemParams.maxDecalX.y));
			_appearZoneY = new Vector2(_screenHeight - _texture.height / 200f, _screenHeight * 2 - _texture.height / 200f);
			_appearZoneY = new Vector2(0f, 0f);

			// Disable at start.
			Disable();
		}

		/// <summary>
		/// Both bounds get the same value: 0 when moving down, otherwise twice the screen height
		/// plus half the texture height (height/200) below, so upward-moving elements start
		/// off-screen.
		/// </summary>
		public void resetAppearY() {
			_appearZoneY = new Vector2((_bg.dec.y > 0f ? 0f : -_screenHeight * 2f - (mr.material.mainTexture.height / 200f)),
                                        (_bg.dec.y > 0f ? 0f : -_screenHeight * 2f - (mr.material.mainTexture.height / 200f)));
		}

		public bool Enabled() {
			return mr != null && mr.enabled;
		}

		/// <summary>
		/// Does nothing if already visible. Picks flip, position, scale, speed, rotation and
		/// rotation speed anew each time it is shown.
		/// </summary>
		public void Enable(int id) {
			if (Enabled())
				return;
			Vector3 _randomFlip = Vector3.zero;
			// With randomFlip, each enabled axis flips with a 50% chance; without it, enabled axes
			// always flip.
			if (randomFlip) { 
				_randomFlip = new Vector2 ((takeGlobalElemsParams ? _bg.globalElemsParams.horizontalFlip : elemParams.horizontalFlip) ? (UnityEngine.Random.Range(0, 100) >= 50) ? -1f : 1f : 1f, (takeGlobalElemsParams ? _bg.globalElemsParams.verticalFlip : elemParams.verticalFlip) ? (UnityEngine.Random.Range(0, 100) >= 50) ? -1f : 1f : 1f);
			} else {
				_randomFlip = new Vector2 ((takeGlobalElemsParams ? _bg.globalElemsParams.horizontalFlip : elemParams.horizontalFlip) ? -1f : 1f, (takeGlobalElemsParams ? _bg.globalElemsParams.verticalFlip : elemParams.verticalFlip) ? -1f : 1f);
			}
			// id 0 places the element anywhere from half a screen below to a full screen above;
			// other ids start at screenHeight. The y is multiplied by the |scale.y| left from the
			// previous Enable, because the new scale is assigned below.
			mr.transform.localPosition = new Vector3(fixedPositionX ? _screenWidth / 2 * -_randomFlip.x : UnityEngine.Random.Range(_appearZoneX.x, _appearZoneX.y),
                                                    ((id == 0 ? UnityEngine.Random.Range(-_screenHeight / 2, _screenHeight) : _screenHeight) + UnityEngine.Random.Range(_appearZoneY.x, _appearZoneY.y)) * (Mathf.Abs(mr.transform.localScale.y) < 1f ? 1f : Mathf.Abs(mr.transform.localScale.y)),
                                                    mr.transform.localPosition.z);
			_randScale = UnityEngine.Random.Range((takeGlobalElemsParams ? _bg.globalElemsParams.randomScaleFactor.x : elemParams.randomScaleFactor.x), (takeGlobalElemsParams ? _bg.globalElemsParams.randomScaleFactor.y : elemParams.randomScaleFactor.y));
			mr.transform.localScale = new Vector3(_randomFlip.x * _randScale, _randomFlip.y * _randScale, 1f);
			_randSpeed = UnityEngine.Random.Range((takeGlobalElemsParams ? _bg.globalElemsParams.randomSpeedFactor.x : elemParams.randomSpeedFactor.x), (takeGlobalElemsParams ? _bg.globalElemsParams.randomSpeedFactor.y : elemParams.randomSpeedFactor.y));
			// The start angle is multiplied by the x flip so mirrored elements tilt the mirrored
			// way.
			mr.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range((takeGlobalElemsParams ? _bg.globalElemsParams.randomRotation.x : elemParams.randomRotation.x), (takeGlobalElemsParams ? _bg.globalElemsParams.randomRotation.y : elemParams.randomRotation.y)) * _randomFlip.x);
			_randomRotationSpeed = UnityEngine.Random.Range((takeGlobalElemsParams ? _bg.globalElemsParams.randomRotationSpeed.x : elemParams.randomRotationSpeed.x), (takeGlobalElemsParams ? _bg.globalElemsParams.randomRotationSpeed.y : elemParams.randomRotationSpeed.y));
			// The element stays hidden, and Enabled() reads mr.enabled, so it remains free for the
			// next spawn.
			if (_bg.dontShowFirstTime) {
				mr.enabled = false;
				_bg.dontShowFirstTime = false;
			} else {
				mr.enabled = true;
			}
		}

		public void Disable() {
			if (!Enabled())
				return;
			mr.enabled = false;
		}
		
		public void Move(float scale) {
			if (!Enabled())
				return;
			// Example: dec.y 0.1, screen height 10, scale 0.02 and speed factor 1 move it 0.08
			// down this frame.
			float _decalY = mr.transform.localPosition.y - (_bg.dec.y * 4 * _screenHeight * scale*_randSpeed);
			mr.transform.localPosition = new Vector3(mr.transform.localPosition.x, _decalY, mr.transform.localPosition.z);
			// Rotation is a fixed step per call, not scaled by time.
			mr.transform.Rotate (Vector3.forward * _randomRotationSpeed);
			// Hides the element once it has scrolled fully past the bottom edge (downward) or
			// reached the top half-height (upward), freeing it for ElemToShow.
			if (_bg.dec.y > 0f) {
                if (scaleToScreen) {
                    if (mr.transform.localPosition.y <= -(_screenWidth / _ratio + _screenHeight / 2)) {
				        Disable();
                    }
                } else {
                    if (mr.transform.localPosition.y <= -_screenHeight * (Mathf.Abs(mr.transform.localScale.y) < 1f ? 1f : Mathf.Abs(mr.transform.localScale.y)) - _screenHeight / 2) {
				        Disable();
                    }
                }
			}
			else {
                if (scaleToScreen) {
                    if (mr.transform.localPosition.y >= _screenHeight / 2) {
                        Disable();
                    }
                } else {
                    if (mr.transform.localPosition.y >= _screenHeight / 2) {
                        Disable();
                    }
                }
			}
		}
	}

	// Use this for initialization
	void Start () {
		pamu = PapierAMusique.I(mode);
        for (int i = 0; i < elems.Length; i++)
			elems[i].Init(gameObject, this);
		// The starting direction comes from dec.y; targetSpeed starts at the current speed so
		// ChangeSpeed can compute its ratio.
		topToBottom = dec.y > 0f;
		baseDecY = targetSpeed = dec.y;
		baseFrequency = randomElemsFrequency;
	}

	/// <summary>
	/// OnEnable runs before Start on first activation; zeroing lastTimeCheck makes the next spawn
	/// tick the first-time burst.
	/// </summary>
	void OnEnable() {
		Reset();
	}

	public void Reset() {
		lastRandomFrequency = 0;
		lastTimeCheck = 0;
	}

	/// <summary>
	/// Returns null when every element is visible. Otherwise it starts at a random index and walks
	/// forward, wrapping, to the first hidden one. With 4 elements, start 2, and 2 and 3 visible,
	/// it returns 0. The walk ends because a hidden element exists.
	/// </summary>
	RandomElems ElemToShow() {
		// Search dynamically for an element disabled.
		bool _stopLook = true;
		for (int i = 0; i < elems.Length; i++) {
			if (!elems[i].Enabled()) {
				_stopLook = false;
				break;
			}
		}
		if (_stopLook) {
			return null;
		}
		int _rnd = UnityEngine.Random.Range(0, elems.Length);
		for (;elems[_rnd].Enabled();_rnd = (_rnd+1) % elems.Length) { }
		return elems[_rnd];
	}

	// Update is called once per frame
	void Update () {
		for (int i = 0; i < elems.Length; i++)
			elems[i].Move(pamu.deltaTime * scale);

		// Handle ChangeSpeed
		if (pamu.time < timeEndTransition) {
			// Moves dec.y a fraction deltaTime*2.5 of the way to targetSpeed each frame until
			// timeEndTransition, so it can stop short of the target.
			dec = new Vector2(dec.x, Mathf.Lerp(dec.y, targetSpeed, pamu.deltaTime * 2.5f));
			if (topToBottom && dec.y < 0f) {
				topToBottom = false;
				for (int i = 0; i < elems.Length; i++) {
					elems[i].resetAppearY();
				}
			} else if (!topToBottom && dec.y > 0f) {
				topToBottom = true;
				for (int i = 0; i < elems.Length; i++) {
					elems[i].resetAppearY();
				}
			}
		}

		// Handle Spawning
		if (elems.Length > 0 && randomElemsFrequency.x > 0f && randomElemsFrequency.y > 0f && pamu.time > lastTimeCheck + lastRandomFrequency) {
			RandomElems _elemToShow = ElemToShow();
			// First tick: up to elemToShowFirstTime elements are placed anywhere on screen,
			// fetching a new candidate after each one; null candidates still count.
			if (lastTimeCheck == 0f) {
				elemShown = 0;
				while (elemShown < elemToShowFirstTime) {
					if (_elemToShow != null) {
						_elemToShow.Enable(0);
					}
					_elemToShow = ElemToShow();
					elemShown++;
				}
			} else {
				if (_elemToShow != null) {
					_elemToShow.Enable(1);
				}
			}
			// The next interval is drawn only after a spawn tick, using the frequency ChangeSpeed
			// may have rescaled.
			lastRandomFrequency = UnityEngine.Random.Range(randomElemsFrequency.x, randomElemsFrequency.y);
			lastTimeCheck = pamu.time;
		}
	}

	/// <summary>
	/// Scales the spawn intervals by the old-to-new speed ratio: going from 0.1 to 0.2 turns (2,4)
	/// into (1,2), so spacing stays similar. Then it starts an eased transition lasting
	/// _timeTransition.
	/// </summary>
	public void ChangeSpeed(float _targetSpeed, float _timeTransition) {
		float _prog = Mathf.Abs(targetSpeed) / Mathf.Abs(_targetSpeed);
		randomElemsFrequency = randomElemsFrequency * _prog;
		targetSpeed = _targetSpeed;
		timeEndTransition = pamu.time + _timeTransition;
	}
}
