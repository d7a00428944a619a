/*
 * Drives the profiles screen from the main menu by sending its manager the messages its buttons
 * send. It then checks the labels, the colour swatches and the static profile arrays, and finally
 * what Back wrote to PlayerPrefs.
 */
using UnityEngine;
using Xunit;

public class ProfilesTests : GameTest
{
	/// <summary>
	/// SendMessage calls the named method on the components of ProfilesManager, so each call stands
	/// for a button press without a click.
	/// </summary>
	static void Send(string message) { GameObject.Find("ProfilesManager").SendMessage(message); }
	static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
	/// <summary>
	/// Colours are compared as integers from scriptMisc.ColorToInt rather than as Color values.
	/// </summary>
	static int ColorOf(string name) { return scriptMisc.ColorToInt(GameObject.Find(name).GetComponent<Renderer>().material.color); }
	static int Green { get { return scriptMisc.ColorToInt(Color.green); } }

	// Over the colour texture at world (x, y): the finger down there for a frame.
	static void Touch(float x, float y)
	{
		// The world point is projected through the UI camera to the screen position a touch would
		// report. The count is reset after one step, so the touch lasts a single frame.
		UICamera.lastTouchPosition = GameObject.Find("UI Root (2D)/Camera").GetComponent<Camera>().WorldToScreenPoint(new Vector3(x, y, 0f));
		UICamera.touchCount = 1;
		Engine.Step();
		UICamera.touchCount = 0;
	}

	// The player selects a profile slot (its stats show), renames it through the name input, picks
	// its colour on the colour texture, sets its handedness, clears it, and goes back: Back saves.
	[Fact]
	public void ProfileSlotIsSelectedRenamedColouredClearedAndSaved()
	{
		MenuScenes.Register();
		MenuScenes.StartAtMainMenu();
		scriptPlayerProfiles.sm_names[2] = "ACE";
		scriptPlayerProfiles.sm_handedness[2] = scriptPlayerProfiles.Handedness.Left;
		scriptPlayerProfiles.sm_colors[2] = Color.red;
		// The second, empty result still counts as a match, so slot 2 shows two matches played
		// along with deaths 3, suicides 1 and kills 7.
		scriptPlayerProfiles.AddMatchResults(2, 3, 1, 7, 100f);
		scriptPlayerProfiles.AddMatchResults(2, 0, 0, 0, 0f);
		Assert.True(UICamera.Click(GameObject.Find("ButtonProfiles")));
		Engine.Run(2);
		Assert.Equal("[EMPTY]", Text("buttonPlayer1/Label"));
		UIInput input = GameObject.Find("playerNameInput").GetComponent<UIInput>();
		// Slots are chosen from the last down to the first, with the message number one above the
		// slot index. Each pass checks that the chosen slot's label turns white and that the input
		// shows its name, or [EMPTY].
		for (int i = 4; i >= 0; i--)
		{
			Send("OnButtonMessagePlayer" + (i + 1));
			Assert.Equal(Color.white, GameObject.Find("buttonPlayer" + i + "/Label").GetComponent<UILabel>().color);
			Assert.Equal(i == 0 ? scriptPlayerProfiles.sm_names[0] : i == 2 ? "ACE" : "[EMPTY]", input.text);
		}

		// Choosing slot 2 takes the highlight away from slot 0, the last slot chosen in the loop.
		Send("OnButtonMessagePlayer3");
		Engine.Step();
		Assert.NotEqual(Color.white, GameObject.Find("buttonPlayer0/Label").GetComponent<UILabel>().color);
		Assert.Equal(new[] { "LEFT", "ACE", "50 s", "3", "7", "2", "1" }, new[] { Text("valueHandedness"), input.text,
			Text("valueAverageLifeTime"), Text("valueDeaths"), Text("valueKills"), Text("valueMatchesPlayed"), Text("valueSuicides") });
		Assert.Equal(scriptMisc.ColorToInt(Color.red), ColorOf("colorSelectionCurrent"));

		// A new name is committed when the input loses focus after a step with it selected.
		input.selected = true;
		Engine.Step();
		input.text = "BOB";
		input.selected = false;
		Engine.Step();
		Assert.Equal("BOB", scriptPlayerProfiles.sm_names[2]);
		Assert.Equal("BOB", Text("buttonPlayer2/Label"));
		// Submitting an empty name keeps the stored name and puts it back in the input.
		input.selected = true;
		input.text = "";
		UICamera.Submit();
		Engine.Step();
		Assert.Equal("BOB", scriptPlayerProfiles.sm_names[2]);
		Assert.Equal("BOB", input.text);

		Send("OnButtonMessageSelectColor");
		Assert.True(GameObject.Find("PanelColor").activeSelf);
		Assert.Equal("buttonSelect", UICamera.selectedObject.name);
		// Touching a point only sets the candidate swatch. The profile colour changes on Select
		// and stays as it was on Cancel.
		Touch(0.25f, 0.25f);
		Assert.Equal(Green, ColorOf("colorSelectionCandinate"));
		Send("OnButtonMessageColorSelect");
		Assert.Null(GameObject.Find("PanelColor"));
		Assert.Equal(Green, scriptMisc.ColorToInt(scriptPlayerProfiles.sm_colors[2]));
		Send("OnButtonMessageSelectColor");
		Touch(-0.25f, -0.25f);
		Assert.Equal(scriptMisc.ColorToInt(Color.blue), ColorOf("colorSelectionCandinate"));
		Send("OnButtonMessageColorCancel");
		Engine.Step();
		Assert.Equal(Green, scriptMisc.ColorToInt(scriptPlayerProfiles.sm_colors[2]));
		Assert.Equal(Green, ColorOf("colorSelectionCurrent"));

		Send("OnButtonMessageHandednessRight");
		Assert.Equal(scriptPlayerProfiles.Handedness.Right, scriptPlayerProfiles.sm_handedness[2]);
		Assert.Equal("RIGHT", Text("valueHandedness"));

		// The collider is fetched before Clear because the confirmation disables the slot buttons,
		// and Cancel enables them again.
		Collider nameButton = GameObject.Find("buttonPlayer0").GetComponent<Collider>();
		Send("OnButtonMessageClear");
		Assert.Equal("buttonCancel", UICamera.selectedObject.name);
		Assert.False(nameButton.enabled);
		Send("OnButtonMessageClearCancel");
		Assert.Null(GameObject.Find("PanelConfirmation"));
		Assert.True(nameButton.enabled);
		Assert.Equal("BOB", scriptPlayerProfiles.sm_names[2]);
		Send("OnButtonMessageClear");
		// Confirming empties the name, zeroes the statistics and resets the colour to white.
		Send("OnButtonMessageClearOk");
		Assert.Equal("", scriptPlayerProfiles.sm_names[2]);
		Assert.Equal(new[] { "[EMPTY]", "0", "0" }, new[] { Text("buttonPlayer2/Label"), Text("valueKills"), Text("valueMatchesPlayed") });
		Assert.Equal(Color.white, scriptPlayerProfiles.sm_colors[2]);

		Send("OnButtonMessageBack");
		Engine.Step();
		Assert.Equal("sceneMainMenu", Application.loadedLevelName);
		// Back saves the profiles. The reload makes the checks read what was stored, with the
		// cleared slot's colour as 0xFFFFFF.
		PlayerPrefs.Reload();
		Assert.StartsWith("PLAYER ", PlayerPrefs.GetString("name-0"));
		Assert.Equal(0xFFFFFF, PlayerPrefs.GetInt("color-2"));
		Assert.Empty(Engine.Exceptions);
	}
}
