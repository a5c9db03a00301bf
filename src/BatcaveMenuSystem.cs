using UnityEngine;
using System.Collections;

/// <summary>
/// This is the new face of the old Batcave object.  This will take the previous stuff and split it up.
/// I'm not totally sure how I want to distribute this code, but I want a sort of "man in the middle"
/// object that sort of controls the transition between different scenes.  I don't want to just have
/// batcave meshes being visible when we don't need them, you know?  This object should be doing that
/// for us.  Ideally, we'd like to have our own service call "loadAdditive()" when we want to bring
/// their name up or down and have that be the total end of our work.  Then, this object can do all
/// the necessary setting up, tearing down, etc.
/// 
/// In addition, this is also where the new-style GUI, previously "batcave.js", will be defined (7/29/09).
/// </summary>
public class BatcaveMenuSystem : MonoBehaviour {

	/* Screen animations, attached to the camera */
	public    Animation      anim;

	/* List of the initial menu-systems-that-spawn-others */
	public    BatcaveArea    trainingArea;
	public    BatcaveArea    computerArea;
	public    BatcaveArea    customizeArea;

	public    Transform      cameraNode;
    public    Transform      targetNode;
    public    SoundCollection sounds;
	

	/* The camera control of the main camera, fetched the first time it is needed. */
    
    protected CameraControl   cameraControl;
												  

    public CameraControl CameraControl {
		get {
            // This is fetched lazily because Camera.main does a tag search on every access. A
            // destroyed component compares equal to null in Unity, which triggers a fresh lookup.
            if (cameraControl == null) {
                cameraControl = Camera.main.GetComponent<CameraControl>();
            }
            return cameraControl;
		}
	}


	/* The current screen we're viewing, used to setting which camera is active as well as
	 * determining scene switches. */
	public    enum           Screen { Start, Computer, Customize, Training, None };
	protected Screen         screen                 = Screen.Start;


	/* A cached version of each camera animation, set up at Start() time. */
	protected    CameraAnimation[]    cameraAnimations;
	/// <summary>
	/// The order of these values matters: each is cast to an index into cameraAnimations as filled
	/// in Start(), so StartToComputer is 0 and CustomizeToComputer is 7.
	/// </summary>
	public  enum CameraAnim {StartToComputer, StartToCustomize, StartToTraining, ComputerToCustomize, 
							 ComputerToStart, CustomizeToStart, TrainingToStart, CustomizeToComputer,
		                     None};



	/* The last area that we've highlighted for the purpose of zooming in on it, as
	 * well as changing the color scheme. */
	protected    BatcaveArea    highlightedArea        = null;

	/* Objects that are told when we move to another scene */
	public    GameObject[]     listeners;

	/* The current subscene */
	protected BatcaveSubscene  subsceneObject        = null;

	/* Menu system for the batcave */
	public    float            fadeInTime             = 0.3f;
	public    float            mainMusicFadeTime      = 0.4f;
	protected bool             firstRun               = true;

	/* Whether the first frame of gui has occured */
	protected bool             _GUIEnabled            = false;

	/* Whether the camera is moving or not */
	protected bool             cameraMoving           = false;


	/* Gets a camera animation given a screen gotoing from and a screen to */
	private CameraAnim GetCameraAnimForScreens(Screen from, Screen to) {

        // Pairs not listed here, including a screen to itself and Training to anything but Start,
        // give None.
        switch (from) {
            case Screen.Start:
                switch (to) {
                    case Screen.Training: return CameraAnim.StartToTraining;
                    case Screen.Computer: return CameraAnim.StartToComputer;
                    case Screen.Customize: return CameraAnim.StartToCustomize;
                }
                break;
            case Screen.Training:
                if (to == Screen.Start)
                    return CameraAnim.TrainingToStart;
                break;
            case Screen.Computer:
                switch (to) {
                    case Screen.Start: return CameraAnim.ComputerToStart;
                    case Screen.Customize: return CameraAnim.ComputerToCustomize;
                }
                break;
            case Screen.Customize:
                switch (to) {
                    case Screen.Start: return CameraAnim.CustomizeToStart;
                    case Screen.Computer: return CameraAnim.CustomizeToComputer;
                }
                break;
        }
		return CameraAnim.None;

	}


	/* Loads a subscene additively; yields null each frame until the level can be loaded. */
	IEnumerator LoadScene(string s) {
        // This is false until the level's streamed data is available, so the additive load is
        // polled once per frame until then.
        while (!Application.CanStreamedLevelBeLoaded(s)) {
            yield return null;
        }
        Application.LoadLevelAdditive(s);
	}



