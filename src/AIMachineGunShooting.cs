using UnityEngine;
using System.Collections;

public class AIMachineGunShooting : AICombat
{
	// the time the AI waits before it begins shooting
	public float timeBeforeFirstShot = 0.3f;
	
	// how long is the shooting animation?
	public float shotDuration = 0.5f;
	
	// how long does the gun need to reload?
	public float reloadTime = 3.0f;
	
	// whats the time between two shots of the salvo?
	public float salvoIntervalTime = 0.1f;
	
	// how near do we need to be to shoot? <-- I know it already has been done, but we need this flag
	// to make sure this gun also functions if the AI changes its state at illogical times
	public float shootFromRange = 60.0f;
	
	// each time the gun shoots it will shoot shotsPerSalvo times
	public int shotsPerSalvo = 5;

	public GameObject shotQuad;
	
	// the quad to spawn impacted at the place the shot hit an object
	public GameObject impact;
	
	// are we still hitting?
	private bool hitting = false;
	
	//audio
	private ManagedClip snd_assrifle_fire;
	
	// our AIObject
	private AIObject ai;
	
	// our aiming component
    private AIAim aim;

    bool fakeEyesRunning=false;
	
	void Awake()
	{
		ai = GetComponent<AIObject>();
		aim = GetComponent<AIAim>();
		snd_assrifle_fire = ManagedAudio.GetClip("assriflefire1");
	}
	
	public override Coroutine StartFighting(Navigator target)
	{
		// Guards against starting a second Hitting coroutine while one runs.
		if(hitting) {
			return null;
		}
		
		hitting = true;
		ai.navigation.FocusOn(ai.currentTarget);
	 
		return StartCoroutine("Hitting");
	}

	public override Coroutine StopFighting()
	{
		if(ai.anim != null) {
			Utils.FadeOutAnimation(ai.anim, "attack", ai.props.GetFadeInTime("attack"));
		}
		
		hitting = false;
		ai.navigation.FocusOff();
		StopCoroutine("Hitting");

		return null;
	}
	
	private void Shoot()
	{
        Vector3 aim_tmp;
        Vector3 muzzlePos;
        Collider hitSuspect;
        
        if(aim.GetAim(out muzzlePos, out aim_tmp, out hitSuspect))
		{
            MachineGunTrail.Create(shotQuad, muzzlePos, aim_tmp);
			snd_assrifle_fire.PlayOnce(transform.position);
			SendMessage("OnShoot", null, SendMessageOptions.DontRequireReceiver);
			
			if(hitSuspect != null) {
				hitSuspect.SendMessage("MachineGunHit", aim_tmp, SendMessageOptions.DontRequireReceiver);
			}
        }
	}

    IEnumerator RunFakeEyes()
    {
        ai.navigation.FocusOff();
        fakeEyesRunning = true;
        ai.SwitchToFakeEyes();
        // Fake eyes stay in use until the real target eyes become active again, then focus is
        // restored if the unit still fights.
        while(!ai.realTargetEyes.isActive){
            yield return null;
        }
        ai.ReleaseFakeEyes();
        fakeEyesRunning = false;
        if(hitting) ai.navigation.FocusOn();
    }
	
	IEnumerator Hitting()
	{
		yield return new WaitForSeconds(timeBeforeFirstShot);
		
		while(true) {
            // The fakeEyesRunning flag keeps only one RunFakeEyes alive at a time.
            if(!ai.realTargetEyes.isActive && !fakeEyesRunning) StartCoroutine("RunFakeEyes");
            // The reload wait also comes before the first salvo, so the first shots fire after
            // timeBeforeFirstShot + reloadTime.
            yield return new WaitForSeconds(reloadTime);
            // Range is measured flat on the Y plane, so height differences do not count against
            // shootFromRange.
            while(Vector3.Distance(transform.position.FlattenY(), ai.currentTarget.transform.position.FlattenY()) > shootFromRange)
			{
				yield return null;
			}
			
			for(int i = 0; i < shotsPerSalvo; i++) {
                if(ai.anim != null) ai.anim.CrossFade("attack", ai.props.GetFadeInTime("attack"));
				Shoot();
				yield return new WaitForSeconds(salvoIntervalTime);
				// Each shot blends the attack animation out after salvoIntervalTime; with 5 shots
				// at 0.1 s a salvo lasts about 0.5 s.
				if(ai.anim != null) ai.anim.Blend("attack", 0f, ai.props.GetFadeInTime("attack"));
			}
		}
	}
}
