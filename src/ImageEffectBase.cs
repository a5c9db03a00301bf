using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("")]
public class ImageEffectBase : MonoBehaviour
{

	/// Provides a shader property that is set in the inspector
	/// and a material instantiated from the shader
	public Shader shader;
	private Material m_Material;
	
	protected void Start ()
	{
		if (!SystemInfo.supportsImageEffects)
		{
			// Disable (not destroy) the image effect, so the user can decide to enable it later on
			enabled = false;
			return;
		}
		
		// Also disabled when no shader is assigned or the GPU cannot run it, so the material is
		// never built from it.
		if (!shader || !shader.isSupported)
			enabled = false;
	}
	
	protected Material material
	{
	get
	{
		if (m_Material == null)
		{
			m_Material = new Material(shader);
			m_Material.hideFlags = HideFlags.HideAndDontSave;
		}
		return m_Material;
	}
	}


	/// <summary>
	/// The material getter builds a new one on next use.
	/// </summary>
	protected void OnDisable()
	{
		if( m_Material )
			DestroyImmediate(m_Material);
	}
}
