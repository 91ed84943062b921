// The host's part of the game's start: loads the registered scene, passes on a player's typed commands
// (a touch, time passing, or a click that calls UIManager's public method) and prints the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class Host
{
	static readonly int SceneID = Engine.Register(Scene.Build);
	int Ads;

	public Host()
	{
		Ads = Advertisement.Shown + InterstitialAd.Shown;
		AudioSource.Played.Clear();
		Engine.Load(SceneID);
		Frame();
	}

	// One command: `hold`, `release`, `wait S`, or a UIManager method's name with its whole-number argument.
	public string Do(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		MethodInfo method = words.Length == 0 ? null : typeof(UIManager).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
			Engine.Run(seconds);
		else if (words.Length == 1 && (words[0] == "hold" || words[0] == "release"))
		{
			Input.Pressed = words[0] == "hold";
			Frame();
		}
		else if (method != null && method.GetParameters().Length == words.Length - 1 && words.Skip(1).All(w => int.TryParse(w, out _)))
		{
			method.Invoke(UnityEngine.Object.FindObjectOfType(typeof(UIManager)), words.Skip(1).Select(w => (object)int.Parse(w)).ToArray());
			Frame();
		}
		else
			return "Unknown command: " + line + "\n";
		return Screen();
	}

	// A frame, and one more after each reload, so that the new scene has started.
	void Frame()
	{
		while (Engine.Step()) { }
	}

	// The active menus, every visible text, the sounds played and ads asked for since the last print.
	public string Screen()
	{
		var screen = new StringBuilder();
		screen.AppendLine("Menus: " + string.Join(", ", Scene.Canvas.GetComponentsInChildren<Transform>().Where(t => t.parent == Scene.Canvas && t.GetComponent<Text>() == null).Select(t => t.name)));
		foreach (Text text in Scene.Canvas.GetComponentsInChildren<Text>())
			screen.AppendLine(text.name + ": " + text.text.Replace("\n", " / "));
		if (AudioSource.Played.Count > 0)
			screen.AppendLine("Sounds: " + string.Join(", ", AudioSource.Played.GroupBy(s => s).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key)));
		AudioSource.Played.Clear();
		AudioSource music = UnityEngine.Object.FindObjectOfType(typeof(AudioSource)) as AudioSource;
		screen.AppendLine("Music: " + (music.isPlaying ? "on" : "off"));
		int ads = Advertisement.Shown + InterstitialAd.Shown;
		if (ads > Ads)
			screen.AppendLine("Ads asked for: " + (ads - Ads));
		Ads = ads;
		return screen.ToString();
	}
}
