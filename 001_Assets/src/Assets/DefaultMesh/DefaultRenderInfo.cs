using UnityEngine;
using System;

using CustomParticle;

[System.Serializable]
public class DefaultRenderInfo : CResource<DefaultRenderInfo>
{
    #region public

    /// <summary>
    /// Render buffer
    /// </summary>
    public CRenderBuffer renderBuffer;

    /// <summary>
    /// The color of the particle
    /// </summary>
    public Color32 color;

    #endregion


    #region functions

    /// <summary>
    /// Init the particle
    /// </summary>
    /// <param name="renderBuffer">Render buffer</param>
    /// <param name="color">color</param>
    public void Init(
        CRenderBuffer renderBuffer,
        Color32 color)
    {
        this.renderBuffer = renderBuffer;
        this.color = color;
    }
    /// <summary>
    /// Drops the buffer reference when the instance returns to its pool. A reused instance needs
    /// Init again before it is filled.
    /// </summary>
    protected override void OnRelease()
    {
        base.OnRelease();
        this.renderBuffer = null;
    }
    #endregion
}
