/*
 * Plays named groups of particle bursts for bosses. Awake indexes the groups by name, and Preload
 * must then be called for a group before its ticks emit. Preload stores the Particule and the
 * BG-mode time source that the group's throttle needs. OnTick forwards to the named group, which
 * emits at most once per frequency seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BossParticles : MonoBehaviour {

	private static BossParticles _i;
	public BossParticleGroup[] bossParticlesGroup;
	private Dictionary<string, BossParticleGroup> _map = new Dictionary<string, BossParticleGroup>();

	[Serializable]
	public class BossParticleGroup {
		public string name;
		public float frequency = .25f;
		public BossParticle[] bossParticle;

		private PapierAMusique pam;
		private float countTime;
		private Particule p;

		/// <summary>
		/// Emits only if frequency seconds of BG time have passed since the last emission; with
		/// frequency .25, ticks every frame yield four bursts a second. Offsets and sizes scale
		/// with size.
		/// </summary>
		public void PlayParticle(Vector2 center, float size) {
			if (pam.time > countTime + frequency) {
				for (int i = 0; i < bossParticle.Length; i++) {
					Vector2 position = new Vector2(center.x + bossParticle[i].position.x * size, center.y + bossParticle[i].position.y * size);
					bossParticle[i].particle.ScaledEmit(p, position, 1f, size * bossParticle[i].size);
				}
				countTime = pam.time;
			}
		}

		public void Preload(Particule _p) {
			pam = PapierAMusique.I(PapierAMusique.Mode.BG);
			p = _p;
			for (int i = 0; i < bossParticle.Length; i++) {
				bossParticle[i].particle.Preload(p);
			}
		}
	}

	[Serializable]
	public class BossParticle {
		public EmitParticles particle;
		public Vector2 position;
		public float size;
	}

	/// <summary>
	/// Finds the instance in the scene on first use and caches it.
	/// </summary>
	public static BossParticles I {
		get {
			if (_i == null) {
				_i = FindObjectOfType<BossParticles>();
			}
			return _i;
		}
	}

	void Awake() {	
		for (int i = 0; i < bossParticlesGroup.Length; i++) {
			// Dictionary.Add throws on a duplicate group name.
			_map.Add(bossParticlesGroup[i].name, bossParticlesGroup[i]);
		}
	}

	/// <summary>
	/// Unknown names are ignored here, while Preload logs an error for them.
	/// </summary>
	public void OnTick(string pName, Vector2 center, float size) {
		if (_map.ContainsKey(pName)) {
			_map[pName].PlayParticle(center, size);
		}
	}

	public void Preload(string pName, Particule p) {
		if (_map.ContainsKey(pName)) {
			_map[pName].Preload(p);
		}
		else {
			Debug.LogError("Boss Particles \"" + pName + "\" doesn't exist");
		}
	}

	void Update() {
	}
}
