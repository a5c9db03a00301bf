using UnityEngine;
using System.Collections;

/// <summary>
/// The normal-map twin of HSLTexture: blends a pattern's normal map into a material's own, leaving
/// masked pixels as they are. A normal's x, y and z are stored in red, green and blue, 0..1 for
/// -1..1.
/// </summary>
public class BumpTexture
{
    /// <summary>
    /// Pixel arrays are indexed in parallel, so all must match the texture's pixel count.
    /// </summary>
    Color[] inputPixels;
    Color[] mask;
 
    Color[] outputPixels;
    Texture2D output;
 
    /// <summary>
    /// Reads the pixels of tex, which must be readable. The output starts as a copy of them, in a
    /// new texture of the same size.
    /// </summary>
    public BumpTexture(Texture2D tex) {
        inputPixels = tex.GetPixels();
        outputPixels = (Color[])inputPixels.Clone();
        output = new Texture2D(tex.width, tex.height, TextureFormat.ARGB32, tex.mipmapCount > 1);
    }
 
    /// <summary>
    /// The same mask as HSLTexture's: red below 0.5 marks a pixel as masked.
    /// </summary>
    private bool GetMask(int i) {
        if(mask == null) { return false; }
 
        return mask[i].r < 0.5f;
    }
 
    public void SetMask(Texture2D m) {
        mask = m.GetPixels();
    }
 
    /// <summary>
    /// Pass i moves every unmasked pixel (i+1)/iterations of the way from the base normal to the
    /// base normal bent by the pattern's, so the last pass ends on the full blend. One pass runs
    /// per frame; a null pattern or zero iterations leaves the output as it was.
    /// </summary>
    public IEnumerator BlendWith(Color[] pattern, int iterations) {
        if (pattern == null) { yield break; }
 
        for(int i=0; i < iterations; i++) {
            float amount = (i + 1f) / iterations;
 
            for(int j=0; j < inputPixels.Length; j++) {
                if (!GetMask(j)) {
                    Vector3 baseNormal = Decode(inputPixels[j]);
                    Vector3 patternNormal = Decode(pattern[j]);
                    // The x and y slopes add up and the z parts multiply, so a flat pattern
                    // normal (0,0,1) leaves the base normal as it is.
                    Vector3 blended = new Vector3(baseNormal.x + patternNormal.x, baseNormal.y + patternNormal.y, baseNormal.z * patternNormal.z).normalized;
 
                    outputPixels[j] = Encode(Vector3.Lerp(baseNormal, blended, amount).normalized, inputPixels[j].a);
                }
            }
 
            yield return null;
        }
    }
 
    /// <summary>
    /// SetPixels needs outputPixels to match the output texture's size, and Apply uploads the
    /// result.
    /// </summary>
    public Texture2D ToRGB() {
        output.SetPixels(outputPixels);
        output.Apply();
        return output;
    }
 
    static Vector3 Decode(Color c) {
        return new Vector3(c.r * 2f - 1f, c.g * 2f - 1f, c.b * 2f - 1f);
    }
 
    static Color Encode(Vector3 n, float alpha) {
        return new Color(n.x * 0.5f + 0.5f, n.y * 0.5f + 0.5f, n.z * 0.5f + 0.5f, alpha);
    }
}
