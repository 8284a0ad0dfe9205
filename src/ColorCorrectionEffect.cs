/// <summary>
/// Applies a colour-ramp image effect: the camera's rendered frame is redrawn through the effect
/// material using the assigned ramp texture.
/// </summary>
[UnityEngine.ExecuteInEditMode, UnityEngine.AddComponentMenu("Image Effects/Color Adjustments/Color Correction (Ramp)")]
public class ColorCorrectionEffect : ImageEffectBase
{
    public UnityEngine.Texture textureRamp;

    // Called by camera to apply image effect
    void OnRenderImage(UnityEngine.RenderTexture source, UnityEngine.RenderTexture destination)
    {
        // The ramp is set again on every frame, so a texture swapped at runtime shows on the next
        // frame.
        material.SetTexture ("_RampTex", textureRamp);
        UnityEngine.Graphics.Blit (source, destination, material);
    }
}