	/* Returns the subscene file of a specific screen based on the screen and area order,
	 * which allows for customization in the batcave editor. */
	string FindScreenSubsceneFile(Screen s) {

        // The first match wins, in the order training, customize, computer. An empty file name is
        // skipped, so the caller falls back to the subscene object.
        if (trainingArea.screen == s && trainingArea.subsceneIndex == (int)BatcaveArea.SubsceneIndex.OnMe &&
            trainingArea.subsceneFile.Length > 0) {
            return trainingArea.subsceneFile;
        }
        if (customizeArea.screen == s && customizeArea.subsceneIndex == (int)BatcaveArea.SubsceneIndex.OnMe &&
            customizeArea.subsceneFile.Length > 0) {
            return customizeArea.subsceneFile;
        }
        if (computerArea.screen == s && computerArea.subsceneIndex == (int)BatcaveArea.SubsceneIndex.OnMe &&
            computerArea.subsceneFile.Length > 0) {
            return computerArea.subsceneFile;
        }
		return null;
	}

	/* Returns the subscene object of a specific screen based on the screen and area order,
	 * which allows for customization in the batcave editor. */
	BatcaveSubscene FindScreenSubsceneObject(Screen s) {

        // This ignores subsceneIndex. It may return null, in which case SetSceneData does nothing
        // and no subscene gets GUI or Update calls.
        if (trainingArea.screen == s) {
            return trainingArea.subsceneObject;
        }
        if (customizeArea.screen == s) {
            return customizeArea.subsceneObject;
        }
        if (computerArea.screen == s) {
            return computerArea.subsceneObject;
        }
		return null;
	}


	/* Waits for a subscene to stop handling itself and pass its control back to this
	 * menu system, at which point we will then be able to transition to a new screen, a
	 * method that will be called in the middle of here. */
	IEnumerator WaitForSubsceneReturn() {
		while (subsceneObject != null) {
			// The subscene asks for a move by setting TargetScreen. The loop then breaks, because
			// the GotoScreen it starts launches its own waiter.
			if (subsceneObject.TargetScreen != Screen.None) {
    			string newSubsceneFile = FindScreenSubsceneFile(subsceneObject.TargetScreen);
				if (newSubsceneFile != null) {
					StartCoroutine(GotoScreen(subsceneObject.TargetScreen, 
						                      GetCameraAnimForScreens(screen, subsceneObject.TargetScreen),
					                          newSubsceneFile));
				}
				else {
					StartCoroutine(GotoScreen(subsceneObject.TargetScreen, 
						                      GetCameraAnimForScreens(screen, subsceneObject.TargetScreen),
					                          FindScreenSubsceneObject(subsceneObject.TargetScreen)));
				}
				break;
			}
			yield return null;
		}
	}

	/* Goto an area clicked by the user */
	IEnumerator GotoArea(BatcaveArea area) {

		if (area.unfocusOnMove) {
			area.Unfocus();
		}

        string targetSubsceneFile = FindScreenSubsceneFile(area.screen);



		/* If no subscene file was found, let's search to see if a subscene object can be found instead */
		if (targetSubsceneFile != null) {
			yield return StartCoroutine(GotoScreen(area.screen, 
		                                           GetCameraAnimForScreens(screen, area.screen),
		                                           area.subsceneFile));
		}
		else {
			yield return StartCoroutine(GotoScreen(area.screen, 
		                                           GetCameraAnimForScreens(screen, area.screen),
		                                           FindScreenSubsceneObject(area.screen)));
		}
	}



	/* Goes to screen using a subscene file */
	IEnumerator GotoScreen(Screen s, CameraAnim a, string subscene) {

        foreach (GameObject listener in listeners) {
			// SendMessage by default logs an error if a listener has no MovingToScene method.
			listener.SendMessage("MovingToScene", subscene);

		}

		cameraMoving = true;

		/* Set the screen to the new one */
		Screen lastScreen = screen;
		// This is set before the move, so OnGUI stops running the Start screen's highlight and
		// click handling at once.
		screen = s;

		/* First, destroy the current subscene */
		Destroy(GameObject.FindGameObjectWithTag("BatcaveSubscene"));
		if (subsceneObject != null) {
			// This stops the old subscene responding while the camera moves. Its Focused flag is
			// only cleared after the move, in UnsetSceneData.
			subsceneObject.AcceptInput = false;
		}

		/* Do camera animation; a pair of screens with none switches in place, a frame later, so
		 * the old subscene is gone before the new one is searched for */
		sounds.Play("moveCamera");
		if (a != CameraAnim.None)
			yield return StartCoroutine(cameraAnimations[(int)a].PlayAndWait(anim));
		else
			yield return null;

		/* Unset data on the last scene */
		UnsetSceneData(subsceneObject);

		/* After the camera animation is finished, load the new subscene */
		yield return StartCoroutine(SetSubsceneFromFile(subscene));

		/* Set scene data */
		SetSceneData(subsceneObject, lastScreen);
		cameraMoving = false;

		/* Wait for the subscene to finish and finally return */
		StartCoroutine(WaitForSubsceneReturn());
	}

