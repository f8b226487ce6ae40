// The start: plays the Unity player's part for scene "Game", one typed line at a time (see README.md).
using System;
using UnityEngine;

Game.Start();
Console.WriteLine(Game.Screen());
string line;
while(!Host.quit && (line = Console.ReadLine()) != null)
{
	if(!Game.Command(line))
		Console.WriteLine("Unknown line, nothing done: " + line);
	Console.WriteLine(Game.Screen());
}
if(Host.quit)
	Console.WriteLine("The game has quit.");
