/*
 * One node of a particle emitter tree, stored as an asset: Data holds its particle settings, and
 * data.targets holds its child emitters. Emit and Preload handle their own node first and then
 * recurse into each child, so calling them on the root reaches every descendant.
 */
using System;
using UnityEngine;

namespace CustomParticle 
{
	public class CEmitter : ScriptableObject
	{
		#region FIELD
		public Data data;
		#endregion

		#region ACCESSOR
		public bool hasRender {get {return data.spriteInfo.sprite != null;} }
		#endregion

		#region PUBLIC METHOD
		public void Emit ()
		{
			for (int i = 0; i < data.targets.Length; i++)
				data.targets[i].Emit();
		}

		/// <summary>
		/// Clears the state's local transform and sets its origin to the starting transform, plus
		/// overrideStart when one is given.
		/// </summary>
		public void Engine_InitState (CParticleState state , CTransform overrideStart = null)
		{
			state.local.local.Reset();
			state.local.origin.Copy(data.startingTransform);
			if (overrideStart != null)
				state.local.origin.Add(overrideStart);
		}

		public void Preload (RendererInfos infos)
		{
			data.spriteInfo.Buffer(infos);
			for (int i = 0; i < data.targets.Length; i++)
				data.targets[i].Preload(infos);
		}
		#endregion
		[Serializable]
		public class Data 
		{
			[Header("Particle Settings")]public bool useLifeTime;
			public float lifeTime = 1;

			public CSpriteInfo spriteInfo;

			[Header("Kinematic")]public bool useKinematicBody;
			public bool faceDirection = false;

			public CKinematicBody startingBody ;
			
			[Header("Transform")]public CTransform startingTransform;
			public bool inheritScale    = true;
			public bool inheritRotation = true;
			public bool ignoreParent = false;
			public bool overrideCoordinateSystem = false;

			[Header("Anims")] public CAnimList anims;

			[Header("Children")]public CBurst burst;
			public CEmitter[] targets;
		}
	}
}
