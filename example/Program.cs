// Starts the game as Unity would, then plays one line of input at a time: see README.md.
using System;
using UnityEngine;

if (args.Length > 0) PlayerPrefs.path = args[0];
Host host = new Host();
Console.WriteLine(host.Screen());
for (string line; !host.quit && (line = Console.ReadLine()) != null;)
{
    if (line.Trim() == "") continue;
    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
    Console.WriteLine(host.Do(line));
}
