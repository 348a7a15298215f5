using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;
using CustomTools;
using UnityEngine.EventSystems;


public	class ConfigIngame : MonoBehaviour{

	public static float level_bonus = 0;

	/// <summary>
	/// At x = π/2 this gives 1/(1+π/2) ≈ 0.39, and at x = 0 it is about -0.0015. It tends to 1 for
	/// large x and to about -0.22 for very negative x.
	/// </summary>
	public static float a(float x)
	{
		return (1+Mathf.Atan(x-Mathf.PI/2))/(1+Mathf.PI/2) ;
	}
	/// <summary>
	/// The curve is scaled so that x=0 gives ≈0.986 and x=10 gives 1+9·a(1) ≈ 2.68, and it
	/// approaches 10 as x grows.
	/// </summary>
	public static float b(float x)
	{
		return 1f+a(x/10f)*9f; 
	}

	/// <summary>
	/// Exponential saturation from m(0)=1 toward 10; for example m(18) = 1+9·(1-e⁻¹) ≈ 6.69.
	/// </summary>
	public static float m(float x) 
	{
		return 1f+9f*(1f-Mathf.Exp(-x/18f));
	}

	/// <summary>
	/// Level maps to a damage multiplier through b, so level 0 gives ≈0.99 and level 10 gives
	/// ≈2.68.
	/// </summary>
	public static float GetScaleDamage(float level)
	{
		return b(level);
	}

	public	void	OnLevelLoaded(ILevel lvl,int difficulty)
	{
		OnLevelLoaded(lvl.DepthDifficulty,difficulty);
	}

	/// <summary>
	/// In SOS mode the factor is 1, 0.95 or 0.9 for saved difficulty 0, 1 or any other value, and
	/// it is applied twice. For example, max weapon level 11 at difficulty 1 gives 10·0.95·0.95 =
	/// 9.025. Otherwise depth 3 at difficulty 2 gives 3+2·2 = 7.
	/// </summary>
	public	void	OnLevelLoaded(int DepthDifficulty,int difficulty)
	{
		float	level;
		if(Menu.I.ennemySP.isSos)
		{
			float	factor=Data.I.pref_lastDifficulty.val==0?1f:Data.I.pref_lastDifficulty.val==1?0.95f:0.9f;
			float	weaponLevel=(Data.I.Get_MaxWeaponLevelEquiped(false,false)-1f)*factor;
			level=weaponLevel*factor;
		}
		else
		{
			level=DepthDifficulty+difficulty*2;
		}
		OnLevelLoaded(level);
	}

	/// <summary>
	/// level_bonus is static, so the value is shared by every reader regardless of which instance
	/// ran this.
	/// </summary>
	public	void	OnLevelLoaded(float level)
	{
		level_bonus=GetScaleDamage(level);
	}

	public	void	preload()
	{
		Player.Preload();
		player_explosion.Preload(I.particules_playerExplosion);
		impactFX.Preload(I.particules_impact);
		ennemyLaserFX.preload(I.particules_impact,true);
		RandomParticle.instance.Preload(I.particules_ennemiesExplosion);
	}

	/// <summary>
	/// Computed from the current player's weapon level with the same curve on each read,
	/// independent of level_bonus.
	/// </summary>
	public float currentWeaponDamage{get{
			int level = Player.Current.WeaponLevel;
			return GetScaleDamage(level);
		}}


	public float speedBonus=0.3f;

	public int maxBonusLevel = 3;

	public	int		explosion_dammage=1000;
	public	int 	suicide_damage=1000;

	public	BulletMover	bonusMover;
	public	Particule		particules;
	public	Particule		particules_shoot;
	public	Particule		particules_impact;
	public	Particule		particules_hitbox;
	public	Particule		particules_impactLaser;
	public	Particule		particules_playerExplosion;
	public	Particule		particules_ennemiesExplosion;
	public	Particule		backParticles;
	public	EmitParticles	player_explosion;

	public	EmitParticles	particule_bonus_gold,particule_bonus_cristal,particule_bonus_shield,particule_bonus_life,particule_bonus;
	public	EmitParticles	impactFX;
	public	EmitShootFX		ennemyLaserFX;

	public	BulletSpawnerConfig[]	playersBulletSpawnConfig;
	public	BulletSpawnerConfig[]	ennemyBulletSpawnConfig;

