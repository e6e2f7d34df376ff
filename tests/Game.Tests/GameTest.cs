using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh player for each test: no objects, an empty save file, the host's prefabs and scenes registered
public abstract class GameTest : IDisposable
{
	readonly string m_prefs = Path.Combine(Path.GetTempPath(), "ratchet_prefs_" + Guid.NewGuid().ToString("N") + ".json");

	protected GameTest()
	{
		Host.Reset();
		Host.prefsPath = m_prefs;
		Host.mousePosition = new Vector3(-100, -100, 0);
	}

	public void Dispose()
	{
		Host.Reset();
		File.Delete(m_prefs);
	}

	protected static void Frames(int _count) { Host.Frames(_count); }
	protected static void Seconds(float _seconds) { Host.Seconds(_seconds); }
}
