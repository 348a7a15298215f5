/*
 * Declares the pooled-resource contract, whose self-referencing constraint ties each resource to a
 * CPool of its own type, and a render board enum.
 */
using UnityEngine;

namespace CustomParticle {
	public interface IResource<T> where T : IResource<T> {
		bool used { get; set; }
		int poolIndex { get; }
		void InitResource(int poolIndex, CPool<T> pool);
		void Release();
	}

	public enum RenderBoard {
		Scaled,
		Unscaled,
		Screen01
	}
}
