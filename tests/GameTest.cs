// Each test starts a fresh engine stand-in on its own data folder (PlayerPrefs and saves), as a
// new start of the game would. The engine is one per process, so tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string dataPath;

	protected GameTest()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "lof-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("LOF_DATA_PATH", dataPath);
		EngineLoop.Reset();
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
