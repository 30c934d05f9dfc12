/*
 * Base for image effects that blit the camera image through a material built lazily from shader on
 * first use. Subclasses hook updateOnAwake, run from Awake, and updateShader, run from onCreated;
 * OnRenderImage applies the material to each frame.
 */
namespace ni.camera.effects;

using ni.game.based;
using UnityEngine;

[ExecuteInEditMode]
public class BaseCameraEffect : BaseObject
{
    public Shader shader;
    protected Material _material;

    protected Material material
    {
        get
        {
            // The material is rebuilt from shader whenever the cached one is missing or destroyed,
            // so shader must be set before the first access.
            if (!_material)
            {
                _material = new Material(shader);
            }

            return _material;
        }
    }

    protected override void onCreated()
    {
        base.onCreated();
        this.updateShader();
    }

    protected override void onDestroyEvent()
    {
        base.onDestroyEvent();
        BaseObject.destroy(this.material, 0f);
    }

    public virtual void updateOnAwake()
    {}

    public virtual void updateShader()
    {}

    private void Awake()
    {
        updateOnAwake();
    }

    // Called by camera to apply image effect
    public virtual void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        Graphics.Blit(src, dst, material);
    }
}
