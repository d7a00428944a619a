using System.Linq;
using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest
{
	static GameObject MenuButton(int iD)
	{
		// FindObjectsOfTypeAll also returns inactive objects, so buttons the menu has hidden are
		// still found.
		return Resources.FindObjectsOfTypeAll(typeof(scriptMainMenuButtons)).Cast<scriptMainMenuButtons>().First(b => b.m_iD == iD).gameObject;
	}

	// The player taps each button of the main menu: it loads that button's scene; the feedback
	// button opens the feedback panel (focus on its cancel button) and cancel closes it.
	[Fact]
	public void MainMenuButtonsLoadTheirScenesAndOpenTheFeedbackPanel()
	{
		StartScenes.Register();
		MenuScenes.StartAtMainMenu();
		Transform panel = Object.FindObjectOfType<scriptMainMenuManager>().m_sendFeedbackPanel;
		GameObject cancel = panel.Find("buttonCancel").gameObject;

		Assert.True(UICamera.Click(MenuButton(13)));
		Engine.Step();
		Assert.True(panel.gameObject.activeSelf);
		// Opening the panel moves focus to its cancel button. Closing it returns focus to the
		// feedback button.
		Assert.Same(cancel, UICamera.selectedObject);
		Assert.True(UICamera.Click(cancel));
		Engine.Step();
		Assert.False(panel.gameObject.activeSelf);
		Assert.Same(MenuButton(13), UICamera.selectedObject);
		Assert.Equal("sceneMainMenu", Application.loadedLevelName);

		string[] scenes = { "scenePlayTypeSelection", "sceneEditor", "sceneProfiles", "sceneInstructions",
			"sceneApplicationEnd", "sceneCredits", "sceneInAppStore", "sceneSettings" };
		// ids[i] must open scenes[i]; the two arrays are read by the same index.
		int[] ids = { 0, 1, 2, 3, 4, 5, 6, 11 };
		for (int i = 0; i < ids.Length; i++)
		{
			// Every tap leaves the menu, so it is loaded again before each button.
			Engine.LoadScene("sceneMainMenu");
			Engine.Step();
			GameObject button = MenuButton(ids[i]);
			button.SetActive(true);	// the store button is removed by the menu; a build with a store keeps it
			Assert.True(UICamera.Click(button));
			Engine.Step();
			Assert.Equal(scenes[i], Application.loadedLevelName);
		}
		Assert.Empty(Engine.Exceptions);
	}

	// Entering the menu removes the store and game-center buttons (unlinking them from Play),
	// unlocks guns 7-13 through the LAN sniffer's message; then the network label follows the
	// setting and the two rockets turn.
	[Fact]
	public void MainMenuRemovesStoreAndGameCenterUnlocksGunsShowsNetStatusAndTurnsRockets()
	{
		// Reset so that the 7 checked below can only come from this menu visit.
		scriptNetworkManager.NNUKE_sm_gunLastAdder = 0;
		scriptSaveGameManager.sm_showNetStatus = true;
		StartScenes.Register();
		// The main menu is registered again with a game-center button linked to Play from the left
		// and the store on the right. This shows that the menu removes both buttons and both
		// links.
		Engine.RegisterScene("sceneMainMenu", () =>
		{
			StartScenes.BuildMainMenu();
			Transform center = GameObject.Find("CenterButtons").transform;
			StartScenes.Button(center, "ButtonGameCenter", -1);
			UIButtonKeys play = center.Find("ButtonPlay").GetComponent<UIButtonKeys>();
			play.selectOnLeft = center.Find("ButtonGameCenter").GetComponent<UIButtonKeys>();
			play.selectOnRight = center.Find("StoreButton").GetComponent<UIButtonKeys>();
		});
		MenuScenes.StartAtMainMenu();
		Engine.RunSeconds(1f);

		UIButtonKeys buttonPlay = GameObject.Find("ButtonPlay").GetComponent<UIButtonKeys>();
		Assert.Null(GameObject.Find("StoreButton"));
		Assert.Null(GameObject.Find("ButtonGameCenter"));
		Assert.Null(buttonPlay.selectOnLeft);
		Assert.Null(buttonPlay.selectOnRight);
		Assert.Equal(7, scriptNetworkManager.NNUKE_sm_gunLastAdder);

		UILabel label = GameObject.Find("LabelNetworkInfo").GetComponent<UILabel>();
		Assert.Equal("NETWORK: " + scriptNetworkManager.sm_testMessage, label.text);
		Assert.NotEqual("", scriptNetworkManager.sm_testMessage);
		scriptSaveGameManager.sm_showNetStatus = false;
		Engine.Step();
		Assert.Equal("", label.text);

		// Local Euler angles lie in [0, 360), so the right rocket's turn of about -10 degrees
		// reads as about 350.
		Assert.InRange(GameObject.Find("RocketShipLeft").transform.localEulerAngles.z, 9f, 11f);
		Assert.InRange(GameObject.Find("RocketShipRight").transform.localEulerAngles.z, 349f, 351f);
		Assert.Empty(Engine.Exceptions);
	}
}
