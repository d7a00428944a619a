using UnityEngine;
using Xunit;

public class StartUpTests : GameTest
{
	static float Alpha(string logo) { return GameObject.Find(logo).GetComponentInChildren<UISprite>().alpha; }

	// The engine loads the start-up scene: the splash fades each logo in, waits and fades it out,
	// reads the saved game, applies the resolution and frame rate, then loads the main menu; the
	// skip flag loads it at once.
	[Fact]
	public void StartUpReadsTheSavedGameAndLoadsTheMainMenu()
	{
		// Without this game ID the save would be wiped and the volume and resolution set below
		// ignored.
		PlayerPrefs.SetString("gameID", "Multispace");
		PlayerPrefs.SetFloat("sfxVolume", 0.25f);
		// Half resolution gives 640 × 360.
		PlayerPrefs.SetInt("HalfResolution", 1);
		PlayerPrefs.Save();
		PlayerPrefs.Reload();
		StartScenes.Register();

		Engine.LoadScene(StartScenes.START_UP);
		Engine.RunSeconds(0.5f);
		// Half a second in, the first logo is about half faded in, and the second has not started.
		Assert.InRange(Alpha("LogoNNUKE"), 0.4f, 0.6f);
		Assert.Equal(0f, Alpha("LogoMultispace"));
		Assert.Equal(0.25f, scriptSFXManager.sm_sfxVolume);
		Assert.Equal(new[] { 640, 360 }, new[] { Screen.width, Screen.height });
		Assert.Equal(60, Application.targetFrameRate);
		Engine.RunSeconds(3f);
		Assert.Equal(1f, Alpha("LogoNNUKE"));
		Engine.RunSeconds(1f);
		Assert.InRange(Alpha("LogoNNUKE"), 0.4f, 0.6f);
		Engine.RunSeconds(1f);
		Assert.Equal(0f, Alpha("LogoNNUKE"));
		Assert.InRange(Alpha("LogoMultispace"), 0.4f, 0.6f);
		Assert.Equal(StartScenes.START_UP, Application.loadedLevelName);
		// At most six seconds of frames at 60 per second.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "sceneMainMenu", 60 * 6));
		Assert.Equal(new[] { StartScenes.START_UP, "sceneMainMenu" }, Engine.LoadedScenes);
		Assert.Empty(Engine.Exceptions);

		Engine.Reset();
		StartScenes.Register();
		Engine.LoadScene(StartScenes.START_UP);
		// Set before the first frame, so the splash never runs.
		Object.FindObjectOfType<scriptSplashManager>().m_skipSplash = true;
		Engine.Step();
		Assert.Equal("sceneMainMenu", Application.loadedLevelName);
	}
}
