/*
 * Top-level particle asset: it names the renderer to use and holds the root emitter, the
 * PapierAMusique mode and a time scale.
 */
using UnityEngine;

namespace CustomParticle
{
	public class CParticle : ScriptableObject
	{
		#region FIELD
		[SerializeField] private Data _data;
		#endregion

		#region ACCESSOR
		public string rendererName {get {return _data.rendererName;}}
		public float timeScale {get {return _data.timeScale;}}
		public PapierAMusique.Mode mode {get {return _data.mode;}}
		public CEmitter node {get {return _data.node;}}
		#endregion

		#region PUBLIC METHOD
		/// <summary>
		/// Looks up the renderer infos by name through the engine, then buffers sprite data for the
		/// whole emitter tree.
		/// </summary>
		public void Preload ()
		{
			var info = CParticleEngine.instance.GetRenderInfos(rendererName);
			node.Preload(info);
		}
		#endregion

		#region NESTED CLASS
		[System.Serializable]
		public class Data 
		{
			public string rendererName ;
			public CEmitter node;
			public PapierAMusique.Mode mode;
			public float timeScale = 1;
		}
		#endregion
	}
}
