using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The camera compositor and its scripts, the batcave fly-throughs, the anaglyph and LOD cameras,
// occlusion, batching, the editor-time builders, ragdoll takeover, animation settings, IK and the
// small utilities, through the game's own classes.
public class CamerasTests : HostTest
{
	// Takes the messages the scripts send: SwitchControls' StartMoving, the camera box's view
	// messages, animation events and MessageCenter's.
	class Listener : MonoBehaviour
	{
		public int moving, compromised, cleared, pings;
		public List<float> steps = new List<float>();
		void StartMoving() { moving++; }
		void OnViewCompromised() { compromised++; }
		void OnViewCleared() { cleared++; }
		void Footstep() { steps.Add(Time.time); }
		void Ping(string text) { pings++; }
	}

	// An additive script: scales the position it is given, then moves it.
	class Push : CameraBase
	{
		public float scale = 1;
		public Vector3 by;
		public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward) { pos = pos * scale + by; }
	}

	CameraControl control;
	CameraCircle circle;
	CameraShaker shaker;
	Camera3rdPersonRestricted restricted;
	Listener player, watcher;
	CameraFixedSpot spot;
	CameraFollowAnimation fly;

	static T Make<T>(string name, Vector3 at = default) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.position = at;
		return go.AddComponent<T>();
	}

	static Transform Child(Transform parent, string name, Vector3 local)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		t.localPosition = local;
		return t;
	}

	static Camera MainCamera()
	{
		Camera camera = Make<Camera>("MainCamera");
		camera.tag = "MainCamera";
		return camera;
	}

	static Transform cameraPose { get { return Camera.main.transform; } }

	static void AssertNear(Vector3 expected, Vector3 actual, float within = 1e-3f)
	{
		Assert.True((expected - actual).magnitude <= within, "expected " + expected + ", was " + actual);
	}

	// A translation the page doesn't serve is logged as an error by Languages; nothing else may be.
	static void AssertNoErrorsButMissingTranslations()
	{
		Assert.All(EngineHost.errors, e => Assert.StartsWith("Error downloading translator", e));
	}

	// A player at the origin facing +z, with its foot helper one unit up.
	static Listener Player()
	{
		Listener p = Make<Listener>("Player");
		p.tag = "Player";
		Child(p.transform, "L_Foot Helper", Vector3.up);
		p.gameObject.AddComponent<CharacterStatus>();
		return p;
	}

	// The game's camera rig: the main camera with the compositor, the controls switch, the orbit,
	// the shake and the blocked-view camera (4 behind the player, 1 when blocked); the player; the
	// ground, tagged "Terrain"; the help text's element.
	void StartRig(Action setUp = null)
	{
		StartScene(() =>
		{
			IntroScene.Element("START_HELP_TEXT", new Rect(100, 600, 800, 50), null, null);
			new GameObject("Master2D").AddComponent<Master2D>();
			player = Player();
			BoxCollider ground = Make<BoxCollider>("Ground", new Vector3(0, -0.5f, 0));
			ground.size = new Vector3(50, 1, 50);
			ground.tag = "Terrain";
			GameObject camera = MainCamera().gameObject;
			control = camera.AddComponent<CameraControl>();
			circle = camera.AddComponent<CameraCircle>();
			circle.distance = new Vector3(0, 2, -5);
			shaker = camera.AddComponent<CameraShaker>();
			restricted = camera.AddComponent<Camera3rdPersonRestricted>();
			restricted.nearRange = new Vector3(0, 0, -4);
			restricted.obstructRange = new Vector3(0, 0, -1);
			watcher = camera.AddComponent<Listener>();
			SwitchControls controls = camera.AddComponent<SwitchControls>();
			controls.cameraCircle = circle;
			controls.camera3rdRestricted = restricted;
			if (setUp != null) setUp();
		});
		EngineHost.Step();
	}

	// A key press: SwitchControls hands the player its controls and fades to the blocked-view
	// camera.
	static void PressAKey()
	{
		EngineHost.Key(KeyCode.Space, true);
		EngineHost.Step();
		EngineHost.Key(KeyCode.Space, false);
	}

	static BoxCollider Wall(Vector3 at)
	{
		BoxCollider wall = Make<BoxCollider>("Wall", at);
		wall.size = new Vector3(1, 1, 0.2f);
		return wall;
	}

	// A camera with the compositor starting on a fixed spot at the origin looking along z, and a
	// fly-through whose camera node is at (8, 0, 0), looking at (8, 0, 10).
	void StartCompositor(Action setUp = null)
	{
		StartScene(() =>
		{
			spot = Make<CameraFixedSpot>("Spot");
			fly = Make<CameraFollowAnimation>("Fly");
			fly.cameraNode = Child(fly.transform, "CameraNode", new Vector3(8, 0, 0));
			fly.targetNode = Child(fly.transform, "TargetNode", new Vector3(8, 0, 10));
			control = MainCamera().gameObject.AddComponent<CameraControl>();
			control.startScript = spot;
			if (setUp != null) setUp();
		});
		EngineHost.Step();
	}

	[Fact]
	public void CrossFadeBlendsByItsCurveThenHandsOverToTheNewScript()
	{
		StartCompositor(() => Camera.main.GetComponent<CameraControl>().fadeType = FadeType.cubic);
		float start = Time.time;
		control.CrossFadeTo(fly, 1f);
		EngineHost.Run(0.5f);
		// Cubic: the fraction is the progress squared.
		float progress = (Time.time - start) / 1f;
		Assert.Equal(8 * progress * progress, cameraPose.position.x, 3);

		EngineHost.Run(0.6f);
		Assert.Same(fly, control.currentScript);
		Assert.True(fly.isActive);
		Assert.False(spot.isActive);
		fly.cameraNode.position = new Vector3(3, 1, 2);
		EngineHost.Step();
		AssertNear(new Vector3(3, 1, 2), cameraPose.position);
		AssertNear((new Vector3(8, 0, 10) - new Vector3(3, 1, 2)).normalized, cameraPose.forward);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void CompositorRules()
	{
		// No camera anywhere: Awake throws.
		StartScene(() => new GameObject("Control").AddComponent<CameraControl>());
		Assert.Contains(EngineHost.errors, e => e.Contains("affectedCamera not set"));
		EngineHost.Reset();

		// A hard switch in the middle of a fade leaves no blend behind.
		StartCompositor();
		control.CrossFadeTo(fly, 1f);
		EngineHost.Run(0.5f);
		control.HardSwitchTo(spot);
		EngineHost.Step();
		Assert.Equal(Vector3.zero, cameraPose.position);

		// Additive scripts chain in the order they were added: (0 + 1) * 2, not 0 * 2 + 1.
		Push move = spot.gameObject.AddComponent<Push>(), twice = spot.gameObject.AddComponent<Push>();
		move.by = Vector3.right;
		twice.scale = 2;
		control.AddAdditiveCamera(move);
		control.AddAdditiveCamera(twice);
		EngineHost.Step();
		Assert.Equal(new Vector3(2, 0, 0), cameraPose.position);
		control.RemoveAdditiveCamera(move);
		EngineHost.Step();
		Assert.Equal(Vector3.zero, cameraPose.position);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void OrbitCameraCirclesTheFootHelperAndShowsItsHelpUntilTheFadeAway()
	{
		StartRig(() => Camera.main.GetComponent<CameraCircle>().speed = 30);
		Assert.Same(circle, control.currentScript);
		EngineHost.Step(20);
		Vector3 around = Quaternion.Euler(0, Time.time * 30, 0) * new Vector3(0, 2, -5);
		AssertNear(Vector3.up + around, cameraPose.position);
		AssertNear(-around.normalized, cameraPose.forward);
		Assert.Contains("MoveHelpText", EngineHost.drawnText);

		PressAKey();
		Assert.Equal(1, player.moving);
		EngineHost.Run(0.6f);
		Assert.Same(restricted, control.currentScript);
		Assert.False(circle.isActive);
		Assert.DoesNotContain("MoveHelpText", EngineHost.drawnText);
		AssertNoErrorsButMissingTranslations();
	}

	[Fact]
	public void BlockedViewCameraMovesInWhileAWallIsInItsBox()
	{
		StartRig();
		PressAKey();
		EngineHost.Run(1f);
		Assert.NotNull(GameObject.Find("CameraBox"));
		// Behind the player at the near range; the ground in the box does not count.
		AssertNear(new Vector3(0, 0, -4), cameraPose.position);

		BoxCollider wall = Wall(new Vector3(0, 0, -2.5f));
		EngineHost.Run(0.25f);
		Assert.InRange(cameraPose.position.z, -3f, -2f);
		EngineHost.Run(0.5f);
		AssertNear(new Vector3(0, 0, -1), cameraPose.position);

		wall.transform.position = new Vector3(10, 0, 0);
		EngineHost.Run(0.75f);
		AssertNear(new Vector3(0, 0, -4), cameraPose.position);
		AssertNoErrorsButMissingTranslations();
	}

	[Fact]
	public void CameraBoxCountsOverlapsAndIgnoresItsLayersAndTheTerrain()
	{
		int obstacle = LayerMask.NameToLayer("Obstacle");
		StartRig(() => Camera.main.GetComponent<Camera3rdPersonRestricted>().boxIgnoreLayers = 1 << obstacle);
		control.HardSwitchTo(restricted);
		EngineHost.Step(3);
		Wall(new Vector3(0, 0, -2.5f)).gameObject.layer = obstacle;
		EngineHost.Step(3);
		Assert.Equal(0, watcher.compromised);

		BoxCollider first = Wall(new Vector3(0, 0, -2f)), second = Wall(new Vector3(0, 0, -3f));
		EngineHost.Step(3);
		Assert.Equal(1, watcher.compromised);
		first.transform.position = new Vector3(10, 0, 0);
		EngineHost.Step(3);
		Assert.Equal(0, watcher.cleared);
		second.transform.position = new Vector3(-10, 0, 0);
		EngineHost.Step(3);
		Assert.Equal(1, watcher.cleared);
		Assert.Equal(1, watcher.compromised);
		AssertNoErrorsButMissingTranslations();
	}

	[Fact]
	public void ShakeLiftsTheCameraByADecayingSquareWave()
	{
		StartRig();
		float start = Time.time, y = cameraPose.position.y;
		shaker.Shake(2f);
		bool lifted = false;
		for (int frame = 0; frame < 60; frame++)
		{
			EngineHost.Step();
			float t = Time.time - start;
			float expected = t < 0.8f ? 0.7f * 2f * Utils.SquareWave(t / 0.8f * 5) * (1.0f - t / 0.8f) : 0f;
			Assert.Equal(y + expected, cameraPose.position.y, 4);
			lifted |= expected > 0;
		}
		Assert.True(lifted);
		AssertNoErrorsButMissingTranslations();
	}
}
