/*
 * Builds scene 0, then reads standard input line by line until input ends or the game quits. On
 * each line, any number sets the frame count (the last number wins, default 1), and every other
 * word is a key. Keys are pressed before those frames run and released after them, and then the
 * running frame total and Level.Status are printed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

// Plays scene 0 from typed lines of keys and frames, such as "right 50" or "jump right 20"
Level.Load();
var frame = 0;
string line;
while (!Application.quitting && (line = Console.ReadLine()) != null)
{
    var frames = 1;
    var keys = new List<string>();
    foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
    {
        if (int.TryParse(word, out var number))
        {
            frames = number;
        }
        else
        {
            keys.Add(word);
        }
    }
    keys.ForEach(key => Level.Press(key, InputActionPhase.Performed));
    for (int i = 0; i < frames && !Application.quitting; i++, frame++)
    {
        Engine.Frame();
    }
    keys.ForEach(key => Level.Press(key, InputActionPhase.Canceled));
    Console.WriteLine($"frame {frame}: {Level.Status()}");
}
