/*
 * Declares the renderer contract that custom particles fill with quads.
 */
using UnityEngine;

namespace CustomParticle {
	public interface IParticleRenderer {
		void Fill(Vector2[] vertexQuad, DefaultRenderInfo renderInfo);
		void Clear();
		Texture texture { get; }
		void SetVerticesDirty();
	}
}
