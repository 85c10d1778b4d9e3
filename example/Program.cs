/*
 * Reads commands such as "hold Jump", "axis Mouse X 0.5", "frames 10", "drag Hotbar 0 Chest 3" and
 * "print". It turns them into input state, frames of the host loop, slot drops or a text dump of
 * the screen.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

// The start: builds the scene, then plays frames from the commands on standard input, one a line.
// The end of input destroys the player, which saves.
public static class Program
{
    public static void Main(string[] args)
    {
        VoxelPlayerController player = SceneBuilder.Build(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "saves"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Words are split on single spaces, so an empty line or an unknown first word matches
            // no case and is skipped.
            string[] words = line.Trim().Split(' ');
            string name = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "hold":
                    Input.held.Add(name);
                    break;
                case "release":
                    Input.held.Remove(name);
                    break;
                case "axis":
                    // The last word is the value and the words between are the axis name, so "axis
                    // Mouse X 0.5" sets "Mouse X" to 0.5; the invariant culture keeps "." as the
                    // decimal point.
                    Input.axes[string.Join(" ", words.Skip(1).SkipLast(1))] = float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture);
                    break;
                case "frames":
                    SceneBuilder.Frames(int.Parse(words[1]));
                    break;
                case "drag":
                    SceneBuilder.Drag(words[1], int.Parse(words[2]), words[3], int.Parse(words[4]));
                    break;
                case "print":
                    Console.Write(SceneBuilder.Print());
                    break;
            }
        }
        UnityEngine.Object.Destroy(player.gameObject);
    }
}
