/*
 * Swaps materials on every renderer under a target object using CustomizeMenu.materialMap. Any
 * shared material whose name equals an entry's materialToModify gets that entry's materialToUse
 * properties copied in. If the result has a _Cube property, the given cubemap is set on it.
 * ReplaceMats finds all matches first and applies them afterwards, and Start runs it on the object
 * tagged "BatcaveBatbotCustom".
 */
using UnityEngine;
using System.Collections.Generic;

public class BatbotMaterialReplacement : MonoBehaviour
{
    public Cubemap useMap;

    /// <summary>
    /// One pending replacement: a renderer, the slot index in its materials array, the source
    /// material and the cubemap to apply.
    /// </summary>
    internal struct ReplacementIndex 
    {
        public Renderer renderer;
        public int index;
        public Material material;
        public Cubemap cm;

        public ReplacementIndex(Renderer r, int i, Material m, Cubemap c)
        {
            renderer = r; index = i; material = m; cm = c;
        }
        public void Copy()
        {
            // A null materialToUse leaves the slot as it is.
            if (material != null)
            {
                // Reading renderer.materials gives this renderer its own material instances, so
                // the edit never touches the shared asset other objects use.
                renderer.materials[index].CopyPropertiesFromMaterial(material);

                if (renderer.materials[index].HasProperty("_Cube"))
                {
                    renderer.materials[index].SetTexture("_Cube", cm);
                }
            }
        }

    }

    static GameObject player;

    public static void ReplaceMats(GameObject target, Cubemap useMap)
    {
        var toReplace = new List<ReplacementIndex>();

        var rs = target.GetComponentsInChildren<Renderer>();

        // Matching is by exact name. If several map entries name the same material, each one is
        // queued, and the last one copied wins.
        foreach (Renderer r in rs)
            for (int j = 0; j < r.sharedMaterials.Length; j++)
                foreach (MaterialMap m in CustomizeMenu.materialMap)
                    if (m.materialToModify == r.sharedMaterials[j].name)
                        toReplace.Add(new ReplacementIndex(r, j, m.materialToUse, useMap));

        
        foreach (var rim in toReplace)
            rim.Copy();
        
    }
    
        
    void Start()
    {
        player = GameObject.FindWithTag("BatcaveBatbotCustom");

        ReplaceMats(player, useMap);
    }
}
