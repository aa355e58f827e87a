// Each test starts the game as a new process would: a fresh engine stand-in, a fresh data folder
// (PlayerPrefs and saves), and the game's static fields back at their first values. The engine is
// one per process, so tests run one at a time. A test fails when the engine logged an exception
// while it ran (the engine's teardown between starts aside).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string dataPath;
	static Dictionary<FieldInfo, object> firstValues;
	static readonly List<string> exceptions = new List<string>();

	protected GameTest()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "lof-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("LOF_DATA_PATH", dataPath);
		NewStart();
	}

	/// <summary>A new start of the game on the same data folder.</summary>
	protected static void NewStart()
	{
		Application.logMessageReceived -= Record;
		EngineLoop.Reset();
		RestoreStatics();
		Application.logMessageReceived += Record;
	}

	static void Record(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception) exceptions.Add(condition + "\n" + stackTrace);
	}

	public virtual void Dispose()
	{
		Application.logMessageReceived -= Record;
		EngineLoop.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
		string[] logged = exceptions.ToArray();
		exceptions.Clear();
		Assert.True(logged.Length == 0, logged.Length + " exceptions logged, the first:\n" + (logged.Length > 0 ? logged[0] : ""));
	}

	// The first time, the game's static fields are read as the process starts them; each later
	// test puts them back (collections as new copies of their first contents).
	static void RestoreStatics()
	{
		bool first = firstValues == null;
		if (first) firstValues = new Dictionary<FieldInfo, object>();
		foreach (Type type in typeof(scr_GameManager).Assembly.GetTypes())
		{
			if (type.ContainsGenericParameters) continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsLiteral || field.IsInitOnly) continue;
				if (first) firstValues[field] = Copy(field.GetValue(null));
				else field.SetValue(null, Copy(firstValues[field]));
			}
		}
	}

	static object Copy(object value)
	{
		if (value is Array) return ((Array)value).Clone();
		if (value is IDictionary)
		{
			IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
			foreach (DictionaryEntry entry in (IDictionary)value) copy.Add(entry.Key, entry.Value);
			return copy;
		}
		if (value is IList)
		{
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in (IList)value) copy.Add(item);
			return copy;
		}
		if (value is ICollection && value.GetType().GetConstructor(new[] { value.GetType() }) != null) return Activator.CreateInstance(value.GetType(), value);
		return value;
	}
}
