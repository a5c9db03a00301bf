/*
 * Drives the intro scene and a few screen-wide helpers through EngineHost: scenes are registered
 * with AddScene and the first one started, then time is moved on with Step or Run. Each test then
 * checks the drawn text, the drawn items or the loaded scene. IntroScreenTests covers the typed
 * story and the click that leaves for the batcave. ScreenRuleTests covers deferred scene loading,
 * the fader's alpha over time, button hit testing and Master2D rescaling after a resolution
 * change.
 */
using System;
using UnityEngine;
using Xunit;

public class IntroScreenTests : HostTest
{
	[Fact]
	public void IntroTypesTheStoryAndGoesOnToTheBatcaveAfterAClick()
	{
		EngineHost.AddScene(IntroScene.Name, IntroScene.Build);
		EngineHost.AddScene("_MainMenu_Batcave", () => { });
		IntroScene.Page("Bruce");
		EngineHost.Start();

		// Story.Length × 0.05 s plus 6 s is long enough for the whole story to be typed, so both
		// the player's line and the title are drawn by then.
		EngineHost.Run(IntroScene.Story.Length * 0.05f + 6f);
		Assert.Contains("Commander Bruce, the city needs you. Report to the batcave.", EngineHost.drawnText);
		Assert.Contains("Incoming transmission", EngineHost.drawnText);
		// Two more seconds without input leave the intro loaded; only the click below moves on.
		EngineHost.Run(2f);
		Assert.Equal(IntroScene.Name, EngineHost.loadedScene);

		EngineHost.Click(new Vector2(512, 384));
		EngineHost.Run(1f);
		Assert.Equal("_MainMenu_Batcave", EngineHost.loadedScene);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void StoryIsHiddenWhileThePanelScalesIn()
	{
		EngineHost.AddScene(IntroScene.Name, IntroScene.Build);
		IntroScene.Page("Bruce");
		EngineHost.Start();

		// At 1.5 s the panel texture is already drawn but the title is not, so the text waits for
		// the scale-in.
		EngineHost.Run(1.5f);
		Assert.DoesNotContain("Incoming transmission", EngineHost.drawnText);
		Assert.Contains(EngineHost.drawn, d => d.kind == "Texture");
	}
}

public class ScreenRuleTests : HostTest
{
	class ClickCounter : MonoBehaviour
	{
		public int clicks;
		void OnGUI() { if (ButtonLibrary.SmallButton(new Rect(100, 100, 200, 50), new GUIContent("Go"))) clicks++; }
	}

	[Fact]
	public void LoadSceneWaitsUntilTheSceneCanBeLoaded()
	{
		StartScene(() => { });
		// _Later isn't registered yet, so ten steps later _Test is still loaded; once AddScene
		// registers it, the pending load goes through within two steps.
		Utils.LoadScene("_Later");
		EngineHost.Step(10);
		Assert.Equal("_Test", EngineHost.loadedScene);

		EngineHost.AddScene("_Later", () => { });
		EngineHost.Step(2);
		Assert.Equal("_Later", EngineHost.loadedScene);
	}

	[Fact]
	public void FaderFadesOverItsTime()
	{
		StartScene(() => { });
		Fader.Clear();
		Fader.FadeOut(1f);
		EngineHost.Run(0.5f);
		float half = EngineHost.drawn.Find(d => d.kind == "Texture").color.a;
		Assert.InRange(half, 0.4f, 0.6f);

		EngineHost.Run(1f);
		Assert.Equal(1f, EngineHost.drawn.Find(d => d.kind == "Texture").color.a, 3);
	}

	[Fact]
	public void SmallButtonAnswersOnlyClicksInsideItsRectangle()
	{
		ClickCounter counter = null;
		StartScene(() =>
		{
			ButtonLibrary buttons = new GameObject("ButtonLibrary").AddComponent<ButtonLibrary>();
			buttons.smallButtonMouseOverAnim = new Texture2D(8, 64);
			buttons.smallButtonPressedAnim = new Texture2D(8, 64);
			Sounds("buttonmouseover", "buttonpress");
			counter = new GameObject("Menu").AddComponent<ClickCounter>();
		});
		EngineHost.Step();

		// The button rect spans x 100–300 and y 100–150: (50, 50) misses it, and (150, 120) is
		// inside and counts one click.
		EngineHost.Click(new Vector2(50, 50));
		Assert.Equal(0, counter.clicks);
		EngineHost.Click(new Vector2(150, 120));
		Assert.Equal(1, counter.clicks);
	}

	[Fact]
	public void Master2DRescalesElementsWhenTheResolutionChanges()
	{
		StartScene(() =>
		{
			IntroScene.Element("STORY_BG", new Rect(112, 84, 800, 600), null, null);
			new GameObject("Master2D").AddComponent<Master2D>();
		});
		Rect before = Master2D.Rectangle("STORY_BG");

		EngineHost.SetScreen(2048, 1536);
		EngineHost.Step();
		Rect after = Master2D.Rectangle("STORY_BG");
		Assert.Equal(before.width * 2, after.width, 2);
		Assert.Equal(before.x * 2, after.x, 2);
	}
}