	//ennemies
	public	List<BulletSEnnemyConfig>	all_ennemys_config;
	public	List<Bullets>	blockingEnd;





	[Serializable]
	public	class	BulletSEnnemyConfig
	{
		public	BulletMover	bm;
		public	BulletLife	bl;
		public	BonusSpawner	bp;
		public	BulletShooter	bs;
	}

	[Serializable]
	public class BulletSpawnerConfig
	{
		public	BulletMoverDirection	bm;
		public	BulletLife	bl;
		public	BonusSpawner	bp;
		public	BulletShooter	bs;
		public	explosivesBullet	eb;
	}

	List<BulletSEnnemyConfig> _playerKiller;
	/// <summary>
	/// Built once on first read, then cached. It starts as a copy of all_ennemys_config and adds an
	/// entry holding only bm for each enemy spawner whose mover is not already present, so repeated
	/// movers are added once. Later edits to either source list are not reflected.
	/// </summary>
	public	List<BulletSEnnemyConfig>	playerKiller{get{
			if(_playerKiller==null)
			{
				_playerKiller=new List<BulletSEnnemyConfig>(all_ennemys_config);

				foreach(var	e in ennemyBulletSpawnConfig)
				{
					BulletSpawnerConfig	bm=e;

					if(!_playerKiller.Exists(x=>x.bm==bm.bm))
					{
						var	c=new BulletSEnnemyConfig();
						c.bm=bm.bm;
						_playerKiller.Add(c);
					}

				}
			}
			return _playerKiller;
		}}



	public	int	difficulty{ get; private set;}
	/// <summary>
	/// Uses the weapons for the current difficulty, falling back to the default Weapons when that
	/// lookup returns null.
	/// </summary>
	public	T	PickWeapons<T>(ArmedI<T> a)		
	{
		T	r=a.WeaponsDifficulty(difficulty);
		return	r!=null?r:a.Weapons;
	}


	static ConfigIngame i;
	/// <summary>
	/// When no instance exists in the scene, this returns null and searches again on the next
	/// access. The difficulty sync is set up only on a successful find.
	/// </summary>
	public static ConfigIngame I { get {
			if (!i) {
				i=FindObjectOfType<ConfigIngame> ();
				if (i) {
					i.difficulty = Data.I.pref_lastDifficulty.val;
					Data.I.pref_lastDifficulty.onchange += i.pref_lastDifficultyonchange;
				}
        }
			return i;
		}}

	void pref_lastDifficultyonchange(int x)
	{
		difficulty=x;
	}

	void OnDestroy()
	{
		if (Data.I)
			Data.I.pref_lastDifficulty.onchange-= pref_lastDifficultyonchange;
	}

	public Transform explosionRoot;

	[Serializable]
	public	class Collider
	{
		[Serializable]
		public	class	P
		{
			public	List<Vector2>	p;
			public	int[]			triangles;
			public P(Vector2[] p,Vector2 offset,float scale=1)
			{
				this.p=new List<Vector2>(p).ConvertAll(x=>(x+offset)*scale);
				triangles=new Triangulator(p).Triangulate();

			}

			/// <summary>
			/// The test is true when the point lies in any triangle of the triangulation.
			/// </summary>
			public	bool	inside(Vector2 v)
			{
				for(int i=0;i<triangles.Length;i+=3)
				{
					if(inside(v,p[triangles[i]],p[triangles[i+1]],p[triangles[i+2]]))
						return true;
				}
				return false;
			}

			/// <summary>
			/// Returns 0 inside. Otherwise it returns the smallest distance to any edge, including
			/// the closing edge from the last point back to the first through the modulo.
			/// </summary>
			public	float	DistanceTo(Vector2 v)
			{
				if(inside(v))
					return 0;
				float	currentMin=float.PositiveInfinity;
				for(int i=0;i<p.Count;i++)
				{
					Vector2	seg=DistanceBetweenPointAndSeg(v,new Segment(p[i],p[(i+1)%p.Count]));
					float	d=seg.magnitude;
					if(d<currentMin)
					{
						currentMin=d;
					}
				}
				return currentMin;
			}

