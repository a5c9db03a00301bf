/*
 * Shows a muzzle flash for 0.1 seconds per OnShoot, starting one frame after the call and
 * restarting any flash already in progress.
 */
using UnityEngine;
using System.Collections;

public class MuzzleFlash : MonoBehaviour {

	// Use this for initialization
	public Light muzzleFlashLight;
	public Renderer muzzleFlash;
	Color matCol;
	
	bool flashing = true;
	
	void Start () 
	{
		matCol = muzzleFlash.material.color;
		SetFlash(false);
	}
	
	void SetFlash(bool on)
	{
		flashing = on;

		if(muzzleFlashLight != null)
			muzzleFlashLight.enabled = on;
		muzzleFlash.enabled = on;

		
		if(on)
		{
			muzzleFlash.material.color = matCol;	
		}
		else
		{
			// Transparent black hides the material as well as the renderer; the colour read in
			// Start is restored when shown.
			muzzleFlash.material.color = new Color(0, 0, 0, 0);	
		}
	}
	
	public void OnShoot()
	{
		if(flashing)
		{
			StopCoroutine("Flash");	
		}
		
		StartCoroutine("Flash");
	}
	
	
	IEnumerator Flash()
	{
		SetFlash(false);
		yield return null;
		
		SetFlash(true);
		yield return new WaitForSeconds(0.1f);
		
		SetFlash(false);
		
	}
	
}
