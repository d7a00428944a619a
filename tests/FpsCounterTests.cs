using UnityEngine;
using Xunit;

public class FpsCounterTests : GameTest
{
	static void Run(float seconds, float fps)
	{
		// Steps seconds × fps frames of 1/fps each: Run(7, 15) is 105 frames of 1/15 s.
		for (int i = 0; i < (int)(seconds * fps); i++)
			Engine.Step(1f / fps);
	}

	static int Boxes() { return Object.FindObjectsOfType<scriptQuickResultBox>().Length; }

	// The start-up scene's counter is the only one through scene loads (a scene's own copy goes).
	// While the frame rate stays below the limit for the given time it shows the warning box once,
	// for its time; not in the lobby (sceneWaitScreen).
	[Fact]
	public void FpsCounterSurvivesScenesAndWarnsOnceOutsideTheLobby()
	{
		StartScenes.Register();
		// The lobby builds its own counter, so the test sees the start-up one replace it.
		Engine.RegisterScene("sceneWaitScreen", () => new GameObject("FPSCounter").AddComponent<scriptFSPCounter>());
		Engine.LoadScene(StartScenes.START_UP);
		scriptFSPCounter counter = scriptFSPCounter.sm_this;
		Engine.LoadScene("sceneWaitScreen");
		Engine.Step();
		Assert.Same(counter, scriptFSPCounter.sm_this);
		Assert.Single(Object.FindObjectsOfType<scriptFSPCounter>());

		Run(7f, 15f);
		Assert.Equal(15f, counter.m_fps, 0);
		Assert.False(counter.m_warningGiven1);
		Assert.Equal(0, Boxes());
		Run(1f, 60f);

		Engine.LoadScene("sceneInGame");
		// 4.5 seconds at 15 fps bring no box yet; 2.5 more do.
		Run(4.5f, 15f);
		Assert.Equal(0, Boxes());
		Run(2.5f, 15f);
		Assert.True(counter.m_warningGiven1);
		Assert.Equal(1, Boxes());
		Run(7f, 15f);
		Assert.Equal(0, Boxes());
		Assert.False(counter.m_warningGiven2);
		Assert.Empty(Engine.Exceptions);
	}
}
