/*
 * Pairs a renderer with an integer index in one value.
 */
using UnityEngine;
 
internal struct RendererIndex {
    public Renderer renderer;
    public int index;
 
    public RendererIndex(Renderer r, int i) {
        renderer = r;
        index = i;
    }
}
