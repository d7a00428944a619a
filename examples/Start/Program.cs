using System;
using UnityEngine;

// Starts the game as the engine would: loads the start-up scene, runs frames until the splash has
// loaded the main menu, runs a few frames there and prints what the game did.
public static class Program
{
	public static int Main()
	{
		scriptLANSniffer.sm_broadcastAddress = System.Net.IPAddress.Loopback;	// LAN broadcasts stay on this machine
		StartScenes.Register();
		Engine.LoadScene(StartScenes.START_UP);
		Console.WriteLine("loaded " + StartScenes.START_UP);
		if (!Engine.RunUntil(() => Application.loadedLevelName == "sceneMainMenu", 60 * 60))
		{
			Console.WriteLine("the main menu was not loaded");
			return 1;
		}
		Console.WriteLine("loaded sceneMainMenu after " + Time.frameCount + " frames (" + Time.time.ToString("0.0") + " s)");
		Engine.Run(10);
		UILabel label = GameObject.Find("LabelNetworkInfo").GetComponent<UILabel>();
		Console.WriteLine("network status label: " + label.text);
		foreach (Exception ex in Engine.Exceptions)
			Console.WriteLine("exception: " + ex.Message);
		return Engine.Exceptions.Count == 0 ? 0 : 1;
	}
}
