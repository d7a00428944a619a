using UnityEngine;
using Xunit;
using static StartScenes;

public class ScreenHelpersTests : GameTest
{
	// A screen with the helpers the scenes use: a hard-set resolution, a timed switch to the main
	// menu, and an object of the lite version only (this is the full version).
	[Fact]
	public void ScreenHelpersSetResolutionDropLiteObjectsAndSwitchSceneOnTime()
	{
		Engine.RegisterScene("sceneApplicationEnd", () =>
		{
			scriptResolutionChanger r = new GameObject("Resolution").AddComponent<scriptResolutionChanger>();
			r.HardSetResolution = r.Fullscreen = true;
			r.Width = 1024;
			r.Height = 600;
			scriptChangeScene c = new GameObject("ChangeScene").AddComponent<scriptChangeScene>();
			c.DelayToSwitchSceneSeconds = 2f;
			c.SceneNameToSwitch = "sceneMainMenu";
			// This is the full version, so this object goes on its first frame.
			new GameObject("BuyFullVersion").AddComponent<scriptDestroyIfFullVersion>();
		});
		Engine.LoadScene("sceneApplicationEnd");
		Assert.Equal(new object[] { 1024, 600, true }, new object[] { Screen.width, Screen.height, Screen.fullScreen });
		Engine.Step();
		Assert.Null(GameObject.Find("BuyFullVersion"));
		// 1.9 s is short of the 2 s delay; the next 0.2 s crosses it.
		Engine.RunSeconds(1.9f);
		Assert.Equal("sceneApplicationEnd", Application.loadedLevelName);
		Engine.RunSeconds(0.2f);
		Assert.Equal("sceneMainMenu", Application.loadedLevelName);
	}

	// On the widest screen (1792:828) the HUD's bottom panel and its buttons are enlarged and the
	// turn and weapon buttons moved apart, by the most the layout allows.
	[Fact]
	public void HudButtonsFollowTheAspectRatio()
	{
		Transform hud = null;
		Engine.Build(() =>
		{
			hud = Child(null, "UI Root, player 1");
			Transform cam = Child(hud, "Camera");
			Child(Child(cam, "Anchor, bottom"), "Panel");
			// The left turning panel gets the same two pivots as the right one, so both sides are
			// laid out.
			Transform right = Child(cam, "Anchor, bottom-right"), left = Child(Child(cam, "Anchor, bottom-left"), "Panel, Turning - Left");
			Transform turnRight = Child(right, "Panel, Turning - Right"), weapons = Child(right, "Panel, Weapons - Right");
			foreach (Transform panel in new[] { turnRight, left })
				foreach (string pivot in new[] { "Pivot - Turn Left", "Pivot - Turn Right" })
					Child(panel, pivot);
			foreach (string pivot in new[] { "Pivot - Thrust", "Pivot - Weapon 1", "Pivot - Weapon 2" })
				Child(weapons, pivot);
			hud.gameObject.AddComponent<scriptHUDManager>();
		});
		// 1792 / 828 is about 2.16, the widest ratio the layout handles.
		Screen.SetResolution(1792, 828, true);
		Engine.Step();

		Transform c = hud.Find("Camera"), right = c.Find("Anchor, bottom-right");
		// At this ratio the bottom panel is scaled 1.75, the turn buttons 1.5 and the thrust
		// button 1.6.
		Assert.Equal(1.75f, c.Find("Anchor, bottom/Panel").localScale.x, 3);
		Transform turn = right.Find("Panel, Turning - Right/Pivot - Turn Left");
		Assert.Equal(new Vector3(-65f, 0f, 0f), turn.localPosition);
		Assert.Equal(1.5f, turn.localScale.x, 3);
		// Weapon 2 moves 85 units left, away from the turn buttons.
		Assert.Equal(new Vector3(-85f, 0f, 0f), right.Find("Panel, Weapons - Right/Pivot - Weapon 2").localPosition);
		Assert.Equal(1.6f, right.Find("Panel, Weapons - Right/Pivot - Thrust").localScale.x, 3);
	}
}