			/// <summary>
			/// The point counts as inside only when it is strictly left of all three directed
			/// edges, which only a counter-clockwise triangle allows. Points exactly on an edge
			/// count as outside.
			/// </summary>
			public	bool inside(Vector2 v,Vector2 a,Vector2 b,Vector2 c)
			{
				return	isAtLeft(v,a,b) &&
					isAtLeft(v,b,c) &&
					isAtLeft(v,c,a);
			}


			/// <summary>
			/// n is the left normal (-dy, dx), so z2 = -|b-a|², which is always negative. The test
			/// is therefore true only when z &lt; 0, meaning p is left of a→b. When a == b, z2 is 0
			/// and the result is false.
			/// </summary>
			public static bool isAtLeft(Vector2 p,Vector2 a,Vector2 b)
			{
				var z = (p.x - a.x) * (b.y - a.y) - (p.y - a.y) * (b.x - a.x);
				Vector2	n=GetPerpendicularDirection(a,b,1);
				Vector2	p2=a+n;
				var	z2=(p2.x-a.x)*(b.y-a.y)-(p2.y-a.y)*(b.x-a.x);

				return	z*z2>0;
			}
			public	static	Vector2	GetPerpendicularDirection(Vector2 crossing,Vector2 pointLine,int sign)
			{
				Vector2	direction=pointLine-crossing;
				Vector2	perp=new Vector2(-direction.y,direction.x);
				return	perp*Mathf.Sign (sign);
			}

			/// <summary>
			/// Returns the vector from point to the nearest point on the segment. c1 is the
			/// projection as a fraction along Direction, clamped to the A end below 0 and the B end
			/// above 1. For example, segment (0,0)-(2,0) and point (1,1) give c1 = 0.5 and a result
			/// of (0,-1).
			/// </summary>
			public	static	Vector2	DistanceBetweenPointAndSeg(Vector2 point, Segment s)
			{
				if(s.A==s.B)
				{
					return	s.A-point;
				}
				Vector2	v=point-s.A;
				float	c1=Vector2.Dot(s.Direction,v)/s.Direction.sqrMagnitude;
				if(c1<0)
				{
					return	(s.A-point);
				}
				if(c1>1)
				{
					return	s.B-point;
				}

				Vector2	p=s.A+s.Direction*c1;
				return	(p-point);
			}

			public	static	float	Cross2D(Vector2	v,Vector2	w)
			{
				return	v.x*w.y-v.y*w.x;
			}
		}
		public	PolygonCollider2D	polyCol;

		public	List<P>				pathes;

		/// <summary>
		/// Moves v into the collider's unscaled local frame by subtracting center, dividing by
		/// scale and rotating by -angular. It takes the minimum over all paths and rescales the
		/// result. With no paths the result is infinity.
		/// </summary>
		public	float	DistanceTo(Vector2 center,float angular,float scale,Vector2 v)
		{
			v=KillerBlade.Rotate((v-center)/scale,-angular);
			float	min=Mathf.Infinity;
			foreach(var p in pathes)
			{
				min=Mathf.Min(min,p.DistanceTo(v));
			}
			return	min*scale;
		}
	}

	BonusItem	CurrentActif_;
	public	BonusItem	CurrentActif{get{return	CurrentActif_;}set{
			CurrentActif_=value;
		}}
	public	BulletSprite	Get_LazyBulletSprite(IBulletWeaponScriptable bw)
	{
		// An out-of-range bulletsIndex or spriteindice throws an index exception.
		return	playersBulletMover[bw.bulletsIndex].bullets.s[bw.spriteindice];
	}

	public	BulletMoverDirection[]	playersBulletMover;

	public	List<InGameButton>	ingameButtons;

	public	bool	isOnButton{
		get{ 
			for (int i = 0; i < ingameButtons.Count; i++)
			{
				if (ingameButtons [i].isOnClick)
					return true;
			}
			return false;
		}
	}
	public	void	UpdateInGameBtn(){
		foreach (var item in ingameButtons) {
			item.InitPos ();
		}
	}
	public	bool	please_dont_shot;

