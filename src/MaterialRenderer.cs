/*
 * Renders preview icons for material variants. Start gives each setting a render texture, assigns
 * a fresh copy of the editor's base material to the target and starts one Monitor per entry.
 * Monitor builds icons once, then again each time MaterialEditor.running goes true and back to
 * false. Generate applies each setting to the copy and renders the target's layer into its icon,
 * through a temporary texture and GlowEffect when one is present.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class MaterialRenderData {
    public Renderer target;
    public MaterialEditor editor;
    public Material mat;
}

public class MaterialRenderer : MonoBehaviour {
    public Renderer cleaner;

    public MaterialRenderData[] renders;
    public Vector2 textureSize;

    private GlowEffect glow;
    private RenderTexture temp;

    private void Start() {
        glow = GetComponent<GlowEffect>();
        if (glow != null) {
            // The temporary texture exists only when glow is present; it is the glow pass's
            // source.
            temp = new RenderTexture((int)textureSize.x, (int)textureSize.y, 0);
        }

        foreach (MaterialRenderData mrd in renders) {
            for (int i = 0; i < mrd.editor.materialSettings.Length; ++i) {
                // Icons take textureSize, with any fractions dropped by the int casts.
                mrd.editor.materialSettings[i].icon = new RenderTexture((int)textureSize.x, (int)textureSize.y, 0);
            }

            mrd.mat = new Material(mrd.editor.newMaterial);
            mrd.target.material = mrd.mat;
            StartCoroutine(Monitor(mrd));
        }
    }

    private void Generate(MaterialRenderData mrd) {
        // assumes new material already assigned
        mrd.mat.mainTexture = mrd.editor.newMaterial.mainTexture;
        mrd.mat.SetTexture("_BumpMap", mrd.editor.newMaterial.GetTexture("_BumpMap"));
        
        for (int i = 0; i < mrd.editor.materialSettings.Length; ++i) {
            camera.clearFlags = CameraClearFlags.Skybox;
            camera.cullingMask = Utils.GetLayer(mrd.target.gameObject.layer);

            // Settings are applied one after another to the same material copy, and each is
            // rendered before the next one overwrites it.
            mrd.editor.ApplyToSingleMaterial(mrd.editor.materialSettings[i], mrd.mat);

            if (glow == null) {
                camera.targetTexture = (RenderTexture)mrd.editor.materialSettings[i].icon;
            }
            else {
                camera.targetTexture = temp;
            }
            
            camera.Render();

            if (glow != null) {
                glow.AddGlow(temp, (RenderTexture)mrd.editor.materialSettings[i].icon);
            }

            // Second pass draws only the cleaner's layer over the same icon, clearing depth only so
            // the first pass stays.
            camera.clearFlags = CameraClearFlags.Depth;
            camera.targetTexture = (RenderTexture)mrd.editor.materialSettings[i].icon;
            camera.cullingMask = Utils.GetLayer(cleaner.gameObject.layer);

            camera.Render();
        }
    }

    /// <summary>
    /// Waiting for a rise and then a fall means icons are rebuilt once per run of the editor, after
    /// it ends, not every frame while it runs.
    /// </summary>
    private IEnumerator Monitor(MaterialRenderData mrd) {
        Generate(mrd);
        while (true) {
            while (MaterialEditor.running == false) {
                yield return null;
            }
            while (MaterialEditor.running == true) {
                yield return null;
            }
            Generate(mrd);
        }
    }
}
