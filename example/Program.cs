// The game's start: the host loads the scene, then each line typed is a command; the screen is printed after each.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		var host = new Host();
		Console.Write(host.Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
			Console.Write("> " + line + "\n" + host.Do(line));
		PlayerPrefs.Save();
	}
}
