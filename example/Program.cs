// Stands in for the Unity player's main loop: loads the scene, runs the first frame, sends the
// start-up focus, then plays the commands read from standard input (arguments = build flags).
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Scene.Build(args);
		UnityHost.Step(1f / 60f);
		UnityHost.SendMessageToAll("OnApplicationFocus", true);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Host.Execute(line, Console.Out);
			if (Application.QuitRequested)
			{
				break;
			}
		}
	}
}
