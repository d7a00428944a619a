using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts as a fresh run of the game: a clean engine, the game's static fields as the
// program starts with them (LAN broadcasts pointed at this machine), and an empty PlayerPrefs folder of its own.
public abstract class GameTest : IDisposable
{
	protected readonly string m_prefsFolder;
	private static List<KeyValuePair<FieldInfo, object>> sm_initialStatics;

	protected GameTest()
	{
		m_prefsFolder = Path.Combine(Path.GetTempPath(), "multispace-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(m_prefsFolder);
		Engine.Reset();
		// The snapshot is taken on the first call, before the loopback address below is set, so it
		// holds the program's own starting values.
		RestoreGameStatics();
		scriptLANSniffer.sm_broadcastAddress = System.Net.IPAddress.Loopback;	// nothing leaves this machine
		PlayerPrefs.Folder = m_prefsFolder;
		// A fixed seed gives every test the same random sequence.
		UnityEngine.Random.InitState(1);
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		// A folder that can't be deleted is left behind instead of failing the test.
		try { Directory.Delete(m_prefsFolder, true); } catch (IOException) { }
	}

	private static void RestoreGameStatics()
	{
		if (sm_initialStatics == null)
		{
			sm_initialStatics = new List<KeyValuePair<FieldInfo, object>>();
			// Generic type definitions are skipped, as their static fields can't be read without
			// type arguments; constants are skipped as they can't be set.
			foreach (Type type in typeof(scriptGameController).Assembly.GetTypes())
				if (!type.IsGenericTypeDefinition)
					foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral)
							sm_initialStatics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
			return;
		}
		foreach (KeyValuePair<FieldInfo, object> pair in sm_initialStatics)
		{
			object initial = pair.Value;
			// Writable fields get a fresh copy each time, so no test can change the snapshot
			// itself.
			if (!pair.Key.IsInitOnly)
				pair.Key.SetValue(null, Copy(initial));
			else if (initial is Array array)
				Array.Copy((Array)Copy(array), (Array)pair.Key.GetValue(null), array.Length);
			else if (initial is IList list)
			{
				IList current = (IList)pair.Key.GetValue(null);
				current.Clear();
				// Items go back as they are, not copied.
				foreach (object item in list)
					current.Add(item);
			}
			else if (initial is IDictionary dictionary)
			{
				IDictionary current = (IDictionary)pair.Key.GetValue(null);
				current.Clear();
				foreach (DictionaryEntry entry in dictionary)
					current.Add(entry.Key, entry.Value);
			}
		}
	}

	// Collections are copied (arrays of arrays deeply), so that what a test changes in them is undone.
	private static object Copy(object value)
	{
		if (value is Array array)
		{
			Array copy = (Array)array.Clone();
			if (array.GetType().GetElementType().IsArray)
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Copy(array.GetValue(i)), i);
			return copy;
		}
		// Generic lists and dictionaries are rebuilt through their constructor that takes a
		// collection; any other value is kept as it is.
		if ((value is IList || value is IDictionary) && value.GetType().IsGenericType)
			return Activator.CreateInstance(value.GetType(), value);
		return value;
	}
}