	public	Collider[]	BladesColliders;
	/// <summary>
	/// Seeding with the same hash reproduces the same Random() sequence. r starts null, so Reset
	/// must run before Random.
	/// </summary>
	public 	void Reset(int hash)
	{
		r = new System.Random(hash);
	}
	public	float Random()
	{
		return (float)r.NextDouble();
	}
	public	Transform	backgroundsHolder;
	public	string[]	backgroundsPath;
	public string backgroundInfinitPath;
	BGParalaxShader bg_infinit;
	GameObject	_currentBackground;
	public	RectTransform canvas;
	System.Random r;
	/// <summary>
	/// Logs an error and stops when the saved world has no background path, even in infinite mode.
	/// It also stops when a background already exists, so only one is created per instance.
	/// bg_infinit is set only in infinite mode, which SetBgInfinitColor depends on. The instance is
	/// stretched to fill the holder, and lastBgDir is taken from the first alternate mesh's dec.y
	/// sign.
	/// </summary>
	public void InitBackgrounds()
	{
		if(Data.I.pref_lastWorld.val>=backgroundsPath.Length)
		{
			Debug.LogError("Background for the planet "+Data.I.pref_lastWorld.val+" doesn't exist!!!");
			return;
		}
		if(_currentBackground!=null)
		{
			return;
		}
		_currentBackground=Instantiate(Data.I.pref_lastMode.val==IngameMode.Infinite? ResLoader.I.Get<GameObject>(backgroundInfinitPath) : ResLoader.I.Get<GameObject>(backgroundsPath[Data.I.pref_lastWorld.val]));
        if (Data.I.pref_lastMode.val == IngameMode.Infinite) {
            bg_infinit = _currentBackground.GetComponentInChildren<BGParalaxShader>();
		}
        
		_currentBackground.transform.SetParent(backgroundsHolder);
		_currentBackground.transform.localScale=Vector3.one;
		_currentBackground.transform.localPosition=Vector3.zero;
		BG_Alternate[] alternates=_currentBackground.GetComponentsInChildren<BG_Alternate>();
		for (int i = 0; i < alternates.Length; i++) {
			alternates [i].canvas = canvas;
		}

		RectTransform	rt=_currentBackground.GetComponent<RectTransform>();
		rt.anchorMin=new	Vector2(0,0);
		rt.anchorMax=new	Vector2 (1, 1);
		rt.offsetMin=rt.offsetMax=Vector2.zero;
        BG_AlternateMesh[] alternateMeshes= _currentBackground.GetComponentsInChildren<BG_AlternateMesh>();
		if (alternateMeshes.Length > 0) {
			lastBgDir = (alternateMeshes [0]).dec.y>0;
		}

	}

	/// <summary>
	/// Picks a random hue with saturation and lightness between 0.5 and 1. This needs
	/// InitBackgrounds to have run in infinite mode.
	/// </summary>
	public void SetBgInfinitColor(){
		ColorHsl	col=new	ColorHsl(UnityEngine.Random.Range(0,360),UnityEngine.Random.Range(0.5f,1f),UnityEngine.Random.Range(0.5f,1f));
		bg_infinit.setColor (col.getRGBColor());
	}

	bool	lastBgDir;
	/// <summary>
	/// Each call flips between speeds -0.3 and 0.1 for every alternate mesh, starting from the
	/// direction recorded in InitBackgrounds.
	/// </summary>
	public	void	InvertBgSpeed()
	{
		var	alternateMeshes= _currentBackground.GetComponentsInChildren<BG_AlternateMesh>();

		for(int i=0;i<alternateMeshes.Length;i++)
		{
			alternateMeshes[i].ChangeSpeed(lastBgDir?-0.3f:0.1f,4);
		}
		lastBgDir=!lastBgDir;
	}
	bool alreadyStarted = false;
	/// <summary>
	/// Music restarts only on the first click after a start or GameEnd. A call without isFirstClick
	/// only reports whether the game has started.
	/// </summary>
	public	bool GameStart(bool isFirstClick=false)
	{

		if (isFirstClick && !alreadyStarted)
		{
			SoundLibrary.instance.RestartPlanetMusic();
			alreadyStarted = true;
		}

		return alreadyStarted;
	}

	/// <summary>
	/// Clearing alreadyStarted lets the next first click restart the music. levelEnded is static
	/// and cleared here for every user.
	/// </summary>
	public	void	GameEnd()
	{
		alreadyStarted=false;
		SoundLibrary.instance.PauseMusicTrack ();
		levelEnded = false;
	}
	public static	bool levelEnded;

}
