// Stand-in for the phone: runs the app and lets a person use it from a terminal.
using System;

var screen = Phone.Screen.Start();
int shown = 0;
while (true)
{
    for (; shown < screen.Log.Count; shown++) Console.WriteLine(screen.Log[shown]);
    Console.WriteLine(screen.Render());
    Console.Write("> ");
    var line = Console.ReadLine();
    if (line == null || line.Trim() == "quit") break;
    try { screen.Do(line); }
    catch (Exception e) { Console.WriteLine("error: " + e.Message); }
}
