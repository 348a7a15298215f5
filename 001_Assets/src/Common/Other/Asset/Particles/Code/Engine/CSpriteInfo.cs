/*
 * Sprite, shader and layout settings for a particle, with a cached render buffer built from the
 * sprite against the given renderer infos.
 */
using UnityEngine;
using System;

namespace CustomParticle 
{
	[Serializable]
	public class CSpriteInfo 
	{
		#region FIELD	
		[Header("Logic")]public bool flipX;
		public bool flipY;
		public Sprite sprite;
		public Shader shader;

		[Header("Render (optionnal)")][SerializeField] private Vector2 _sizeRatio = Vector2.one;
		public Vector2 pivot = new Vector2(0.5f , 0.5f);

		public Color color = Color.white;

		/// <summary>
		/// Not serialized, so each loaded instance starts with a new buffer; GetRenderBuffer
		/// rebuilds it whenever the assigned sprite differs from the buffered one.
		/// </summary>
		[NonSerialized]private CRenderBuffer _buffer = new CRenderBuffer();
		#endregion

		#region PUBLIC METHOD
		public void Buffer (RendererInfos infos)
		{
			_buffer.BufferUvInfos(sprite , pivot , _sizeRatio , infos);				
		}

		public CRenderBuffer GetRenderBuffer(RendererInfos infos)
		{
			if (_buffer.sprite != sprite)
				Buffer(infos);

			return _buffer;
		}
		#endregion
	}
}
