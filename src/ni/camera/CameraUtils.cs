/*
 * Fits orthographic cameras to screens between 4:3 and 21:9, optionally stretching the projection
 * matrix outside that range. It also sets, clears or flips culling-mask bits per layer and reads
 * or writes a saturation effect on the main camera. Screen corners are converted into main-camera
 * world points. Those points feed fixed-limit getters and window clamping that keep content inside
 * the visible area.
 */
namespace ni.camera;

using AppGlobals;
using App.Collections;
using App.Math;
using EditorPanels;
using UnityEngine;

public static class CameraUtils
{
    public static readonly float ASPECT_4_BY_3 = 4f / 3f;
    public static readonly float ASPECT_16_BY_9 = 16f / 9f;
    public static readonly float ASPECT_21_BY_9 = 21f / 9f;

    ///<param name="halfHeight">Height of camera</param>
    public static void adjustBetween_21x9_And_4x3(Camera camera, float halfHeight)
    {
        var aspect = CameraUtils.getAspect();
        // Narrower than 4:3: the size grows by 4/3 divided by aspect so the visible width matches
        // 4:3; at aspect 1.25 with halfHeight 5, the size becomes about 5.33.
        if (aspect < ASPECT_4_BY_3)
        {
            camera.orthographicSize = halfHeight * CameraUtils.ASPECT_4_BY_3 / aspect;
            if (GameSettings.CameraStretch())
            {
                // Stretching scales the vertical projection term by the same factor, so the
                // visible height returns to halfHeight at the cost of non-uniform scaling.
                CameraUtils.stretch(camera, CameraUtils.ASPECT_4_BY_3 / aspect, 1);
            }
        }
        else
        {
            camera.orthographicSize = halfHeight;
            if (GameSettings.CameraStretch())
            {
                if (aspect > CameraUtils.ASPECT_21_BY_9)
                {
                    // Wider than 21:9: scaling the horizontal term by aspect over 21/9 limits the
                    // visible width to what 21:9 shows; at aspect 2.5 the factor is about 1.07.
                    CameraUtils.stretch(camera, 1, aspect / CameraUtils.ASPECT_21_BY_9);
                }
                else
                {
                    // Within the range, a factor of 1 on both axes just restores the default
                    // projection and clears any earlier stretch.
                    CameraUtils.stretch(camera, 1, 1);
                }
            }
        }
    }

    public static float getAspect()
    {
        return (float)Screen.width / (float)Screen.height;
    }

    private static void stretch(Camera camera, float height, float width)
    {
        // Resetting first makes the factors apply to the default matrix, so repeated calls do not
        // compound; m11 is the vertical scale and m00 the horizontal.
        camera.ResetProjectionMatrix();
        Matrix4x4 projectionMatrix = camera.projectionMatrix;
        projectionMatrix.m11 *= height;
        projectionMatrix.m00 *= width;
        camera.projectionMatrix = projectionMatrix;
    }

    public static float getMainCameraSaturation()
    {
        // Adds the effect to the main camera if it is absent; the y component of HslaAdjust holds
        // saturation.
        var shader = TransformUtils.GetOrAddComponent<HsbaEffect>(Globals.MainCamera().gameObject);
        return shader.HslaAdjust.y;
    }

    public static void setMainCameraSaturation(float saturation)
    {
        var shader = TransformUtils.GetOrAddComponent<HsbaEffect>(Globals.MainCamera().gameObject);
        // Overwrites the whole vector, setting the other three components to 0, 0 and 1, then
        // pushes the values to the shader.
        shader.HslaAdjust = new Vector4(0, saturation, 0, 1f);
        shader.updateShader();
    }

    public static void includeLayer(Camera camera, string layerName)
    {
        CameraUtils.includeLayer(camera, LayerMask.NameToLayer(layerName));
    }

    public static void includeLayer(Camera camera, int layer)
    {
        // Set the specified layer to true using a bit mask.
        camera.cullingMask = camera.cullingMask | (1 << layer);
    }

    public static void excludeLayer(Camera camera, string layerName)
    {
        CameraUtils.excludeLayer(camera, LayerMask.NameToLayer(layerName));
    }

    public static void excludeLayer(Camera camera, int layer)
    {
        // Set the specified layer to false using a bit mask.
        camera.cullingMask = camera.cullingMask & ~(1 << layer);
    }

    public static void toggleLayer(Camera camera, string layerName)
    {
        CameraUtils.toggleLayer(camera, LayerMask.NameToLayer(layerName));
    }

    public static void toggleLayer(Camera camera, int layer)
    {
        // Toggle the specified layer using a bit mask.
        camera.cullingMask = camera.cullingMask ^ (1 << layer);
    }

    public static Vector3 getLeftTopPoint()
    {
        return Globals.MainCamera().ScreenToWorldPoint(new Vector3(0, Screen.height));
    }

    public static Vector3 getLeftBottomPoint()
    {
        return Globals.MainCamera().ScreenToWorldPoint(new Vector3(0, 0));
    }

    public static Vector3 getRightTopPoint()
    {
        return Globals.MainCamera().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
    }

    public static float getMinX16x9()
    {
        // The ±9.6 and ±5.4 limits span a 16:9 region and ±12.8 a 21:9 region of the same height;
        // each getter returns the tighter of that limit and the visible edge.
        return Mathf.Max(getLeftBottomPoint().x, -9.6f);
    }

    public static float getMaxX16x9()
    {
        return Mathf.Min(getRightTopPoint().x, 9.6f);
    }

    public static float getMinX21x9()
    {
        return Mathf.Max(getLeftBottomPoint().x, -12.8f);
    }

    public static float getMaxX21x9()
    {
        return Mathf.Min(getRightTopPoint().x, 12.8f);
    }

    public static float getMaxY()
    {
        return Mathf.Min(getRightTopPoint().y, 5.4f);
    }

    public static float getMinY()
    {
        return Mathf.Max(getLeftBottomPoint().y, -5.4f);
    }

    public static float getClampedX(float centerX, float windowWidth)
    {
        // Keeps a window of the given width on screen: with visible x from -10 to 10 and width 4,
        // a center of 9.5 becomes 8; when the window is wider than the view, the later Max wins
        // and aligns its left edge.
        float num = Mathf.Min(centerX, CameraUtils.getRightTopPoint().x - windowWidth / 2f);
        num = Mathf.Max(num, CameraUtils.getLeftTopPoint().x + windowWidth / 2f);
        return num;
    }

    public static float getClampedY(float centerY, float windowHeight)
    {
        float num = Mathf.Min(centerY, CameraUtils.getRightTopPoint().y - windowHeight / 2f);
        num = Mathf.Max(num, CameraUtils.getLeftBottomPoint().y + windowHeight / 2f);
        return num;
    }

    public static Bounds getViewportBounds(Camera camera, Vector3 screenPosition1, Vector3 screenPosition2)
    {
        // Screen points are converted with the main camera, while depth comes from the given
        // camera's clip planes; Min and Max let the two corners arrive in either order.
        var v1 = Globals.MainCamera().ScreenToViewportPoint(screenPosition1);
        var v2 = Globals.MainCamera().ScreenToViewportPoint(screenPosition2);
        var min = Vector3.Min(v1, v2);
        var max = Vector3.Max(v1, v2);
        min.z = camera.nearClipPlane;
        max.z = camera.farClipPlane;
        var bounds = new Bounds();
        bounds.SetMinMax(min, max);
        return bounds;
    }
}
