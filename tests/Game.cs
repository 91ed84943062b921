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

	// Started and played until the countdown is over.
	public static Host Running(params (string Key, int Value)[] prefs)
	{
		Host host = Start(prefs);
		host.Do("Play");
		host.Do("wait 4.1");
		return host;
	}

	// The screens printed while the game runs on, a tenth of a second at a time, until `done` (at most a minute).
	public static string Until(Host host, System.Func<bool> done)
	{
		string screens = "";
		for (int i = 0; i < 600 && !done(); i++)
			screens += host.Do("wait 0.1");
		Assert.True(done());
		return screens;
	}

	public static T Find<T>() where T : Object
	{
		return Object.FindObjectOfType(typeof(T)) as T;
	}
}
