/*
 * Drives the settings screen through its controls as a player would, with small helpers that find
 * a named object and read its label, set a slider or checkbox, read its material name, or count
 * background stars. The test sets known starting values, opens settings from the main menu,
 * changes each control and checks the live effect after a few frames, then clicks Back and reads
 * PlayerPrefs back to confirm everything was saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
	static void Slide(string name, float value) { GameObject.Find(name).GetComponent<UISlider>().sliderValue = value; }
	static void Check(string name, bool value) { GameObject.Find(name).GetComponent<UICheckbox>().isChecked = value; }
	static string Material(string name) { return GameObject.Find(name).GetComponent<Renderer>().sharedMaterial.name; }

	/// <summary>
	/// Counts only direct children of Background Manager whose names start with "Star ", so star
	/// density shows up as a plain number.
	/// </summary>
	static int Stars()
	{
		int n = 0;
		foreach (Transform t in GameObject.Find("Background Manager").transform)
			if (t.name.StartsWith("Star "))
				n++;
		return n;
	}

	// From the main menu the player opens the settings, moves the sliders, switches the options and
	// goes back: each control takes effect at once, and Back saves them and returns to the menu.
	[Fact]
	public void SettingsControlsTakeEffectAndBackSavesAndReturns()
	{
		// Known starting values fix what the screen first shows: 0.5 volumes read "50%", and 0.7
		// quality gives level 3, High materials and 120 stars.
		scriptBGMManager.sm_bgmVolume = 0.5f;
		scriptSFXManager.sm_sfxVolume = 0.5f;
		scriptSaveGameManager.sm_gfxQuality = 0.7f;
		scriptBackgroundManager.sm_backgroundStars = true;
		scriptSaveGameManager.sm_showNetStatus = scriptSaveGameManager.sm_showPlayersNames = true;
		scriptSaveGameManager.sm_halfResolution = scriptSaveGameManager.sm_overscan = scriptSaveGameManager.sm_forceUseNAT = false;
		MenuScenes.Register();
		MenuScenes.StartAtMainMenu();
		Assert.True(UICamera.Click(GameObject.Find("ButtonSettings")));
		// Two frames let the settings scene load and its controls pick up the current values.
		Engine.Run(2);
		Assert.Equal("sceneSettings", Application.loadedLevelName);

		Assert.Equal(new[] { "50%", "50%", "HIGH" }, new[] { Text("LabelBGM"), Text("LabelSFX"), Text("LabelGFX") });
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Assert.StartsWith("High", Material("Object1"));
		Assert.StartsWith("High", Material("Object3"));
		Assert.Equal(120, Stars());

		Slide("SliderBGM", 0f);
		Slide("SliderSFX", 0.25f);
		Slide("SliderGFX", 0.3f);
		// After the slider changes, 0.3 quality is expected to read MEDIUM, with level 2, Medium
		// materials and 60 stars.
		Engine.Run(2);
		Assert.Equal(new[] { "OFF", "25%", "MEDIUM" }, new[] { Text("LabelBGM"), Text("LabelSFX"), Text("LabelGFX") });
		Assert.Equal(0f, scriptBGMManager.sm_bgmVolume);
		Assert.Equal(0f, GameObject.Find("BGMManager").GetComponent<AudioSource>().volume);
		Assert.Equal(0.25f, scriptSFXManager.sm_sfxVolume);
		Assert.Equal(0.25f, NGUITools.soundVolume);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.StartsWith("Medium", Material("Object1"));
		Assert.StartsWith("Medium", Material("Object3"));
		Assert.Equal(60, Stars());

		Check("CheckBoxStars", false);
		Check("CheckBoxNetStatus", false);
		Check("CheckBoxNames", false);
		Check("CheckBoxVSync", false);
		Check("CheckBoxOverscan", true);
		Check("CheckBoxForceNAT", true);
		Engine.Run(2);
		Assert.Equal(0, Stars());
		Assert.False(scriptSaveGameManager.sm_showNetStatus);
		Assert.False(scriptSaveGameManager.sm_showPlayersNames);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.True(scriptSaveGameManager.sm_forceUseNAT);
		Assert.Equal(36f, GameObject.Find("Anchor, bottom/Panel").transform.localPosition.y, 3);

		// A full second of frames lets the FPS label refresh.
		Engine.RunSeconds(1f);
		Assert.Equal("FPS = 60", Text("LabelFPS"));

		Assert.True(UICamera.Click(GameObject.Find("ButtonBack")));
		Engine.Step();
		Assert.Equal("sceneMainMenu", Application.loadedLevelName);
		// Reloading from the file makes the checks below show what Back wrote, not only what is
		// held in memory.
		PlayerPrefs.Reload();
		Assert.Equal(new[] { 0f, 0.25f, 0.3f }, new[] { PlayerPrefs.GetFloat("bgmVolume"), PlayerPrefs.GetFloat("sfxVolume"), PlayerPrefs.GetFloat("gfxQuality") });
		// On and off settings are stored as ints, 1 for on and 0 for off.
		Assert.Equal(new[] { 0, 0, 0, 0, 1, 1 }, new[] { "BackgroundStars", "ShowNetStatus", "ShowPlayersNames", "VSync", "Overscan", "ForceUseNAT" }
			.Select(k => PlayerPrefs.GetInt(k)));
		Assert.Empty(Engine.Exceptions);
	}
}
