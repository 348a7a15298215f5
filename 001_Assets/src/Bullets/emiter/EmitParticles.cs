/*
 * Describes particle effects made of sprite-textured triangles and pushes them into a Particule
 * system through AddBullet. Each ParticulePartGroup emits n particles, and every enabled part in
 * it adds one triangle per particle, sharing that particle's random motion and rotation values.
 * Sprite UVs are cached per part by Preload, and Emit recomputes any cache still at zero, so
 * emission also works without preloading. Explosion splits a sprite quad into smaller triangles by
 * repeatedly cutting the largest one and launches each piece outward from its centroid, while
 * Blend builds a curve averaging two curves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



#pragma warning disable 0649

public class EmitParticles : ScriptableObject
{
    public float speed = 1;

    [Serializable]
    public class ParticulePart
    {
        /// <summary>
        /// Cached sprite UV data, filled by Preload or lazily by Emit; it is not serialised, so it
        /// starts at zero after loading.
        /// </summary>
        [NonSerialized]
        public Vector4 outer;
        [NonSerialized]
        public Vector4 inner;
        [NonSerialized]
        public Vector2 center;


        public bool disabled;
        public Sprite s;
        public Particule.PT pt1;
        public Particule.PT pt2;
        public Particule.PT pt3;
        public Vector2 pivot;
    }

    [Serializable]
    public class ParticulePartGroup
    {
        public ParticulePart[] parts;
        public bool disabled;
        public int n;
        public float RandomRotationSpeed;
        public float RandomRotationSpeed2;
        public float RandomderivateRayon;
        public float Randomderivate2Rayon;
        public float Randomderivate2Rayon_factor;
        public AnimationCurve alpha;
        public AnimationCurve scale;
        public Vector2 gravity;
        public bool IsRandom = true;

        public void Preload()
        {
            for (int i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                if (part.disabled) continue ;

                part.outer = UnityEngine.Sprites.DataUtility.GetOuterUV(part.s);
                part.inner = UnityEngine.Sprites.DataUtility.GetInnerUV(part.s);
                // The center maps the sprite pivot, normalised by the sprite rect size, into the
                // inner UV rectangle.
                part.center = Bullets.appuv(part.inner, new Vector2(part.s.pivot.x / part.s.rect.width, part.s.pivot.y / part.s.rect.height));
                
            }
        }



        public void Emit(Particule p, UnityEngine.Vector2 center, bool debug, float speed, float particleScale = 1 , AnimationCurve globalScale = null, float startLifeTime = 0)
        {

            for (int j = 0; j < n; ++j)
            {
                // Both motion vectors are computed once per particle and shared by all its parts,
                // so the parts move together.
                var r = Particule.ParticuleData.randomPtprime(RandomderivateRayon, 0, Mathf.PI * 2);
                // The second vector combines its own random offset, a multiple of the first vector
                // and the constant gravity.
                var r2 = Particule.ParticuleData.randomPtprime(Randomderivate2Rayon, 0, Mathf.PI * 2) 
                    + (Randomderivate2Rayon_factor * r)
                    + gravity;

                float rot1, rot2;
                // With IsRandom off, the two rotation speed values are used directly instead of as
                // range bounds.
                if (IsRandom)
                {
                    rot1 = UnityEngine.Random.Range(-RandomRotationSpeed, RandomRotationSpeed);
                    rot2 = UnityEngine.Random.Range(-RandomRotationSpeed2, RandomRotationSpeed2);
                }
                else
                {
                    rot1 = RandomRotationSpeed;
                    rot2 = RandomRotationSpeed2;
                }


                if (debug) Debug.Log("inject particule");

                int j2;
                for (j2 = 0; j2 < parts.Length; ++j2)
                {
                    var part = parts[j2];
                    if (part.disabled) continue;

                    // A cache still equal to zero is recomputed here, which covers parts that
                    // Preload never reached.
                    if (part.outer == Vector4.zero) part.outer = UnityEngine.Sprites.DataUtility.GetOuterUV(part.s);
                    if (part.inner == Vector4.zero) part.inner = UnityEngine.Sprites.DataUtility.GetInnerUV(part.s);

                    if (part.center == Vector2.zero)
                        part.center = Bullets.appuv(part.inner, new Vector2(part.s.pivot.x / part.s.rect.width, part.s.pivot.y / part.s.rect.height));

                    // Each point is converted into the sprite's UVs and shifted by the pivot
                    // scaled by its own radius; the particle scale is applied afterwards.
                    var a = part.pt1.appUV(part.outer, part.inner, part.center).move(p, -part.pivot * part.pt1.__rayon);
                    var b = part.pt2.appUV(part.outer, part.inner, part.center).move(p, -part.pivot * part.pt2.__rayon);
                    var c = part.pt3.appUV(part.outer, part.inner, part.center).move(p, -part.pivot * part.pt3.__rayon);

                    a.__rayon *= particleScale;
                    b.__rayon *= particleScale;
                    c.__rayon *= particleScale;

                    p.AddBullet(
                        alpha, scale, 1, globalScale,
                        part.s,
                        center,
                        a, b, c,
                        r, r2, rot1, rot2,
                        speed,
                        startLifeTime);
                }
            }
        }

    }




    public ParticulePartGroup[] emitersGRP;
    [Header("découpage")]
    public float RandomRotationSpeed;
    public float RandomRotationSpeed2;
    public AnimationCurve alpha;
    public AnimationCurve scale;
    public bool debug;

    public void Preload(Particule p)
    {
        foreach (var e in emitersGRP)
        {
            e.Preload();
        }

        // Renderers are loaded for the sprite of every part, whether the part or its group is
        // disabled or not.
        for (int igrp = 0; igrp < emitersGRP.Length; igrp++)
            for (int ip = 0; ip < emitersGRP[igrp].parts.Length; ip++)
            {
                p.LoadRendererFor(emitersGRP[igrp].parts[ip].s);
            }
        
    }

    public void ScaledEmit(Particule p, UnityEngine.Vector2 center, float scaleTime, float scale, AnimationCurve globalScale = null, float lifeTime = 0)
    {

        foreach (var egroup in emitersGRP)
        {
            if (!egroup.disabled)
                egroup.Emit(p, center, debug, speed * scaleTime,scale,globalScale, lifeTime);
        }
        
    }

    public void Emit(Particule p, UnityEngine.Vector2 center)
    {
        ScaledEmit(p,center,1,1,null,0);
    }


    /// <summary>
    /// Triangle used by Explosion; the constructor reorders its corners so that edge a (pt1 to pt2)
    /// is the longest and b is at least c.
    /// </summary>
    struct Tri
    {

        public Particule.PT pt1, pt2, pt3;

        public Tri(Particule.PT pt1_, Particule.PT pt2_, Particule.PT pt3_)
        {
            pt1 = pt1_;
            pt2 = pt2_;
            pt3 = pt3_;

            // Each rotation shifts the edges so that the new a is the old b, the new b is the old
            // c and the new c is the old a, so at most two passes bring the longest edge to a.
            while (a < b || a < c)
            {
                var tmp = pt1;
                pt1 = pt2;
                pt2 = pt3;
                pt3 = tmp;
            }

            // Swapping pt1 and pt2 keeps a but exchanges b and c, giving a >= b >= c.
            if (b < c)
            {
                var tmp = pt1;
                pt1 = pt2;
                pt2 = tmp;
            }
        }

        public UnityEngine.Vector2 center
        {
            get
            {
                return (pt1.pt + pt2.pt + pt3.pt) / 3;
            }
        }

        public float a { get { return (pt1.pt - pt2.pt).magnitude; } }
        public float b { get { return (pt2.pt - pt3.pt).magnitude; } }
        public float c { get { return (pt3.pt - pt1.pt).magnitude; } }

        public float size
        {
            get
            {
                var psize = (a + b + c) / 2;
                // Heron's formula: for sides 3, 4 and 5 the half perimeter is 6 and the area is
                // sqrt(6*3*2*1) = 6.
                return Mathf.Sqrt(psize * (psize - a) * (psize - b) * (psize - c));
            }
        }
    }

    private static void Cut(List<Tri> trs)
    {

        var tri = trs[0];
        float size = tri.size;
        for (int i = 1; i < trs.Count; i++)
        {
            float nsize = trs[i].size;
            if (size < nsize)
            {
                size = nsize;
                tri = trs[i];
            }
        }

        // Tri is a struct, so Remove takes out the first entry equal in value to the chosen
        // triangle.
        trs.Remove(tri);

        var alpha = UnityEngine.Random.Range(0.1f, 0.9f);
        // Splits the longest edge at a random point between 10% and 90% of its length; both halves
        // keep pt3, so each call adds one triangle to the list.
        var middle = (tri.pt1 * alpha + tri.pt2 * (1 - alpha)) ;

        trs.Add(new Tri(middle, tri.pt1, tri.pt3));
        trs.Add(new Tri(middle, tri.pt2, tri.pt3));
    }
    public void Explosion(Particule p, Sprite s,BulletSprite.SprRenderInfo infos, Vector2 gcenter, float gscale = 0.1f,int ndecoupes = 5)
    {
        if (Maths.invalid(gcenter))
            throw new Exception("Particule.invalid(" + gcenter + ")");
        if (Maths.invalid(gscale))
            throw new Exception("Particule.invalid(" + gscale + ")");

        var pts = new Particule.PT[4];

        
        for (int i = 0; i < 4; ++i)
        {
            pts[i] = new Particule.PT(p, infos.uvs[i], Color.white, infos.angulars[i], infos.dists[i] * gscale);
        }

        var trs = new List<Tri>();
        // The four corners form a quad split along the 0-2 diagonal; with the default five cuts
        // the explosion ends with seven pieces.
        trs.Add(new Tri(pts[0], pts[1], pts[2]));
        trs.Add(new Tri(pts[0], pts[2], pts[3]));

        for (int i = 0; i < ndecoupes; i++ )
            Cut(trs);

        for (var i = 0; i < trs.Count; ++i)
        {
            Vector2 center = trs[i].center;
            if (Maths.invalid(center))
                throw new Exception("Particule.invalid(" + center + ")");


            // Points are made relative to the centroid, and the centroid itself gives the first
            // motion vector; the second points the same way with length sqrt(|center|), for
            // example 2 for a piece whose centroid is 4 away.
            p.AddBullet(alpha, scale, 1, null, s, center + gcenter,
                trs[i].pt1.move(-center), trs[i].pt2.move(-center), trs[i].pt3.move(-center),
                center, center.normalized*  Mathf.Sqrt(center.magnitude),
                UnityEngine.Random.Range(-RandomRotationSpeed, RandomRotationSpeed),
                UnityEngine.Random.Range(-RandomRotationSpeed2, RandomRotationSpeed2),speed, 0);


        }
    }

    public static AnimationCurve Blend(AnimationCurve a, AnimationCurve b, int sampling = 15, float weight = 0.1f)
    {
        Keyframe[] keys = new Keyframe[sampling];

        var keysa = a.keys;
        var keysb = b.keys;

        float oldtime = keysa[keysa.Length - 1].time - keysa[0].time;
        float newtime = keysb[keysb.Length - 1].time - keysb[0].time;

        // fnewat and fnewta map a's first and last key times linearly onto b's, so the two curves
        // are compared over their whole spans.
        float fnewta = keysb[0].time - newtime / oldtime * keysa[0].time;
        float fnewat = newtime / oldtime;

        // Samples start at time 0 and step by span/(sampling+1); with sampling 15 and a span of
        // 1.6, keys fall at 0, 0.1, ... 1.4. Each curve needs at least one key, since its last key
        // is read by index.
        float dt = oldtime / (sampling + 1);

        for (int i = 0; i < keys.Length; i++)
        {

            float curAT = dt * i;

            float e1 = a.Evaluate(curAT);
            float e2 = b.Evaluate(fnewat * curAT + fnewta);

            float f = (e1 + e2) / 2;

            keys[i] = new Keyframe(curAT, f);
        }

        var n = new AnimationCurve(keys);
        for (int i = 0; i < keys.Length; ++i)
        {
            n.SmoothTangents(i, weight);
        }

        return n;


    }
}
