/*
 * Converts a readable texture's pixels to HSLA once, then recolours them: ShiftHue and
 * CreateTexture write edited colours into a pixel buffer that ToRGB uploads into a separate output
 * texture, leaving the input texture untouched. An optional mask excludes pixels whose red channel
 * is below one half from recolouring and from the averages, which also skip zero-saturation
 * pixels.
 */
using UnityEngine;
using System.Collections;
 
public partial class HSLTexture
{
    Color[] inputPixels;
    Color[] mask;
 
    Color[] outputPixels;
    Texture2D input;
    Texture2D output;
    HSLAColor[] hslaImage;
 
    /// <summary>
    /// Reads the pixels of tex, which must be readable. The output starts as a copy of them, in a
    /// new texture of the same size.
    /// </summary>
    public HSLTexture(Texture2D tex) {
        input = tex;
        inputPixels = tex.GetPixels();
        outputPixels = (Color[])inputPixels.Clone();
        // ARGB32 whatever the source format, with mipmaps only when the source has more than one
        // level.
        output = new Texture2D(tex.width, tex.height, TextureFormat.ARGB32, tex.mipmapCount > 1);
        hslaImage = new HSLAColor[inputPixels.Length];
 
        for (int i=0; i < inputPixels.Length; i++) {
            hslaImage[i] = new HSLAColor(inputPixels[i]);
        }
    }
 
    /// <summary>
    /// True means masked; without a mask nothing is masked.
    /// </summary>
    private bool GetMask(int i) {
        if(mask == null) { return false; }
 
        return mask[i].r < 0.5f;
    }
 
    public void ShiftHue(float amount)
    {
        for (int i=0; i< input.width * input.height; i++) {
            HSLAColor hslaPixel = hslaImage[i];
            hslaPixel.hue += amount;
            outputPixels[i] = hslaPixel.ToRGB();
        }
    }
 
    /// <summary>
    /// In pass i, an unmasked pixel takes the given hue and lightness once its pattern alpha
    /// exceeds 1 - i/iterations: with 4 iterations the thresholds are 1, 0.75, 0.5 and 0.25, so
    /// high-alpha pattern pixels change first and alpha at or below 0.25 never does. Each pass
    /// yields, so passes run one per frame as a coroutine; pattern must cover every pixel.
    /// </summary>
    public IEnumerator CreateTexture(float hueAmount, float litAmount, Color[] pattern, int iterations) {
        if (pattern == null) { yield break; }
 
        for(int i=0; i < iterations; i++) {
            for(int j=0; j < hslaImage.Length; j++) {
                HSLAColor hslaPixel = hslaImage[j];
 
                if (!GetMask(j)) {
                    if (pattern[j].a > 1f - ((1f/iterations) * i)) {
                        hslaPixel.hue = hueAmount;
                        hslaPixel.lightness = litAmount;
                    }
                }
 
                outputPixels[j] = hslaPixel.ToRGB();
            }
 
            // Measured before hslaImage is rebuilt, then turned into the gap to litAmount: with
            // litAmount 0.6 and an average of 0.45, every pixel, masked or not, gains 0.15
            // lightness.
            float average = CalculateAverageLightness();
            average = litAmount - average;
 
            for(int j=0; j < hslaImage.Length; j++) {
                hslaImage[j] = new HSLAColor(outputPixels[j]);
                hslaImage[j].lightness += average;
 
                outputPixels[j] = hslaImage[j].ToRGB();
            }
 
            yield return null;
        }
    }
 
    /// <summary>
    /// Edits become visible only here; each call uploads the buffer and returns the same texture
    /// object.
    /// </summary>
    public Texture2D ToRGB() {
        output.SetPixels(outputPixels);
        output.Apply();
        return output;
    }
 
    public void SetMask(Texture2D m) {
        // m must be readable and have the input's pixel count, since the mask is indexed by pixel.
        mask = m.GetPixels();
    }
 
    public float CalculateAverageHue() {
        float hues = 0f;
        int numPixels = 0;
 
        for (int i=0; i < hslaImage.Length; i++) {
            if (hslaImage[i].saturation > 0f && !GetMask(i)) {
                hues += hslaImage[i].hue;
                numPixels++;
            }
        }
 
        if (numPixels > 0) {
            return hues / numPixels;
        } else {
            return 0f;
        }
    }
 
    public float CalculateAverageSaturation() {
        float saturation = 0f;
        int numPixels = 0;
 
        for (int i = 0; i < hslaImage.Length; i++) {
            if (hslaImage[i].saturation > 0f && !GetMask(i)) {
                saturation += hslaImage[i].saturation;
                numPixels++;
            }
        }
 
        if (numPixels > 0) {
            return saturation / numPixels;
        }
        else {
            return 0f;
        }
    }
 
    /// <summary>
    /// Like the hue and saturation averages, over the saturated, unmasked pixels only.
    /// </summary>
    public float CalculateAverageLightness() {
        float lightness = 0f;
        int numPixels = 0;
 
        for (int i = 0; i < hslaImage.Length; i++) {
            if (hslaImage[i].saturation > 0f && !GetMask(i)) {
                lightness += hslaImage[i].lightness;
                numPixels++;
            }
        }
 
        if (numPixels > 0) {
            return lightness / numPixels;
        }
        else {
            return 0f;
        }
    }
 
    public float CalculateMaxLuminance() {
        float luminance = 0f;
 
        for (int i = 0; i < hslaImage.Length; i++) {
            if (hslaImage[i].saturation > 0f && !GetMask(i)) {
                luminance = Mathf.Max(hslaImage[i].lightness, luminance);
            }
        }
 
        // Zero when no pixel qualifies, because the maximum starts from zero.
        return luminance;
    }
}
