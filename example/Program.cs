// Stands in for the Unity player's main loop: starts the game (Host.Launch), then plays the commands
// read from standard input (arguments = build flags).
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Launch(args);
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
