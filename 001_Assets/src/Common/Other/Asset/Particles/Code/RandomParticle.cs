/*
 * Plays named particle effects of two kinds from one scene component that is found on demand. One
 * kind is a timed set of random bursts, run frame by frame in a coroutine; the other is a
 * CParticle asset, handed straight to the particle engine. Awake builds both name lookups, so
 * playing or preloading by name only works after it has run. A name listed in both arrays plays
 * both effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class RandomParticle : MonoBehaviour 
{
	#region SINGLETON
	public static RandomParticle instance 
	{
		get 
		{
			if (_instance == null) 
				_instance = GameObject.FindObjectOfType<RandomParticle>();
			return _instance;
		}
	}

	private static RandomParticle _instance = null;
	#endregion

	#region FIELD
	[SerializeField] private CParticleData[] _cParticles;
	[SerializeField] private RandomParticleInfo[] _particles;
	private Dictionary<string , RandomParticleInfo> _map = new Dictionary<string, RandomParticleInfo>();
	private Dictionary<string , CustomParticle.CParticle> _mapCParticle = new Dictionary<string, CustomParticle.CParticle>();
	#endregion

	#region PUBLIC METHOD
	public void Preload (Particule p)
	{
		for (int i = 0; i < _particles.Length; i++)
			for (int j = 0; j < _particles[i].bursts.Length; j++)
				_particles[i].bursts[j].particles.Preload(p);

		for (int i = 0; i < _cParticles.Length; i++)
			_cParticles[i].Particle.Preload();
	}
	#endregion

	#region UNITY CALLBACK
	private void Awake ()
	{
		// Dictionary.Add throws on a duplicate key, so names must be unique within each array.
		for (int i = 0; i < _particles.Length; i++)
			_map.Add(_particles[i].name , _particles[i]);

		for (int i = 0; i < _cParticles.Length; i++)
			_mapCParticle.Add(_cParticles[i].Name , _cParticles[i].Particle);
	}

	public void Play (string name , Particule particule , Vector2 center , float radius)
	{
		if (_map.ContainsKey(name))
			Play(_map[name] , particule , center , radius);

		if (_mapCParticle.ContainsKey(name))
			Play(_mapCParticle[name] , center);
	}

	public void Preload (string name , Particule particule)
	{
		// This uses the indexer, so an unknown name throws, whereas Play ignores unknown names.
		_map[name].Preload(particule);
	}

	private void Play (RandomParticleInfo info , Particule particule , Vector2 center , float radius)
	{
		StartCoroutine(Actualize(info , particule , center , radius));
	}

	private void Play (CustomParticle.CParticle particle , Vector2 center)
	{
		CustomParticle.CParticleEngine.instance.Emit(particle , center , false);
	}
	#endregion

	#region CALLBACK
	private void OnDestroy ()
	{
		StopAllCoroutines();
	}

	#endregion

	#region COROUTINE	
	/// <summary>
	/// nt is the normalized elapsed time, and each burst (sorted by Init) fires once when nt passes
	/// its time. Example: duration 2 with bursts at 0.25 and 0.5; after 0.6 s nt is 0.3, so only
	/// the first has fired. A duration of 0 never enters the loop, so nothing fires.
	/// </summary>
	private IEnumerator Actualize (RandomParticleInfo info , Particule particule , Vector2 center , float radius)
	{
		info.Init();
		float timeLeft = info.duration;

		int burstIndex = 0;

		while (timeLeft > 0)
		{
			var dt = PapierAMusique.I(info.mode).deltaTime;

			timeLeft -= dt;
			float nt = 1 - timeLeft / info.duration;

			while (burstIndex < info.bursts.Length && info.bursts[burstIndex].time < nt)
			{
				if (!info.bursts[burstIndex].disable)
					info.bursts[burstIndex].Play(particule , center , radius);
				burstIndex++;
			}
		 	
		 	yield return null;
		}
	}
	#endregion

	#region NESTED CLASS
	[Serializable]
	private class CParticleData 
	{
		[SerializeField] public string Name;
		[SerializeField] public CustomParticle.CParticle Particle;
	}
	#endregion
}
