/*
 * Renders a glow around highlighted content by blurring an offscreen highlight texture and
 * compositing it over the camera image.
 */
namespace ni.camera.effects;

using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class GlowPostEffect : BaseCameraEffect
{
    private RenderTexture m_highlightRT;
    private RenderTargetIdentifier m_rtID;
    private CommandBuffer m_renderBuffer;
    private Material m_highlightMaterial;

    public override void updateOnAwake()
    {
        base.updateOnAwake();
        m_highlightMaterial = new Material(Shader.Find("VellaLio/Other/highlightobject"));
        // The blur shader becomes the base material's shader, so it must be assigned before
        // material is first read in OnRenderImage.
        this.shader = Shader.Find("VellaLio/Blur/GaussianBlur");
        CreateBuffers();
    }

    public override void updateShader()
    {}

    public override void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        RenderHighlights();
        var temphighlighttex = RenderTexture.GetTemporary(Screen.width, Screen.height, 0);

        // The base material blurs the highlights into a temporary texture; pass 0 then combines it
        // with the unblurred highlights, and pass 1 composites that result over the source image.
        Graphics.Blit(m_highlightRT, temphighlighttex, this.material);
        m_highlightMaterial.SetTexture("_OccludeMap", m_highlightRT);
        Graphics.Blit(temphighlighttex, temphighlighttex, m_highlightMaterial, 0);

        m_highlightMaterial.SetTexture("_OccludeMap", temphighlighttex);
        Graphics.Blit(src, dst, m_highlightMaterial, 1);

        // The temporary texture is acquired and released within the same frame.
        RenderTexture.ReleaseTemporary(temphighlighttex);
    }

    private void CreateBuffers()
    {
        m_highlightRT = new RenderTexture(Screen.width, Screen.height, 0);
        m_rtID = new RenderTargetIdentifier(m_highlightRT);
        m_renderBuffer = new CommandBuffer();
    }

    private void RenderHighlights()
    {
        // Runs the command buffer against the offscreen texture, then clears the active texture so
        // later rendering does not draw into it.
        m_renderBuffer.SetRenderTarget(m_rtID);
        RenderTexture.active = m_highlightRT;
        Graphics.ExecuteCommandBuffer(m_renderBuffer);
        RenderTexture.active = null;
    }
}
