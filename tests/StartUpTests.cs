using UnityEngine;
using Xunit;

public class StartUpTests : GameTest
{
	// The engine loads the start-up scene: the splash fades its logos, reads the saved game and
	// loads the main menu.
	[Fact]
	public void StartUpReadsTheSavedGameAndLoadsTheMainMenu()
	{
		PlayerPrefs.SetString("gameID", "Multispace");
		PlayerPrefs.SetFloat("sfxVolume", 0.25f);
		PlayerPrefs.Save();
		PlayerPrefs.Reload();
		StartScenes.Register();

		Engine.LoadScene(StartScenes.START_UP);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "sceneMainMenu", 60 * 30));

		Assert.Equal(0.25f, scriptSFXManager.sm_sfxVolume);
		Assert.Equal(new[] { StartScenes.START_UP, "sceneMainMenu" }, Engine.LoadedScenes);
		Assert.Empty(Engine.Exceptions);
	}
}