	/* Goes to a screen using a subscene object instead of a filename */
	IEnumerator GotoScreen(Screen s, CameraAnim a, BatcaveSubscene subscene) {

        foreach (GameObject listener in listeners) {
			listener.SendMessage("MovingToScene", "dunno");
		}
		cameraMoving = true;

		/* Set the screen to the new one */
		Screen lastScreen = screen;
		screen = s;

		/* First, destroy the current subscene */
		GameObject.Destroy(GameObject.FindGameObjectWithTag("BatcaveSubscene"));
		if (subsceneObject != null) {
			subsceneObject.AcceptInput = false;
		}

		/* Do camera animation; a pair of screens with none switches in place */
		sounds.Play("moveCamera");
		if (a != CameraAnim.None)
			yield return StartCoroutine(cameraAnimations[(int)a].PlayAndWait(anim));

		/* Unset data on the last scene */
		UnsetSceneData(subsceneObject);

		/* After the camera movement is complete, set the subscene */
		subsceneObject = subscene;

		/* Setup data on the new subscene */
		SetSceneData(subsceneObject, lastScreen);
		cameraMoving = false;


		/* Wait for the subscene to finish and finally return */
		StartCoroutine(WaitForSubsceneReturn());
	}


	/* Unsets subscene data */
	void UnsetSceneData(BatcaveSubscene scene) {

		/* If null, do nothing */
		if (scene == null) {
			return;
		}

		scene.Focused     = false;
		scene.AcceptInput = false;
	}

	/* Sets subscene data */
	void SetSceneData(BatcaveSubscene scene, Screen lastScreen) {

		/* If null, do nothing */
		if (scene == null) {
			return;
		}

		scene.Reset();
		scene.HandleSelf  = false;
		scene.LastScreen  = lastScreen;
		scene.Focused     = true;
		scene.AcceptInput = true;
        scene.MenuSystem  = this;   
	}


    IEnumerator SetSubsceneFromFile(string s) {

		if (s != null) {
        	s = s.Trim();

        	/* Load the new subscene */
        	if (s.Length > 0) {
        	    Coroutines.Run(LoadScene(s));
        	}
		}

		/* Wait until the subscene object is loaded */
        GameObject subsceneRoot;
        // With a null or blank name nothing is loaded, and this waits until some object tagged
        // BatcaveSubscene exists.
        while ((subsceneRoot = GameObject.FindWithTag("BatcaveSubscene")) == null) {
            yield return null;
        }

        subsceneObject = subsceneRoot.GetComponentInChildren<BatcaveSubscene>();
	}

	void OnGUIStart() {

        // This holds the area under the mouse on this pass, not the previous one. Training is
        // checked first, so it wins where rectangles overlap.
        BatcaveArea newHighlight = null;

		if (!cameraMoving) {
            if (AreaHighlighted(trainingArea)) {
                newHighlight = trainingArea;
    		}
    		else if (AreaHighlighted(computerArea)) {
                newHighlight  = computerArea;
            }
    		else if (AreaHighlighted(customizeArea)) {
                newHighlight = customizeArea;
    		}
		}
		
        /* If our highlighted area changed, raise the events */
        if (newHighlight != highlightedArea) {
            if (highlightedArea != null) {
                highlightedArea.Unfocus();
            }
            if (newHighlight != null) {
                // This suppresses the mouse-over sound when the pointer already rests on an area
                // on the first GUI pass after enabling.
                if (!firstRun) {
                    sounds.Play("mouseOverArea");
                }
                newHighlight.Focus();
            }
            highlightedArea = newHighlight;
        }

		/* Somewhere, we need to check for clicks being on an area so we can move
		 * there, regardless of what that zone is doing. */
		if (!cameraMoving && highlightedArea != null && Input.GetButton("Fire1")) {
			// This also ends the running WaitForSubsceneReturn, so a subscene request cannot start
			// a second transition.
			StopAllCoroutines();
			// GotoScreen sets cameraMoving before its first yield. So the further OnGUI passes in
			// the same frame, while Fire1 is still held, do not start this again.
			StartCoroutine(GotoArea(highlightedArea));

		}

		firstRun = false;
	}

