/*
 * UI variant of IDefaultRenderer, initialised from a DefaultRenderer, two textures and a
 * coordinate01 flag.
 */
using UnityEngine;

public interface IDefaultUiRenderer : IDefaultRenderer {
	void Init(DefaultRenderer p, Texture t, Texture at, bool coordinate01);
}
