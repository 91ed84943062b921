using UnityEngine;
using Xunit;

// The stand-in engine is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example's scene as the program does, from an empty store holding only the prefs given.
static class Game
{
	public static Host Start(params (string Key, int Value)[] prefs)
	{
		PlayerPrefs.DeleteAll();
		foreach ((string key, int value) in prefs)
			PlayerPrefs.SetInt(key, value);
		UnityEngine.Random.InitState(7);
		Input.Pressed = false;
		return new Host();
	}

	public static T Find<T>() where T : Object
	{
		return Object.FindObjectOfType(typeof(T)) as T;
	}
}
