/*
 * Mesh variant of IDefaultRenderer, initialised with a shader, a texture and an alpha texture.
 */
using UnityEngine;

public interface IDefaultMeshRenderer : IDefaultRenderer {
    void Init(Shader s, Texture t, Texture alphatex);
}
