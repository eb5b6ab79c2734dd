// Plays the Unity host: one command a line from standard input, passed on as the scene's UI events would; the screen after each.
using System;
using UnityEngine;

var scene = new Scene();
Console.WriteLine(scene.Screen() + "\n");
while (Console.ReadLine() is string line) {
	scene.Command(line);
	// Exit quits by clearing isPlaying, so stop before drawing another screen.
	if (!Application.isPlaying) {
		break;
	}
	Console.WriteLine(scene.Screen() + "\n");
}
