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
		return go.GetComponent<T>() ?? go.AddComponent<T>();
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
		StartCompositor(() => control.fadeType = FadeType.cubic);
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
	public void CompositorNeedsACameraLeavesNoBlendAfterAHardSwitchAndChainsAdditives()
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
		StartRig(() => circle.speed = 30);
		Assert.Same(circle, control.currentScript);
		EngineHost.Step(20);
		Vector3 around = Quaternion.Euler(0, Time.time * 30, 0) * new Vector3(0, 2, -5);
		AssertNear(Vector3.up + around, cameraPose.position);
		AssertNear(-around.normalized, cameraPose.forward);
		Assert.Contains(EngineHost.drawn, d => d.text == "MoveHelpText" && d.rect.Equals(Master2D.Rectangle("START_HELP_TEXT")));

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
		// Raised, so the camera looks down at the player.
		StartRig(() => { restricted.nearRange = new Vector3(0, 2, -4); restricted.obstructRange = new Vector3(0, 1, -1); });
		PressAKey();
		EngineHost.Run(1f);
		Assert.NotNull(GameObject.Find("CameraBox"));
		// Behind the player at the near range; the ground in the box does not count.
		AssertNear(new Vector3(0, 2, -4), cameraPose.position);

		BoxCollider wall = Wall(new Vector3(0, 1, -2.5f));
		EngineHost.Run(0.25f);
		Assert.InRange(cameraPose.position.z, -3f, -2f);
		EngineHost.Run(0.5f);
		AssertNear(new Vector3(0, 1, -1), cameraPose.position);

		wall.transform.position = new Vector3(10, 0, 0);
		EngineHost.Run(0.75f);
		AssertNear(new Vector3(0, 2, -4), cameraPose.position);
		AssertNoErrorsButMissingTranslations();
	}

	[Fact]
	public void CameraBoxCountsOverlapsAndIgnoresItsLayersAndTheTerrain()
	{
		int obstacle = LayerMask.NameToLayer("Obstacle");
		StartRig(() => restricted.boxIgnoreLayers = 1 << obstacle);
		control.HardSwitchTo(restricted);
		// The ground overlaps the box throughout, unseen.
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

	[Fact]
	public void CutSceneScriptsPoseTheCamera()
	{
		CameraLookAt look = null;
		CameraFollowSpline spline = null;
		StartCompositor(() =>
		{
			spot.transform.position = new Vector3(1, 2, 3);
			spot.transform.rotation = Quaternion.Euler(0, 90, 0);
			look = Make<CameraLookAt>("Look");
			look.target = new GameObject("Target").transform;
			CurveObject road = Make<CurveObject>("Road");
			road.circular = false;
			road.privatePoints = new[] { new PointHandle(Vector3.zero), new PointHandle(new Vector3(10, 0, 0)), new PointHandle(new Vector3(20, 0, 0)) };
			spline = Camera.main.gameObject.AddComponent<CameraFollowSpline>();
			spline.curve = road;
			spline.player = Make<Transform>("Runner", new Vector3(5, 0, 4));
		});
		// The fixed spot keeps the pose it woke with.
		spot.transform.position = new Vector3(9, 9, 9);
		EngineHost.Step();
		AssertNear(new Vector3(1, 2, 3), cameraPose.position);
		AssertNear(Vector3.right, cameraPose.forward);

		control.HardSwitchTo(fly);
		EngineHost.Step();
		AssertNear(new Vector3(8, 0, 0), cameraPose.position);
		AssertNear(Vector3.forward, cameraPose.forward);

		control.HardSwitchTo(look);
		EngineHost.Step();
		AssertNear(new Vector3(8, 0, 0), cameraPose.position);
		AssertNear(-Vector3.right, cameraPose.forward);

		// The spline camera starts at the curve point nearest the runner and follows it there in
		// steps of at most maxDelta, looking at the runner.
		control.HardSwitchTo(spline);
		spline.player.position = new Vector3(15, 0, 4);
		EngineHost.Step();
		AssertNear(new Vector3(5.5f, 0, 0), cameraPose.position);
		for (int frame = 0; frame < 120; frame++)
		{
			AssertNear((spline.player.position - cameraPose.position).normalized, cameraPose.forward);
			float x = cameraPose.position.x;
			EngineHost.Step();
			Assert.InRange(cameraPose.position.x - x, 0f, 0.5001f);
		}
		AssertNear(new Vector3(15, 0, 0), cameraPose.position, 0.01f);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void StandAloneDriversPoseTheirCamerasAndClampTheZoom()
	{
		CameraManager manager = null;
		Camera3rdPerson follower = null;
		StartScene(() =>
		{
			spot = Make<CameraFixedSpot>("Spot", new Vector3(1, 2, 3));
			manager = Make<CameraManager>("Manager");
			follower = Make<Camera3rdPerson>("Follower");
			follower.target = Make<Transform>("Target", new Vector3(0, 0, 10));
			follower.nearRange = new Vector3(0, 1, -3);
			follower.farRange = new Vector3(0, 5, -15);
			follower.allowZoom = true;
			follower.zoomSpeed = 10;
		});
		manager.script = spot;
		EngineHost.Step();
		Assert.Equal(new Vector3(1, 2, 3), manager.transform.position);
		AssertNear(new Vector3(0, 1, 7), follower.transform.position);
		AssertNear(new Vector3(0, -1, 3).normalized, follower.transform.forward);
		// Looking down, the follower keeps its range behind the target.
		EngineHost.Step();
		AssertNear(new Vector3(0, 1, 7), follower.transform.position);

		// Scrolling back zooms out to the far range and no further, forward back to the near one.
		EngineHost.Axis("Mouse ScrollWheel", -1);
		EngineHost.Run(1f);
		Assert.Equal(5f, follower.transform.position.y, 3);
		EngineHost.Axis("Mouse ScrollWheel", 1);
		EngineHost.Run(1f);
		Assert.Equal(1f, follower.transform.position.y, 3);
		Assert.Empty(EngineHost.errors);
	}

	// The batcave camera's animation with the menu's four fly-through clips, 2 s each, clamped at
	// their end.
	static Animation FlyThroughs()
	{
		Animation anim = null;
		StartScene(() =>
		{
			anim = Make<Animation>("BatcaveCamera");
			foreach (string name in new[] { "from_start_to_computer", "from_start_to_customize", "from_start_to_training", "from_computer_to_customize" })
			{
				AnimationClip clip = new AnimationClip { name = name, length = 2, wrapMode = WrapMode.ClampForever };
				anim.AddClip(clip, name);
			}
		});
		return anim;
	}

	// Waits on a camera move as BatcaveMenuSystem.GotoScreen does; done[0] is set when it ends.
	static bool[] Move(CameraAnimation move, Animation anim)
	{
		bool[] done = { false };
		Coroutines.Run(Then(Coroutines.Run(move.PlayAndWait(anim)), () => done[0] = true));
		return done;
	}

	static IEnumerator Then(Coroutine wait, Action after)
	{
		yield return wait;
		after();
	}

	// Steps until the move ends (at most 3 s) and gives its clip's normalized time.
	static float Finish(bool[] done, AnimationState state)
	{
		for (int frame = 0; frame < 180 && !done[0]; frame++) EngineHost.Step();
		Assert.True(done[0]);
		return state.normalizedTime;
	}

	[Fact]
	public void FlyThroughPlaysForwardThenBackFromItsEnd()
	{
		Animation anim = FlyThroughs();
		AnimationState state = anim["from_start_to_customize"];
		bool[] there = Move(new CameraAnimation("from_start_to_customize", false), anim);
		EngineHost.Run(1f);
		Assert.False(there[0]);
		Assert.InRange(state.normalizedTime, 0.45f, 0.55f);
		Assert.InRange(Finish(there, state), 1f, 1.02f);

		bool[] back = Move(new CameraAnimation("from_start_to_customize", true), anim);
		EngineHost.Step();
		Assert.InRange(state.normalizedTime, 0.98f, 1f);
		Assert.InRange(Finish(back, state), -0.02f, 0f);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ForwardFlyThroughEndsAfterItsReverseTwin()
	{
		Animation anim = FlyThroughs();
		AnimationState state = anim["from_computer_to_customize"];
		Finish(Move(new CameraAnimation("from_computer_to_customize", true), anim), state);
		Assert.InRange(Finish(Move(new CameraAnimation("from_computer_to_customize", false), anim), state), 1f, 1.02f);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void AnaglyphCameraRendersTwoOffsetEyesIntoTexturesUntilDisabled()
	{
		AnaglyphCamera anaglyph = null;
		StartScene(() =>
		{
			anaglyph = MainCamera().gameObject.AddComponent<AnaglyphCamera>();
			anaglyph.transform.position = new Vector3(0, 1, 0);
			anaglyph.transform.rotation = Quaternion.Euler(0, 90, 0);
			anaglyph.camera.depth = 5;
		});
		EngineHost.Step();
		Camera main = anaglyph.camera, left = GameObject.Find("leftEye").camera, right = GameObject.Find("rightEye").camera;
		Assert.Equal(0, main.cullingMask);
		AssertNear(new Vector3(0, 1, 0.03f), left.transform.position);
		AssertNear(new Vector3(0, 1, -0.03f), right.transform.position);
		Assert.Equal(3f, left.depth);
		Assert.Equal(4f, right.depth);
		foreach (Camera eye in new[] { left, right })
		{
			Assert.Equal(Screen.width, eye.targetTexture.width);
			Assert.Equal(Screen.height, eye.targetTexture.height);
			Assert.Same(anaglyph.transform, eye.transform.parent);
		}
		Assert.NotSame(left.targetTexture, right.targetTexture);
		// Off-axis: the two frusta lean toward each other.
		Assert.True(left.projectionMatrix.m02 > 0);
		Assert.Equal(-left.projectionMatrix.m02, right.projectionMatrix.m02, 6);

		anaglyph.enabled = false;
		Assert.Equal(-1, main.cullingMask);
		Assert.False(left.enabled);
		anaglyph.enabled = true;
		EngineHost.Step();
		Assert.Equal(0, main.cullingMask);
		Assert.True(right.enabled);
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType(typeof(Camera)).Length);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void LODCameraSplitsItsLayersIntoDepthBands()
	{
		int[] layers = { LayerMask.NameToLayer("Surface"), LayerMask.NameToLayer("Obstacle") };
		int lodMask = (1 << layers[0]) | (1 << layers[1]);
		Camera host = null;
		StartScene(() =>
		{
			host = MainCamera();
			host.farClipPlane = 100;
			host.depth = 1;
			host.gameObject.AddComponent<LODCamera>().lodLayers = lodMask;
		});
		EngineHost.Step();
		Assert.Equal(0, host.cullingMask);
		for (int i = 0; i < 2; i++)
		{
			Camera band = GameObject.Find("LOD Camera: " + LayerMask.LayerToName(layers[i])).camera;
			// Bands of the near-to-far range, squared: 0 to 1/4, then 1/4 to 1.
			Assert.Equal(0.3f + 99.7f * i * i / 4f, band.nearClipPlane, 3);
			Assert.Equal(0.3f + 99.7f * (i + 1) * (i + 1) / 4f, band.farClipPlane, 3);
			Assert.Equal(101f - i, band.depth);
			Assert.Equal(~lodMask | (1 << layers[i]), band.cullingMask);
			Assert.Same(host.transform, band.transform.parent);
		}
		Assert.Empty(EngineHost.errors);
	}

	// Three rooms along x, 10 wide, each an occlusion group (its bounds local, raised by 5) with a
	// wall and a lamp: the first lists the second as its neighbour, so does the third. A door
	// trigger forces a re-check in the third room; the player starts in the first.
	OcclusionGroup[] StartRooms()
	{
		OcclusionGroup[] rooms = new OcclusionGroup[3];
		StartScene(() =>
		{
			player = Player();
			player.gameObject.AddComponent<CharacterController>();
			for (int i = 0; i < 3; i++)
			{
				rooms[i] = Make<OcclusionGroup>("Room", new Vector3(10 * i, -5, 0));
				rooms[i].center = new Vector3(0, 5, 0);
				rooms[i].size = new Vector3(10, 10, 10);
				rooms[i].affectedRenderers.Add(Make<MeshRenderer>("Wall"));
				rooms[i].affectedLights.Add(Make<Light>("Lamp"));
			}
			rooms[0].neighbours.Add(rooms[1]);
			rooms[2].neighbours.Add(rooms[1]);
			BoxCollider door = Make<BoxCollider>("Door", new Vector3(22, 0, 0));
			door.isTrigger = true;
			door.gameObject.AddComponent<ForceOcclusion>();
		});
		EngineHost.Step();
		return rooms;
	}

	static void AssertLit(OcclusionGroup[] rooms, params bool[] lit)
	{
		for (int i = 0; i < rooms.Length; i++)
		{
			Assert.Equal(lit[i], rooms[i].affectedRenderers[0].enabled);
			Assert.Equal(lit[i], rooms[i].affectedLights[0].enabled);
		}
	}

	[Fact]
	public void OcclusionShowsOnlyThePlayersRoomAndItsNeighbours()
	{
		OcclusionGroup[] rooms = StartRooms();
		AssertLit(rooms, true, true, false);
		Assert.Contains(rooms[0], rooms[1].neighbours);

		// Into the middle room: seen at the next 2 s poll.
		player.transform.position = new Vector3(10, 0, 0);
		EngineHost.Run(1f);
		AssertLit(rooms, true, true, false);
		EngineHost.Run(1.1f);
		AssertLit(rooms, true, true, true);

		// Through the door the check comes at once.
		player.transform.position = new Vector3(22, 0, 0);
		EngineHost.Step(3);
		AssertLit(rooms, false, true, true);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void OcclusionDoorIgnoresAllButThePlayer()
	{
		OcclusionGroup[] rooms = StartRooms();
		player.transform.position = new Vector3(18, 0, 0);
		Make<CharacterController>("Crate", new Vector3(22, 0, 0));
		EngineHost.Step(3);
		AssertLit(rooms, true, true, false);
		Assert.Empty(EngineHost.errors);
	}

	// A right triangle, one unit along x and z.
	static Mesh Triangle()
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward };
		mesh.triangles = new[] { 0, 1, 2 };
		return mesh;
	}

	static MeshRenderer Part(string name, Transform parent, Vector3 at, params Material[] materials)
	{
		MeshRenderer part = Make<MeshRenderer>(name, at);
		part.transform.parent = parent;
		part.gameObject.AddComponent<MeshFilter>().sharedMesh = Triangle();
		part.sharedMaterials = materials;
		return part;
	}

	// The merged mesh holds the sources' triangles where they are in the world.
	static void AssertMerged(MeshFilter merged, params MeshRenderer[] sources)
	{
		Vector3[] vertices = merged.sharedMesh.vertices;
		Assert.Equal(3 * sources.Length, vertices.Length);
		for (int i = 0; i < vertices.Length; i++)
			AssertNear(sources[i / 3].transform.TransformPoint(Triangle().vertices[i % 3]), merged.transform.TransformPoint(vertices[i]));
	}

	[Fact]
	public void BatchersMergeMeshesOfOneMaterialInWorldSpace()
	{
		Material stone = new Material(Shader.Find("Diffuse")) { name = "Stone" }, glass = new Material(Shader.Find("Diffuse"));
		CombineChildren group = null;
		MeshCombiner combiner = null;
		List<MeshRenderer> parts = new List<MeshRenderer>(), rocks = new List<MeshRenderer>();
		StartScene(() =>
		{
			// Both batchers are scaled.
			group = Make<CombineChildren>("Group", new Vector3(0, 0, 10));
			group.transform.localScale = new Vector3(2, 1, 2);
			foreach (float x in new[] { 0f, 5f, 9f })
				parts.Add(Part("Part", group.transform, new Vector3(x, 0, 10), x == 9 ? new[] { stone, glass } : new[] { stone }));
			// Three rocks close together, one far off, one of two materials.
			combiner = Make<MeshCombiner>("Combiner");
			combiner.transform.localScale = new Vector3(2, 1, 2);
			foreach (float x in new[] { 0f, 1f, 2f, 100f, 1.5f })
			{
				rocks.Add(Part("Rock", null, new Vector3(x, 0, -10), x == 1.5f ? new[] { stone, glass } : new[] { stone }));
				rocks[rocks.Count - 1].tag = "MeshCombine";
			}
		});
		EngineHost.Step();

		AssertMerged(group.transform.Find("combine_for_Stone").GetComponent<MeshFilter>(), parts[0], parts[1]);
		Assert.Equal(new[] { false, false, true }, parts.ConvertAll(p => p.enabled));

		Transform merged = combiner.transform.Find("CombinedMesh - Stone");
		Assert.Equal(1, Children(combiner.transform, null));
		AssertMerged(merged.Find("CombinedMesh").GetComponent<MeshFilter>(), rocks[0], rocks[1], rocks[2]);
		Assert.Equal(new[] { false, false, false, true, true }, rocks.ConvertAll(p => p.enabled));
		Assert.Empty(EngineHost.errors);
	}

	// A road (with the four materials and tags of its profile's runs) through nodes at the given
	// places, each linked to the next.
	static RoadMesh Road(string name, params Vector3[] at)
	{
		RoadMesh road = Make<RoadMesh>(name);
		road.defaultMaterials = new Material[4];
		road.defaultTags = new[] { "Untagged", "Untagged", "Untagged", "Untagged" };
		RoadNode previous = null;
		foreach (Vector3 p in at)
		{
			RoadNode node = Make<RoadNode>("Node", p);
			node.transform.parent = road.transform;
			node.neighbours = previous != null ? new[] { previous } : new RoadNode[0];
			previous = node;
		}
		return road;
	}

	static RoadNode[] Nodes(params RoadMesh[] roads)
	{
		List<RoadNode> nodes = new List<RoadNode>();
		foreach (RoadMesh road in roads) nodes.AddRange(road.GetComponentsInChildren<RoadNode>());
		return nodes.ToArray();
	}

	// The node calls, made as the editor makes them.
	static void Connect(RoadNode[] nodes)
	{
		foreach (RoadNode n in nodes) n.Init();
		foreach (RoadNode n in nodes) n.Expand();
		for (int i = 0; i < nodes.Length; ++i) nodes[i].CalculateConnects(i);
	}

	static int Children(Transform parent, string name)
	{
		int count = 0;
		foreach (Transform child in parent) if (name == null || child.name == name) count++;
		return count;
	}

	[Fact]
	public void ConnectorBridgesEachOutsideLinkOnceAndCleansItsBridgesAlone()
	{
		RoadMesh west = null, east = null;
		MeshConnector connector = null;
		StartScene(() =>
		{
			west = Road("West", Vector3.zero, new Vector3(30, 0, 0));
			east = Road("East", new Vector3(60, 0, 0), new Vector3(90, 0, 0));
			RoadNode[] ends = Nodes(west, east);
			ends[1].neighbours = new[] { ends[0], ends[2] };
			connector = Make<MeshConnector>("Connector");
		});
		Connect(Nodes(west, east));
		west.GenerateMesh();
		east.GenerateMesh();
		int roadParts = Children(west.transform, "RoadMesh") + Children(east.transform, "RoadMesh");

		connector.GenerateMeshes();
		// The profile's three runs, across the gap between the ends' connection points.
		Assert.Equal(3, Children(connector.transform, "Connection Mesh"));
		foreach (Transform bridge in connector.transform)
		{
			Bounds bounds = bridge.GetComponent<MeshFilter>().sharedMesh.bounds;
			Assert.Equal(40f, bounds.min.x, 3);
			Assert.Equal(50f, bounds.max.x, 3);
		}
		Assert.Equal(roadParts, Children(west.transform, "RoadMesh") + Children(east.transform, "RoadMesh"));

		west.Clean();
		east.Clean();
		Assert.Equal(3, Children(connector.transform, null));
		connector.Clean();
		Assert.Equal(0, Children(connector.transform, null));
		connector.GenerateMeshes();
		Assert.Equal(3, Children(connector.transform, "Connection Mesh"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void RoadNodesLinkAndNameThemselvesAndALoopMakesItsRoadRuns()
	{
		RoadMesh loop = null;
		RoadNode[] star = new RoadNode[4];
		StartScene(() =>
		{
			loop = Road("Loop", Vector3.zero, new Vector3(60, 0, 0), new Vector3(60, 0, 60), new Vector3(0, 0, 60));
			RoadNode[] corners = Nodes(loop);
			corners[0].neighbours = new[] { corners[3], corners[0], corners[3] };
			corners[2].type = RoadCurveType.straight;
			for (int i = 0; i < 4; i++) star[i] = Make<RoadNode>("Star", new Vector3(200 + 30 * (i % 2), 0, 30 * (i / 2)));
			star[0].neighbours = new[] { star[1], star[2], star[3] };
		});
		RoadNode[] nodes = Nodes(loop);
		Connect(nodes);
		Connect(star);
		// Itself and the repeat are dropped; each link is made both ways.
		Assert.Equal(new[] { nodes[3], nodes[1] }, nodes[0].connections);
		Assert.Equal(new[] { nodes[2], nodes[0] }, nodes[3].connections);
		Assert.Equal("Curve 0", nodes[0].name);
		Assert.Equal("Cross-road 0", star[0].name);
		Assert.Equal("End Point 3", star[3].name);

		loop.GenerateMesh();
		Assert.Equal(3, Children(loop.transform, "RoadMesh"));
		loop.Clean();
		Assert.Equal(0, Children(loop.transform, "RoadMesh"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void RoundaboutRoadReachesItsConnectionPointsAndNoFurther()
	{
		RoadMesh ring = null;
		RoadNode[] nodes = new RoadNode[5];
		StartScene(() =>
		{
			// A roundabout of size 30 at the origin; four spokes 100 away along the axes, on no road.
			ring = Road("Ring", Vector3.zero);
			nodes[4] = ring.GetComponentInChildren<RoadNode>();
			nodes[4].type = RoadCurveType.roundabout;
			nodes[4].size = 30;
			for (int i = 0; i < 4; i++) nodes[i] = Make<RoadNode>("Spoke", Quaternion.Euler(0, 90 * i, 0) * Vector3.forward * 100);
			nodes[4].neighbours = new[] { nodes[0], nodes[1], nodes[2], nodes[3] };
		});
		Connect(nodes);
		ring.GenerateMesh();
		foreach (MeshFilter part in ring.GetComponentsInChildren<MeshFilter>())
		{
			Bounds bounds = part.sharedMesh.bounds;
			AssertNear(new Vector3(30, 0, 30), new Vector3(bounds.max.x, 0, bounds.max.z));
			AssertNear(new Vector3(-30, 0, -30), new Vector3(bounds.min.x, 0, bounds.min.z));
		}
		Assert.Empty(EngineHost.errors);
	}

	// Twice the signed area of a triangle of the points.
	static float Cross(Vector2[] p, int[] t, int i)
	{
		Vector2 a = p[t[i]], b = p[t[i + 1]], c = p[t[i + 2]];
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}

	[Fact]
	public void TriangulatorCutsAConcavePolygonInEitherWinding()
	{
		// An L: 3 by 2 less its top right 2 by 1, area 4.
		Vector2[] l = { new Vector2(0, 0), new Vector2(3, 0), new Vector2(3, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
		Vector2[] reversed = (Vector2[])l.Clone();
		Array.Reverse(reversed);
		foreach (Vector2[] points in new[] { l, reversed })
		{
			int[] triangles = new Triangulator(points).Triangulate();
			Assert.Equal(3 * (points.Length - 2), triangles.Length);
			float area = 0, sign = Mathf.Sign(Cross(points, triangles, 0));
			for (int i = 0; i < triangles.Length; i += 3)
			{
				Assert.Equal(sign, Mathf.Sign(Cross(points, triangles, i)));
				area += Mathf.Abs(Cross(points, triangles, i)) / 2;
			}
			Assert.Equal(4f, area, 4);
		}
	}

	[Fact]
	public void TriangulatorGivesNothingForFewerThanThreePoints()
	{
		Assert.Empty(new Triangulator(new[] { Vector2.zero, new Vector2(1, 1) }).Triangulate());
	}

	[Fact]
	public void CurveStartsAtItsFirstStartPointAndEndsThereOnlyWhenCircular()
	{
		CurveObject curve = null;
		StartScene(() =>
		{
			curve = Make<CurveObject>("Curve");
			curve.privatePoints = new[] { new PointHandle(Vector3.zero), new PointHandle(new Vector3(10, 0, 0)), new PointHandle(new Vector3(10, 0, 10)) };
		});
		Vector3 start = curve.curve.Evaluate(0), end = curve.curve.Evaluate(1);
		AssertNear(curve.first.startPoint, start);
		AssertNear(start, end);
		Assert.True((curve.curve.Evaluate(0.5f) - start).magnitude > 5);

		curve.circular = false;
		curve.dirty = true;
		start = curve.curve.Evaluate(0);
		end = curve.curve.Evaluate(1);
		AssertNear(curve.first.startPoint, start);
		AssertNear(curve.last.endPoint, end);
		Assert.True((end - start).magnitude > 5);

		// Cleared, the curve has nothing left.
		curve.OnClear();
		Assert.Equal(0f, curve.curve.length);
		Assert.Empty(EngineHost.errors);
	}

	// A level piece with a 2 by 1 navigation floor and a connector on its local -x or +x side,
	// facing out.
	static PrefabConnector Piece(Vector3 at, float yaw, bool right)
	{
		Connectable piece = Make<Connectable>("Piece", at);
		piece.transform.rotation = Quaternion.Euler(0, yaw, 0);
		Mesh floor = new Mesh();
		floor.vertices = new[] { Vector3.zero, new Vector3(2, 0, 0), Vector3.forward, new Vector3(2, 0, 1) };
		floor.triangles = new[] { 0, 2, 3, 0, 3, 1 };
		Transform navigation = Child(piece.transform, "Navigation", Vector3.zero);
		navigation.localRotation = Quaternion.identity;
		navigation.gameObject.AddComponent<MeshFilter>().sharedMesh = floor;
		navigation.gameObject.AddComponent<NavigationMesh>();
		Transform connector = Child(piece.transform, "Connector", new Vector3(right ? 2 : 0, 0, 0.5f));
		connector.localRotation = Quaternion.Euler(0, right ? 90 : -90, 0);
		return connector.gameObject.AddComponent<PrefabConnector>();
	}

	[Fact]
	public void SnappingAPieceMovesItOntoTheOtherAndWeldsTheirFloors()
	{
		PrefabConnector a = null, b = null;
		StartScene(() =>
		{
			b = Piece(Vector3.zero, 0, true);
			a = Piece(new Vector3(10, 0, 5), 90, false);
		});
		NavigationMesh floorA = a.parent.GetComponentInChildren<NavigationMesh>(), floorB = b.parent.GetComponentInChildren<NavigationMesh>();
		Assert.False(PrefabConnector.CanConnect(a, b));

		a.parent.Connect(a, b);
		AssertNear(b.transform.position, a.transform.position);
		AssertNear(-b.transform.forward, a.transform.forward);
		Assert.Same(b, a.connectedTo);
		Assert.Same(a, b.connectedTo);
		Assert.True(NavigationMesh.AreConnected(floorA, floorB));
		Assert.False(PrefabConnector.CanConnect(a, b));

		a.parent.Break(a);
		Assert.Null(a.connectedTo);
		Assert.Null(b.connectedTo);
		Assert.False(NavigationMesh.AreConnected(floorA, floorB));
		Assert.True(PrefabConnector.CanConnect(a, b));

		// A tilted piece whose connector faces more than a right angle away snaps onto a turned one.
		b.parent.transform.rotation = Quaternion.Euler(0, 30, 0);
		a.parent.transform.rotation = b.parent.transform.rotation * Quaternion.AngleAxis(60, new Vector3(-1, 1, 0)) * Quaternion.Euler(0, 90, 0);
		Assert.True(Vector3.Angle(a.transform.forward, -b.transform.forward) > 90);
		a.parent.Connect(a, b);
		AssertNear(b.transform.position, a.transform.position);
		AssertNear(-b.transform.forward, a.transform.forward);
		Assert.Empty(EngineHost.errors);
	}

	// A body with a "Center" bone and a "Spine" under it, and its foot helper.
	static Transform[] Bones(Transform root)
	{
		Child(root, "L_Foot Helper", Vector3.up);
		Transform center = Child(root, "Center", new Vector3(0, 1, 0));
		return new[] { center, Child(center, "Spine", new Vector3(0, 0.5f, 0)) };
	}

	[Fact]
	public void RagdollTakesThePlayersLaterPoseAndMotion()
	{
		DecoratePlayer decorate = null;
		Transform[] bones = null;
		StartScene(() =>
		{
			circle = MainCamera().gameObject.AddComponent<CameraCircle>();
			player = Player();
			bones = Bones(player.transform);
			GameObject ragdoll = new GameObject("Ragdoll");
			foreach (Transform bone in Bones(ragdoll.transform)) bone.gameObject.AddComponent<Rigidbody>();
			decorate = Make<DecoratePlayer>("Decorate");
			decorate.player = player.gameObject;
			decorate.ragdollPrefab = ragdoll;
		});
		EngineHost.Step();
		decorate.GetRagdoll(player.gameObject);
		player.transform.position += new Vector3(0, 0, 0.5f);
		bones[1].Rotate(0, 30, 0);
		EngineHost.Step();

		Transform rag = DecoratePlayer.ragdollObject.transform;
		Transform[] ragBones = { rag.Find("Center"), rag.Find("Center/Spine") };
		for (int i = 0; i < 2; i++)
		{
			AssertNear(bones[i].position, ragBones[i].position);
			Assert.True(Quaternion.Angle(bones[i].rotation, ragBones[i].rotation) < 0.01f);
			// 0.5 forward in one frame.
			AssertNear(new Vector3(0, 0, 30), ragBones[i].rigidbody.velocity, 0.01f);
		}
		// The orbit camera circles the ragdoll now.
		Vector3 pos = Vector3.zero, forward = Vector3.zero;
		circle.GetPositionAndLookVector(ref pos, ref forward);
		AssertNear(rag.Find("L_Foot Helper").position, pos);
		AssertNoErrorsButMissingTranslations();
	}

	// A character with the 2 s clip "walk" (or the one given) and a 1 s "idle", its
	// AnimationProperties filled by Reload as the inspector fills them, and its listener.
	static AnimationProperties Character(string name, AnimationClip walk = null)
	{
		Animation anim = Make<Animation>(name);
		anim.gameObject.AddComponent<Listener>();
		anim.AddClip(walk ?? new AnimationClip { name = "walk", length = 2 }, "walk");
		anim.AddClip(new AnimationClip { name = "idle", length = 1 }, "idle");
		AnimationProperties props = anim.gameObject.AddComponent<AnimationProperties>();
		props.Reload();
		return props;
	}

	// Edits the walk entry as the inspector does: a Footstep halfway through.
	static AnimationEntry Footsteps(AnimationProperties props)
	{
		AnimationEntry walk = props.propertyList.Find(e => e.name == "walk");
		walk.events.Add(new EventTrigger { name = "Footstep", normalizedTime = 0.5f });
		return walk;
	}

	[Fact]
	public void AnimationPropertiesApplyTheirEntriesAtStart()
	{
		AnimationEntry.clipLookup.Clear();
		AnimationProperties props = null;
		StartScene(() =>
		{
			props = Character("Character");
			AnimationEntry walk = Footsteps(props);
			walk._speed = 2;
			walk._layer = 1;
			walk._mixingTransform = Child(props.transform, "Spine", Vector3.up);
			walk.fadeInTime = 0.2f;
		});
		EngineHost.Step();
		Animation anim = props.animation;
		Assert.Equal(2f, anim["walk"].speed);
		Assert.Equal(1, anim["walk"].layer);
		Assert.Equal(1f, anim["idle"].speed);
		Assert.Equal(0.2f, props.GetFadeInTime("walk"));
		Assert.Equal(0.3f, props.GetFadeInTime("idle"));

		// At twice the speed the clip's second 1 is reached 0.5 s after the start.
		float start = Time.time;
		anim.Play("walk");
		EngineHost.Run(0.75f);
		Listener listener = props.GetComponent<Listener>();
		Assert.Single(listener.steps);
		Assert.InRange(listener.steps[0] - start, 0.49f, 0.53f);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void AnimationEventsOfASharedClipAreAddedOnceAndUnknownStatesThrow()
	{
		AnimationEntry.clipLookup.Clear();
		AnimationClip walk = new AnimationClip { name = "walk", length = 2 };
		AnimationProperties first = null;
		StartScene(() =>
		{
			first = Character("First", walk);
			Footsteps(first);
			Footsteps(Character("Second", walk));
		});
		EngineHost.Step();
		first.animation.Play("walk");
		EngineHost.Run(2f);
		Assert.Single(first.GetComponent<Listener>().steps);

		Exception e = Assert.ThrowsAny<Exception>(() => first.GetFadeInTime("run"));
		Assert.Contains("'run'", e.Message);
		Assert.Contains("First", e.Message);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void IKReachesItsTargetAndTheGhostFollowsTheCharacter()
	{
		Transform[] leg = new Transform[3];
		Animation character = null;
		GhostOriginal ghost = null;
		StartScene(() =>
		{
			// A leg bent at the knee, 2 long from hip to foot.
			leg[0] = Make<Transform>("Hip", new Vector3(0, 2, 0));
			leg[1] = Child(leg[0], "Knee", new Vector3(0.2f, -1, 0));
			leg[2] = Child(leg[1], "Foot", new Vector3(-0.2f, -1, 0));
			character = Make<Animation>("Character", new Vector3(3, 0, 0));
			character.AddClip(new AnimationClip { name = "run", length = 1, wrapMode = WrapMode.Loop }, "run");
			ghost = Make<Animation>("Ghost").gameObject.AddComponent<GhostOriginal>();
			ghost.character = character.gameObject;
			ghost.offset = new Vector3(0, 0, -1);
		});
		Vector3 target = new Vector3(0.5f, 0.6f, 0.3f);
		new IKSimple().Solve(leg, target);
		AssertNear(target, leg[2].position, 0.01f);

		character.Play("run");
		EngineHost.Run(0.5f);
		AssertNear(new Vector3(3, 0, -1), ghost.transform.position);
		ghost.Synch();
		AnimationState copy = ghost.animation["run"];
		Assert.True(copy.enabled);
		Assert.Equal(character["run"].time, copy.time);
		Assert.Equal(character["run"].weight, copy.weight);
		Assert.Empty(EngineHost.errors);
	}

	static IEnumerator Frames(int[] count)
	{
		while (true)
		{
			count[0]++;
			yield return null;
		}
	}

	static IEnumerator Wait(float seconds) { yield return new WaitForSeconds(seconds); }

	[Fact]
	public void UtilitiesRunWaitEaseEmitAnimateAndLerp()
	{
		Listener listener = null;
		MeshRenderer sheet = null;
		StartScene(() => { });
		EngineHost.AddScene("_Next", () =>
		{
			listener = Make<Listener>("Listener");
			sheet = Make<MeshRenderer>("Sheet");
			sheet.sharedMaterial = new Material(Shader.Find("Diffuse"));
		});
		// The global runner keeps its routines through a scene load.
		int[] frames = { 0 };
		Coroutines.Run(Frames(frames));
		Application.LoadLevel("_Next");
		EngineHost.Step(2);
		Assert.Equal("_Next", EngineHost.loadedScene);
		int before = frames[0];
		EngineHost.Step();
		Assert.Equal(before + 1, frames[0]);

		// A set's wait ends with its last routine.
		CoroutineSet set = new CoroutineSet();
		set.Run(Wait(0.5f));
		set.Run(Wait(1f));
		bool[] done = { false };
		Coroutines.Run(Then(set.WaitForCompletion(), () => done[0] = true));
		EngineHost.Run(0.95f);
		Assert.False(done[0]);
		EngineHost.Run(0.1f);
		Assert.True(done[0]);

		Assert.Equal(0.5f, EasingFunction.easeInOut.Ease(0.5f), 3);
		Assert.True(EasingFunction.easeOut.Ease(0.25f) > 0.25f);
		Assert.True(EasingFunction.easeIn.Ease(0.25f) < 0.25f);

		// Two subscriptions of one object: one message.
		MessageCenter.Subscribe("Ping", listener);
		MessageCenter.Subscribe("Ping", listener.transform);
		MessageCenter.Emit("Ping", "hello");
		Assert.Equal(1, listener.pings);

		// A 2 by 2 sheet: one cell's scale, frame 0 at the top left, the step onto frame 3 the last.
		TextureAnimator animator = new TextureAnimator(2, 2, sheet);
		Assert.Equal(new Vector2(0.5f, 0.5f), sheet.material.mainTextureScale);
		Assert.Equal(new Vector2(0, 0.5f), sheet.material.mainTextureOffset);
		Assert.Equal(new[] { false, false, true }, new[] { animator.NextFrame(), animator.NextFrame(), animator.NextFrame() });
		Assert.Equal(new Vector2(0.5f, 0), sheet.material.mainTextureOffset);

		// 0.6 of five entries: 0.4 of the way from the third to the fourth.
		Color[] colors = Array.ConvertAll(new[] { 0f, 0.1f, 0.2f, 0.7f, 0.9f }, r => new Color(r, 0, 0, 1));
		Assert.Equal(0.4f, Utils.LerpColorArray(colors, 0.6f).r, 4);

		// A tilted unit forward gets a unit right and up.
		Vector3 up, right;
		Utils.ComputeOrthonormalBasis(new Vector3(0, 1, 1).normalized, out up, out right);
		Assert.Equal(1f, up.magnitude, 4);
		Assert.Equal(1f, right.magnitude, 4);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void EmptyCoroutineSetEndsAfterAFrameAndDestroyedSubscribersAreSkipped()
	{
		Listener kept = null, gone = null;
		StartScene(() =>
		{
			kept = Make<Listener>("Kept");
			gone = Make<Listener>("Gone");
		});
		bool[] done = { false };
		Coroutines.Run(Then(new CoroutineSet().WaitForCompletion(), () => done[0] = true));
		Assert.False(done[0]);
		EngineHost.Step();
		Assert.True(done[0]);

		MessageCenter.Subscribe("Ping", gone);
		MessageCenter.Subscribe("Ping", kept);
		UnityEngine.Object.DestroyImmediate(gone.gameObject);
		MessageCenter.Emit("Ping", "hello");
		Assert.Equal(1, kept.pings);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void SceneHelpersHideAlignHandleAndSwitchOffImageEffects()
	{
		MeshRenderer decal = null, target = null;
		KeepCameraAligned sprite = null;
		ObjectHandle handle = null;
		ImageEffectBase effect = null;
		Material stone = new Material(Shader.Find("Diffuse")), glass = new Material(Shader.Find("Diffuse"));
		StartScene(() =>
		{
			MainCamera().transform.position = new Vector3(5, 0, 0);
			effect = Camera.main.gameObject.AddComponent<ImageEffectBase>();
			decal = Make<MeshRenderer>("Decal");
			decal.gameObject.AddComponent<HideOnAwake>();
			sprite = Make<KeepCameraAligned>("Sprite");
			target = Part("Target", null, Vector3.zero, stone, glass);
			Part("Part", target.transform, Vector3.zero, glass);
			handle = Make<ObjectHandle>("Handle", new Vector3(1, 2, 3));
			handle.target = target.transform;
		});
		Assert.False(decal.enabled);
		EngineHost.Step(2);
		// The sprite's up turns toward the camera, its forward kept.
		AssertNear(Vector3.right, sprite.transform.up);
		AssertNear(Vector3.forward, sprite.transform.forward);
		Assert.Equal(new[] { stone, glass }, handle.renderer.sharedMaterials);
		AssertNear(new Vector3(1, 2, 3), target.transform.position);
		// The stand-in reports no image effects.
		Assert.False(effect.enabled);
		Assert.Empty(EngineHost.errors);
	}
}
