/*
 * Produces shot effects from textured triangles emitted by groups, each owning two halves of a
 * square built by AutoSet and remapped into one of the group's sprites. Init must run before any
 * emission: it caches sprite UVs and rebuilds each group's triangles, and the public Emit calls it
 * on demand, with OnDisable forcing a rebuild the next time. Emit then takes one of three paths: a
 * timed coroutine spreading emissions over timeEmission, an immediate emission from every enabled
 * group that can be throttled by lockedTime, or a queue that fires the first group once and the
 * second group repeatedly at preferedSpeed intervals.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;




/// <summary>
/// Produit un effet lors d'un tir, à partir de l'envoie de deux triangles avec chacun une animation de scale.
/// </summary>
public class EmitShootFX : ScriptableObject
{
    [Serializable]
    public class EmitersGroup
    {
        private EmitShootFX esFX;
        /// <summary>
        /// Rayon des triangles.
        /// </summary>
        public float rayon;

        /// <summary>
        /// Liste de sprites que le groupe prendra en random à chaque émission. Les triangles d'une émission seront sur le même sprite.
        /// </summary>
        public List<Sprite> sprites = new List<Sprite>();

        /// <summary>
        /// Nombre de particules émises à chaque émission
        /// </summary>
        public int numberParticles;

        /// <summary>
        /// Permet de désactiver le groupe.
        /// </summary>
        public bool disabled;


        /// <summary>
        /// Découpe de l'animation sur la coordonnée X.
        /// </summary>
        public AnimationCurve alpha = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        /// <summary>
        /// Découpe de l'animation sur la coordonnée Y, autrement dit son échelle
        /// </summary>
        public AnimationCurve scale = AnimationCurve.Linear(0f, 0f, 1f, 1f);


        
        public float preferedSpeed = 0;

        /// <summary>
        /// Per-sprite UV caches, indexed like sprites and filled by Init.
        /// </summary>
        private Vector4[] _outer;
        private Vector4[] _inner;
        private Vector2[] _spcenter;

        /// <summary>
        /// Both start at -1, so the first SwitchSprite always differs from the last choice and
        /// fills _trianglesForSprite.
        /// </summary>
        private int lastSpriteID = -1;
        private int currentSpriteID = -1;


        /// <summary>
        /// Les triangles ordinaires qui feront des quadrilatères (positions)
        /// </summary>
        private List<TrianglesParam> _triangles = new List<TrianglesParam>();

        /// <summary>
        /// Les triangles tronqués au sprite (UVs).
        /// </summary>
        private List<TrianglesParam> _trianglesForSprite = new List<TrianglesParam>();

        public Vector2 pivot = Vector2.zero;

        /// <summary>
        /// Appëlé une fois, lors de l'activation de l'effet (avant toutes émissions).
        /// </summary>
        public void Init(EmitShootFX _esFX)
        {
            esFX = _esFX;
             _triangles.Clear();
            currentSpriteID =lastSpriteID=  -1;

            _outer = new Vector4[sprites.Count]; 
            _inner = new Vector4[sprites.Count]; 
            _spcenter = new Vector2[sprites.Count];

            for (var i = 0; i < sprites.Count; i++)
            {
                var s = sprites[i];
                _outer[i] = UnityEngine.Sprites.DataUtility.GetOuterUV(s);
                _inner[i] = UnityEngine.Sprites.DataUtility.GetInnerUV(s);
                _spcenter[i] = Bullets.appuv(_inner[i], new Vector2(s.pivot.x / s.rect.width, s.pivot.y / s.rect.height));
            }
        }

        /// <summary>
        /// Déclare deux triangles vérifiant : éclair au centre (0.5,0.5) de rayon "rayon".
        /// </summary>
        public void AutoSet()
        {
            Particule p = null;
            _triangles.Clear();

            TrianglesParam tp = new TrianglesParam();
            TrianglesParam tp2 = new TrianglesParam();
            

            Color color = Color.white;

            float randomRotation = Mathf.PI * 0.25f;
            // Corners sit on a circle of radius rayon at 45, 135 and 225 degrees for the first
            // triangle and at 45, 225 and 315 degrees for the second, with UVs at the matching
            // corners of the unit square, so the pair forms a square split along its diagonal.
            tp.point1 = new Particule.PT(p, Vector2.one, rayon * new Vector2(Mathf.Cos(randomRotation), Mathf.Sin(randomRotation)), color);
            randomRotation = Mathf.PI * 0.75f;
            tp.point2 = new Particule.PT(p, new Vector2(0, 1), rayon * new Vector2(Mathf.Cos(randomRotation), Mathf.Sin(randomRotation)), color);
            randomRotation = Mathf.PI * 1.25f;
            tp.point3 = new Particule.PT(p, Vector2.zero, rayon * new Vector2(Mathf.Cos(randomRotation), Mathf.Sin(randomRotation)), color);

            randomRotation = Mathf.PI * 0.25f;
            tp2.point1 = new Particule.PT(p, Vector2.one, rayon * new Vector2(Mathf.Cos(randomRotation), Mathf.Sin(randomRotation)), color);
            randomRotation = Mathf.PI * 1.25f;
            tp2.point2 = new Particule.PT(p, Vector2.zero, rayon * new Vector2(Mathf.Cos(randomRotation), Mathf.Sin(randomRotation)), color);
            randomRotation = Mathf.PI * 1.75f;
            tp2.point3 = new Particule.PT(p, new Vector2(1, 0), rayon * new Vector2(Mathf.Cos(randomRotation), Mathf.Sin(randomRotation)), color);
           

            _triangles.Add(tp);
            _triangles.Add(tp2);
        }

        /// <summary>
        /// Change le sprite (non appelé à chaque émission).
        /// </summary>
        public void SwitchSprite(Color color)
        {
            if (sprites.Count == 0)
                return;

            currentSpriteID = UnityEngine.Random.Range(0, sprites.Count);

            

            // A repeat moves to the next sprite, so with two or more sprites the choice always
            // changes; with one sprite it stays 0, and after the first call the UV remap below is
            // skipped.
            if (currentSpriteID == lastSpriteID)
                currentSpriteID = (currentSpriteID + 1) % sprites.Count;


            

            // Colors go on the base triangles on every call; Emit copies them from there because
            // the remapped triangles keep the color they had at their last remap.
            for (int i = 0; i < _triangles.Count; i++)
            {
                _triangles[i].point1.color = color;
                _triangles[i].point2.color = color;
                _triangles[i].point3.color = color;
            }

            

            if (lastSpriteID != currentSpriteID)
            {
                lastSpriteID = currentSpriteID;
                if (_trianglesForSprite == null)
                    _trianglesForSprite = new List<TrianglesParam>();

                for (int i = 0; i < _triangles.Count; ++i)
                {
                    var _trsp = _triangles[i];

                    if (_trianglesForSprite.Count <= i) _trianglesForSprite.Add(new TrianglesParam());


                    _trianglesForSprite[i].point1 = _trsp.point1.appUV(_outer[currentSpriteID], _inner[currentSpriteID], _spcenter[currentSpriteID]);
                    _trianglesForSprite[i].point2 = _trsp.point2.appUV(_outer[currentSpriteID], _inner[currentSpriteID], _spcenter[currentSpriteID]);
                    _trianglesForSprite[i].point3 = _trsp.point3.appUV(_outer[currentSpriteID], _inner[currentSpriteID], _spcenter[currentSpriteID]);


                }
            }
            
        }

        /// <summary>
        /// Fonction appelé pas EmitShootFX.
        /// </summary>
        public float Emit(Particule p, UnityEngine.Vector2 center, float speed, Color color, float size, float f  = 1)
        {
            if (disabled)
                return 0;

            // SwitchSprite runs on every call, so the sprite can change with each emission. With
            // no sprites it returns early and _trianglesForSprite stays empty, so emitting any
            // particle then indexes out of range.
            SwitchSprite(color);

            // The fraction f scales the particle count, truncated: numberParticles 4 and f 0.6
            // give 2.
            int n = (int)(numberParticles * f);

            for (int j = 0; j < n; ++j)
            {


                Vector2 fwv = Vector2.zero;
                Vector2 nfwv = Vector2.zero;
                int fir = 0;
                int nf = 0;


                for (int t = 0; t < _triangles.Count; t++)
                {

                    var _trsp = _trianglesForSprite[t];

                    var a = _trsp.point1.move(p, -(pivot) * (rayon));
                    var b = _trsp.point2.move(p, -(pivot) * rayon);
                    var c = _trsp.point3.move(p, -(pivot) * rayon);

                    a.color = _triangles[t].point1.color;
                    b.color = _triangles[t].point2.color;
                    c.color = _triangles[t].point3.color;


                    var id = p.AddBullet(
                        alpha, scale, size, null, sprites[currentSpriteID],
                        center, a, b, c, fwv, nfwv, fir, nf, speed,0);

                }
            }

            // Returns the share of an emission actually produced, n / numberParticles, which is 2
            // / 4 = 0.5 in the example above, so EmitC asks for the leftover 0.1 on later frames.
            // With numberParticles or f at zero this is 0/0, which is NaN.
            return ((float) f * n / (numberParticles*f));
        }
    }

    [Serializable]
    public class TrianglesParam
    {
        public Particule.PT point1;
        public Particule.PT point2;
        public Particule.PT point3;
    }

    public enum ParticlesMode { BasedOnSpeed, FixedTime}
    public ParticlesMode mode;

    public int emissionsPerSeconds = 1;
    public bool timedEmission;
    public float timeEmission;
    public AnimationCurve repartition = AnimationCurve.Linear(0, 1, 1, 1);

    private bool inited;
    public List<EmitersGroup> emitersGroup = new List<EmitersGroup>();

    public bool isShoot;
    private bool canPlay;
    public float lockedTime = 0.1f;
    /// <summary>
    /// float.MinValue lets the first throttled emission pass, since MinValue plus lockedTime still
    /// rounds to MinValue.
    /// </summary>
    private float _lastEmitTime = float.MinValue;

    void OnDisable()
    {
        // Clearing the flag makes the next Init rebuild every group.
        inited = false;
    }


    public void preload(Particule p , bool forceInit)
    {
        Init(p, forceInit);
       for(int i =0; i < emitersGroup.Count;i++)
            p.LoadRendererFor(emitersGroup[i].sprites);

    }


    /// <summary>
    /// Initialise sur demande, ou à chaque appel si forceInit est true.
    /// </summary>
    public void Init(Particule p, bool forceInit)
    {
        if (!inited || forceInit)
        {
            for (int i = 0; i < emitersGroup.Count; i++)
            {
                // Init comes before AutoSet because Init clears the triangle list that AutoSet
                // fills.
                emitersGroup[i].Init(this);
                emitersGroup[i].AutoSet();
            }
            

            // Resetting the last emit time lets the next throttled emission play right away.
            _lastEmitTime = float.MinValue;
            inited = true;
        }
    }


    /// <summary>
    ///  point d'entree public: émet du FX.
    /// </summary>
    public void Emit(Particule p, Vector2 center, float speed, Color color, float size)
    {
        Init(p, false);

        // timedEmission takes precedence over mode; the coroutine runs on the Particule component.
        if (timedEmission)
            p.StartCoroutine(EmitC(p, center, speed, color, size));
        else if (mode == ParticlesMode.BasedOnSpeed)
        {

            if (isShoot)
            {
                // The throttle uses the freezable music clock: with lockedTime 0.1 and the last
                // emission at 2.00, a call at 2.05 is dropped, while one at 2.11 plays and becomes
                // the new reference.
                float time = PapierAMusique.I(PapierAMusique.Mode.Freezable).time;
                canPlay = (_lastEmitTime + lockedTime) < time;
                if (!canPlay)
                    return;

                _lastEmitTime = time;
            }

            for (int i = 0; i < emitersGroup.Count; i++)
            {
                if (!emitersGroup[i].disabled)
                    emitersGroup[i].Emit(p, center, speed, color, size);
            }
        }

        else
        {


            // The queue starts only when no group is disabled.
            canPlay = true;

            foreach (var eGroup in emitersGroup)
            {
                if (eGroup.disabled)
                    canPlay = false;
            }

            if(canPlay)
            p.StartCoroutine(EmitQueue(p, center, speed, color, size));
        }
        
    }

    private IEnumerator EmitQueue(Particule p, Vector2 center, float totalSpeed, Color color, float size)
    {
        // Needs at least two groups. Group 0's preferedSpeed is the first delay and group 1's is
        // the later step: totalSpeed 1.1 with 0.3 and 0.2 gives round(0.8/0.2) = 4 repeats,
        // emitting at 0, 0.3, 0.5, 0.7 and 0.9 seconds.
        int nbDivisions = Mathf.RoundToInt(((totalSpeed - emitersGroup[0].preferedSpeed) / emitersGroup[1].preferedSpeed));
        float lastDelay = emitersGroup[0].preferedSpeed;
        emitersGroup[0].Emit(p, center, 1 / lastDelay, color,  size);
        
        for (int i = 0; i < nbDivisions; i++)
        {
            yield return new WaitForSeconds(lastDelay);
            emitersGroup[1].Emit(p, center, 1 / lastDelay, color,  size);
            // lastDelay changes only after the emission, so the first group-1 emission still gets
            // a speed of 1 divided by group 0's delay.
            lastDelay = emitersGroup[1].preferedSpeed;
        }
    }

    private IEnumerator EmitC(Particule p, Vector2 center, float speed, Color color,  float size)
    {
        float wantedEmissions = 0; 
        float[] emissions = new float[emitersGroup.Count];
        float startTime = p.time;
        while (p.time - startTime < timeEmission)
        {
            // wantedEmissions counts emissions as a fractional total, weighted each frame by the
            // repartition curve at the elapsed time.
            wantedEmissions += p.deltatime * repartition.Evaluate(p.time-startTime) *emissionsPerSeconds;
            for (int i = 0; i < emitersGroup.Count; i++)
            {
                if (wantedEmissions != emissions[i])
                {
                    // Each group asks for its own shortfall and records what it actually produced,
                    // so truncated remainders are asked for again on later frames; a disabled
                    // group adds 0 and emits nothing.
                    emissions[i] += emitersGroup[i].disabled ? 0 : emitersGroup[i].Emit(p, center, speed, color, size, wantedEmissions - emissions[i]);
                }

            }
            // Yielding a plain value makes the coroutine wait one frame.
            yield return 1;
        } 
            
    }
}
