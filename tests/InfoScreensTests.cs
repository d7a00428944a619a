using UnityEngine;
using Xunit;

public class InfoScreensTests : GameTest
{
	// From the main menu the player opens the instructions, the store and the credits; each one's
	// Back returns to the menu. The credits list scrolls up and wraps to its start, and the link
	// buttons open their pages.
	[Fact]
	public void InstructionsStoreAndCreditsGoBackAndCreditsScrollAndOpenLinks()
	{
		MenuScenes.Register();
		MenuScenes.StartAtMainMenu();
		foreach (string scene in new[] { "sceneInstructions", "sceneInAppStore", "sceneCredits" })
		{
			Engine.LoadScene(scene);
			if (scene == "sceneCredits")
			{
				Transform list = GameObject.Find("CreditsList").transform;
				Engine.RunSeconds(1f);
				// At the 60 units a second that BuildCredits sets, one second moves the list from
				// 0 to 60.
				Assert.Equal(60f, list.localPosition.y, 1);
				Engine.RunSeconds(0.7f);
				// 0.7 s more would take the list to 102, past its end at 100. It wraps back near
				// its start, and the bound allows the 2 units of overshoot.
				Assert.InRange(list.localPosition.y, 0f, 2.1f);
				foreach (string link in new[] { "Forum", "Homepage", "Facebook", "Twitter" })
					Assert.True(UICamera.Click(GameObject.Find("Button" + link)));
				Assert.Equal(4, Application.OpenedURLs.Count);
				// Four distinct entries show that each link opens its own page, not the same one
				// four times.
				Assert.Equal(4, new System.Collections.Generic.HashSet<string>(Application.OpenedURLs).Count);
			}
			Assert.True(UICamera.Click(GameObject.Find("ButtonBack")));
			Engine.Step();
			Assert.Equal("sceneMainMenu", Application.loadedLevelName);
		}
		Assert.Empty(Engine.Exceptions);
	}
}
