using System;
using System.IO;
using UnityEngine;
using Xunit;

// Tests of the game's web requests: the stand-in web server (stubs/WebServer) runs in-process on a
// free loopback port with a server-list file, and HTTP_PROXY points WWW at it for the test.
public abstract class WebTest : GameTest
{
	protected readonly WebServer m_server;
	protected readonly string m_serverListFile;
	private readonly string m_proxyBefore;

	protected WebTest()
	{
		m_serverListFile = Path.Combine(m_prefsFolder, "servers.txt");
		// Port 0 makes the server take a free port, which Port reports.
		m_server = new WebServer(0, m_serverListFile);
		// Kept so that Dispose puts the variable back for the tests that follow.
		m_proxyBefore = Environment.GetEnvironmentVariable("HTTP_PROXY");
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + m_server.Port);
	}

	public override void Dispose()
	{
		// The server is stopped before the proxy setting is put back and the base clean-up runs.
		m_server.Dispose();
		Environment.SetEnvironmentVariable("HTTP_PROXY", m_proxyBefore);
		base.Dispose();
	}

	// Lets the requests in flight finish, then runs frames for the coroutines waiting on them.
	protected static void Answered()
	{
		// Waits up to 10 s for the answers.
		Assert.True(WWW.WaitForAll(10000));
		Engine.Run(2);
	}

	// Types into a field as a player does: focus it, type, leave it (its helper hands the text on).
	protected static void Type(UIInput input, string text)
	{
		input.selected = true;
		// A frame with the field focused, so that leaving it after typing counts as an edit; the
		// second frame hands the text on.
		Engine.Step();
		input.text = text;
		input.selected = false;
		Engine.Step();
	}

	// The names the selection box shows, slot by slot.
	protected static string[] Names(string boxName)
	{
		scriptSelectionBoxNGUI box = GameObject.Find(boxName).GetComponent<scriptSelectionBoxNGUI>();
		string[] names = new string[box.Slots.Length];
		for (int i = 0; i < names.Length; i++)
			names[i] = box.Slots[i].transform.Find("root/name").GetComponent<UILabel>().text;
		return names;
	}
}
