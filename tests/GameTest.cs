using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine and an empty PlayerPrefs folder of its own.
public abstract class GameTest : IDisposable
{
	protected readonly string m_prefsFolder;

	protected GameTest()
	{
		m_prefsFolder = Path.Combine(Path.GetTempPath(), "multispace-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(m_prefsFolder);
		Engine.Reset();
		PlayerPrefs.Folder = m_prefsFolder;
		UnityEngine.Random.InitState(1);
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(m_prefsFolder, true); } catch (IOException) { }
	}
}