	void OnGUIComputer() {

	}

	void OnGUICustomize() {

	}

	void OnGUITraining() {

	}

	void UpdateStart() {

	}


	void UpdateComputer() {

	}

	void UpdateCustomize() {

	}

	void UpdateTraining() {

	}


	void OnGUI() {

		/* If the GUI isn't enabled, we don't do any drawing */
		if (!_GUIEnabled) {
			return;
		}

		switch (screen) {
			case Screen.Start:      OnGUIStart();      break;
			case Screen.Computer:   OnGUIComputer();   break;
			case Screen.Customize:  OnGUICustomize();  break;
			case Screen.Training:   OnGUITraining();   break;
		}

		if (subsceneObject != null) {
			// This is called after the screen GUI, so the subscene's immediate-mode controls draw
			// on top.
			subsceneObject.DoGUI();
		}


	}

	void Update() {

		switch (screen) {
			case Screen.Start:      UpdateStart();      break;
			case Screen.Computer:   UpdateComputer();   break;
			case Screen.Customize:  UpdateCustomize();  break;
			case Screen.Training:   UpdateTraining();   break;
		}

		if (subsceneObject != null) {
			subsceneObject.DoUpdate();
		}



	}

	/* Whether or not an area has been highlighted */
	bool AreaHighlighted(BatcaveArea area) {
		// Event.current is only set while OnGUI runs, so this must only be called from the OnGUI
		// path.
		return area.element2D.rect.Contains(Event.current.mousePosition);
	}
	
	/* Coroutine to shut things down and close the batcave */
	public IEnumerator Shutdown() {
		sounds.StopLooping("mainMusic", mainMusicFadeTime);
		// A caller that yields on this coroutine resumes once the music fade is complete.
		yield return new WaitForSeconds(mainMusicFadeTime);
	}

    // Use this for initialization
    void Start() {

        /* Set up our camera animations, all true values denote that the
		 * animation should be played in reverse. */
		cameraAnimations    = new CameraAnimation[8];
		// Each index must match its CameraAnim value. The second four reuse the first four clips
		// played in reverse, so ComputerToStart (4) is from_start_to_computer backwards.
		cameraAnimations[0] = new CameraAnimation("from_start_to_computer", false);
		cameraAnimations[1] = new CameraAnimation("from_start_to_customize", false);
		cameraAnimations[2] = new CameraAnimation("from_start_to_training", false);
		cameraAnimations[3] = new CameraAnimation("from_computer_to_customize", false);
		cameraAnimations[4] = new CameraAnimation("from_start_to_computer", true);
		cameraAnimations[5] = new CameraAnimation("from_start_to_customize", true);
		cameraAnimations[6] = new CameraAnimation("from_start_to_training", true);
		cameraAnimations[7] = new CameraAnimation("from_computer_to_customize", true);

		/* Set up all our subscenes */
		trainingArea.Init();
		computerArea.Init();
		customizeArea.Init();

		/* If one of our subscenes is a standalone subscene, we should unfocus
		 * it so it isn't handling input. */
		if (trainingArea.subsceneIndex == (int)BatcaveArea.SubsceneIndex.Standalone &&
			trainingArea.subsceneObject != null) {
			// Standalone subscenes are kept from handling input until SetSceneData focuses them.
			trainingArea.subsceneObject.Focused = false;
		}
		if (computerArea.subsceneIndex == (int)BatcaveArea.SubsceneIndex.Standalone &&
			computerArea.subsceneObject != null) {
			computerArea.subsceneObject.Focused = false;
		}
		if (customizeArea.subsceneIndex == (int)BatcaveArea.SubsceneIndex.Standalone &&
			customizeArea.subsceneObject != null) {
			customizeArea.subsceneObject.Focused = false;
		}

		/* Fade our music in */
		sounds.PlayLooping("mainMusic", mainMusicFadeTime);
	}

	IEnumerator EnableAfterImpl(float enableTime) {
		yield return new WaitForSeconds(enableTime);
		_GUIEnabled = true;
	}

	public void EnableAfter(float enableTime) {
		// The string form of StartCoroutine allows one argument and lets this be stopped by name.
		StartCoroutine("EnableAfterImpl", enableTime);
	}

    void OnDrawGizmos() {
        if (cameraNode != null && targetNode != null) {
            Gizmos.DrawLine(cameraNode.position, targetNode.position);
        }
    }
}
