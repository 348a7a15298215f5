/*
 * Base quad renderer contract; its members match IParticleRenderer's one for one.
 */
using UnityEngine;

public interface IDefaultRenderer {
	void Fill(Vector2[] vertexQuad, DefaultRenderInfo renderInfo);
	void Clear();
	Texture texture { get; }
	void SetVerticesDirty();
}
